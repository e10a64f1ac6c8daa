namespace SharePointWorkflowServices.Pages
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Text;
	using SourceCode.SharePointWorkflowServices2005.ConfigObject;
	using CWF = SourceCode.SharePointWorkflowServicesWebObject;

	/// <summary>
	/// Summary description for StagesList.
	/// </summary>
	public class StagesList : CWF.UCBase
	{
		/// <summary>
		/// Filled in by SetupControls on each visible render. The page script reads them as client
		/// ids and message texts.
		/// </summary>
		public string DefaultButton = "";
		public string BackButton = "";
		public string NoStagesAdded = "";
		public string NoStagesSelected = "";
		public string NoStagesToSelect = "";
		public string ConfirmRemoveItem = "";

		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected System.Web.UI.WebControls.ValidationSummary vsGeneralSettings;
		protected SharePointWorkflowServices.UserControls.Stages Stages1;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.LinkButton lnkAddStage;
		protected System.Web.UI.WebControls.Image Image2;
		protected System.Web.UI.WebControls.LinkButton lnkRemoveSelectedStage;

		protected System.Web.UI.WebControls.Image Image3;	
		protected System.Web.UI.WebControls.LinkButton lnkEditSelectedStage;

		protected System.Web.UI.WebControls.CustomValidator cvPageErrors;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Add Next Button Event Handler
			NavButtons1.navButtonClicked +=new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
			// Handlers are attached on every request because delegates are not kept between
			// postbacks. The nav and save events are raised after Load.
			Stages1.SavedClicked +=new SharePointWorkflowServices.UserControls.Stages.EventHandlerSaveClicked(Stages1_SavedClicked);
			
			// see if we should load the stages
			if (Parent.Visible && Visible)
			{
				// Stages1 gets its collection here so it has data when its own postback events
				// run. OnPreRender loads it again after any handler has changed the stages.
				LoadStages();
			}

		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			
			if(Visible && Parent.Visible)
			{
				ucCWFData.myState["FirstLoad"] = "true";
				LoadStages();
				SetupControls();
			}
		}
		#region Setup Controls
			
		private void SetupControls()
		{
			DefaultButton = "";
			// The client id is the UniqueID with ':' replaced by '_'. For example,
			// "Panels1:StagesList1:NavButtons1:btnCancel" becomes
			// "Panels1_StagesList1_NavButtons1_btnCancel", the form that the button scripts below
			// hard-code.
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":","_");
			
			// Publish is offered only while editing an existing workflow. This must run before the
			// attribute methods below, because they read ShowPublish.
			if(ucCWFData.myState["CreateNewWF"] == "false" && ucCWFData.myState["EditWorkflow"] == "true")
				NavButtons1.ShowPublish = true;

			// add the attributes to the buttons, must go after the load
			AddNextButtonAttributes();
			AddAddLinkAttributes();
			AddEditLinkAttributes();
			AddRemoveLinkAttributes();
			if(NavButtons1.ShowPublish)
				AddPublishButtonAttributes();	
			
			// Message texts for the client checks on the Next, Edit and Remove links and for the
			// remove confirmation.
			NoStagesAdded = ConfigWFRM.GetString("ErrorNoStagesAdded",ci);
			NoStagesSelected = ConfigWFRM.GetString("ErrorNoStageSelected",ci);
			NoStagesToSelect = ConfigWFRM.GetString("ErrorNoStagesToSelect",ci);
			ConfirmRemoveItem = ConfigWFRM.GetString("ConfirmRemoveItem", ci);
		}
		/// <summary>
		/// Loads the current stages
		/// </summary>
		private void LoadStages()
		{
			Stages1.STC = ucCWFData.WFConfig.Stages;
		}
		/// <summary>
		/// Returns false after storing the error in the shared state and moving to the error panel,
		/// whose back page is the workflow settings step. The caller must then not navigate again.
		/// </summary>
		private bool PublishWorkflow()
		{
			try
			{
				Common.PublishWorkflow(ucCWFData);
				return true;
			}
			catch(Exception ex)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorPublishingWorkflow",ci);
				// The detailed message carries the inner message and stack trace only when there
				// is an inner exception.
				if(ex.InnerException != null)
					ucCWFData.myState["DetailedErrorMsg"] = ex.Message + Environment.NewLine + Environment.NewLine + ex.InnerException.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;
				else
					ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ucCWFData.ucBackPage = "pnlWorkflowSettings";
				ucCWFData.ucPage = "pnlErrorPage";
				MoveNextPage();	
				
				return false;
			}
		}
		/// <summary>
	/// Navigation for back, next, and cancel buttons
	/// </summary>
	/// <param name="button"></param>
		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			string pageName = "";

			switch(button)
			{
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back:
					pageName = "pnlWorkflowSettings";
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel:
					pageName = "pnlApproved";
					break;
					
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next:
					// Next and Cancel lead to the same panel.
					pageName = "pnlApproved";
						
					break;
					
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Publish:
					// On success Response.Redirect ends the request, so the shared navigation
					// below never runs. On failure PublishWorkflow has already moved to the error
					// panel, hence the early return.
					if(PublishWorkflow())
					{
						Response.Redirect(spWeb.Url + "/_layouts/K2V3/SWS/ConfigureWorkflow.aspx?List={" + spList.ID.ToString().ToUpper() + "}&Folder=" + spFolder.Url);
					}
					else
						return;
					break;
			}

			// Every plain navigation records this step as the back page and copies the current
			// stage count into the settings before moving.
			ucCWFData.ucBackPage = "pnlStagesList";
			ucCWFData.ucPage = pageName;
			ucCWFData.WFConfig.Settings.Stages = ucCWFData.WFConfig.Stages.Count;
			MoveNextPage();
		}
		/// <summary>
		/// Moves to the page for adding a new stage
		/// </summary>
		private void lnkAddStage_Click(object sender, System.EventArgs e)
		{
			// for naming purposes in the PageDescription
			ucCWFData.myState["PageDescriptionID"] = "lblAddStageSettings_PageDescription";

			// Creates a new Escalation object for new stge
			ucCWFData.currentEscalation = new Escalation();

			// Sets the State to contain the id of the Stage being processed to -1, since it is a new Stage
			ucCWFData.currentStage = -1;
			
			// Moves to Add Stage page	
			ucCWFData.ucPage = "pnlStageSettings";
		
			ucCWFData.myState["NewStage"] = "true"; 
			ucCWFData.myState["StageAdded"] = "false";

			// Sets the Edit_FirstLoad value to true since it is the first page of the Edit Stages
			ucCWFData.myState["EditFirstLoad"] = "true";

			MoveNextPage();	
		}

		private void lnkEditSelectedStage_Click(object sender, System.EventArgs e)
		{
			// for naming purposes in the PageDescription
			ucCWFData.myState["PageDescriptionID"] = "lblEditStageSettings_PageDescription";

			// Finds the id of the Stage selected to edit
			int stageToEdit = -1;
			// Only the first selected item is used. With nothing selected the id stays -1, which
			// the client CheckStageSelected call is there to prevent.
			foreach(ListItem item in Stages1.StageList())
			{
				if(item.Selected)
				{
					stageToEdit = int.Parse(item.Value);
					break;
				}
			}

			// Sets the NewStage value to false since the current Stage being processed is not new
			ucCWFData.myState["NewStage"] = "false"; 

			// Sets the Edit_FirstLoad value to true since it is the first page of the Edit Stages
			ucCWFData.myState["EditFirstLoad"] = "true";

			// Creates a new Escalation object
			ucCWFData.currentEscalation = new Escalation();

			// Sets the State to contain the id of the selected Stage (to edit)
			ucCWFData.currentStage = stageToEdit;
			
			// Moves to the Stage Settings page
			ucCWFData.ucPage = "pnlStageSettings";
			Common.IsNewStage = false;
			MoveNextPage();	
		}

		private void lnkRemoveSelectedStage_Click(object sender, System.EventArgs e)
		{
			// Finds the id of the Stage selected to delete
			int stageToRemove = -1;
			foreach(ListItem item in Stages1.StageList())
			{
				if(item.Selected)
				{
					// The first selected item wins, and -1 remains when nothing is selected.
					stageToRemove = int.Parse(item.Value);
					break;
				}
			}
			
			// Removes the selectd Stage	
			ucCWFData.WFConfig.Stages.Remove(stageToRemove);

			// Sets State to contain a new Escalation object
			ucCWFData.currentEscalation = new Escalation();

			// Persists the changed stage list, and OnPreRender then rebinds Stages1 from it.
			this.SaveTheState();
		}
		#endregion

		#region Form Field Event Handlers
		
		// This function adds next button validations on the client side
		private void AddNextButtonAttributes()
		{
			StringBuilder sb = new StringBuilder();
			// The client checks run first, and any false result cancels the click before anything
			// is disabled.
			sb.Append("if (CheckStageAdded() == false) { return false}");
			sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			sb.Append("if (Page_ClientValidate() == false) { return false; }} ");
			if(NavButtons1.ShowPublish)
				sb.Append("document.all('Panels1_StagesList1_NavButtons1_btnPublish').disabled = true;");
			sb.Append("document.all('Panels1_StagesList1_NavButtons1_btnBack').disabled = true;");
			sb.Append("document.all('Panels1_StagesList1_NavButtons1_btnCancel').disabled = true;");
			// This button and the others are disabled to stop a second submit. A disabled button
			// no longer posts back by itself, so the postback reference appended next raises the
			// Next click explicitly.
			sb.Append("this.disabled = true;");
			sb.Append(this.Page.GetPostBackEventReference(NavButtons1.btnNext));
			sb.Append(";");
			NavButtons1.btnNext.Attributes.Add("onclick", sb.ToString());
		}
		
		private void AddPublishButtonAttributes()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("if (CheckPageInfo() == false) { return false}");
			sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			sb.Append("if (Page_ClientValidate() == false) { return false; }} ");
			sb.Append("document.all('Panels1_StagesList1_NavButtons1_btnBack').disabled = true;");
			sb.Append("document.all('Panels1_StagesList1_NavButtons1_btnNext').disabled = true;");
			sb.Append("document.all('Panels1_StagesList1_NavButtons1_btnCancel').disabled = true;");
			sb.Append("this.value = '" + ConfigWFRM.GetString("LabelPublishing",ci) + "';");
			sb.Append("this.disabled = true;");
			sb.Append(this.Page.GetPostBackEventReference(NavButtons1.btnPublish));
			sb.Append(";");
			NavButtons1.btnPublish.Attributes.Add("onclick", sb.ToString());
		}
		private void AddAddLinkAttributes()
		{
			// Shows the link text in the status bar on hover, clears it on click and focus, and
			// blocks the context menu on the link.
			lnkAddStage.Attributes.Add("onclick","window.status='';");
			lnkAddStage.Attributes.Add("onMouseOver","window.status='" + lnkAddStage.Text + "'; return true;");
			lnkAddStage.Attributes.Add("onMouseOut","window.status=''; return true;");
			lnkAddStage.Attributes.Add("onFocus","window.status=''; return true;");
			lnkAddStage.Attributes.Add("onContextMenu","return false;");
		}
		private void AddRemoveLinkAttributes()
		{
			// If CheckRemoveItem returns false the postback is cancelled, so no stage is removed.
			lnkRemoveSelectedStage.Attributes.Add("onclick","window.status=''; return CheckRemoveItem();");
			lnkRemoveSelectedStage.Attributes.Add("onMouseOver","window.status='" + lnkRemoveSelectedStage.Text + "'; return true;");
			lnkRemoveSelectedStage.Attributes.Add("onMouseOut","window.status=''; return true;");
			lnkRemoveSelectedStage.Attributes.Add("onFocus","window.status=''; return true;");
			lnkRemoveSelectedStage.Attributes.Add("onContextMenu","return false;");
		}
		private void AddEditLinkAttributes()
		{
			// The postback runs only if CheckStageSelected returns true.
			lnkEditSelectedStage.Attributes.Add("onclick","window.status=''; return CheckStageSelected();");
			lnkEditSelectedStage.Attributes.Add("onMouseOver","window.status='" + lnkEditSelectedStage.Text + "'; return true;");
			lnkEditSelectedStage.Attributes.Add("onMouseOut","window.status=''; return true;");
			lnkEditSelectedStage.Attributes.Add("onFocus","window.status=''; return true;");
			lnkEditSelectedStage.Attributes.Add("onContextMenu","return false;");
		}
		#endregion
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load and click handlers are
			// attached before those events can be raised.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lnkAddStage.Click += new System.EventHandler(this.lnkAddStage_Click);
			this.lnkRemoveSelectedStage.Click += new System.EventHandler(this.lnkRemoveSelectedStage_Click);
			this.lnkEditSelectedStage.Click += new System.EventHandler(this.lnkEditSelectedStage_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Persists the state whenever Stages1 reports a save.
		/// </summary>
		private void Stages1_SavedClicked()
		{
			SaveTheState();
		}
	}
}
