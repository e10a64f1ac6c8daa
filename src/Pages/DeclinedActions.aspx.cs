/*
 * Shows and edits the actions run when a workflow is declined, held in
 * ucCWFData.WFConfig.DeclinedActions and displayed through the Actions1 control. Page_Load and
 * OnPreRender both bind that collection, so the control reflects any add, remove or edit made by
 * click handlers earlier in the request. The add and edit links write flags into ucCWFData.myState
 * and hand off to an action panel with "pnlDeclined" recorded as the way back. The nav buttons go
 * back to the approved-actions panel, preview by transferring to ViewFlowPage.aspx, cancel to
 * workflow settings, or publish. Client scripts built here disable the other buttons while a
 * postback runs.
 */
namespace SharePointWorkflowServices.Pages
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Text;
	using SourceCode.SharePointWorkflowServices;
	
	/// <summary>
	///		Summary description for DeclinedActions.
	/// </summary>
	/// 
	public class DeclinedActions : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{

		#region " Controls "
		
		protected System.Web.UI.WebControls.Label ApprovedActions;
		protected System.Web.UI.WebControls.CustomValidator cvNeedAction;
		protected System.Web.UI.WebControls.Repeater rptProcesses;
		protected System.Web.UI.WebControls.LinkButton lnkEditSelectedAction;
		protected System.Web.UI.WebControls.Image Image3;
		protected System.Web.UI.WebControls.LinkButton lnkRemoveSelectedAction;
		protected System.Web.UI.WebControls.LinkButton lnkAddAction;
		protected System.Web.UI.WebControls.Label ApprovedActionsInstuction;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected SharePointWorkflowServices.UserControls.Actions Actions1;
		
		#endregion " Controls "

		#region " Properties "

		public string DefaultButton = "";
		public string BackButton = "";
		/// <summary>
		/// Localized messages assigned in SetupControls on each visible pre-render; they are empty
		/// until then.
		/// </summary>
		public string NoActionToSelect = "";
		public string NoActionSelectedToRemove = "";
		public string NoActionSelectedToEdit = "";
		public string WarningNoActionsAdded = "";
		public string ConfirmRemoveItem = "";

		#endregion " Properties "

		#region " Events "

	   private void Page_Load(object sender, System.EventArgs e)
		{
			
			 // The nav handler is attached only while this control and its parent are visible, so
			 // only the shown instance subscribes.
			 if (this.Parent.Visible == true && this.Visible == true)
			 {
				NavButtons1.navButtonClicked +=new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
         
				LoadActions();
			 } 
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e); 
			if (this.Visible && this.Parent.Visible)
			{
				LoadActions();				
				SetupControls();

			}
		}

		private void SetupControls()
		{
			DefaultButton = "";
			// Cancel acts as the back button here, and no default button is set.
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":", "_");

			// Disable the next button if there hasn't been a stage added
            if (ucCWFData.WFConfig.Stages.Count == 0 || ucCWFData.WFConfig.Stages.Item(0).DestinationObjects.Count == 0 ||
                ucCWFData.WFConfig.ApprovalActions.Count == 0)
                NavButtons1.btnNext.Enabled = false;
            else
            {
                // Reached only when the first stage has at least one destination and at least one
                // approval action exists; otherwise Next (preview) is disabled. Publish is offered
                // only when editing an existing workflow, that is, CreateNewWF "false" and
                // EditWorkflow "true".
                NavButtons1.btnNext.Enabled = true;
                if (ucCWFData.myState["CreateNewWF"] == "false" && ucCWFData.myState["EditWorkflow"] == "true")
                    NavButtons1.ShowPublish = true;
            }

			ucCWFData.myState["ActionSelected"] = "";
			ucCWFData.myState["FirstLoad"] = "true";
            
			// Client handlers are re-attached on every render. The publish handler is attached
			// only when the publish button is shown, because its script drives that button.
			this.AddNextButtonAttributes();
			this.AddAddLinkAttributes();
			this.AddEditLinkAttributes();
			this.AddRemoveLinkAttributes();
			
		    if (NavButtons1.ShowPublish)
			    this.AddPublishButtonAttributes();
		
			NoActionToSelect = ConfigWFRM.GetString("ErrorNoActionToSelect", ci);
			NoActionSelectedToRemove = ConfigWFRM.GetString("ErrorNoActionSelectedToRemove", ci);
			NoActionSelectedToEdit = ConfigWFRM.GetString("ErrorNoActionSelectedToEdit", ci);
			WarningNoActionsAdded = ConfigWFRM.GetString("ConfirmNoActionsAdded", ci);
			ConfirmRemoveItem = ConfigWFRM.GetString("ConfirmRemoveItem", ci);

			// Enable showing Up and Down order arrows
		    Actions1.ShowOrder = true;
			Actions1.ShowSelectOptions = true;
		}

		//Loads all the actions that have been configured
		private void LoadActions()
		{
			// Stores the resource key for the empty-list message and points the control at the
			// declined collection itself, so changes made through WFConfig.DeclinedActions appear
			// on the next bind.
			ucCWFData.myState["lblNoActionsConfigured"] = "lblNoDeclinedActionsConfigured";
			Actions1.ATC = ucCWFData.WFConfig.DeclinedActions;
		}

		/// <summary>
		/// Publish the workflow
		/// </summary>
		private bool PublishWorkflow()
		{
			try
			{   
                Common.PublishWorkflow(ucCWFData);   
				return true;
			}
			catch (Exception ex)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorPublishingWorkflow", ci);
				// On failure the error page is prepared: a localized summary, plus details that
				// add the inner exception message and stack trace when an inner exception exists,
				// with workflow settings as its back page.
				if (ex.InnerException != null)
					ucCWFData.myState["DetailedErrorMsg"] = ex.Message + Environment.NewLine + Environment.NewLine + ex.InnerException.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;
				else
					ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ucCWFData.ucBackPage = "pnlWorkflowSettings";
				ucCWFData.ucPage = "pnlErrorPage";
				MoveNextPage();
				// False tells the caller that navigation to the error page has already happened,
				// so the caller returns without overwriting ucPage and ucBackPage.
				return false;	// Don't relocate the user
			}
		}

		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			string pgToDisplay = "";

			switch(button)
			{
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back:
					
					pgToDisplay = "pnlApproved";					
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next:			//Preview
					// Preview passes the whole ucCWFData and the folder URL to ViewFlowPage.aspx
					// through Context.Items, which survives Server.Transfer, and records this
					// panel as the back page.
					ucCWFData.myState["SPFolderURL"] = spFolder.Url;
					ucCWFData.myState["RunTime"] = "false";
					ucCWFData.ucBackPage = "pnlDeclined";
					// Existing keys are overwritten rather than added, because Add on a key
					// already present throws.
					if(Context.Items.Contains("wpCWFData"))
					{
						Context.Items["wpCWFData"] = ucCWFData;
						Context.Items["FolderURL"] = spFolder.Url;
					}
					else
					{
						Context.Items.Add("wpCWFData", ucCWFData);
						Context.Items.Add("FolderURL", spFolder.Url);
					}
					// Server.Transfer ends the current response, so the code after the switch does
					// not run for preview.
					Server.Transfer("ViewFlowPage.aspx");
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel:
					
					pgToDisplay = "pnlWorkflowSettings";					
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Publish:
					
					if (PublishWorkflow())
					{
						// On success the browser goes to the ConfigureWorkflow page for this list
						// and folder, with the list GUID upper-cased inside braces; Redirect ends
						// the response, so the lines below are skipped.
						Response.Redirect(spWeb.Url + "/_layouts/K2V3/SWS/ConfigureWorkflow.aspx?List={" + spList.ID.ToString().ToUpper() + "}&Folder=" + spFolder.Url);
					}
					else
						//End the routine
						return;
					break;
			}

			//Store the back page in case the Cancel button is clicked.
			ucCWFData.ucBackPage = "pnlDeclined";

			//Set the next page
			ucCWFData.ucPage = pgToDisplay;
			// Every case that reaches here has ucBackPage set to this panel before moving on.
			MoveNextPage();
		}

		private void lnkAddAction_Click(object sender, System.EventArgs e)
		{
			// Sets up the shared add-action panel for a declined action: action type, label and
			// description keys, and "pnlDeclined" as the return panel.
			ucCWFData.myState["NewAction"] = "true";
			ucCWFData.myState["ActionType"] = SourceCode.SharePointWorkflowServices2005.ConfigObject.ActionTypes.Declined.ToString();
			ucCWFData.myState["Action"] = "LabelDeclinedAction";
			ucCWFData.myState["ShowActionLabel"] = "true";
			ucCWFData.myState["PageDescriptionID"] = "lblDeclinedActions_PageDescription";
			ucCWFData.myState["BackPanel"] = "pnlDeclined";
			ucCWFData.ucPage = "pnlAddAction";
			MoveNextPage();			
		}

		private void lnkRemoveSelectedAction_Click(object sender, System.EventArgs e)
		{
			int idx = -1;
			// Takes the first selected item; its Value is parsed as the action's index in
			// DeclinedActions. The client check CheckRemoveItem runs before this postback.
			foreach(ListItem li in Actions1.ActionsList())
			{
				if(li.Selected)
				{
					idx = int.Parse(li.Value);
					break;
				}
			}
			ucCWFData.WFConfig.DeclinedActions.Remove(idx);
			SaveTheState();
		}

		private void lnkEditSelectedAction_Click(object sender, System.EventArgs e)
		{
			ucCWFData.myState["NewAction"] = "false";
			ucCWFData.myState["LoadData"] = "true";
			ucCWFData.myState["ActionFirstLoad"] = "false";
			ucCWFData.myState["BackPanel"] = "pnlDeclined";
			ucCWFData.myState["ShowActionLabel"] = "true"; 
			int idx = -1;
			foreach(ListItem li in Actions1.ActionsList())
			{
				if(li.Selected)
				{
					idx = int.Parse(li.Value);
					break;
				}
			}

			// The selected action becomes currentAction, and its own Panel property names the page
			// shown next.
			ucCWFData.currentAction = ucCWFData.WFConfig.DeclinedActions.Item(idx);

			//Set the next page
			ucCWFData.ucPage = ucCWFData.currentAction.Panel;
			ucCWFData.ucBackPage = "pnlDeclined";
			MoveNextPage();		
		}
		#endregion " Events "
	
		#region " Methods "

		private void AddNextButtonAttributes()
		{
			// CheckPageInfo and ASP.NET client validation run first, and either failing cancels
			// the click. Otherwise the script disables the other nav buttons and the button
			// itself, then posts back explicitly through GetPostBackEventReference, since a button
			// disabled during its own click no longer submits itself.
			StringBuilder sb = new StringBuilder();

			// General function to check everything
			sb.Append("if (CheckPageInfo() == false) { return false }");

			//Validate all myValidators
			sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			sb.Append("if (Page_ClientValidate() == false) { return false; }} ");

			// The publish button is disabled too, but only when it is shown, since the script
			// addresses it by its rendered id.
			if(NavButtons1.ShowPublish)
				sb.Append("document.all('Panels1_DeclinedActions1_NavButtons1_btnPublish').disabled = true;");

			sb.Append("document.all('Panels1_DeclinedActions1_NavButtons1_btnBack').disabled = true;");
			sb.Append("document.all('Panels1_DeclinedActions1_NavButtons1_btnCancel').disabled = true;");
			sb.Append("this.disabled = true;");			
			sb.Append(this.Page.GetPostBackEventReference(NavButtons1.btnNext) + ";");
			NavButtons1.btnNext.Attributes.Add("onclick", sb.ToString());
		}

		private void AddPublishButtonAttributes()
		{
			StringBuilder sb = new StringBuilder();

			// General function to check everything
			sb.Append("if (CheckPageInfo() == false) { return false}");

			//Validate all myValidators
			sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			sb.Append("if (Page_ClientValidate() == false) { return false; }} ");

			sb.Append("document.all('Panels1_DeclinedActions1_NavButtons1_btnBack').disabled = true;");
			sb.Append("document.all('Panels1_DeclinedActions1_NavButtons1_btnNext').disabled = true;");
			sb.Append("document.all('Panels1_DeclinedActions1_NavButtons1_btnCancel').disabled = true;");
			// While the postback runs, the button caption changes to the localized LabelPublishing
			// text.
			sb.Append("this.value = '" + ConfigWFRM.GetString("LabelPublishing" ,ci) + "';");
			sb.Append("this.disabled = true;");
			sb.Append(this.Page.GetPostBackEventReference(NavButtons1.btnPublish) + ";");
			NavButtons1.btnPublish.Attributes.Add("onclick", sb.ToString());
		}

		private void AddAddLinkAttributes()
		{
			// The links clear or set the status-bar text on click, hover and focus, and suppress
			// the context menu.
			lnkAddAction.Attributes.Add("onclick", "window.status='';");
			lnkAddAction.Attributes.Add("onMouseOver", "window.status='" + lnkAddAction.Text + "'; return true;");
			lnkAddAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkAddAction.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkAddAction.Attributes.Add("onContextMenu", "return false;");
		}

		private void AddRemoveLinkAttributes()
		{
			// The remove postback happens only if the client function CheckRemoveItem returns
			// true.
			lnkRemoveSelectedAction.Attributes.Add("onclick", "window.status=''; return CheckRemoveItem();");
			lnkRemoveSelectedAction.Attributes.Add("onMouseOver", "window.status='" + lnkRemoveSelectedAction.Text + "'; return true;");
			lnkRemoveSelectedAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkRemoveSelectedAction.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkRemoveSelectedAction.Attributes.Add("onContextMenu", "return false;");
		}

		private void AddEditLinkAttributes()
		{
			// The edit postback happens only if the client function CheckEditActionSelected
			// returns true.
			lnkEditSelectedAction.Attributes.Add("onclick", "window.status=''; return CheckEditActionSelected();");
			lnkEditSelectedAction.Attributes.Add("onMouseOver", "window.status='" + lnkEditSelectedAction.Text + "'; return true;");
			lnkEditSelectedAction.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkEditSelectedAction.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkEditSelectedAction.Attributes.Add("onContextMenu", "return false;");
		}

		#endregion " Methods "

		#region " Web Form Designer generated code "
		
		protected override void OnInit(EventArgs e)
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
			this.lnkAddAction.Click += new System.EventHandler(this.lnkAddAction_Click);
			this.lnkRemoveSelectedAction.Click += new System.EventHandler(this.lnkRemoveSelectedAction_Click);
			this.lnkEditSelectedAction.Click += new System.EventHandler(this.lnkEditSelectedAction_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
	}
}
