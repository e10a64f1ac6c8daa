/*
 * Shows the first wizard step: the item's instructions, the originator's comments and the list of
 * attached documents. Page_Load subscribes to the file list's events and fills it, and OnPreRender
 * sets the back links, the folder title and the checked-out warning. When IsSubmit is "false", it
 * looks up the workflow member by MemberGUID and shows its Description as the instructions. Any
 * exception while loading stores its message in "ErrorMsg" and sends the wizard to "pnlErrorPage".
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using System.Runtime.CompilerServices;
using SourceCode.SharePoint;
using SourceCode.SharePoint.HelperClasses;
using SourceCode.SharePoint.UserControls;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.ProcessFlow2005.Runtime;

namespace SharePointWorkflowServices.ClientEventPages
{
	public class General : UCBase
	{
		protected Label lblDocuments;
		protected Label lblInstructions;
		protected Label lblInstructionsDescription;
		protected TextBox txtInstructions;
		protected Label lblDocumentsDescription;
		protected Label lblCommentsLog;
		protected LinkButton lnkAttachDocument;
		protected Label lblCommentsLogDescription;
		protected FilesListView FilesListView1;
		protected HtmlAnchor onetidGoBack1;
		protected HtmlAnchor onetidGoBack;
		protected Label lblGoBackTo;
		protected Label lblCheckedOutErrMsg;
		protected Label lnkBack;
		protected Panel pnlOriginatorComments;
		protected Label lblOriginatorComments;
		protected TextBox txtComments;
		protected Label lblDocumentLibraryTitle;

        /// <summary>
        /// Raised with the file list's saved files, through FilesListView1_SaveFiles.
        /// </summary>
        public event SaveAttachedFiles SaveFiles;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (this.Visible && this.Parent.Visible)
			{
				FilesListView1.SaveFiles += new FilesListView.SavedFiles(FilesListView1_SaveFiles);
				FilesListView1.FileCheckedInOrOut += new FilesListView.CheckInOrOutFile(FilesListView1_FileCheckedInOrOut);
				try
				{
					ShowFileList();
				}
				catch(Exception err)
				{
					ucCWFData.myState["ErrorMsg"] = err.Message;
					ucCWFData.ucPage = "pnlErrorPage";
					MoveNextPage();
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.Parent.Visible)
			{
				CheckFileStatus();
				try
				{
					SetLabelsAndValues();
					// IsSubmit must be present, since ToLower is called on it directly; any value
					// other than "false" skips the member lookup and the comments.
					if(ucCWFData.myState["IsSubmit"].ToLower() == "false")
					{
						string GUID = ucCWFData.myState["MemberGUID"];
						Member destMember = ucCWFData.PF.FindMember(GUID);
						// The comments panel is shown only when the originator left non-empty
						// comments.
						if(ucCWFData.myState["OriginatorComments"].Length > 0)
						{
							pnlOriginatorComments.Visible = true;
							txtComments.Text = ucCWFData.myState["OriginatorComments"];
						}
						else
						{
							pnlOriginatorComments.Visible = false;
						}
						ShowFileList();
						txtInstructions.Text = destMember.Description;
					}
				}
				catch(Exception err)
				{
					ucCWFData.myState["ErrorMsg"] = err.Message;
					ucCWFData.ucPage = "pnlErrorPage";
					MoveNextPage();
				}

			}
		}
		/// <summary>
		/// Lists only the attached (selected) files, from the parent folder of the first one; an
		/// empty AttachedFiles makes the indexer throw, which the callers' catch blocks turn into
		/// the error page.
		/// </summary>
		private void ShowFileList()
		{
			SPFile spFile = spWeb.GetFile(AttachedFiles[0].FolderAndFileURL);
			FilesListView1.SiteURL = spServer.Url;
			FilesListView1.MySPWeb = spWeb;
			FilesListView1.MySPList = spList;
			FilesListView1.WebTitle = spWeb.ServerRelativeUrl;
			FilesListView1.FolderURL = spFile.ParentFolder.Url;
			FilesListView1.ShowSelectedFiles = true;
			FilesListView1.ShowUnSelectedFiles = false;
			FilesListView1.ShowAllFiles = false;
			FilesListView1.ShowCheckBox = false;
			FilesListView1.ShowCheckedOutTo = true;
			FilesListView1.ShowCreated = false;
			FilesListView1.ShowCreatedBy = true;
			FilesListView1.ShowFileSize = false;
			FilesListView1.ShowModified = true;
			FilesListView1.ShowModifiedBy = false;
			FilesListView1.ShowContextMenu = true;
			FilesListView1.FilesFromK2 = true;
			FilesListView1.AttachedFiles = AttachedFiles;
			FilesListView1.ShowFiles(FilesListView1.FolderURL, spList.RootFolder.Name);
		}
		private void SetLabelsAndValues()
		{
			onetidGoBack.HRef = GetReturnURL();
			onetidGoBack1.HRef = GetReturnURL();
			lblDocumentLibraryTitle.Text = spFolder.Name;
			lblCheckedOutErrMsg.Text = ConfigWFRM.GetString("ErrorFileCheckedOut", ci);
		}
		private void CheckFileStatus()
		{
			// Shows the warning only; unlike the forwarding step, no button is disabled here.
			if(Common.HasFilesCheckedOut(spWeb, AttachedFiles))
			{
				lblCheckedOutErrMsg.Visible = true;
			}
			else
			{
				lblCheckedOutErrMsg.Visible = false;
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.lnkAttachDocument.Click += new System.EventHandler(this.lnkAttachDocument_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void lnkAttachDocument_Click(object sender, System.EventArgs e)
		{
			// Records "pnlGeneral" as the back page and sets ShowInitial before moving to the
			// add-document step.
			ucCWFData.myState["ShowInitial"] = "true";
			ucCWFData.ucBackPage = "pnlGeneral";
			ucCWFData.ucPage = "pnlAddDocument";
			MoveNextPage();
		}
		
		private void FilesListView1_SaveFiles(FileCollection files)
		{
			SaveFiles(files);
		}
		
		/// <summary>
		/// Does nothing; the checked-out warning is worked out again by CheckFileStatus on each
		/// render.
		/// </summary>
		private void FilesListView1_FileCheckedInOrOut()
		{
		}
		/// <summary>
		/// The signature used for the SaveFiles event: the collection of files that was saved.
		/// </summary>
		public delegate void SaveAttachedFiles(FileCollection Files);		
	}
}
