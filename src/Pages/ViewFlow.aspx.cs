/*
 * Shows the process flow view with only the history-back button visible. When a navigation button
 * is clicked, it transfers back to the page named in myState["BackPage"].
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;

namespace SharePointWorkflowServices.Pages
{
	/// <summary>
	/// Summary description for ViewFlow.
	/// </summary>
	public class ViewFlow : SharePointWorkflowServices.PageBase
	{
		protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
		protected Microsoft.SharePoint.WebControls.Theme Theme1;
		protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
		protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
		protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected SharePointWorkflowServices.UserControls.ProcessUserView ProcessUserView1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
			// Sets ShowViewFlow in the shared state on every load. The view title is copied from
			// the loaded configuration, so wpCWFData.WFConfig must already be set when this runs.
			wpCWFData.myState["ShowViewFlow"] = "true";
			NavButtons1.HideNext = true;
			NavButtons1.HideCancel = true;
			NavButtons1.HideBack = true;
			NavButtons1.HideHistoryBack = false;

			ProcessUserView1.ucCWFData.PF.WFTitle = wpCWFData.WFConfig.Settings.Title;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
				// Every button takes this path. The state and folder URL go into Context.Items
				// because Server.Transfer keeps the same HttpContext, so the target page can read
				// them. Add throws if either key is already present in this request.
				wpCWFData.ucPage = "pnlFileProcessOverview";
				Context.Items.Add("wpCWFData", wpCWFData);
				Context.Items.Add("FolderURL", spFolder.Url);
				Server.Transfer(wpCWFData.myState["BackPage"]);


		}
	}
}
