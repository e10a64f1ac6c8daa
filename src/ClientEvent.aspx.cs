/*
 * Opens a workflow work item, or a new submission, and hosts the ClientPanels1 user control, which
 * shows one named panel at a time. On the first request that carries an SN query value,
 * InitConfigObject opens the worklist item over a K2ROM connection, locks and loads the process
 * flow object through the DBServices web service, copies the item's data fields into
 * wpCWFData.myState and writes the changed flow back. OnLoad then resolves the SharePoint list and
 * the attached files and hands state to ClientPanels1. OnPreRender checks that the selected file
 * still exists and sets up navigation, while the panels return state through the SaveState and
 * SaveFiles events. A failure at any stage switches ClientPanels1 to "pnlErrorPage", with messages
 * stored in myState.
 */
using System;

using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.ProcessFlow2005.WebService;

using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;

using System.Data;
using SourceCode.SharePoint.HelperClasses;
using System.Xml;
using Microsoft.SharePoint;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// Summary description for ClientEvent.
	/// </summary>
	public class ClientEvent : SourceCode.SharePointWorkflowServicesWebObject.PageBase
	{
		/// <summary>
		/// Set by ClientPanels1_InitPageTitle, which ignores its argument and picks the submit or
		/// action label from the current state.
		/// </summary>
		public string PageTitle = "ClientEvent";
		protected System.Web.UI.HtmlControls.HtmlAnchor onetidListEdit0;

		protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
		protected Microsoft.SharePoint.WebControls.Theme Theme1;
		protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl2;
		protected System.Web.UI.WebControls.Label Actions;
		protected System.Web.UI.WebControls.LinkButton lbForward;
		protected System.Web.UI.WebControls.LinkButton lbViewProcessFlow;
        protected System.Web.UI.WebControls.LinkButton lblApproveReject;
		protected SharePointWorkflowServices.ClientEventPages.ClientPanels ClientPanels1;
		protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
		protected System.Web.UI.WebControls.LinkButton lnkActionItem;
		protected System.Web.UI.WebControls.LinkButton lnkForward;
		protected System.Web.UI.WebControls.LinkButton lnkViewProcessFlow;
		protected System.Web.UI.HtmlControls.HtmlTableRow trActionItem;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdActionItem;
		protected System.Web.UI.HtmlControls.HtmlTableRow trForward;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdForward;
		protected System.Web.UI.HtmlControls.HtmlTableRow trViewProcessFlow;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdViewProcessFlow;
		protected System.Web.UI.WebControls.HyperLink hlSubFolders;
        protected Microsoft.SharePoint.WebControls.FormDigest FormDigest1;
        protected Microsoft.SharePoint.WebControls.ProjectProperty Projectproperty1;
        protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
        protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;
        protected Microsoft.SharePoint.WebControls.FormDigest FormDigest2;

		#region Controller Methods

		protected override void OnLoad(System.EventArgs e)
		{
		    // The base page runs first, so any PageBaseError it has recorded in myState is seen
		    // below and stops the rest of loading.
		    base.OnLoad (e);
		    if (wpCWFData.myState["PageBaseError"] != null && wpCWFData.myState["PageBaseError"].Length > 0)
		    {
		        //show a custom error, not an exception 
		        wpCWFData.myState["ErrorMsg"] = wpCWFData.myState["PageBaseError"];
		        wpCWFData.myState["DetailedErrorMsg"] = wpCWFData.myState["PageBaseDetailedErrMsg"];
		        // BackPage points at this page so the error panel can return here.
		        wpCWFData.myState["BackPage"] = "ClientEvent.aspx";
		        ClientPanels1.ucCWFData = wpCWFData;
		        ClientPanels1.SetActivePanel("pnlErrorPage");
		        return;
		    }

		    try
		    {
		        // With no "Process" query value an existing work item is opened in action mode;
		        // otherwise a new submission starts, and the K2 and file lookups are skipped.
		        if (Request.QueryString["Process"] == null)
		        {
		            // The ViewState flag marks the first request of this page. Only then are the
		            // starting panel and ReturnURL (referrer path and query, or empty) set, so
		            // postbacks keep the panel the user chose.
		            if (ViewState["IsPostBack"] == null)
		            {
		                wpCWFData.ucPage = "pnlGeneral";
		                if (Request.UrlReferrer == null)
		                {
		                    wpCWFData.myState["ReturnURL"] = "";
		                }
		                else
		                {
		                    wpCWFData.myState["ReturnURL"] = Request.UrlReferrer.PathAndQuery;
		                }

		                ViewState["IsPostBack"] = true;
		            }
		            // IsSubmit is set on every request; the catch below, OnPreRender and the title
		            // handler all read it.
		            wpCWFData.myState["IsSubmit"] = "false";
		            // A false result means InitConfigObject has already shown the error panel.
		            if (!InitConfigObject())
		            {
		                return;
		            }

		            #region moss

		            // Files are resolved only while AttachedFiles is null; later requests keep the
		            // collection that SaveFiles supplies. SetSPList runs first so the list comes
		            // from the attached documents XML. The first file becomes SelectedFile, and an
		            // ID of -1 raises the file-not-found error.
		            if (AttachedFiles == null)
		            {
		                SetSPList();
						this.AttachedFiles = Common.GetFileDetailsFromK2(this.wpCWFData.myState["AttachedDocumentsXml"], this.spWeb);
		                SelectedFile = AttachedFiles[0];
		                if (SelectedFile.ID == -1)
		                {
		                    throw (new Exception(ConfigWFRM.GetString("ErrorFileNotFoundForWorkItem", ci)));
		                }
		                PassObjects(ClientPanels1); 
		            }

		            #endregion moss
		        }
		        else
		        {
		            if (ViewState["IsPostBack"] == null)
		            {
		                wpCWFData.ucPage = "pnlSubmitItem";
		                ViewState["IsPostBack"] = true;
		            }
		            wpCWFData.myState["IsSubmit"] = "true";
		            wpCWFData.myState["EditMode"] = "";
		            wpCWFData.myState["IAmRoot"] = "true";
		        }
		        // Both branches end here, handing the current files and state to the panel control
		        // and activating the panel named in ucPage.
		        ClientPanels1.AttachedFiles = this.AttachedFiles;
		        ClientPanels1.ucCWFData = wpCWFData;
		        ClientPanels1.SetActivePanel(wpCWFData.ucPage);
		    }
		    catch (Exception ex)
		    {
		        // The summary depends on the mode recorded before the failure, and the detail
		        // keeps the message plus the stack trace.
		        if (wpCWFData.myState["IsSubmit"] == "true")
		        { wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnableToOpenStartItem", ci); }
		        else
		        { wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnableToOpenWorkItem", ci); }
		        wpCWFData.myState["DetailedErrorMsg"] = ex.Message + System.Environment.NewLine + System.Environment.NewLine + ex.StackTrace;
		        ClientPanels1.SetActivePanel("pnlErrorPage");
		    }
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Delegates are not kept between requests, so the panel events are subscribed again on
			// every load.
			ClientPanels1.InitPageTitle += new UCBase.EventHandlerInitPageTitle(ClientPanels1_InitPageTitle);
			ClientPanels1.SaveState += new UCBase.EventHandlerSaveState(ClientPanels1_SaveState);
			ClientPanels1.SaveFiles += new ClientEventPages.ClientPanels.SavedFiles(ClientPanels1_SaveFiles);
			ClientPanels1.ErrorInSWS += new ClientEventPages.ClientPanels.SWSError(ClientPanels1_ErrorInSWS);
		}
		

		#endregion Controller Methods
		#region PageSetup
		//Set up controls here once everything has been inited
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			try
			{
                // When the file is missing, CheckFileExists has already shown the error panel, and
                // the controls are left unset.
                if (!CheckFileExists())
                {
                    return;
                }
                
                SetupControls();
				// Submit mode shows only the submit label. Action mode appends the workflow title
				// and shows the General, Action and Forward rows.
				if (wpCWFData.myState["IsSubmit"] == "true")
				{
					lblType.Text = ": " + ConfigWFRM.GetString("LabelSubmitItem", ci);
				}
				else
				{
					lblType.Text = ": " + ConfigWFRM.GetString("LabelActionItem", ci);
					lblType.Text += " - " + wpCWFData.WFConfig.Settings.Title;
					trGeneralItem.Visible = true;
					trActionItem.Visible = true;
					trForward.Visible = true;
				}

				// The view-flow link is disabled with an explanatory tooltip unless PermissionList
				// contains View.
				if (!CanAccessViewflow())
				{
					this.lnkViewProcessFlow.Enabled = false;
					this.lnkViewProcessFlow.ToolTip = ConfigWFRM.GetString("ErrorViewNotAllowed", ci);
				}
			}
			catch (Exception ex)
			{
				// Unlike the catch in OnLoad, the summary is cleared here and the detail holds
				// only the exception message.
				wpCWFData.myState["ErrorMsg"] = "";
				wpCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ClientPanels1.SetActivePanel("pnlErrorPage");
			} 
		}
		/// <summary>
		/// The header link goes to the list's default view.
		/// </summary>
		private void SetupControls()
		{
			hlMainListName.Text = spList.Title;
			hlMainListName.NavigateUrl = spList.DefaultViewUrl;
			if ( SelectedFile != null )
			{
				// Example: SiteUrl "sites/a" and FolderAndFileURL "Docs/x.doc" give
				// "sites/a/Docs/x.doc", which then becomes "/sites/a/Docs/x.doc".
				hSelectedFile.Value = SelectedFile.SiteUrl + "/" + SelectedFile.FolderAndFileURL;
				if (!hSelectedFile.Value.StartsWith("/"))
				{
					hSelectedFile.Value = "/" + hSelectedFile.Value;
				}
			}
		
			// The subfolder link appears only when the current folder's name differs from the list
			// root folder's name.
			if (spFolder.Name != spList.RootFolder.Name)
			{
				this.hlSubFolders.Text = this.GetSubFoldersOnly();
				this.hlSubFolders.NavigateUrl= this.GetReturnURL();
			}
			
		}
		
		#endregion PageSetup

		#region Private Helpers
		/// <summary>
		/// The K2 and process flow work runs once, guarded by FirstRun. Later calls only refresh
		/// the labels, ListName and the panel's spList. It returns false after showing the error
		/// panel.
		/// </summary>
		private bool InitConfigObject()
		{
			if (wpCWFData.myState["FirstRun"] == null)
			{
				wpCWFData.myState["FirstRun"] = "false";
				if (Request.UrlReferrer != null)
				{
					wpCWFData.myState["refferer"] = Request.UrlReferrer.AbsolutePath;
				}
				else
				{
					wpCWFData.myState["refferer"] = "";
				}

				// SN identifies the worklist item to open, and nothing can load without it.
				string SN = Request.QueryString["SN"];

				//sn is required to continue
				if( SN == null || SN == "" )
				{
					ClientPanels1.ucCWFData = wpCWFData;
					ClientPanels1.ErrorMsg = ConfigWFRM.GetString("ErrorNoSerialSupplied", ci);
					ClientPanels1.SetActivePanel("pnlErrorPage");
					return false;
				}

				//Get the config object for the workitem
				k2Cnn = null;
				SourceCode.ProcessFlow2005.WebService.DBServices svc = null;
				string procInstFieldLock = "";
                
				try
				{
					//Get our process instance
					k2Cnn = new SourceCode.K2ROM.Connection();
					// Order matters: open the item, build the configuration from its
					// "Configuration" XML field, then lock the flow object by MainProcessId. The
					// returned lock token is needed for the later update or unlock.
					k2Cnn.Open(Common.GetK2Server);
					SourceCode.K2ROM.WorklistItem wli;
					wli = k2Cnn.OpenWorklistItem(SN,"ASP");
					wpCWFData.WFConfig = SourceCode.SharePointWorkflowServices2005.ConfigObject.Config.createObject(
						wli.ProcessInstance.XmlFields["Configuration"].Value);

					//Setup the WebService for kprocessflow
					svc = new DBServices();
					svc.Url = Common.GetDBServicesURL;
					svc.Credentials = System.Net.CredentialCache.DefaultCredentials;
					procInstFieldLock = svc.LockProcessFlowObject((int)wli.ProcessInstance.DataFields["MainProcessId"].Value);
            
					//Get our process instance, I know I said I'd use the k2_procinst_field_lock but there is a sync event 
					//that happens, so KPF needs to take it out instead
					wpCWFData.PF = ProcessFlow.CreateObject(svc.GetProcessFlowObject((int)wli.ProcessInstance.DataFields["MainProcessId"].Value));
					// Completion is recalculated on the loaded flow before the target and member
					// are looked up in it.
					wpCWFData.PF.RecalculateCompleted();
					wpCWFData.myState["TargetGUID"] = (string)wli.ProcessInstance.DataFields["Target"].Value;
					wpCWFData.myState["MemberGUID"] = (string)wli.ActivityInstanceDestination.DataFields["Member"].Value;
					wpCWFData.myState["OriginatorComments"] = wli.ProcessInstance.DataFields["K2Comments"].Value.ToString() ;

					//Find the target (group) and member (user or group within group)
					string targetGUID = (string)wli.ProcessInstance.DataFields["Target"].Value;
					string memberGUID = (string)wli.ActivityInstanceDestination.DataFields["Member"].Value;
					SourceCode.ProcessFlow2005.Runtime.Target target = wpCWFData.PF.FindTarget(targetGUID);
					SourceCode.ProcessFlow2005.Runtime.Member member = wpCWFData.PF.FindMember(memberGUID);

					//Check if authorized
					wpCWFData.myState["IsAuthorized"] = target.HiddenProperties["ActionOnBehalf"];

					//Check if target is group and mark all other members as disabled 
					if (target.Type == Types.Group)
					{
						// For a group target, every other member is disabled and only the current
						// member stays enabled. This change is part of what
						// UpdateProcessFlowObject1 writes back.
						UpdateCurrentTargetGroup(wpCWFData.PF,target,member);
					}

					// The comparison ignores case by lowering both the current user name and the
					// K2Originator field.
					if (this.Context.User.Identity.Name.ToLower() == wli.ProcessInstance.DataFields["K2Originator"].Value.ToString().ToLower() )
					{
						wpCWFData.myState["IsOriginator"] = "true";
					}
					else
					{
						wpCWFData.myState["IsOriginator"] = "false";
					}

					wpCWFData.myState["Originator"] = wli.ProcessInstance.DataFields["K2Originator"].Value.ToString();
					wpCWFData.myState["EditMode"] = wli.ProcessInstance.DataFields["ForwardFor"].Value.ToString();
					wpCWFData.myState["IAmRoot"] = wli.ProcessInstance.DataFields["IAmRoot"].Value.ToString();

					//Update the resource list
					Common.ResolveDestObject(k2Cnn.User.FQN);

					//Update the process flow object in an asynchronous thread
					svc.UpdateProcessFlowObject1(procInstFieldLock,wpCWFData.PF.GetSerializedXML(),true);

					// In a parallel stage, the attached documents XML is copied from the main
					// process instance onto this item and saved with Update before it is read
					// below. A separate anonymous connection is used and always closed.
					if (wli.ProcessInstance.DataFields["StageType"].Value.ToString() == "Parallel")
					{
						//after sync event the file might have been updated while this one was blocked, in the previous stage, so we need to refresh it'as attached document xml 
						//stored on the workitem object.
						SourceCode.K2ROM.Connection tempConn = new SourceCode.K2ROM.Connection();
						try
						{
							tempConn.Open(Common.GetK2Server, "[;];Anonymous=true");
							SourceCode.K2ROM.ProcessInstance procInst = tempConn.OpenProcessInstance(int.Parse(wli.ProcessInstance.DataFields["MainProcessId"].Value.ToString()));            
							wli.ProcessInstance.XmlFields["AttachedDocuments"].Value = procInst.XmlFields["AttachedDocuments"].Value;
							wli.Update();
						}
						catch (Exception ex)
						{
							// Rethrowing sends the failure to the outer catch, which releases the
							// lock and shows the error panel.
							throw (new Exception(ex.Message, ex.InnerException));
						}
						finally
						{
							tempConn.Close();
						}
					}
               
					wpCWFData.myState["AttachedDocumentsXml"] = wli.ProcessInstance.XmlFields["AttachedDocuments"].Value;
					wpCWFData.myState["EventDetailXml"] = wli.ProcessInstance.XmlFields["EventDetail"].Value;
				}
				catch (Exception ex)
				{
					string errMsg = ex.Message;
					// The lock is released only if the service object was created. A "Worklist
					// item not found" message is swapped for localized text in the panel, while
					// DetailedErrorMsg keeps the raw message.
					if (svc != null) svc.UnlockProcessFlowObject(procInstFieldLock);
					if (ex.Message.IndexOf("Worklist item not found") > -1)
					{ 
						errMsg = ConfigWFRM.GetString("ErrorWorklistItemNotFound", ci); 
					}
					wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnableToOpenWorkItem", ci);
					wpCWFData.myState["DetailedErrorMsg"] = ex.Message;
					wpCWFData.ucBackPage = "pnlGeneral";
					ClientPanels1.ucCWFData = wpCWFData;
					ClientPanels1.ErrorMsg = errMsg;  
					ClientPanels1.SetActivePanel("pnlErrorPage");
					return false;
				}
				finally
				{
					// The connection is closed on both the success and failure paths.
					if (k2Cnn != null) { k2Cnn.Close(); }
				}
			}
			// Runs on every call, including later requests: labels, ListName from the configured
			// document library, and spList for the panels.
			SourceCode.SharePointWorkflowServicesWebObject.UICommon.setLabelValues(Page, ConfigWFRM, ci);
			ListName = wpCWFData.WFConfig.SourceDocumentLibrary.SPSDocumentLibrary;
			ClientPanels1.spList = this.spList;
			return true;
		}

		/// <summary>
		/// Members are compared by reference with the object FindMember returned, so only that
		/// exact instance stays enabled.
		/// </summary>
		private void UpdateCurrentTargetGroup(ProcessFlow PF, Target target, Member member)
		{
			//mark the target as disable but leave the current member enabled
			foreach(Member memb in target.Members)
			{
				if (memb!=member)
				{
					memb.Status = Statuses.Disable;
				}
			}
		}

		#endregion Private Helpers


		#region Event Handlers
		private void ClientPanels1_InitPageTitle(string PageTitle)
		{
			if (wpCWFData.ucPage == "pnlSubmitItem" || wpCWFData.myState["IsSubmit"] == "true" )
			{
				this.PageTitle = ConfigWFRM.GetString("LabelSubmitItem",ci);
			}
			else
			{
				this.PageTitle = ConfigWFRM.GetString("LabelActionItem",ci);				
			}
		}
		private void ClientPanels1_SaveState(CWFData data)
		{
			// The page's state object is replaced with the one the panel control passes back.
			wpCWFData = data;
		}
		
		private void lnkGeneral_Click(object sender, System.EventArgs e)
		{
			// The panel name is stored in ucPage so the choice survives into OnPreRender and later
			// requests.
			wpCWFData.ucPage = "pnlGeneral";
			ClientPanels1.SetActivePanel(wpCWFData.ucPage);
		}

		private void lnkActionItem_Click(object sender, System.EventArgs e)
		{
			wpCWFData.ucPage = "pnlActionItem";
			ClientPanels1.SetActivePanel(wpCWFData.ucPage);
		}

		private void lnkForward_Click(object sender, System.EventArgs e)
		{
			wpCWFData.ucPage = "pnlForwardItem";
			ClientPanels1.SetActivePanel(wpCWFData.ucPage);
		}

		private void lnkViewProcessFlow_Click(object sender, System.EventArgs e)
		{
			// Runtime is "false" on the submit panel and "true" otherwise. Context items are added
			// before Server.Transfer hands the request to ViewFlow.aspx, so nothing after it runs.
			if (CheckFileExists())
			{
                if (wpCWFData.ucPage == "pnlSubmitItem")
                {
                    wpCWFData.myState["Runtime"] = "false";
                }
                else
                {
                    wpCWFData.myState["Runtime"] = "true";
                }
                AddContextItems(this.wpCWFData);
				Server.Transfer("ClientEventPages/ViewFlow.aspx");
			}
		}
		private void ClientPanels1_SaveFiles(FileCollection Files)
		{
			this.AttachedFiles = Files;
		}
		private void ClientPanels1_ErrorInSWS(string ErrorMsg)
		{
			// A non-empty message hides the navigation panel and shows pnlDummy. An empty message
			// restores navigation.
			if (ErrorMsg.Length > 0)
			{
				pnlNavigation.Visible = false;
				pnlDummy.Visible = true;
			}
			else
			{
				pnlNavigation.Visible = true;
				pnlDummy.Visible = false;
			}
		}
        
        private void SetSPList()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the XML load from fetching any external resources.
            xmlDoc.XmlResolver = null;
            XmlNode xmlNode = null;
            xmlDoc.LoadXml(wpCWFData.myState["AttachedDocumentsXml"].ToString());
            xmlNode = xmlDoc.SelectSingleNode("//document");
            // The "//folder" path searches from the document root, so ListName comes from the
            // first folder element anywhere in the XML. Without a document element, the list is
            // left as it is.
            if (xmlNode != null)
            {
                ListName = xmlNode.SelectSingleNode("//folder").InnerText;
                if (spList == null) { throw (new Exception("Could not retrieve the list to work with.")); }
            }
        }
        private bool CheckFileExists()
        {
            Microsoft.SharePoint.SPFile file = spWeb.GetFile(SelectedFile.FileFullURL);
            // A missing file shows the error panel with "N/A" as its detail, and false tells the
            // callers to stop.
            if (!file.Exists)
            {
                wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorFileNotFoundForWorkItem", ci);
                wpCWFData.myState["DetailedErrorMsg"] = "N/A";
                ClientPanels1.SetActivePanel("pnlErrorPage");
                return false;
            }
            return true;
        }
        private bool CanAccessViewflow()
        {
            // Returns on the first View entry, so an empty PermissionList gives false.
            foreach (SecurityHelper.PermissionTypes perm in this.PermissionList)
            {
                if (perm ==  SecurityHelper.PermissionTypes.View )
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

		#region WebForm Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Handlers are attached in InitializeComponent before base.OnInit, so the Load and
			// click events are connected before they can fire.
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
        lnkGeneral.Click += new EventHandler(this.lnkGeneral_Click);
        lnkActionItem.Click += new EventHandler(this.lnkActionItem_Click);
        lnkForward.Click += new EventHandler(this.lnkForward_Click);
        lnkViewProcessFlow.Click += new EventHandler(this.lnkViewProcessFlow_Click);
        this.Load += new EventHandler(this.Page_Load);
		}
		#endregion

		protected System.Web.UI.WebControls.HyperLink hlMainListName;
		protected System.Web.UI.WebControls.Label lblType;
		
		protected System.Web.UI.HtmlControls.HtmlInputHidden hSelectedFile;

		protected System.Web.UI.WebControls.Label lblNavigation;
		protected System.Web.UI.WebControls.LinkButton lnkGeneral;
		protected System.Web.UI.HtmlControls.HtmlTableCell Td1;
		protected System.Web.UI.HtmlControls.HtmlTableRow trGeneralItem;
	
		protected System.Web.UI.WebControls.Panel pnlNavigation;
		protected System.Web.UI.WebControls.Panel pnlDummy;
		protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
		protected System.Web.UI.HtmlControls.HtmlTableCell Td2;

        /// <summary>
        /// Opened and closed within InitConfigObject; its finally block closes it.
        /// </summary>
        SourceCode.K2ROM.Connection k2Cnn;  
	  }
}
