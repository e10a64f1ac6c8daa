/*
 * Runs the wizard step where the user picks a workflow action to add to the approval or declined
 * list. On each visible render it reloads the available actions, keeps them in ViewState, and
 * fills the drop-down with only the actions that may still be added. The choice is passed on
 * through the shared ucCWFData.myState dictionary. When Next or Cancel is clicked, the handler
 * stores the selection and the flags for the next panel, sets ucCWFData.ucPage and calls
 * MoveNextPage.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Resources;
using System.Web.Security;

using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SharePointWorkflowServices.UserControls;
using SourceCode.SharePointWorkflowServicesWebObject;
using Action = SourceCode.SharePointWorkflowServices2005.ConfigObject.Action;

namespace SharePointWorkflowServices.Pages
{
	public class AddAction : UCBase 
	{
		protected Label lblSelectAction;
		protected Label lblSelectAnAction;
		protected DropDownList ddlActions;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected HtmlTableCell tdDescription;
		protected Label lblActionDescription;
		protected Label lblSelectActionInstructions;

		/// <summary>
		/// Set in SetupControls to the Next and Cancel buttons' UniqueIDs with colons replaced by
		/// underscores, so "NavButtons1:btnNext" becomes "NavButtons1_btnNext".
		/// </summary>
		public string DefaultButton = "";
		public string BackButton = "";
		
		#region Actions
		ActionsCollection _actions;
		/// <summary>
		/// Lazily resolves the action list: first the cached field, then ViewState, and only then a
		/// fresh call to Common.GetWorkflowActions. The setter writes both, so the list survives
		/// postbacks.
		/// </summary>
		private ActionsCollection myActions
		{
			get
			{
				if(_actions == null)
				{
					if(ViewState["Actions"] != null)
					{
						_actions = (ActionsCollection)ViewState["Actions"];
					}
					else
					{
						_actions = Common.GetWorkflowActions(ConfigWFRM, ci);
					}
				}
				return _actions;
			}
			set
			{
				_actions = value;
				ViewState["Actions"] = value;
			}
		}

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			//wire up nav button clicks
			NavButtons1.navButtonClicked += new NavButtons.EventHandlerButtonClicked(this.NavButtons1_navButtonClicked);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// Work is skipped unless both this control and its parent are visible.
			if(this.Visible && this.Parent.Visible)
			{
				SetupControls();
				PopulateActions();
				if(ddlActions.Items.Count == 0)
				{
					// An empty list means nothing is selected, so GetActionData stores
					// SelectedActionIndex "0" and its empty panel result is not used.
					GetActionData();
				}
			}
		}

		private void SetupControls()
		{
			DefaultButton = NavButtons1.btnNext.UniqueID.Replace(":","_");
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":","_");
			
			ucCWFData.myState["FirstLoad"] = "true";

			//wire up nav button clicks
			NavButtons1.navButtonClicked += new NavButtons.EventHandlerButtonClicked(this.NavButtons1_navButtonClicked);
			NavButtons1.HideBack = true;

			// Makes a change of selection call the client-side ShowDescription function.
			ddlActions.Attributes.Add("onchange", "ShowDescription();");

			//Clear anything that may be set as we are creating a new action and dont want the collection values to carry acrross
			ucCWFData.currentAction = null;
		}
		
		private void PopulateActions()
		{
			myActions = Common.GetWorkflowActions(ConfigWFRM, ci);
			ddlActions.Items.Clear();
			foreach(Action action in myActions)
			{
				if(CanAddAction(action))
				{
					// The item text is the action name and the item value is its description, so
					// the description is what gets shown and saved.
					ddlActions.Items.Add(new ListItem(action.Name, action.Description));
				}
			}
			if(ddlActions.Items.Count > 0)
				lblActionDescription.Text = ddlActions.Items[0].Value;
			//Reload the selected item if there is any....
			if(ucCWFData.myState["ActionSelected"].Length > 0)
			{
				// FindByValue matches on the description and returns the first equal item; the
				// saved value must still be in the list or this line gets null.
				ddlActions.Items.FindByValue(ucCWFData.myState["ActionSelected"]).Selected = true;
				lblActionDescription.Text = ddlActions.SelectedItem.Value;
			}

		}

		/// <summary>
		/// Returns whether an action may be offered. It parses ActionType case-insensitively to
		/// pick the approval or declined list. If an existing action's name contains this action's
		/// name, for example "Send Mail 2" containing "Send Mail", AllowMultiple decides; otherwise
		/// the action is allowed.
		/// </summary>
		private bool CanAddAction(Action action)
		{
			if((ActionTypes)Enum.Parse(typeof(ActionTypes), ucCWFData.myState["ActionType"],true) == ActionTypes.Approval)
			{
				foreach(Action existingAction in ucCWFData.WFConfig.ApprovalActions)
				{
					if(existingAction.Name.IndexOf(action.Name) > -1)
					{
						return action.AllowMultiple;
					}
				}
			}
			else
			{
				foreach(Action existingAction in ucCWFData.WFConfig.DeclinedActions)
				{
					if(existingAction.Name.IndexOf(action.Name) > -1)
					{
						return action.AllowMultiple;		
					}
				}
			}
			return true;
		}

		private void NavButtons1_navButtonClicked(UCBase.NavButton button)
		{
			string nextPage = "";
			switch(button)
			{
				case UCBase.NavButton.Next:
					//Save the selected action index
					ucCWFData.myState["ActionSelected"] = ddlActions.SelectedItem.Value;
					ucCWFData.myState["NewAction"] = "true";
					ucCWFData.myState["LoadData"] = "false";
					ucCWFData.myState["ActionFirstLoad"] = "true";
					ucCWFData.ucBackPage = "pnlAddAction";
					nextPage = GetActionData();
					break;
				case UCBase.NavButton.Cancel:
					// Cancel returns to whichever panel was recorded as BackPanel; any other
					// button leaves nextPage empty.
					nextPage = ucCWFData.myState["BackPanel"];
					break;
			}
			ucCWFData.ucPage = nextPage;
			MoveNextPage();
		}

		/// <summary>
		/// Function that returns the name of the panel to display based on the 
		/// action selected and sets up viewstate
		/// </summary>
		private string GetActionData()
		{
			int actionIndex = 0;
			string panel = "";

			foreach(Action act in myActions)
			{
				// Matches on the item text, which is the action name, not on the value.
				if(ddlActions.SelectedItem != null && act.Name == ddlActions.SelectedItem.Text)
				{
					// The action's Order becomes the saved index, and the search stops at the
					// first match. With no match the index stays 0 and the panel stays empty.
					actionIndex = act.Order;
					panel = act.Panel;
					ucCWFData.myState["ActionBase"] = act.ActionBase;
					break;
				}
			}

			//Saves us checking against selectedItem.Value for applicable panel...this will either be a match or it wont
			ucCWFData.myState["SelectedActionIndex"] = actionIndex.ToString();

			return panel;
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			// Attaching the Load handler before base.OnInit ensures Page_Load is wired before the
			// load phase fires.
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
