/*
 * Edits one workflow stage: its name, description, parallel or serial type, required approval
 * count, users and escalation. The stage being edited is a Stage object kept in the ASP.NET cache
 * under a GUID key stored in ucCWFData.myState["UniqueID"]. On the first render after
 * EditFirstLoad is set, InitStage creates or picks the stage and caches it, and every render then
 * fills the controls from it through LoadAll. On a postback, Page_Load copies the form back into
 * the cached stage before the click handlers run, so Finish can append it (AddStage) or copy it
 * onto the configured stage (UpdateCurrentStage). The user and escalation links store values in
 * ucCWFData and switch to other panels.
 */
namespace SharePointWorkflowServices.Pages
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using SourceCode.SharePointWorkflowServices2005.ConfigObject ;
    using System.Text.RegularExpressions ; 
	public class StageSettings : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
        protected System.Web.UI.WebControls.Label lblEscalationStatus;
        protected System.Web.UI.WebControls.LinkButton lnkStageEscalation;
        protected System.Web.UI.WebControls.TextBox txtName;
        protected System.Web.UI.WebControls.TextBox txtStageDesc;
        protected System.Web.UI.WebControls.Label lblStageType;		
        protected System.Web.UI.WebControls.RadioButton chbParallelStageType;					
        protected System.Web.UI.WebControls.RadioButton chbSerialStageType;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.WebControls.Label lblStageEscalation  ;
		protected System.Web.UI.WebControls.Label lblStageBusinessRules  ;
        protected System.Web.UI.WebControls.Label lblApprovals;
        protected System.Web.UI.WebControls.DropDownList ddlApprovals;
        protected System.Web.UI.WebControls.Label lblStageSettings;
        protected System.Web.UI.WebControls.Label lblStageUsers;
        protected System.Web.UI.WebControls.LinkButton lnkAddUsers;
        protected System.Web.UI.WebControls.LinkButton lnkRemoveSelectedUsers;
        protected System.Web.UI.WebControls.LinkButton lnkEditSelectedUsers;
        protected System.Web.UI.WebControls.Image imgRemoveUser;
		protected System.Web.UI.WebControls.Image imgAddusers;
		protected System.Web.UI.WebControls.Image imgEditUser;
        protected System.Web.UI.WebControls.Label lblStageSettingsInstructions;
        protected System.Web.UI.WebControls.Label lblStageTypeInstructions;
        protected System.Web.UI.WebControls.Label lblStageEscalationInstructions;
        protected System.Web.UI.WebControls.Label lblStageBusinessRulesInstructions;
        protected System.Web.UI.WebControls.Label lblStageUsersInstructions;
        protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.WebControls.Label lblDescription;


		protected SharePointWorkflowServices.UserControls.Users Users1;
        protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;

        /// <summary>
        /// Pipe-separated, lower-cased titles of the other stages, e.g. "approve|publish|" while
        /// editing "Review". It sits in a hidden input so it survives postbacks, and it is built
        /// only while empty.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hStageNames;



        /// <summary>
        /// Backing field for EditStage. It is null at the start of each request, so the first read
        /// reloads the stage from the cache.
        /// </summary>
        private Stage _editStage = null;
		/// <summary>
		/// Stage under edit, shared across requests through the cache under myState["UniqueID"].
		/// The setter writes both the field and the cache entry, so UniqueID must be set before
		/// assigning. If the cache entry has expired, the getter returns null.
		/// </summary>
		private Stage EditStage
		{
			get
			{
				if (_editStage == null)
				{
					_editStage = (Stage)Cache[ucCWFData.myState["UniqueID"]];
				}
				return _editStage;
			}
			set
			{
				_editStage = value;
				Cache[ucCWFData.myState["UniqueID"]] = value;
			}
		}
		#region variables
        /// <summary>
        /// Localized messages and a client id, filled by SetupControls on every render and empty
        /// until it runs.
        /// </summary>
        public string DefaultButton = "";
        public string BackButton = "";
        public string AddressBook = "" ;
        public string NoStageNameEntered   ="";
		public string NoUsersAdded		   ="";
        public string NoUsersToSelect      ="";
        public string NoUsersSelectedToEdit ="";
        public string NoUsersSelectedToRemove = "" ;
        public string ConfirmRemoveUsers   ="";
        public string InvalidCharacters = "";
        public string DuplicateNames = "";
        #endregion		
		#region WebForms Code

		private void Page_Load(object sender, System.EventArgs e)
		{		
			NavButtons1.navButtonClicked +=new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
            // We need to update control properties dynamically if we are on this page.
			// - If a stage is saved without users, the error message is displayed then the user navigates back to this page, 
			//   the properties of the Users control are not set as the LoadData method is called after this code block. LoadData
			//   only gets called when the "FirstLoad" value has changed.			
			if (Visible && Parent.Visible && Cache[ucCWFData.myState["UniqueID"]] != null)
				UpdateData();			
		}
       
        /// <summary>
        /// Runs after postback events, so the controls show the stage as this request's handlers
        /// left it. When EditFirstLoad is "true", the name list is cleared and a new cache entry is
        /// made before LoadAll. The flag is then turned off so later postbacks keep the cached
        /// stage.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {            
			base.OnPreRender(e);
			if (Visible && Parent.Visible)
			{
				if (ucCWFData.myState["EditFirstLoad"] == "true")
				{		  
                    // Cleared so SetupControls rebuilds the list against the stage that InitStage
                    // is about to pick.
                    hStageNames.Value = "";
					InitStage();
					ucCWFData.myState["EditFirstLoad"] = "false";	
				}
			    LoadAll();				
			}			
        }

		private void SetupControls()
		{
			DefaultButton = "";
			// Client id of the cancel button, with colons replaced by underscores.
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":","_");

			//translations
			if (ucCWFData.myState["NewStage"] == "true")
				InitThePageTitle("lblAddStageSettings_PageTitle");
			else
				InitThePageTitle("lblEditStageSettings_PageTitle");
            DuplicateNames = ConfigWFRM.GetString("ErrorDuplicateStageName", ci);
            AddressBook = ConfigWFRM.GetString("btnAddressBook", ci);
            NoStageNameEntered      = ConfigWFRM.GetString("ErrorNoStageNameEntered",ci);
			NoUsersAdded			= ConfigWFRM.GetString("ErrorNoUsersAdded",ci);
            NoUsersToSelect         = ConfigWFRM.GetString("ErrorNoUsersToSelect",ci);
            NoUsersSelectedToEdit   = ConfigWFRM.GetString("ErrorNoUsersSelectedToEdit",ci);
            NoUsersSelectedToRemove = ConfigWFRM.GetString("ErrorNoUsersSelectedToRemove",ci);
            ConfirmRemoveUsers      = ConfigWFRM.GetString("ConfirmRemoveItem",ci);
            InvalidCharacters		= ConfigWFRM.GetString("ErrorInvalidCharacters",ci);
			NavButtons1.HideBack	= true;
			NavButtons1.NextLabel	= ConfigWFRM.GetString("btnFinish",ci);
			// Finish posts back only when the client-side CheckPageInfo returns true; CheckFields
			// repeats the checks on the server.
			NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");

            SetupAddUserLink();
            SetupRemoveUserLink();
            SetupEditUserLink();

            // Built once per edit session. The title comparison ignores case, so every stage whose
            // title matches the edited one ignoring case is left out.
            if (hStageNames.Value.Length == 0)
            {
                foreach(Stage g in ucCWFData.WFConfig.Stages)
                {
                    if (g.Title.ToLower() != EditStage.Title.ToLower())
                        hStageNames.Value += g.Title.ToLower() + "|";
                }
            }
		}

		/// <summary>
		/// DateTime.MaxValue equals Cache.NoAbsoluteExpiration, so the entry expires only after 30
		/// minutes without being read. It replaces the entry the EditStage setter added.
		/// </summary>
		private void InitCacheObject()
		{
			// Create the Stage object and add it to the cache Object
			Cache.Insert(ucCWFData.myState["UniqueID"], EditStage, null, 
				DateTime.MaxValue,
				new System.TimeSpan(0,0,30,0,0), System.Web.Caching.CacheItemPriority.Normal, null);
		}


		/// <summary>
		/// A fresh GUID gives each edit session its own cache key. A new stage (NewStage "true" and
		/// currentStage -1) gets Number equal to the stage count, e.g. 3 when three stages exist,
		/// which AddStage later uses as currentStage. Otherwise the stage at currentStage is
		/// edited, and it is first given an empty Escalation if it has none, so SetEscalation can
		/// read Enabled.
		/// </summary>
		private void InitStage()
		{
			ucCWFData.myState["UniqueID"] = Guid.NewGuid().ToString();
			if ((ucCWFData.myState["NewStage"] == "true")&&(ucCWFData.currentStage == -1))
			{
				EditStage = new Stage();
				EditStage.Number =  ucCWFData.WFConfig.Stages.Count;
			}
			else
			{
				if (ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Escalation == null)  
					ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Escalation = new Escalation();
				EditStage = ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage);
			}
			// We initialize an object in the cache - used for each call to update the user properties
			InitCacheObject();		
		}
		
		/// <summary>
		/// Used on Finish for a new stage. The escalation comes from ucCWFData.currentEscalation,
		/// which lnkStageEscalation_Click sets to this stage's escalation.
		/// </summary>
		private void AddStage()
		{
			EditStage.Escalation = ucCWFData.currentEscalation;		
			ucCWFData.WFConfig.Stages.Add(EditStage);
			ucCWFData.currentStage = EditStage.Number;
		}


        /// <summary>
        /// Order matters: SetupControls builds the name list from EditStage, and LoadData sizes the
        /// approvals list from the user count before the users are bound. The order column is shown
        /// only for serial stages.
        /// </summary>
        private void LoadAll()
        {
            SetupControls();			
            LoadData();				
            LoadUsers();
            if (chbParallelStageType.Checked)
			{
                Users1.ShowOrder = false;
			}
			else
			{
				Users1.ShowOrder = true;
			}         
        }


		/// <summary>
		/// Copies the values from the cached EditStage onto the configured stage at currentStage.
		/// It relies on Page_Load having run UpdateData earlier in the same request.
		/// </summary>
		private void UpdateCurrentStage()
		{          
			Stage tempStage = EditStage;
			
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Title				= tempStage.Title;
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Description			= tempStage.Description;	
			// Business Rules
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).RequiredApprovals    = tempStage.RequiredApprovals;   
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Type					= tempStage.Type; 		
			
			// Users
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).DestinationObjects = tempStage.DestinationObjects;  	
			
			// Escalations			
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Escalation = EditStage.Escalation;
		}

		private void LoadData()
		{
            //--------------------------------------------
			// Stage Details
			txtName.Text			= EditStage.Title ;
			// UpdateData stores the description XML-name-encoded, so it is decoded here for
			// display.
			txtStageDesc.Text		= System.Xml.XmlConvert.DecodeName(EditStage.Description);
            SetEscalation();           
            if (EditStage.Type.ToLower() == "parallel")
            {
                chbParallelStageType.Checked = true ; 
                chbSerialStageType.Checked = false;
            }
            else
            {
                chbParallelStageType.Checked = false ; 
                chbSerialStageType.Checked = true;
            }

            // The list holds "All" and then 1 to n-1 for n users, e.g. All,1,2,3 for four users.
            // With zero or one user only "All" exists and nothing is selected explicitly.
            ddlApprovals.Items.Clear();
            ddlApprovals.Items.Add(ConfigWFRM.GetString("LabelAllApprovals" ,ci));
            
            for(int i=1;i<EditStage.DestinationObjects.Count;i++)
            {
                ddlApprovals.Items.Add(i.ToString());
            }
            if (ddlApprovals.Items.Count > 1)
            {
                // Both 0 and -1 mean every user must approve.
                if (EditStage.RequiredApprovals == 0 || EditStage.RequiredApprovals == -1)
                    ddlApprovals.Items.FindByText(ConfigWFRM.GetString("LabelAllApprovals", ci)).Selected = true;
                else
                {
                    // A requirement at or above the user count maps to the highest number, n-1.
                    // With four users, a requirement of 5 lands here and one of 4 takes the
                    // Items[3] branch below; both select "3".
                    if (EditStage.RequiredApprovals > EditStage.DestinationObjects.Count)
                    {
                        ddlApprovals.Items.FindByText((EditStage.DestinationObjects.Count - 1).ToString()).Selected = true;
                    }
                    else
                    {
                        // Item values equal their text, so FindByValue finds "2" for a requirement
                        // of 2.
                        if (EditStage.RequiredApprovals >= ddlApprovals.Items.Count)
                            ddlApprovals.Items[EditStage.RequiredApprovals - 1].Selected = true;
                        else
                            ddlApprovals.Items.FindByValue(EditStage.RequiredApprovals.ToString()).Selected = true;
                    }
                }
            }            
        }
		/// <summary>
		/// Runs from Page_Load on each postback while the page is shown and the stage is cached,
		/// before click handlers. "All" is stored as -1, and Type is stored as lower-case
		/// "parallel" or "serial".
		/// </summary>
		private void UpdateData()
		{
			//---------------------------------------
			// Stage Details
			EditStage.Title				= txtName.Text;  	
			EditStage.Description		= System.Xml.XmlConvert.EncodeName(txtStageDesc.Text);
            // Business Rules
            if (ddlApprovals.Items.Count > 0)
            {
                // Compared with the localized label, which must match the text LoadData added.
                if (ddlApprovals.SelectedItem.Text == ConfigWFRM.GetString("LabelAllApprovals", ci))
                    EditStage.RequiredApprovals = -1;
                else
                    EditStage.RequiredApprovals = int.Parse(ddlApprovals.SelectedItem.Text);
            }
			if (chbParallelStageType.Checked)
				EditStage.Type = "parallel";
			else
				EditStage.Type = "serial";
        }

		/// <summary>
		/// Writes the form values straight onto the configured stage at currentStage, without going
		/// through EditStage.
		/// </summary>
		private void SaveData()
		{
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Title				= txtName.Text;  	
			ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Description			= System.Xml.XmlConvert.EncodeName(txtStageDesc.Text);	
			// Business Rules
            if (ddlApprovals.Items.Count > 0)
            {
                if (ddlApprovals.SelectedItem.Text == ConfigWFRM.GetString("LabelAllApprovals", ci))
                    ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).RequiredApprovals = -1;
                else
                    ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).RequiredApprovals = int.Parse(ddlApprovals.SelectedItem.Text);
            }
			if (chbParallelStageType.Checked)
				ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Type				= "parallel"; 	
			else
				ucCWFData.WFConfig.Stages.Item(ucCWFData.currentStage).Type				= "serial";
		}	        
		
		/// <summary>
		/// EnableSaveOrder is set to true here only for serial stages and is left unchanged
		/// otherwise. The Users control then binds the stage's DestinationObjects.
		/// </summary>
		private void LoadUsers()
		{
			if (EditStage.Type.ToLower() == "serial")
                Users1.EnableSaveOrder = true;
            
			Users1.DOC = EditStage.DestinationObjects; 				
		}

		private void SetEscalation()
		{
			
			// Reads Escalation.Enabled, so the stage's Escalation must not be null here.
			if (EditStage.Escalation.Enabled)
			{
				lblEscalationStatus.Text = ConfigWFRM.GetString("LabelEscalationStatusEnabled",ci);
				lnkStageEscalation.Text = ConfigWFRM.GetString("lnkEditEscalation",ci);
			}
			else
			{
				lblEscalationStatus.Text = ConfigWFRM.GetString("LabelEscalationStatusDisabled",ci);
				lnkStageEscalation.Text = ConfigWFRM.GetString("lnkAddEscalation",ci);
			}
			AddEscalationLink();
 		}

 		#endregion

		#region event code


		/// <summary>
		/// The onclick handler returns the result of the client-side CheckPage, so a false result
		/// stops the postback. The mouse-over text uses the link text, which SetEscalation sets
		/// first. The context menu is blocked.
		/// </summary>
		private void AddEscalationLink()
		{
			lnkStageEscalation.Attributes.Add("onclick", "window.status=''; return CheckPage();");
			lnkStageEscalation.Attributes.Add("onMouseOver", "window.status='" + lnkStageEscalation.Text + "'; return true;");
			lnkStageEscalation.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkStageEscalation.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkStageEscalation.Attributes.Add("onContextMenu", "return false;");
		}

        /// <summary>
        /// Same handlers as the escalation link; the postback is gated by CheckPage.
        /// </summary>
        private void SetupAddUserLink()
        {
            lnkAddUsers.Attributes.Add("onclick", "window.status=''; return CheckPage();");
            lnkAddUsers.Attributes.Add("onMouseOver", "window.status='" + lnkAddUsers.Text + "'; return true;");
            lnkAddUsers.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkAddUsers.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkAddUsers.Attributes.Add("onContextMenu", "return false;");
        }

		/// <summary>
		/// The postback is gated by the client-side CheckEditUserSelected.
		/// </summary>
		private void SetupEditUserLink()
		{
			lnkEditSelectedUsers.Attributes.Add("onclick", "window.status=''; return CheckEditUserSelected();");
			lnkEditSelectedUsers.Attributes.Add("onMouseOver", "window.status='" + lnkEditSelectedUsers.Text + "'; return true;");
			lnkEditSelectedUsers.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkEditSelectedUsers.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkEditSelectedUsers.Attributes.Add("onContextMenu", "return false;");
		}

        /// <summary>
        /// The postback is gated by the client-side ConfirmUserRemoval.
        /// </summary>
        private void SetupRemoveUserLink()
        {
            lnkRemoveSelectedUsers.Attributes.Add("onclick", "window.status=''; return ConfirmUserRemoval();");
            lnkRemoveSelectedUsers.Attributes.Add("onMouseOver", "window.status='" + lnkRemoveSelectedUsers.Text + "'; return true;");
            lnkRemoveSelectedUsers.Attributes.Add("onMouseOut", "window.status=''; return true;");
            lnkRemoveSelectedUsers.Attributes.Add("onFocus", "window.status=''; return true;");
            lnkRemoveSelectedUsers.Attributes.Add("onContextMenu", "return false;");
        }

		/// <summary>
		/// Runs the checks in order and stops at the first failure, registering an alert script; it
		/// returns true only if all of them pass. The duplicate check is case-sensitive and skips
		/// the stage with the same Number, so keeping the stage's own name passes.
		/// </summary>
		private bool CheckFields()
		{
            foreach (Stage gs in ucCWFData.WFConfig.Stages)
            {
                if (gs.Number != EditStage.Number && gs.Title == txtName.Text)
                {
                    string strScript = DuplicateNames;
                    Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strScript + "');</script>");
                
                    return false;
                }
            }

			//Length checks
			if ((txtName.Text.Length) > 255)
			{
				//translation
				string strName = ConfigWFRM.GetString("ErrorTextExceedingCharLimit255",ci).Replace("{0}",lblName.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strName + "');</script>");
				return false;
			}

			if ((txtStageDesc.Text.Length) > 8000)
			{
				//translation
				string strDesc = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000",ci).Replace("{0}",lblDescription.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strDesc + "');</script>");
				return false;
			}

			// Invalid character checks
			Regex r		= new Regex("^[a-zA-Z0-9]*[a-zA-Z0-9\\s,.\\-_\\(\\)]+$");
			if (!r.IsMatch(txtName.Text)) 
			{
				//translation
				string strName = ConfigWFRM.GetString("ErrorInvalidCharacters",ci).Replace("{0}",lblName.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strName + "');</script>");                
				return false;
			}

			r	= new Regex(Common.DefaultRegEx);
			// An empty description skips the pattern check.
			if ((txtStageDesc.Text.Length > 0) && (!r.IsMatch(txtStageDesc.Text)))
			{
				//translation
				string strDesc = ConfigWFRM.GetString("ErrorInvalidCharacters",ci).Replace("{0}",lblDescription.Text); 
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strDesc + "');</script>");                
				return false;
			}
            return true;

		}
		/// <summary>
		/// On Next, invalid fields keep the user on the page. A valid new stage is appended and
		/// StageAdded is set; an existing stage is updated. Cancel on a new stage removes the entry
		/// at currentStage. Every path except a failed Next saves the state and returns to the
		/// stage list.
		/// </summary>
		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			bool error = false; 
			switch(button)	
			{
				case NavButton.Next:
					if (CheckFields())
					{
						if (ucCWFData.myState["NewStage"] == "true")
						{
							ucCWFData.myState["StageAdded"] = "true";
							AddStage();
						}
						else
							UpdateCurrentStage();
					}
					else
						error = true;
					break;
				case NavButton.Cancel:
					if (ucCWFData.myState["NewStage"] == "true")
						ucCWFData.WFConfig.Stages.Remove(ucCWFData.currentStage);
					break;
			}
			if (error == false)
			{				
				SaveTheState();
				ucCWFData.ucPage = "pnlStagesList";
				MoveNextPage();
			}
		}

        private void AddUsers_Click(object sender, System.EventArgs e)
        {
            // Clears the add-users panel's inputs before switching to it.
            ucCWFData.myState["Users"] = "";
            ucCWFData.myState["Instructions"] = "";
            ucCWFData.myState["NotifyByEmail"] = false.ToString();
            ucCWFData.ucPage = "pnlAddUsers";
            MoveNextPage();
        }

		private void RemoveSelectedUsers_Click(object sender, System.EventArgs e)
		{
            bool removed = false;
            // Selected users are removed by list item value, and the loop runs over the control's
            // list rather than DestinationObjects.
            ListItemCollection controlUsersList = Users1.UsersList();
			foreach (ListItem li in controlUsersList)
			{
				if (li.Selected)
                {
                    removed = true;
                    EditStage.DestinationObjects.Remove((li.Value).ToString());
                }
			}
            // Renumbers Order from 0 to close the gaps; removing the second of four users leaves
            // orders 0, 1, 2.
            int x = 0;
            foreach (DestObject dobj in EditStage.DestinationObjects)
            {
                dobj.Order = x;
                x++;
            }
            if (!removed)
            {
                string strScript = "If you would like to remove users from this stage, select them and press \"Remove Selected Users\"";
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strScript + "');</script>");                
            }
								
		}
		private void lnkEditSelectedUsers_Click(object sender, System.EventArgs e)
		{		
			// Selected items are matched to DestObject.Name by display text and joined with pipes,
			// e.g. "Ann|Bob" after the trailing pipe is cut. If nothing matches, the page stays as
			// it is with no message.
			String users = "";
            ListItemCollection controlUsersList = Users1.UsersList();
			ucCWFData.myState["SelectedUsers"] = "";

			foreach(ListItem li in controlUsersList)
			{		
				if (li.Selected)
				{
					foreach(DestObject dobj in EditStage.DestinationObjects)
					{
						if (dobj.Name == li.Text)
							users += dobj.Name + "|"; 					
					}
				}
			}

			if (users.Length > 0)
			{
				users = users.Substring(0,users.Length-1);
				ucCWFData.myState["SelectedUsers"] = users;
				// FirstLoad tells the edit-users panel to load the selection afresh.
				ucCWFData.myState["FirstLoad"] = "true";
				ucCWFData.ucPage = "pnlEditUsers";
				MoveNextPage();
			}
		}

		/// <summary>
		/// Opens the escalation page with this page as its back page. currentEscalation is set to
		/// the stage's escalation, which AddStage later reads back.
		/// </summary>
		private void lnkStageEscalation_Click(object sender, System.EventArgs e)
		{
			ucCWFData.ucPage = "pnlEscalations";
			ucCWFData.ucBackPage = "pnlStageSettings";
			ucCWFData.myState["PageTitleID"] = "lblStageEscalation_PageTitle";
			ucCWFData.myState["PageDescriptionID"] = "lblEscalation_PageDescription";
			ucCWFData.myState["Escalation"] = "Stage";
			ucCWFData.myState["FirstEscLoad"] = "true";
            ucCWFData.currentEscalation = EditStage.Escalation;
			MoveNextPage();

		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Handlers are wired in OnInit so they are attached before Load and the postback events
		/// fire.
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.lnkAddUsers.Click						+= new System.EventHandler(this.AddUsers_Click);
            this.lnkRemoveSelectedUsers.Click			+= new System.EventHandler(this.RemoveSelectedUsers_Click);
			this.lnkEditSelectedUsers.Click				+= new System.EventHandler(this.lnkEditSelectedUsers_Click);
			this.lnkStageEscalation.Click				+= new System.EventHandler(this.lnkStageEscalation_Click);
			this.Load									+= new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
