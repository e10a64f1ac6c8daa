using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SourceCode.SharePoint.UserControls;
using SourceCode.SharePoint;
using SourceCode.SharePoint.HelperClasses;
using SourceCode.SharePointWorkflowServicesWebObject;
using Microsoft.SharePoint;

namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Summary description for AttachedDocuments.
	/// </summary>
	public class AttachedDocuments : ReportUCBase
	{
		protected FilesListView FilesListView1;
		protected System.Web.UI.WebControls.LinkButton lnkBack;
		protected System.Web.UI.WebControls.Label lblProcessNameLabel;
		protected System.Web.UI.WebControls.Label lblProcess;
		protected System.Web.UI.WebControls.Label lblProcessFolioLabel;
		protected System.Web.UI.WebControls.Label lblProcessFolio;
	
		int PID=0;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		// Override the OnPreRender Method to be sure of setting the controls to the correct scheme
		protected override void OnPreRender(EventArgs e)
		{
			// always call the base method in OnPreRender, otherwise you wont hit the other events on the page
			base.OnPreRender(e);
			
			SetupControls();
		
			try
			{
				// Without a process instance id in state, the file list is left unconfigured and
				// shows nothing.
				if(ucCWFData.myState["ProcInstID"] != null)
				{
					// A non-numeric value throws here and goes to the error page.
					PID = int.Parse(ucCWFData.myState["ProcInstID"]);
					GetAttachedFiles();
					FilesListView1.SiteURL = spServer.Url;
					FilesListView1.MySPWeb = spWeb;
					FilesListView1.MySPList = spList;
					// The folder comes from the first attached file, so an empty collection throws
					// here and the catch below shows the error page.
					FilesListView1.FolderURL = this.AttachedFiles[0].Folder;
					FilesListView1.WebTitle = spWeb.ServerRelativeUrl;
					FilesListView1.ListID = spList.ID;
					FilesListView1.ShowSelectedFiles = true;
					FilesListView1.ShowUnSelectedFiles = false;
					FilesListView1.ShowAllFiles = false;
					FilesListView1.ShowCheckBox = false;
					FilesListView1.ShowCheckedOutTo=true;
					FilesListView1.ShowCreated=false;
					FilesListView1.ShowCreatedBy=true;
					FilesListView1.ShowFileSize = false;
					FilesListView1.ShowModified = true;
					FilesListView1.ShowModifiedBy = false;
					FilesListView1.ShowContextMenu=false;
				
					FilesListView1.FilesFromK2 = true;
					FilesListView1.AttachedFiles = this.AttachedFiles;

					FilesListView1.ShowFiles(FilesListView1.FolderURL, spList.RootFolder.Name);
				}
			}
			catch(Exception ex)
			{
				// The back page is this panel, so the error page can return here.
				ucCWFData.myState["ErrorMsg"] = ex.Message;
				ucCWFData.ucBackPage = "pnlAttachedDocuments";
				ucCWFData.ucPage = "pnlErrorPage";
				MoveNextPage();
			}
		}
		
		/// <summary>
		/// Setup the text on controls
		/// </summary>
		private void SetupControls()
		{
			// Add a back label to tell the user where we go back to
			lnkBack.Text = lnkBack.Text + " " + ConfigWFRM.GetString("lblProcessInstances", ci);
		
			// customize the label values
			this.lblProcess.Text += ": ";
			// State values are HTML-encoded because they are rendered as label text.
			this.lblProcessNameLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessName"]);
	
			this.lblProcessFolio.Text += ": ";
			this.lblProcessFolioLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessFolio"]);
		}
		
		//! Fill the local data elements from the pageView
		private void GetAttachedFiles()
		{
			try
			{
				string attachedDocumentsXml = this.ucCWFData.myState["AttachedDocumentsXml"];
				string UpdatedAttachedDocumentsXml = this.ucCWFData.myState["UpdatedAttachedDocsXml"];
				// A non-empty updated list takes precedence over the original attached documents
				// XML. A null value for this key throws here and is wrapped below.
				if(UpdatedAttachedDocumentsXml.Length == 0)
				{
					this.AttachedFiles = SPSHelper.GetFileDetailsFromK2(attachedDocumentsXml, spWeb);
				}
				else
				{
					this.AttachedFiles = SPSHelper.GetFileDetailsFromK2(UpdatedAttachedDocumentsXml, spWeb);
				}
			}
			catch(Exception ex)
			{
				// The original exception stays as the inner exception, but OnPreRender passes only
				// this outer message to the error page.
				throw new Exception("Unable to retrieve the workflow's attached files.", ex);
			}
		}
		private void lnkBack_Click(object sender, System.EventArgs e)
		{
			ucCWFData.ucPage = this.ucCWFData.ucBackPage;
			MoveNextPage();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Handlers are wired before base.OnInit raises the Init event.
			base.OnInit(e);
		}
		
		/// <summary>
		/// This method is required for Designer support. Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.lnkBack.Click += new System.EventHandler(this.lnkBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
