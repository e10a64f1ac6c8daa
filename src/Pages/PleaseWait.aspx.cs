using System;

using SourceCode.SharePoint;
using System.Resources;

using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using static SourceCode.SharePointWorkflowServices2005.ConfigObject.Config;

namespace SharePointWorkflowServices.Pages
{
	/// <summary>
	/// Shows only labels and has no page logic; the Load handler is empty.
	/// </summary>
	public class PleaseWait : UCBase
	{
		protected System.Web.UI.WebControls.Label lblProgress;
		protected System.Web.UI.WebControls.Label lblPleaseWait;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Handlers are attached before base.OnInit, so Page_Load is already in place when Load is
		/// raised.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
