using System;
using System.Globalization;
using System.Resources;

namespace SourceCode.SharePoint.HelperClasses
{
	/// <summary>
	/// Base of the document controls (file and folder views): resources and the attached documents,
	/// which are kept in the control's ViewState across postbacks.
	/// </summary>
	public class ControlBase : System.Web.UI.UserControl
	{
		#region Fields

		public ResourceManager ResourceMngr = SourceCode.SharePointWorkflowServicesWebObject.Common.Resources;
		public CultureInfo CultInfo = CultureInfo.CurrentUICulture;
		public string SelectedFolder = "";

		#endregion

		#region Properties

		public FileCollection AttachedFiles
		{
			get { return (FileCollection)ViewState["AttachedFiles"]; }
			set { ViewState["AttachedFiles"] = value; }
		}

		#endregion
	}
}
