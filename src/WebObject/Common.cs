using System;
using System.Globalization;
using System.Resources;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SourceCode.SharePointWorkflowServicesWebObject
{
	/// <summary>
	/// Settings helpers of the web object; they hand on to SharePointWorkflowServices.Common.
	/// </summary>
	public class Common
	{
		#region Fields

		/// <summary>
		/// The resource strings of the pages (K2Configurable.resx), shared by all pages and controls.
		/// </summary>
		internal static readonly ResourceManager Resources = new ResourceManager("SharePointWorkflowServices.Resources.K2Configurable", typeof(Common).Assembly);

		public static readonly string DefaultRegEx = global::SharePointWorkflowServices.Common.DefaultRegEx;
		public static readonly string K2ConfigPath = global::SharePointWorkflowServices.Common.K2ConfigPath;

		#endregion

		#region Methods

		public static string GetK2ConfigXML()
		{
			return global::SharePointWorkflowServices.Common.GetK2ConfigXML();
		}

		public static void ClearContextCache(string key)
		{
			global::SharePointWorkflowServices.Common.ClearContextCache(key);
		}

		#endregion
	}

	/// <summary>
	/// User interface helpers.
	/// </summary>
	public class UICommon
	{
		/// <summary>
		/// Sets the text of each label of the page (not inside its user controls) whose id is a resource key.
		/// </summary>
		public static void setLabelValues(System.Web.UI.Page page, ResourceManager rm, CultureInfo ci)
		{
			SetLabels(page, rm, ci);
		}

		private static void SetLabels(Control parent, ResourceManager rm, CultureInfo ci)
		{
			foreach (Control c in parent.Controls)
			{
				Label label = c as Label;
				if (label != null && label.ID != null)
				{
					string text = rm.GetString(label.ID, ci);
					if (text != null)
					{
						label.Text = text;
					}
				}
				if (!(c is UserControl))
				{
					SetLabels(c, rm, ci);
				}
			}
		}
	}
}
