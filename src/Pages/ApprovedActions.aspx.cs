/*
 * Shows a workflow's approval actions through the Actions user control and lets the user add, edit
 * or remove them, move between wizard panels, or publish. Actions live in
 * ucCWFData.WFConfig.ApprovalActions; add and edit store flags in ucCWFData.myState and jump to
 * the action panel, with "pnlApproved" as the panel to return to. Navigation works by setting
 * ucCWFData.ucPage and calling MoveNextPage. SetupControls attaches client scripts that check the
 * page, disable the other nav buttons and post back explicitly, and publishing either redirects to
 * the configure page or routes to the error panel.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Pages
{
    /// <summary>
    /// Allows the user to specify approved actions
    /// </summary>
    public class ApprovedActions : UCBase
	{
		public string DefaultButton = "";
		public string BackButton = "";
		public string NoActionToSelect = "";
		public string NoActionSelectedToRemove = "";
		public string NoActionSelectedToEdit = "";
		public string NoActionsAdded = "";
		public string ConfirmRemoveItem = "";

		#region Controls

		#region Validators
		protected System.Web.UI.WebControls.CustomValidator cvNeedAction;
		#endregion

		#region Links
		protected System.Web.UI.WebControls.LinkButton lnkAddAction;
		protected System.Web.UI.WebControls.LinkButton lnkRemoveSelectedAction;
		protected System.Web.UI.WebControls.LinkButton lnkEditSelectedAction;
		#endregion

		#region Other Controls
		protected System.Web.UI.WebControls.Repeater rptProcesses;
		protected System.Web.UI.WebControls.Image Image3;

		protected SharePointWorkflowServices.UserControls.Actions Actions1;

		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		#endregion

		#endregion
		
		#region PageFunctions
		private void Page_Load(object sender, System.EventArgs e)
		{						
			// Only the visible panel wires the nav handler and binds actions, so hidden wizard
			// steps do nothing.
			if(this.Parent.Visible && this.Visible)
			{
                NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
                LoadActions();
			}
		}//end Page_Load	

		override protected void OnPreRender(EventArgs e) 
		{
			base.OnPreRender(e);
			if(this.Visible && this.Parent.Visible)
			{
				SetupControls();				
				// Actions are rebound after the click handlers have run, so a removal shows in the
				// list rendered in this request.
				LoadActions();
			}			
		}

		/// <summary>
		/// Setup the controls for the page load.
		/// </summary>
		///
		private void SetupControls()
		{	
			DefaultButton = "";
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":","_");
			// Publish is offered only when editing an existing workflow, not while creating a new
			// one.
			if(ucCWFData.myState["CreateNewWF"] == "false" && ucCWFData.myState["EditWorkflow"] == "true")
			{
				NavButtons1.ShowPublish = true;
			}
			// The selection is reset each render, so a fresh choice is needed before edit or
			// remove.
			ucCWFData.myState["ActionSelected"] = "";
			ucCWFData.myState["FirstLoad"] = "true";
			// The publish script is added only after ShowPublish is decided, and the Next script
			// refers to the publish button only when it is shown.
			this.AddNextButtonAttributes();
			this.AddAddLinkAttributes();
			this.AddEditLinkAttributes();
			this.AddRemoveLinkAttributes();
			if(NavButtons1.ShowPublish)
			{
				this.AddPublishButtonAttributes();
			}
			NoActionToSelect = ConfigWFRM.GetString("ErrorNoActionToSelect",ci);
			NoActionSelectedToRemove = ConfigWFRM.GetString("ErrorNoActionSelectedToRemove",ci);
			NoActionSelectedToEdit = ConfigWFRM.GetString("ErrorNoActionSelectedToEdit",ci);
			NoActionsAdded = ConfigWFRM.GetString("ErrorNoActionsAdded",ci);
			ConfirmRemoveItem = ConfigWFRM.GetString("ConfirmRemoveItem",ci);
			Actions1.ShowOrder = true;
			Actions1.ShowSelectOptions = true;
		}//end Setup controls		


        private void LoadActions()
        {
            // Stores the resource key the Actions control uses for its empty-list message, then
            // binds the approval collection.
            ucCWFData.myState["lblNoActionsConfigured"] = "lblNoApprovedActionsConfigured";
            Actions1.ATC = ucCWFData.WFConfig.ApprovalActions;
        }

		/// <summary>
		/// Allows the workflow to be published.
		/// </summary>
		private bool PublishWorkflow()
		{
			try
			{
				Common.PublishWorkflow(ucCWFData);
			}
			catch(Exception err)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorPublishingWorkflow",ci);
				// With an inner exception the detail joins both messages and the stack trace with
				// blank lines; otherwise it holds only the outer message.
				if(err.InnerException != null)
				{
					ucCWFData.myState["DetailedErrorMsg"] = err.Message + Environment.NewLine 
						+ Environment.NewLine + err.InnerException.Message + Environment.NewLine 
						+ Environment.NewLine + err.StackTrace;
				}
				else
				{
					ucCWFData.myState["DetailedErrorMsg"] = err.Message;
				}				
				// The error panel is told to go back to workflow settings, and navigation happens
				// here before returning false.
				ucCWFData.ucBackPage = "pnlWorkflowSettings";
				ucCWFData.ucPage = "pnlErrorPage";
				base.MoveNextPage();		
				return false;
			}
			return true;
		}//end Publishworkflow
		
		private void NavButtons1_navButtonClicked(UCBase.NavButton button)
		{
			string goTo = "";
			switch(button)
			{
				case NavButton.Cancel:
					goTo = "pnlStagesList";

					break;
				case NavButton.Next:
					goTo = "pnlDeclined";
					break;

				case NavButton.Back:
					goTo = "pnlWorkflowSettings";
					break;
				case NavButton.Publish:
					if(PublishWorkflow())
					{
						// The list GUID is upper-cased in braces and the folder URL appended;
						// Response.Redirect(string) ends the response, so the lines below are not
						// reached on success.
						Response.Redirect(spWeb.Url + "/_layouts/K2V3/SWS/ConfigureWorkflow.aspx?List={" + spList.ID.ToString().ToUpper() + "}&Folder=" + spFolder.Url);
                    }
					else
					{
						// Returning here skips the second MoveNextPage, since PublishWorkflow has
						// already moved to the error panel.
						return;
					}
					break;
			}
			// Every route records this panel as the back page so the next panel can return here.
			ucCWFData.ucBackPage = "pnlApproved";
			ucCWFData.ucPage = goTo;
			base.MoveNextPage();
		}//end NavButtons_OnClick
			
		private void AddAction_Click(Object sender, EventArgs e)
		{	
			// Clearing currentAction and setting NewAction tells the action panel to start an
			// empty Approval action.
			ucCWFData.currentAction = null;
			ucCWFData.myState["NewAction"] = "true";
			ucCWFData.myState["ActionType"] = ActionTypes.Approval.ToString();
			ucCWFData.myState["Action"] = "LabelApprovedAction";
			ucCWFData.myState["ShowActionLabel"] = "true";
			ucCWFData.myState["PageDescriptionID"] = "lblAddApprovedAction_PageDescription";
			ucCWFData.myState["BackPanel"] = "pnlApproved";
			ucCWFData.ucPage = "pnlAddAction";
			base.MoveNextPage();
		}//end AddAction_Click

		private void lnkRemoveSelectedAction_Click(object sender, EventArgs e)
		{
			int nRemove = -1;
			// Only the first selected item is used, and its value is parsed as the action's key in
			// the collection.
			foreach (ListItem li in Actions1.ActionsList())
			{
				if (li.Selected == true)
				{
					nRemove = int.Parse(li.Value);
                    break;
				}
			}
            // With nothing selected, nRemove is still -1 when passed to Remove.
            ucCWFData.WFConfig.ApprovalActions.Remove(nRemove);
            // Publish is enabled only while at least one approval action remains.
            if (ucCWFData.WFConfig.ApprovalActions.Count == 0)
            {
                NavButtons1.btnPublish.Enabled = false;
            }
            else
            {
                NavButtons1.btnPublish.Enabled = true;
            }
			// Saving persists the changed collection for the following requests.
			base.SaveTheState();
		}//end lnkRemoveSelectedAction_Click

		private void lnkEditSelectedAction_Click(object sender, EventArgs e)
		{		
			// LoadData and ActionFirstLoad tell the action panel to fill its fields from
			// currentAction rather than start blank.
			ucCWFData.myState["NewAction"] = "false";
			ucCWFData.myState["LoadData"] = "true";
			ucCWFData.myState["ActionFirstLoad"] = "false";
			ucCWFData.myState["BackPanel"] = "pnlApproved";
			ucCWFData.myState["ShowActionLabel"] = "true";
			ucCWFData.ucBackPage = "pnlApproved";
			int nID = -1;
			foreach (ListItem li in Actions1.ActionsList())
			{
				if (li.Selected == true)
				{
					nID = int.Parse(li.Value);
                    break;
				}
			}
			ucCWFData.currentAction = ucCWFData.WFConfig.ApprovalActions.Item(nID);
			// Each action names its own editing panel, so the wizard goes to whichever panel suits
			// that action.
			ucCWFData.ucPage = ucCWFData.currentAction.Panel;			
			base.MoveNextPage();
		}//end lnkEditSelectedAction_Click
	
		private void AddNextButtonAttributes()
		{
			StringBuilder sbNext = new StringBuilder();
			// Each guard returns false to cancel the click: first the page check, then ASP.NET
			// client validators if that script is loaded.
			sbNext.Append("if (CheckPageInfo() == false) { return false}");
			sbNext.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			sbNext.Append("if (Page_ClientValidate() == false) { return false; }} ");
			if(NavButtons1.ShowPublish)
			{
				// Other buttons are disabled by hard-coded client IDs so a second navigation
				// cannot start while this postback runs.
				sbNext.Append("document.all('Panels1_ApprovedActions1_NavButtons1_btnPublish').disabled = true;");
			}
			sbNext.Append("document.all('Panels1_ApprovedActions1_NavButtons1_btnBack').disabled = true;");
			sbNext.Append("document.all('Panels1_ApprovedActions1_NavButtons1_btnCancel').disabled = true;");
            sbNext.Append("this.disabled = true;");
			// The button disables itself, which stops the browser from submitting it, so the
			// postback is raised explicitly by script.
			sbNext.Append(this.Page.GetPostBackEventReference(NavButtons1.btnNext));
			sbNext.Append(";");
			NavButtons1.btnNext.Attributes.Add("onclick", sbNext.ToString());

		}//end AddNextButtonAttributes			

		private void AddPublishButtonAttributes()
		{
			StringBuilder sbPublish = new StringBuilder();
			sbPublish.Append("if (CheckPageInfo() == false) { return false}");
			sbPublish.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			sbPublish.Append("if (Page_ClientValidate() == false) { return false; }} ");
			sbPublish.Append("document.all('Panels1_ApprovedActions1_NavButtons1_btnBack').disabled = true;");
			sbPublish.Append("document.all('Panels1_ApprovedActions1_NavButtons1_btnNext').disabled = true;");
			sbPublish.Append("document.all('Panels1_ApprovedActions1_NavButtons1_btnCancel').disabled = true;");
			// The publish button's caption changes to the localized publishing text while it
			// waits.
			sbPublish.Append("this.value = '" + ConfigWFRM.GetString("LabelPublishing",ci) + "';");
            sbPublish.Append("this.disabled = true;");
			sbPublish.Append(this.Page.GetPostBackEventReference(NavButtons1.btnPublish));
			sbPublish.Append(";");
			NavButtons1.btnPublish.Attributes.Add("onclick", sbPublish.ToString());
		}//end AddPublishButtonAttributes


		private void AddAddLinkAttributes()
		{
			// The link shows its text in the status bar on hover, clears it on click, mouse-out
			// and focus, and blocks the context menu.
			lnkAddAction.Attributes.Add("onclick","window.status='';");
			lnkAddAction.Attributes.Add("onMouseOver", "window.status='" + lnkAddAction.Text + "'; return true;");
			lnkAddAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkAddAction.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkAddAction.Attributes.Add("onContextMenu","return false;");						
		}//end AddLinkAttributes

		private void AddRemoveLinkAttributes()
		{
			// CheckRemoveItem returning false cancels the remove postback.
			lnkRemoveSelectedAction.Attributes.Add("onclick","window.status=''; return CheckRemoveItem();");
			lnkRemoveSelectedAction.Attributes.Add("onMouseOver", "window.status='" + lnkRemoveSelectedAction.Text + "'; return true;");
			lnkRemoveSelectedAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkRemoveSelectedAction.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkRemoveSelectedAction.Attributes.Add("onContextMenu","return false;");						
		}//end AddRemoveLinkAttributes

		private void AddEditLinkAttributes()
		{
			// CheckEditActionSelected returning false cancels the edit postback.
			lnkEditSelectedAction.Attributes.Add("onclick","window.status=''; return CheckEditActionSelected();");
			lnkEditSelectedAction.Attributes.Add("onMouseOver", "window.status='" + lnkEditSelectedAction.Text + "'; return true;");
			lnkEditSelectedAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkEditSelectedAction.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkEditSelectedAction.Attributes.Add("onContextMenu","return false;");						
		}//end AddEditLinkAttributes
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Raises Init event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// Click and Load handlers are wired before base.OnInit so they are in place before
			// those events fire.
			InitializeComponent();
			base.OnInit(e);
		}		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lnkAddAction.Click += new System.EventHandler(this.AddAction_Click);
			this.lnkRemoveSelectedAction.Click += new System.EventHandler(this.lnkRemoveSelectedAction_Click);
			this.lnkEditSelectedAction.Click += new System.EventHandler(this.lnkEditSelectedAction_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
