/*
 * Shows the process flow of the workflow being set up and lets the user publish it, go back or
 * cancel. OnPreRender reads the shared CWFData object from Context.Items and rebuilds its
 * ProcessFlow unless the back page is a workflow report. The Back, Cancel and error paths write
 * flags into myState, call AddContextItems and then Server.Transfer to the page in
 * myState["BackPage"]. Server.Transfer runs in the same HttpContext, so that page receives the
 * same state. Publishing goes through Common.PublishWorkflow and, on success, redirects to the
 * configuration page for the list and folder.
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


using System.Xml.Xsl;

using Microsoft.SharePoint;
using System.Diagnostics;
using Microsoft.SharePoint.Utilities;

using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Pages
{
	/// <summary>
	/// Summary description for ViewFlowPage.
	/// </summary>
	public class ViewFlowPage : PageBase
	{
		// page properties
		public string PageTitle = "";
		/// <summary>
		/// Renders the flow and raises ThrowError, which ProcessUserView1_ThrowError handles; it
		/// receives its SharePoint context in Page_Load.
		/// </summary>
		protected SharePointWorkflowServices.UserControls.ProcessUserView ProcessUserView1;

		protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
		protected Microsoft.SharePoint.WebControls.Theme Theme1;
		protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
		protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
		protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;

		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.Button btnBack;
		protected System.Web.UI.HtmlControls.HtmlGenericControl CancelSpace;
		protected System.Web.UI.WebControls.Button btnPublish;
		#region page load
		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// The handler is attached on every request, postbacks included, so errors the
				// control raises on any load reach the error panel.
				ProcessUserView1.ThrowError += new SharePointWorkflowServices.UserControls.ProcessUserView.ErrorThrown(ProcessUserView1_ThrowError);
				// With no "IsPostBack" entry in ViewState, the control gets the server, web, list
				// and folder, and ShowViewFlow becomes "true"; otherwise ShowViewFlow is "false".
				if(ViewState["IsPostBack"] == null)
				{
					ProcessUserView1.spServer = spServer;
					ProcessUserView1.spWeb = spWeb;
					ProcessUserView1.spList = spList;
					ProcessUserView1.spFolder = spFolder;
					wpCWFData.myState["ShowViewFlow"] = "true";
				}
				else
				{
					wpCWFData.myState["ShowViewFlow"] = "false";
				}
			}
			catch(Exception ex)
			{
				// Any setup failure sends the user to pnlErrorPage on the back page, with
				// FromViewFlow and FirstLoad set to "true" and the state put into Context before
				// the transfer.
				wpCWFData.myState["ErrorMsg"] = ex.Message;
				wpCWFData.ucPage = "pnlErrorPage";
				wpCWFData.myState["FromViewFlow"] = "true";
				wpCWFData.myState["FirstLoad"] = "true";
				AddContextItems(wpCWFData);
				Server.Transfer(wpCWFData.myState["BackPage"]);
			}
		}	
		#endregion
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Replaces wpCWFData with the object kept in Context.Items under "wpCWFData"; every
			// step below reads it.
			wpCWFData = (CWFData)Context.Items["wpCWFData"];
			// For a back page such as "WorkflowReport.aspx", IndexOf returns 0, so the existing PF
			// is kept; any other back page gets a fresh ProcessFlow from the configured
			// ProcessUserViewXML.
			if(wpCWFData.myState["BackPage"].IndexOf("WorkflowReport") == -1 && wpCWFData != null)
			{
				wpCWFData.PF = new ProcessFlow(wpCWFData.WFConfig.ProcessUserViewXML,false);
			}
			SetupControls();

			InitObjects();
		}
		/// <summary>
		/// Hide button if the back page is a report.
		/// </summary>
		private void SetupControls()
		{
			// When the back page name contains WorkflowReport, Publish and Cancel are hidden,
			// which leaves only Back.
			if(wpCWFData.myState["BackPage"].IndexOf("WorkflowReport") > -1)
			{
				btnPublish.Visible = false;
				btnCancel.Visible = false;
			}

			//Preventing double postbacks...
			System.Text.StringBuilder _sb = new System.Text.StringBuilder();
			// Builds the Publish click script. It runs client validation when present and stops on
			// failure, then disables Back, Cancel and Publish itself and shows the localized
			// LabelPublishing text, so publishing can't be started twice.
			_sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			_sb.Append("if (Page_ClientValidate() == false) { return false; }} ");
			// Refers to the buttons by the form field names btnBack and btnCancel, so they must
			// render under those names.
			_sb.Append("document.forms[0].btnBack.disabled = true;");
			_sb.Append("document.forms[0].btnCancel.disabled = true;");
			_sb.Append("this.value = '" + ConfigWFRM.GetString("LabelPublishing",ci) + "';");
			_sb.Append("this.disabled = true;");
			// The postback is fired explicitly through GetPostBackEventReference, because a
			// disabled button is not submitted with the form; this keeps btnPublish_Click raised.
			_sb.Append(Page.GetPostBackEventReference(btnPublish));
			_sb.Append(";");
			btnPublish.Attributes.Add("onclick",_sb.ToString());
			PageTitle = ConfigWFRM.GetString("LabelViewFlow",ci);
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
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Publishing
		/// <summary>
		/// Start the workflow
		/// </summary>
        private bool StartWorkflow()
        {

            // Returns true once Common.PublishWorkflow completes. On any exception it stores the
            // localized ErrorPublishingWorkflow message and the details, then transfers to
            // ConfigureWorkflow.aspx.
            try
            {

                Common.PublishWorkflow(wpCWFData);
                return true;

            }
            catch (Exception ex)
            {
                wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorPublishingWorkflow", ci);
                // With an inner exception, the detail holds the outer message, the inner message
                // and the stack trace, separated by blank lines; otherwise it holds only the outer
                // message.
                if (ex.InnerException != null)
                {
                    wpCWFData.myState["DetailedErrorMsg"] = ex.Message + System.Environment.NewLine + System.Environment.NewLine + ex.InnerException.Message + System.Environment.NewLine + System.Environment.NewLine + ex.StackTrace;
                }
                else
                {
                    wpCWFData.myState["DetailedErrorMsg"] = ex.Message;
                }
                AddContextItems(wpCWFData);

                Server.Transfer(@"ConfigureWorkflow.aspx");
                return false;
            }
        }

		#endregion

		#region Event Handlers
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			//back to the use activities
            wpCWFData.ucPage = wpCWFData.ucBackPage;
            wpCWFData.myState["FromViewFlow"] = "true";
            wpCWFData.myState["FirstLoad"] = "true";
            wpCWFData.myState["LoadData"] = "true";
            AddContextItems(wpCWFData);

            Server.Transfer(wpCWFData.myState["BackPage"]);


		}

		private void btnPublish_Click(object sender, System.EventArgs e)
		{

			// Redirects only after a successful publish; on failure StartWorkflow has already
			// transferred to ConfigureWorkflow.aspx.
			if(StartWorkflow())
			{
                // The list ID is written as an upper-case GUID in braces, and the folder comes
                // from SPFolderURL in the state.
                Response.Redirect(spWeb.Url + @"/_layouts/K2V3/SWS/ConfigureWorkflow.aspx?List={" + spList.ID.ToString().ToUpper() + "}&Folder=" + wpCWFData.myState["SPFolderURL"]);
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel always targets pnlWorkflowSettings on the back page instead of ucBackPage.
			wpCWFData.ucPage = "pnlWorkflowSettings";
			wpCWFData.myState["FromViewFlow"] = "true";
			wpCWFData.myState["FirstLoad"] = "true";
			AddContextItems(wpCWFData);
			Server.Transfer(wpCWFData.myState["BackPage"]);
		}
		/// <summary>
		/// Does the same error-panel transfer as the catch in Page_Load, but with the message the
		/// control supplied.
		/// </summary>
		private void ProcessUserView1_ThrowError(string errorMsg)
		{
			wpCWFData.myState["ErrorMsg"] = errorMsg;
			wpCWFData.ucPage = "pnlErrorPage";
			wpCWFData.myState["FromViewFlow"] = "true";
			wpCWFData.myState["FirstLoad"] = "true";
			AddContextItems(wpCWFData);
			Server.Transfer(wpCWFData.myState["BackPage"]);
		}
		#endregion Event Handlers
	}

}
