/*
 * Administration page that hosts AdminPanels and applies site and permission checks around it.
 * OnLoad warns and navigates away when the web is not under /sites/, and shows the error panel
 * when PageBaseError holds a message. OnPreRender binds the context site and web, gives the shared
 * state to AdminPanels and redirects users without Admin permission to the request-access page.
 * Page_Load subscribes to the panels' InitPageTitle event, so the active panel sets the header and
 * PageTitle from localized resources.
 */
using System;
using System.Data;
using System.Web;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using System.Data.SqlClient;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Microsoft.SharePoint.Utilities;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// Summary description for SWSAdministration.
	/// </summary>
	public class SWSAdministration : PageBase
	{
		protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
		protected Microsoft.SharePoint.WebControls.Theme Theme1;
		protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;
		protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
		protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
		protected Microsoft.SharePoint.WebControls.ProjectProperty Projectproperty1;
        protected System.Web.UI.WebControls.Label lblConfigWorkflow;
		protected System.Web.UI.WebControls.HyperLink hlDocLib;
		protected Microsoft.SharePoint.WebControls.FormDigest FormDigest1;
		protected System.Web.UI.WebControls.Label lblHeader2;

		protected SharePointWorkflowServices.Admin.AdminPanels AdminPanels1;
		protected System.Web.UI.WebControls.Label lblSWSAdministration;
		#region PropertyPageTitle
		public string PageTitle = "";
		#endregion

		SPSite mySite = null;
		SPWeb myWeb = null;

		protected override void OnLoad(EventArgs e)
		{
            base.OnLoad(e);
			// Only webs whose server-relative URL starts with /sites/ are accepted. Any other web
			// gets a script that shows the localized ErrorMySiteNotSupported alert and navigates
			// to the referrer, or to the web URL when there is no referrer. The URL is
			// script-encoded because it sits inside a quoted string.
			if(!spWeb.ServerRelativeUrl.StartsWith("/sites/"))
			{
				Page.RegisterClientScriptBlock("",@"<script language=javascript>alert('" + ConfigWFRM.GetString("ErrorMySiteNotSupported",ci) + "');window.navigate('" + SPEncode.ScriptEncode(Request.UrlReferrer != null ? Request.UrlReferrer.PathAndQuery : spWeb.Url) + "');</script>");
			}
			// A non-empty PageBaseError is copied to ErrorMsg and the error panel is shown, with
			// the back target set to pnlFileProcessOverview on WorkflowReport.aspx.
			if(wpCWFData.myState["PageBaseError"] != null && wpCWFData.myState["PageBaseError"].Length > 0)
			{
				wpCWFData.myState["ErrorMsg"] = wpCWFData.myState["PageBaseError"];
				wpCWFData.myState["BackPage"] = "WorkflowReport.aspx";
				wpCWFData.ucBackPage = "pnlFileProcessOverview";
				AdminPanels1.ucCWFData = wpCWFData;
				AdminPanels1.SetActivePanel("pnlErrorPage");
			}
		}
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			try
			{
				// From here on, the context site and web replace spServer and spWeb for the rest
				// of the request.
				mySite = Microsoft.SharePoint.WebControls.SPControl.GetContextSite(Context);
				myWeb = Microsoft.SharePoint.WebControls.SPControl.GetContextWeb(Context);

				spServer = mySite;
				spWeb = myWeb;

				AdminPanels1.ucCWFData = wpCWFData;
				if(!HasPermission(SecurityHelper.PermissionTypes.Admin))
				{
					string tempurl = spWeb.Url;
					// A trailing slash is added when missing, so a web URL ending in /sites/a
					// leads to /sites/a/_layouts/1033/reqacc.aspx?type=web.
					if (!tempurl.EndsWith("/"))
						tempurl += "/";
                    Response.Redirect(tempurl + "_layouts/1033/reqacc.aspx?type=web");
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
				// Response.Redirect ends the response by throwing ThreadAbortException. The
				// exception is rethrown so the catch below doesn't turn the redirect into the
				// error panel.
				throw;
			}
			catch(Exception ex)
			{
				// Any other failure shows the error panel with a localized message, plus the
				// exception message and stack trace as details.
				wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnableToOpenAdminPage", ci);
				wpCWFData.myState["DetailedErrorMsg"] = ex.Message + System.Environment.NewLine + System.Environment.NewLine + ex.StackTrace;
				AdminPanels1.SetActivePanel("pnlErrorPage");
			}
		}
		
		/// <summary>
		/// Page Load!
		/// </summary>
		#region Page Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			AdminPanels1.InitPageTitle +=new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerInitPageTitle(AdminPanels1_InitPageTitle);
		#endregion
		}

		private void AdminPanels1_InitPageTitle(string PageTitle)
		{
			// The header label and PageTitle both take the resource the panel names. When that
			// lookup gives null or empty, only PageTitle falls back to lblSWSAdministration;
			// lblHeader2 keeps the empty text.
			lblHeader2.Text = ConfigWFRM.GetString(PageTitle, ci); 
			this.PageTitle  = ConfigWFRM.GetString(PageTitle, ci); 
			if(this.PageTitle == null || this.PageTitle.Length <= 0)
			{
				this.PageTitle = ConfigWFRM.GetString("lblSWSAdministration", ci);
			}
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
