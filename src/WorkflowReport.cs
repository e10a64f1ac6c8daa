/*
 * Serves a SharePoint page that shows workflow reports for the current document library folder
 * through an embedded reports panel. On load it checks the user's view permissions. Without them
 * it redirects to an access-request page; otherwise it loads the processes attached to the folder
 * and hands them to the panel, along with the SharePoint context objects from the base page. The
 * process list is also kept in view state as serialized text, so the property can rebuild it on
 * postback. Failures from the base page or from loading switch the panel to its error view.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls; 
using System.Xml.Serialization;
using SourceCode.SharePoint;
using SharePointWorkflowServices.Reports;
using SourceCode.SharePointWorkflowServicesWebObject;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;

namespace SharePointWorkflowServices 
{
	public class WorkflowReport : PageBase
	{
		#region "Controls"
		protected System.Web.UI.WebControls.Label lblReportViewPageTitle;
		protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
		protected Microsoft.SharePoint.WebControls.Theme Theme1;
		protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;
		protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
		protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
		protected Microsoft.SharePoint.WebControls.ProjectProperty Projectproperty1;
		protected Microsoft.SharePoint.WebControls.ViewSearchForm L_SearchView;
		protected Microsoft.SharePoint.WebControls.FormDigest FormDigest1;
		protected SharePointWorkflowServices.Reports.FileReportsPanel FileReportsPanel1;
		protected System.Web.UI.WebControls.HyperLink hlSubFolders;
		protected System.Web.UI.WebControls.HyperLink hlLink;
		#endregion
		
		#region "Variables"
		public string PageTitle = "";
		private SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection _processes;
		/// <summary>
		/// The setter serializes the collection into view state. The getter rebuilds the collection
		/// from view state when it is present. If the result is null or empty, the getter queries
		/// the list again, so a folder with no attached processes is re-queried on every read.
		/// </summary>
		public SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection Processes
		{
			set
			{
				_processes = value;
				this.ViewState["Processes"] = Common.SerializeData(_processes, _processes.GetType());
			}
			get
			{
				if (this.ViewState["Processes"] != null) 
				{
					string strTmpProcesses = this.ViewState["Processes"].ToString();
					_processes = (SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection) Common.DeSerializeData(_processes, strTmpProcesses, typeof(SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection));

				}

				if (_processes == null || _processes.Count == 0) 
				{
					_processes = GetProcessesAttachedToDocLib();
				}

				return _processes;
			}

		}

		#endregion

		#region "Page"
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			// The base page records its own failure under this key. When that text is non-empty,
			// the panel shows it in its error view, and back navigation returns to the file
			// process overview panel.
			if ((wpCWFData.myState["PageBaseError"] != null) && (wpCWFData.myState["PageBaseError"].Length > 0))
			{
				wpCWFData.myState["ErrorMsg"] = wpCWFData.myState["PageBaseError"];
				wpCWFData.myState["BackPage"] = "WorkflowReport.aspx";
				wpCWFData.ucBackPage = "pnlFileProcessOverview";
				FileReportsPanel1.ucCWFData = this.wpCWFData;
				FileReportsPanel1.setActivePanel("pnlErrorPage");
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// The header links are filled here, after load handling, from the base page's list and
			// folder.
			SetupControls();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{

			// These handlers are attached on every request, postbacks included, because event
			// subscriptions are not kept between requests.
			FileReportsPanel1.SaveState += new UCBase.EventHandlerSaveState(FileReportsPanel1_SaveState);
			FileReportsPanel1.InitPageTitle += new UCBase.EventHandlerInitPageTitle(FileReportsPanel1_InitPageTitle);

			try
			{
				if (!CanAccessPage())
				{
					this.Response.Redirect("/_layouts/1033/reqacc.aspx?type=list&name=" + Microsoft.SharePoint.Utilities.SPEncode.HtmlEncode(spList.ID.ToString()));
				}
				else
				{
					// Assigning through the property writes the freshly queried collection into
					// view state. Reading the property on the next line then deserializes it back
					// for the panel.
					Processes = GetProcessesAttachedToDocLib();
					FileReportsPanel1.Processes = Processes;
					FileReportsPanel1.ucCWFData = this.wpCWFData;
					FileReportsPanel1.spServer = this.spServer;
					FileReportsPanel1.spWeb = this.spWeb;
					FileReportsPanel1.spList = this.spList;
					FileReportsPanel1.spFolder = this.spFolder;
					FileReportsPanel1.permissionsList = PermissionList;
					FileReportsPanel1.SelectedFile = this.SelectedFile;
					FileReportsPanel1.AttachedFiles = AttachedFiles;
					FileReportsPanel1.ConfigWFRM = this.ConfigWFRM;
					FileReportsPanel1.ci = this.ci;
				}
			}
			catch (Exception oErr)
			{
				// Any failure while setting up the panel shows the localized ErrorWorkflowReport
				// text in the panel's error view, with the exception message as detail.
				wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString ("ErrorWorkflowReport",ci);				
				wpCWFData.myState["DetailedErrorMsg"] = oErr.Message;
				wpCWFData.myState["BackPage"] = "WorkflowReport.aspx";
				wpCWFData.ucBackPage = "pnlFileProcessOverview";
				FileReportsPanel1.ucCWFData = this.wpCWFData;
				FileReportsPanel1.setActivePanel("pnlErrorPage");
			}

		}

		private void SetupControls()
		{
			hlLink.Text = spList.Title + ": ";
			hlLink.NavigateUrl = spList.DefaultViewUrl;

			// The subfolder link appears only when the folder URL contains a slash. For example, a
			// folder URL "Docs/Contracts" shows it, while "Docs" does not.
			if (spFolder.Url.IndexOf('/') > -1)
			{
				hlSubFolders.Text = GetSubFoldersOnly();
				hlSubFolders.NavigateUrl = GetReturnURL();
			}
		}

		#endregion

		#region "Functions"
		/// <summary>
		/// Scans every item of a fixed-name list in the current web and keeps those whose Title
		/// equals the current folder URL exactly. Each match becomes one Process built from the
		/// ProcessName and K2ServerName columns. The catch rethrows unchanged, so failures such as
		/// a missing list or column reach the caller.
		/// </summary>
		protected SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection GetProcessesAttachedToDocLib()
		{
			SPList l;

			try
			{
				l = spWeb.Lists["K2.net Integration"];
				SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection piList = new SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection();

				foreach (SPListItem myItem in l.Items)
				{
					if(myItem["Title"].ToString() == spFolder.Url) 
					{
						SourceCode.SharePointWorkflowServicesWebObject.Process p = new SourceCode.SharePointWorkflowServicesWebObject.Process();

						p.Name = myItem["ProcessName"].ToString();
						p.K2ServerName = myItem["K2ServerName"].ToString();
						// ShowStart and ShowInProcess are parsed only when the column has a value
						// and otherwise keep the Process defaults. Text other than a boolean word
						// makes Convert.ToBoolean throw.
						if (myItem["ShowStart"] != null)
						{
							p.ShowStart = System.Convert.ToBoolean(myItem["ShowStart"].ToString());
						}
						if (myItem["ShowInProcess"] != null)
						{
							p.ShowInProcess = System.Convert.ToBoolean(myItem["ShowInProcess"].ToString());
						}
					
						piList.Add(p);
					}
				}

				return piList;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Returns true when the permission array holds View or ViewParticipate at least once.
		/// Other values are ignored, and an empty array gives false.
		/// </summary>
		private bool CanAccessPage()
		{
			Array permList = this.PermissionList;
			bool hasViewPerm = false;
			bool hasViewParticipantPerm = false;
			foreach (SecurityHelper.PermissionTypes userPermission in permList)
			{
				switch (userPermission)
				{
					case SecurityHelper.PermissionTypes.View:
						hasViewPerm = true;
						break;
					case SecurityHelper.PermissionTypes.ViewParticipate:
						hasViewParticipantPerm = true;
						break;
					default:
						break;
				}
			}
			if (hasViewPerm || hasViewParticipantPerm)
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		#endregion

		#region "Event Handlers"
		private void FileReportsPanel1_SaveState(CWFData data)
		{

		}
		/// <summary>
		/// Treats the name raised by the panel as a resource key and shows the localized text in
		/// the title label. It also appends that text to PageTitle, so each raise within one
		/// request adds another copy.
		/// </summary>
		private void FileReportsPanel1_InitPageTitle(string PageTitle)
		{
			lblReportViewPageTitle.Text = ConfigWFRM.GetString(PageTitle, ci);
			this.PageTitle += lblReportViewPageTitle.Text ;
		}

		#endregion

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
	}
}
