/*
 * Drives a SharePoint page for editing one workflow configuration held in wpCWFData. The page
 * hands that data to the Panels1 user control, which shows one editing panel at a time, chosen by
 * name. Page_Load checks permissions and sends any recorded error to "pnlErrorPage"; otherwise it
 * shows wpCWFData.ucPage. When another page reaches this one through Server.Transfer, the CWFData
 * it leaves in Context.Items picks the panel. Panels1 raises four events: SaveState rebuilds the
 * stage and action repeaters and link states, InitPageTitle fills the header labels, and
 * PanelHasChanged and ErrorInSWS toggle the navigation area. Each nav link and repeater command
 * writes its string flags ("true"/"false") into myState before calling SetActivePanel, and
 * OnPreRender hands the final data back to Panels1.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;
using System.Text;
using System.Xml;
using SourceCode.SharePoint;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Action = SourceCode.SharePointWorkflowServices2005.ConfigObject.Action;
using K2SPUtilities;

namespace SharePointWorkflowServices {
    /// <summary>
    /// Permission checks read this.PermissionList, which is inherited from PageBase.
    /// </summary>
    public class ConfigurableWorkflow : PageBase
    {
        #region 'Generated Designer Code'
        protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
        protected Microsoft.SharePoint.WebControls.Theme Theme1;
        protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;
        protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
        protected Microsoft.SharePoint.WebControls.ProjectProperty Projectproperty1;
        protected System.Web.UI.HtmlControls.HtmlAnchor onetidListEdit0;
        protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
        /// <summary>
        /// Every panel switch on this page goes through its SetActivePanel, using a panel name such
        /// as "pnlStagesList".
        /// </summary>
        protected Panels Panels1;
        protected System.Web.UI.WebControls.HyperLink hlLink;
        protected System.Web.UI.WebControls.Table tblNavigation;
        protected Microsoft.SharePoint.WebControls.FormDigest FormDigest1;
        protected System.Web.UI.WebControls.Panel pnlNavigation;
        /// <summary>
        /// Shown in place of pnlNavigation for the panels listed in Panels1_PanelHasChanged and on
        /// the error panel.
        /// </summary>
        protected System.Web.UI.WebControls.Panel pnlEmptyNav;
        protected System.Web.UI.WebControls.LinkButton lnkManageWorkflows;
        protected System.Web.UI.WebControls.LinkButton lnkWorkflows;
        /// <summary>
        /// Holds "NoStages", "NoUsers" or an empty string, set by SetHiddenFields on every load.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hCheckData;
        protected System.Web.UI.WebControls.Label lblHeader1;
        protected System.Web.UI.WebControls.Label lblHeader2;
        protected System.Web.UI.WebControls.Label lblHeader3;
        protected System.Web.UI.WebControls.LinkButton LinkButton1;
        protected System.Web.UI.WebControls.LinkButton lnkWorkflowSettings;
        protected System.Web.UI.WebControls.LinkButton lnkStagesList;
        protected System.Web.UI.WebControls.Table tblStages;
        protected System.Web.UI.WebControls.Table tblApprovedActions;
        protected System.Web.UI.WebControls.LinkButton lnkApprovedActions;
        protected System.Web.UI.WebControls.Table tblDeclinedActions;
        protected System.Web.UI.WebControls.LinkButton lnkDeclinedActions;
        protected System.Web.UI.WebControls.LinkButton lnkViewFlow;
        protected System.Web.UI.WebControls.Table tblQuickLaunch;
        protected System.Web.UI.WebControls.Repeater rptStages;
        protected System.Web.UI.WebControls.Repeater rptApprovedActions;
        protected System.Web.UI.WebControls.Repeater rptDeclinedActions;
        #endregion
        public string WFTitle = "";
        /// <summary>
        /// QuickLaunch, PageTitle and ConfirmCancel get localized text in SetupControls on each
        /// request and stay empty until it runs.
        /// </summary>
        public string QuickLaunch = "";
        public string PageTitle = "";
        public string ConfirmCancel = "";

        /// <summary>
        /// base.OnLoad raises the Load event, so Page_Load has already run when the check below
        /// executes. A non-empty PageBaseError then overrides whatever panel Page_Load chose.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (wpCWFData.myState["PageBaseError"] != null && wpCWFData.myState["PageBaseError"].Length > 0)
            {
                wpCWFData.myState["ErrorMsg"] = wpCWFData.myState["PageBaseError"];
                wpCWFData.myState["BackPage"] = "WorkflowReport.aspx";
                wpCWFData.ucBackPage = "pnlFileProcessOverview";
                // Panels1 receives the data carrying the new ErrorMsg and back targets before
                // SetActivePanel switches to the error panel.
                Panels1.ucCWFData = wpCWFData;
                Panels1.SetActivePanel("pnlErrorPage");
                return;
            }
        }
        
        /// <summary>
        /// SetHiddenFields and SetupControls run before the try block, so an exception in either is
        /// not turned into the error panel. SetupControls must run on every request because the
        /// Panels1 event handlers it attaches do not survive between requests.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
		{
            SetHiddenFields();
            SetupControls();
            try
            {
				// You must have one of the permission levels in order to use this page.
				if(!CanAccessPage())
				{
					// Response.Redirect ends the request with a ThreadAbortException, which the
					// first catch below rethrows.
					Response.Redirect("/_layouts/1033/reqacc.aspx?type=list&name=" + SPEncode.HtmlEncode(spList.ID.ToString()));
				}
                else
                {
                    // A non-empty PageBaseError or ErrorMsg stops the load here. Neither the lists
                    // nor the requested panel are set up.
                    if (wpCWFData.myState["PageBaseError"] != null && wpCWFData.myState["PageBaseError"].Length > 0)
                    {
                        Panels1.SetActivePanel("pnlErrorPage");
                        return;
                    }

                    else if (wpCWFData.myState["ErrorMsg"] != null && wpCWFData.myState["ErrorMsg"].Length > 0)
                    {
                        Panels1.SetActivePanel("pnlErrorPage");
                        return;
                    }

                    // Gives panels opened from here this page as their back target; the error path
                    // in OnLoad sets WorkflowReport.aspx instead.
                    wpCWFData.myState["BackPage"] = "ConfigureWorkflow.aspx";
                    // Context.Items lives only for one request, so this entry exists only when
                    // another page has transferred here with Server.Transfer. lnkViewFlow_Click
                    // fills the same key before transferring away.
                    if (Context.Items["wpCWFData"] != null)
                    {
                        CWFData ctxData = (CWFData)Context.Items["wpCWFData"];
                        // Rebuilds the quick-launch repeaters and link states directly; on other
                        // requests this is done in Panels1_SaveState.
                        if (wpCWFData.myState["FromViewFlow"] == "true")
                        {
                            BuildStagesList();
                            BuildApprovedActionsList();
                            BuildDeclinedActionsList();

                            CheckLinks();
                        }
                        // The transferred data chooses the panel unless it names the main panel.
                        // For example, ctxData.ucPage "pnlStagesList" opens that panel, while
                        // "pnlWorkflowMain" keeps wpCWFData's own ucPage.
                        if (ctxData.ucPage != "pnlWorkflowMain")
                        {
                            wpCWFData.ucPage = ctxData.ucPage;
                        }
                    }
                    Panels1.SetActivePanel(wpCWFData.ucPage);
                }
			}
			catch(System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch(Exception ex)
			{
                // The user sees a localized message, while the exception text and stack trace go
                // into DetailedErrorMsg.
                wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorOpeningConfigPage", ci);
                wpCWFData.myState["DetailedErrorMsg"] = ex.Message + System.Environment.NewLine + System.Environment.NewLine + ex.StackTrace;
				Panels1.SetActivePanel("pnlErrorPage");
			}
        }

		/// <summary>
		/// Runs after every click and repeater handler, so Panels1 gets the data as those handlers
		/// left it. RunTime is reset to "false" on each request.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
            wpCWFData.myState["RunTime"] = "false";
            Panels1.ucCWFData = wpCWFData;
		}

        /// <summary>
        /// The null check covers an unload when wpCWFData was never set. PageDescriptionID is
        /// emptied rather than removed, and only when the key already exists.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            if (wpCWFData != null)
            {
                if (wpCWFData.myState["PageDescriptionID"] != null)
                {
                    wpCWFData.myState["PageDescriptionID"] = "";
                }
            }
        }

        /// <summary>
        /// Picks the text for the header link. For example, an spFolder.Url of "Docs" has no "/",
        /// so the list title is shown. "Docs/Reports" shows spFolder.Name with the full URL as the
        /// tooltip. Both cases link to GetReturnURL().
        /// </summary>
        private void GetLinkToDisplay()
        {
            if (spFolder.Url.IndexOf("/") == -1)
            {
                hlLink.Text = spList.Title;
                hlLink.NavigateUrl = GetReturnURL();
            }
            else
            {
                hlLink.Text = spFolder.Name;
                hlLink.ToolTip = spFolder.Url;
                hlLink.NavigateUrl = GetReturnURL();
            }
        }

        /// <summary>
        /// Fills the third header part. The action check comes second, so when both conditions
        /// hold, the action label replaces the stage title.
        /// </summary>
        private void ShowProperHeader()
        {
            lblHeader3.Text = "";
            if (wpCWFData.ucPage == "pnlStageSettings" && wpCWFData.myState["NewStage"] == "false")
            {
                // currentStage is the index set by rptStages_ItemCommand. DecodeName turns escapes
                // such as "_x0020_" back into characters, so "Stage_x0020_One" displays as "Stage
                // One".
                lblHeader3.Text = ": " + XmlConvert.DecodeName(wpCWFData.WFConfig.Stages[wpCWFData.currentStage].Title);
            }
            if (wpCWFData.ucPage == "pnlAddAction" || wpCWFData.myState["ShowActionLabel"] == "true")
            {
                // myState["Action"] holds a resource key, such as "LabelApprovedAction" set by the
                // action repeater commands, that is looked up as localized text.
                lblHeader3.Text = ": " + ConfigWFRM.GetString(wpCWFData.myState["Action"], ci);
            }
        }

        private void SetupControls()
        {
            // Defaults are written only when a key is missing, so values already carried in
            // myState keep their setting.
            if (wpCWFData.myState["FirstLoad"] == null)
                wpCWFData.myState["FirstLoad"] = "true";

            if (wpCWFData.myState["CreateNewWF"] == null)
                wpCWFData.myState["CreateNewWF"] = "false";

            if (wpCWFData.myState["EditWorkflow"] == null)
                wpCWFData.myState["EditWorkflow"] = "false";

            if (wpCWFData.myState["UploadWorkflow"] == null)
                wpCWFData.myState["UploadWorkflow"] = "false";

            // Handlers are attached on every request, from Page_Load, so they are in place before
            // Panels1 raises events later in the page lifecycle.
            Panels1.SaveState += new UCBase.EventHandlerSaveState(Panels1_SaveState);
            Panels1.InitPageTitle += new UCBase.EventHandlerInitPageTitle(Panels1_InitPageTitle);
            Panels1.PanelHasChanged += new Panels.PanelChanged(Panels1_PanelHasChanged);
            Panels1.ErrorInSWS += new Panels.SWSError(Panels1_ErrorInSWS);
            // Each nav link gets the same handlers: the status bar shows the link text on hover,
            // is cleared otherwise, and the browser context menu is suppressed.
            lnkWorkflows.Attributes.Add("onclick", "window.status=''; return true;");
            lnkWorkflows.Attributes.Add("onMouseOver", "window.status='" + lnkWorkflows.Text + "'; return true;");
            lnkWorkflows.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkWorkflows.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkWorkflows.Attributes.Add("onContextMenu", "return false;");

            // Returning false from an onclick cancels the link's postback, so the client
            // CheckPageInfo function decides whether navigation goes ahead.
            lnkWorkflowSettings.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkWorkflowSettings.Attributes.Add("onMouseOver", "window.status='" + lnkWorkflowSettings.Text + "'; return true;");
            lnkWorkflowSettings.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkWorkflowSettings.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkWorkflowSettings.Attributes.Add("onContextMenu", "return false;");

            lnkStagesList.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkStagesList.Attributes.Add("onMouseOver", "window.status='" + lnkStagesList.Text + "'; return true;");
            lnkStagesList.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkStagesList.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkStagesList.Attributes.Add("onContextMenu", "return false;");

            lnkApprovedActions.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkApprovedActions.Attributes.Add("onMouseOver", "window.status='" + lnkApprovedActions.Text + "'; return true;");
            lnkApprovedActions.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkApprovedActions.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkApprovedActions.Attributes.Add("onContextMenu", "return false;");

            lnkDeclinedActions.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkDeclinedActions.Attributes.Add("onMouseOver", "window.status='" + lnkDeclinedActions.Text + "'; return true;");
            lnkDeclinedActions.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkDeclinedActions.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkDeclinedActions.Attributes.Add("onContextMenu", "return false;");

            lnkViewFlow.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkViewFlow.Attributes.Add("onMouseOver", "window.status='" + lnkViewFlow.Text + "'; return true;");
            lnkViewFlow.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkViewFlow.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkViewFlow.Attributes.Add("onContextMenu", "return false;");

            // Attributes.Add with an existing key replaces its value, so this onclick replaces the
            // one set above and the link runs the client ConfirmCancel check.
            lnkWorkflows.Attributes.Add("onclick", "return ConfirmCancel();");

            ConfirmCancel = ConfigWFRM.GetString("ConfirmCancel", ci);
            QuickLaunch = ConfigWFRM.GetString("lblQuickLaunch", ci);
            PageTitle = ConfigWFRM.GetString("lblWorkflowMain_PageTitle",ci);
            // Reset on each request; only the action repeater commands set it back to "true", and
            // they run later in the same request.
            wpCWFData.myState["ShowActionLabel"] = "false";
        }

        /// <summary>
        /// Status order is "NoStages", then "NoUsers" for the first stage with no destination
        /// objects, then empty. For example, three stages where the second has none yield
        /// "NoUsers". This runs before the click handlers, so it reflects the configuration at the
        /// start of the request.
        /// </summary>
        private void SetHiddenFields()
        {
            if (wpCWFData.WFConfig.Stages.Count == 0)
            {
                hCheckData.Value = @"NoStages";
                return;
            }
            else
            {
                foreach (Stage stage in wpCWFData.WFConfig.Stages)
                {
                    if (stage.DestinationObjects.Count == 0)
                    {
                        hCheckData.Value = @"NoUsers";
                        return;
                    }
                }
            }
            hCheckData.Value = @"";
        }

        #region Panel Events

        /// <summary>
        /// Takes Panels1's copy of the data as the page's own, then rebuilds all three repeaters
        /// and link states from it.
        /// </summary>
        private void Panels1_SaveState(CWFData data)
        {
            wpCWFData = data;
            BuildStagesList();
            BuildApprovedActionsList();
            BuildDeclinedActionsList();

            CheckLinks();
        }

        /// <summary>
        /// The parameter shadows the PageTitle field and is a resource key, not display text. The
        /// main and upload panels show only that title. A new workflow and an existing one both add
        /// a sub-title and ShowProperHeader; a new one uses a fixed label, an existing one its
        /// decoded workflow title.
        /// </summary>
        private void Panels1_InitPageTitle(string PageTitle)
        {
            if (wpCWFData.ucPage == "pnlWorkflowMain" || wpCWFData.ucPage == "pnlUploadWorkflow")
            {
                lblHeader1.Text = ConfigWFRM.GetString(PageTitle,ci) + ": ";
                GetLinkToDisplay();
                lblHeader2.Text = "";
                // Label text is rendered without encoding, so "&nbsp;" shows as a non-breaking
                // space.
                lblHeader3.Text = "&nbsp;";
            }
            else if (wpCWFData.myState["CreateNewWF"] == "true")
            {
                lblHeader1.Text = ConfigWFRM.GetString("lblCreateNewWorkflow", ci) + ": ";
                GetLinkToDisplay();
                lblHeader2.Text = ConfigWFRM.GetString(PageTitle, ci);
                ShowProperHeader();
            }
            else
            {
                lblHeader1.Text = XmlConvert.DecodeName(wpCWFData.WFConfig.Settings.Title) + ": ";
                GetLinkToDisplay();
                lblHeader2.Text = ConfigWFRM.GetString(PageTitle, ci);
                ShowProperHeader();
            }
        }

        /// <summary>
        /// Because of the ConfirmCancel onclick set in SetupControls, this runs only when the
        /// client confirmation lets the postback through.
        /// </summary>
        private void lnkWorkflows_Click(object sender, System.EventArgs e)
        {
            wpCWFData.ucPage = "pnlWorkflowMain";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }
        
        /// <summary>
        /// The main, type-selection, upload and error panels hide the quick-launch navigation;
        /// every other panel name shows it.
        /// </summary>
        private void Panels1_PanelHasChanged(string panel)
        {
            switch (panel)
            {
                case "pnlWorkflowMain":
                    pnlNavigation.Visible = false;
                    pnlEmptyNav.Visible = true;
                    break;
                case "pnlSelectType":
                    pnlNavigation.Visible = false;
                    pnlEmptyNav.Visible = true;
                    break;
                case "pnlUploadWorkflow":
                    pnlNavigation.Visible = false;
                    pnlEmptyNav.Visible = true;
                    break;
                case "pnlErrorPage":
                    pnlNavigation.Visible = false;
                    pnlEmptyNav.Visible = true;
                    break;
                default:
                    pnlNavigation.Visible = true;
                    pnlEmptyNav.Visible = false;
                    break;
            }
        }

        private void lnkWorkflowSettings_Click(object sender, System.EventArgs e)
        {
            wpCWFData.ucPage = "pnlWorkflowSettings";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }

        private void lnkStagesList_Click(object sender, System.EventArgs e)
        {
            wpCWFData.myState["ShowActionLabel"] = "false";
            wpCWFData.ucPage = "pnlStagesList";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }

        /// <summary>
        /// ActionType stores the enum name as text, here "Approved".
        /// </summary>
        private void lnkApprovedActions_Click(object sender, System.EventArgs e)
        {
            wpCWFData.myState["ActionType"] = ActionTypes.Approved.ToString();
            wpCWFData.myState["ShowActionLabel"] = "false";

            wpCWFData.ucPage = "pnlApproved";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }

        private void lnkDeclinedActions_Click(object sender, System.EventArgs e)
        {
            wpCWFData.myState["ActionType"] = ActionTypes.Declined.ToString();
            wpCWFData.myState["ShowActionLabel"] = "false";
            
            wpCWFData.ucPage = "pnlDeclined";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }

        /// <summary>
        /// Records where to come back to, then passes the data through Context.Items, since
        /// Server.Transfer keeps the same request.
        /// </summary>
        private void lnkViewFlow_Click(object sender, System.EventArgs e)
        {
            wpCWFData.myState["BackPage"] = @"ConfigureWorkflow.aspx";
            wpCWFData.myState["SPFolderURL"] = spFolder.Url;
            wpCWFData.myState["RunTime"] = "false";
            wpCWFData.ucBackPage = wpCWFData.ucPage;
            Context.Items.Add("wpCWFData", wpCWFData);
            Context.Items.Add("FolderURL", spFolder.Url);
            // Server.Transfer ends this page's execution, so this page's OnPreRender and rendering
            // do not run afterwards.
            Server.Transfer(@"ViewFlowPage.aspx");
        }

        #endregion Panel Events

        #region Repeater Events

        /// <summary>
        /// The command argument is parsed as an int and becomes the Stages index that
        /// ShowProperHeader reads. FirstLoad and EditFirstLoad are set to "true" so the stage panel
        /// treats this as a fresh open of an existing stage.
        /// </summary>
        private void rptStages_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {
            wpCWFData.myState["PageDescriptionID"] = "lblEditStageSettings_PageDescription";
            wpCWFData.currentStage = int.Parse(e.CommandArgument.ToString());
            wpCWFData.ucPage = "pnlStageSettings";
            wpCWFData.myState["NewStage"] = "false";
            wpCWFData.myState["FirstLoad"] = "true";
            wpCWFData.myState["EditFirstLoad"] = "true";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }

        private void rptApprovedActions_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {
            // The parsed argument indexes ApprovalActions. The action's own Panel value becomes
            // the page to show, so which editor opens depends on the stored action.
            wpCWFData.currentAction = wpCWFData.WFConfig.ApprovalActions[int.Parse(e.CommandArgument.ToString())];
            wpCWFData.ucPage = wpCWFData.currentAction.Panel;
            // Back navigation is split in two: ucBackPage points at "pnlAddAction", while
            // BackPanel names the approved-actions list.
            wpCWFData.ucBackPage = "pnlAddAction";
            wpCWFData.myState["BackPanel"] = "pnlApproved";
            wpCWFData.myState["FirstLoad"] = "true";
            wpCWFData.myState["Action"] = "LabelApprovedAction";
            wpCWFData.myState["ShowActionLabel"] = "true";
            wpCWFData.myState["NewAction"] = "false";
            // LoadData "true" together with NewAction "false" marks this as editing an existing
            // action. ActionFirstLoad is a separate flag and is set to "false" while FirstLoad is
            // "true".
            wpCWFData.myState["LoadData"] = "true";
            
            wpCWFData.myState["ActionFirstLoad"] = "false";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }

        private void rptDeclinedActions_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {
            // Same as the approved handler but over DeclinedActions, with "pnlDeclined" and
            // "LabelDeclinedAction" as its back panel and label key.
            wpCWFData.currentAction = wpCWFData.WFConfig.DeclinedActions[int.Parse(e.CommandArgument.ToString())];
            wpCWFData.ucPage = wpCWFData.currentAction.Panel;
            wpCWFData.ucBackPage = "pnlAddAction";
            wpCWFData.myState["BackPanel"] = "pnlDeclined";
            wpCWFData.myState["FirstLoad"] = "true";
            wpCWFData.myState["Action"] = "LabelDeclinedAction";
            wpCWFData.myState["ShowActionLabel"] = "true";
            wpCWFData.myState["NewAction"] = "false";
            wpCWFData.myState["LoadData"] = "true";
            
            wpCWFData.myState["ActionFirstLoad"] = "false";
            Panels1.SetActivePanel(wpCWFData.ucPage);
        }
        #endregion Repeater Events
        /// <summary>
        /// Any non-empty message hides the navigation and an empty one shows it. PanelHasChanged
        /// also sets this visibility, so whichever event is raised last decides.
        /// </summary>
        private void Panels1_ErrorInSWS(string ErrorMsg)
        {
            if (ErrorMsg.Length > 0)
            {
                pnlNavigation.Visible = false;
            }
            else
            {
                pnlNavigation.Visible = true;
            }
        }

        #region ItemCreated Events
        /// <summary>
        /// Runs for every item the repeater creates. Title is the column built in BuildStagesList
        /// and is script-encoded before going inside the single-quoted JavaScript string.
        /// </summary>
        private void rptStages_ItemCreated(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            LinkButton lnkStage = (LinkButton) e.Item.FindControl("lnkStage");

            lnkStage.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkStage.Attributes.Add("onMouseOver", "window.status='" + SPEncode.ScriptEncode(Convert.ToString(DataBinder.Eval(e.Item.DataItem, "Title"))) + "'; return true;");
            lnkStage.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkStage.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkStage.Attributes.Add("onContextMenu", "return false;");
        }

        /// <summary>
        /// Same as for stages, except no onFocus handler is added to action links.
        /// </summary>
        private void rptApprovedActions_ItemCreated(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            LinkButton lnkApprovedAction = (LinkButton) e.Item.FindControl("lnkApprovedAction");

            lnkApprovedAction.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkApprovedAction.Attributes.Add("onMouseOver", "window.status='" + SPEncode.ScriptEncode(Convert.ToString(DataBinder.Eval(e.Item.DataItem, "Title"))) + "'; return true;");
            lnkApprovedAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkApprovedAction.Attributes.Add("onContextMenu", "return false;");
        }

        private void rptDeclinedActions_ItemCreated(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            LinkButton lnkDeclinedAction = (LinkButton) e.Item.FindControl("lnkDeclinedAction");

            lnkDeclinedAction.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
            lnkDeclinedAction.Attributes.Add("onMouseOver", "window.status='" + SPEncode.ScriptEncode(Convert.ToString(DataBinder.Eval(e.Item.DataItem, "Title"))) + "'; return true;");
            lnkDeclinedAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkDeclinedAction.Attributes.Add("onContextMenu", "return false;");
        }
        #endregion

			/// <summary>
			/// Determines if one of the conditions exists in order to access any of the permission levels.
			/// </summary>
			/// <returns>True if the user holds at least one of the permission levels.</returns>
			private bool CanAccessPage()
			{
				// Only the five listed permission types count and any other value is ignored. An
				// empty PermissionList leaves all flags false and denies access.
				bool Create = false, Edit = false, Delete = false, Save = false, Upload = false;
				foreach(SecurityHelper.PermissionTypes pt in this.PermissionList)
				{
					switch(pt)
					{
						case SecurityHelper.PermissionTypes.Create:
							Create = true;
						break;
						case SecurityHelper.PermissionTypes.Edit:
							Edit = true;
						break;
						case SecurityHelper.PermissionTypes.Delete:
							Delete = true;
						break;
						case SecurityHelper.PermissionTypes.Save:
							Save = true;
						break;
						case SecurityHelper.PermissionTypes.Upload:
							Upload = true;
						break;
					}
				}
				
				if(Create || Edit || Delete || Save || Upload)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler and the control events
		/// are attached before the page raises them.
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
            this.lnkWorkflows.Click += new EventHandler(this.lnkWorkflows_Click);
            this.lnkWorkflowSettings.Click += new EventHandler(this.lnkWorkflowSettings_Click);
            this.lnkStagesList.Click += new EventHandler(this.lnkStagesList_Click);
            this.rptStages.ItemCreated += new RepeaterItemEventHandler(this.rptStages_ItemCreated);
            this.rptStages.ItemCommand += new RepeaterCommandEventHandler(this.rptStages_ItemCommand);
            this.lnkApprovedActions.Click += new EventHandler(this.lnkApprovedActions_Click);
            this.rptApprovedActions.ItemCreated += new RepeaterItemEventHandler(this.rptApprovedActions_ItemCreated);
            this.rptApprovedActions.ItemCommand += new RepeaterCommandEventHandler(this.rptApprovedActions_ItemCommand);
            this.lnkDeclinedActions.Click += new EventHandler(this.lnkDeclinedActions_Click);
            this.rptDeclinedActions.ItemCreated += new RepeaterItemEventHandler(this.rptDeclinedActions_ItemCreated);
            this.rptDeclinedActions.ItemCommand += new RepeaterCommandEventHandler(this.rptDeclinedActions_ItemCommand);
            this.lnkViewFlow.Click += new EventHandler(this.lnkViewFlow_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion

        /// <summary>
        /// Builds a table with two string columns, Title (decoded) and Number, one row per stage in
        /// collection order. DataBind then raises ItemCreated for each row.
        /// </summary>
        private void BuildStagesList()
        {
            DataTable dt = new DataTable("StagesList");

            DataColumn dc = new DataColumn("Title");
            dt.Columns.Add(dc);
            dc = new DataColumn("Number");
            dt.Columns.Add(dc);
            DataRow dr = null;

            foreach (Stage stage in wpCWFData.WFConfig.Stages)
            {
                dr = dt.NewRow();
                dr[0] = XmlConvert.DecodeName(stage.Title);
                dr[1] = stage.Number.ToString();
                dt.Rows.Add(dr);
            }
            this.rptStages.DataSource = dt;
            this.rptStages.DataBind();
        }

        private void BuildApprovedActionsList()
        {
            // The table name repeats "StagesList"; the repeater binds only to the Title and Number
            // columns. Action names are used as stored, without DecodeName.
            DataTable dt = new DataTable("StagesList");

            DataColumn dc = new DataColumn("Title");
            dt.Columns.Add(dc);
            dc = new DataColumn("Number");
            dt.Columns.Add(dc);
            DataRow dr = null;

            foreach(Action action in wpCWFData.WFConfig.ApprovalActions)
            {
                dr = dt.NewRow();
                dr[0] = action.Name;
                dr[1] = action.Order.ToString();
                dt.Rows.Add(dr);
            }
            this.rptApprovedActions.DataSource = dt;
            this.rptApprovedActions.DataBind();
        }
  
        private void BuildDeclinedActionsList()
        {
            // Same shape as the approved list, filled from DeclinedActions.
            DataTable dt = new DataTable("StagesList");

            DataColumn dc = new DataColumn("Title");
            dt.Columns.Add(dc);
            dc = new DataColumn("Number");
            dt.Columns.Add(dc);
            DataRow dr = null;

            foreach(Action action in wpCWFData.WFConfig.DeclinedActions)
            {
                dr = dt.NewRow();
                dr[0] = action.Name;
                dr[1] = action.Order.ToString();
                dt.Rows.Add(dr);
            }
            this.rptDeclinedActions.DataSource = dt;
            this.rptDeclinedActions.DataBind();
        }

        private void CheckLinks()
        {
            // The stages link stays disabled until the workflow has a title.
            if (wpCWFData.WFConfig.Settings.Title.Length == 0)
            {
                lnkStagesList.Enabled = false;
            }
            else
            {
                lnkStagesList.Enabled = true;
            }

            // The checks are ordered so that null and Count are tested before Stages[0] is read.
            // Only the first stage's destination objects decide whether the action links are
            // enabled.
            if (wpCWFData.WFConfig.Stages == null || wpCWFData.WFConfig.Stages.Count == 0 || wpCWFData.WFConfig.Stages[0].DestinationObjects == null || wpCWFData.WFConfig.Stages[0].DestinationObjects.Count == 0)
            {
                lnkApprovedActions.Enabled = false;
                lnkDeclinedActions.Enabled = false;
                // lnkViewFlow is disabled only when the first stage has no destinations and there
                // are no approval actions. It is enabled only when both exist. In the two mixed
                // cases it keeps its previous Enabled value; for example, destinations present
                // with zero approval actions leave it unchanged.
                if (wpCWFData.WFConfig.ApprovalActions.Count == 0)
                {
                    lnkViewFlow.Enabled = false;
                }
            }
            else
            {
                lnkApprovedActions.Enabled = true;
                lnkDeclinedActions.Enabled = true;

                if (wpCWFData.WFConfig.ApprovalActions.Count > 0)
                {
                    lnkViewFlow.Enabled = true;
                }

                // Replaces the onclick set in SetupControls, so these links no longer reset the
                // status bar on click.
                lnkApprovedActions.Attributes.Add("onclick", "return CheckPageInfo();");
                lnkDeclinedActions.Attributes.Add("onclick", "return CheckPageInfo();");
            }
        }

	}
}
