/*
 * Runs the workflow-settings step of a multi-panel wizard on a SharePoint page: it edits a
 * workflow's name, description, type and start event. Edits go into a settings object kept in the
 * ASP.NET cache under the wizard's "UniqueWFID" key. On each round trip, Page_Load copies posted
 * form values into that cached object, and OnPreRender sets it up on first display and then
 * rebinds the controls from it. Navigation handlers check the fields, copy the cached settings
 * into the shared workflow configuration, and either move the wizard to another panel or publish
 * and redirect. Wizard state moves between panels as string flags in ucCWFData.myState.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Configuration;
using System.Diagnostics;
using System.DirectoryServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Caching;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SourceCode.SharePoint;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SharePointWorkflowServices.UserControls;
using Microsoft.SharePoint;
using System.Collections.Generic;

using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;

using Microsoft.SharePoint.Utilities;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Pages
{
	/// <summary>
	/// Wizard panel control. ucCWFData, the SharePoint context fields (spWeb, spList, spFolder,
	/// spServer), the culture ci, the EventType and WorkFlowType arrays and MoveNextPage are used
	/// without qualification, so they come from the base class.
	/// </summary>
	public class WorkflowSettings : UCBase
	{
		protected DropDownList ddlTypes;
		protected HtmlTableCell tdDescription;
		protected Label lblWorkflowTypes;
		protected Label lblWorkTypeDescription;
		protected Label lblSelectType_PageDescription;
		protected Label lblSelectTypeInstuctions;
		protected Label lblNameAndDescription;
		protected Label lblNameAndDescriptionInstructions;
		protected Label lblName;
		protected TextBox txtName;
		protected Label lblDescription;
		protected TextBox txtDesc;
		protected Label lblWorkflowOptions;
		protected Label lblWorkflowOptionsInstructions;
		protected Label lblEvent;
		protected DropDownList ddlEvents;
		protected Label lblWorkflowEscalation;
		protected Label lblWorkflowEscalationInstructions;
		protected Label lblEscalationStatus;
		protected LinkButton lnkEscalations;
		protected HtmlInputHidden hWorkflowNames;
		protected Label lblSelectType;
		protected NavButtons NavButtons1;
		protected HtmlInputHidden hWorkflowTypes;
		protected Label lblWorkflowTypesInstructions;
		protected HtmlInputHidden hSubmitOnly;

		/// <summary>
		/// SetupControls resets these on every render. BackButton gets the cancel button's UniqueID
		/// with ':' replaced by '_', so "A:B:btnCancel" becomes "A_B_btnCancel".
		/// </summary>
		public string DefaultButton = "";
		public string BackButton = "";
		
		/// <summary>
		/// SetupControls fills InvalidCharacters, NoWorkflowNameEntered, DuplicateNames and
		/// ConfirmCancel from the resource manager on every render.
		/// </summary>
		public string NoWorkflowNameEntered = "";
		public string DuplicateTypes = "";
		public string DuplicateNames = "";
		public string InvalidCharacters = "";
		public string ConfirmCancel = "";

		private Config.cSetting _wfSettings = null;
		/// <summary>
		/// Reads the settings lazily from the cache and keeps the reference in _wfSettings for the
		/// rest of the request. If nothing is cached under the id, the getter returns null and
		/// checks the cache again on the next read.
		/// </summary>
		private Config.cSetting WFSettings
		{
			get
			{
				if (_wfSettings == null)
				{
					if (this.Cache[ucCWFData.myState["UniqueWFID"]] != null)
					{
						_wfSettings = (Config.cSetting)this.Cache[ucCWFData.myState["UniqueWFID"]];
					}
				}
				return _wfSettings;
			}
			set
			{
				_wfSettings = value;
				// Assigning through the Cache indexer stores the item with no expiration.
				// InitCacheObject later inserts it again with a 30-minute sliding expiration.
				this.Cache[ucCWFData.myState["UniqueWFID"]] = value;
			}
		}

		protected override void OnInit(EventArgs e)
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
			this.ddlTypes.SelectedIndexChanged += new System.EventHandler(this.ddlTypes_SelectedIndexChanged);
			this.lnkEscalations.Click += new System.EventHandler(this.lnkEscalations_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// The navigation handler is attached on every load because event subscriptions do not
		/// persist between requests.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			this.NavButtons1.navButtonClicked += new NavButtons.EventHandlerButtonClicked(this.NavButtons1_navButtonClicked);
			
			if (this.Visible && this.Parent.Visible)
			{
				try
				{
                    string uniqueWFID = ucCWFData.myState["UniqueWFID"].ToString();

                    // Form values are copied only when an id other than the empty Guid exists,
                    // settings are cached under it, and the name box is not empty. This skips the
                    // copy before InitWorkflow has created the id and the cache entry.
                    if (uniqueWFID != Guid.Empty.ToString() && this.Cache[ucCWFData.myState["UniqueWFID"]] != null && (txtName.Text.Length > 0))
					{
						UpdateData();
					}
				}
				catch (Exception ex)
				{
					
					// Any failure sends the wizard to the error panel and sets this panel as the
					// back page, so the user can return here.
					ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnexpectedError",ci);
					ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
					ucCWFData.ucBackPage = "pnlWorkflowSettings";
					ucCWFData.ucPage = "pnlErrorPage";
					this.MoveNextPage();
				}
			}
			
		}
		/// <summary>
		/// Runs after postback event handlers, so the controls are bound from settings that those
		/// handlers may have just changed.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			try
			{
				SetupControls();			
				
				if (this.Visible && this.Parent.Visible)
				{
					// InitWorkflow runs once per "FirstLoad" flag. Clearing the flag afterwards
					// makes later postbacks rebind from the cache only.
					if (ucCWFData.myState["FirstLoad"] == "true")
					{
						InitWorkflow();
						ucCWFData.myState["FirstLoad"] = "false";
					}

					LoadAll();
				}
			}
			catch (Exception ex)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnexpectedError",ci);
				ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ucCWFData.ucBackPage = "pnlWorkflowSettings";
				ucCWFData.ucPage = "pnlErrorPage";
				this.MoveNextPage();
			}
		}

		private void SetupControls()
		{
			//Set defaults
			
			this.DefaultButton = "";
			this.BackButton = this.NavButtons1.btnCancel.UniqueID.Replace(":","_");

			
			// Edit mode shows Publish and locks the name. The upload and create check comes after
			// it, so the name is editable again when either of those flags is also set.
			if (ucCWFData.myState["EditWorkflow"] == "true") 
			{
                NavButtons1.ShowPublish = true;
                txtName.Enabled = false;
			}

			if (ucCWFData.myState["UploadWorkflow"] == "true" || ucCWFData.myState["CreateNewWF"] == "true")
			{
				txtName.Enabled = true;
			}
						
			this.NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");			
            
						
			// The publish script runs the page check and any validators. It then disables Next and
			// Cancel using their literal rendered ids, which must match the naming-container ids,
			// and relabels and disables itself. Because a disabled button no longer submits
			// itself, it posts back through GetPostBackEventReference.
			if (this.NavButtons1.ShowPublish)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("if (CheckPageInfo() == false) { return false }");
				sb.Append("if (typeof(Page_ClientValidate) == 'function') { ");
				sb.Append("if (Page_ClientValidate() == false) { return false; }} ");
				sb.Append("document.all('Panels1_WorkflowSettings1_NavButtons1_btnNext').disabled = true;");
				sb.Append("document.all('Panels1_WorkflowSettings1_NavButtons1_btnCancel').disabled = true;");
				sb.Append("this.value = '" + ConfigWFRM.GetString("LabelPublishing",ci) + "';");
				sb.Append("this.disabled = true;");
				sb.Append("" + this.Page.GetPostBackEventReference(this.NavButtons1.btnPublish) + ";");
				this.NavButtons1.btnPublish.Attributes.Add("onClick",  sb.ToString());
			}

			this.NavButtons1.btnCancel.Attributes.Add("onclick", "return ConfirmCancel();");
			this.NavButtons1.HideBack = true;
			this.InvalidCharacters = ConfigWFRM.GetString("ErrorInvalidCharacters",ci);
			this.NoWorkflowNameEntered = ConfigWFRM.GetString("ErrorNoWorkflowNameEntered",ci);
			this.DuplicateNames = ConfigWFRM.GetString("ErrorDuplicateNames",ci);
			this.ConfirmCancel = ConfigWFRM.GetString("ConfirmCancel",ci);
		}

		/// <summary>
		/// Sets up the cached settings for this visit. On the first workflow load it creates a new
		/// id. A new workflow gets blank settings with Type "0" and an empty Escalation. Otherwise,
		/// when nothing titled is cached, the configuration's settings are used.
		/// </summary>
		private void InitWorkflow()
		{
			if (ucCWFData.myState["FirstWFLoad"] == "true")
			{
                ucCWFData.myState["UniqueWFID"] = System.Guid.NewGuid().ToString();					
				
			}
			if (ucCWFData.myState["CreateNewWF"] == "true" && ucCWFData.myState["FirstWFLoad"] == "true")
			{
				WFSettings = new Config.cSetting();
				WFSettings.Title = "";
				WFSettings.Description = "";
				WFSettings.Type = "0";
                WFSettings.Escalation = new Escalation();
			}
			
				
			else if (ucCWFData.myState["FirstLoad"] == "true")
			{
				if (WFSettings == null || WFSettings.Title.Length == 0)
				{
					if (ucCWFData.WFConfig.Settings.Title.Length > 0)
					{
						//just in case
						if (ucCWFData.WFConfig.Settings.Escalation == null) 
						{
                            ucCWFData.WFConfig.Settings.Escalation = new Escalation();
						}

						WFSettings = ucCWFData.WFConfig.Settings;	

						// For an existing workflow that is not an upload, the starting event is
						// kept as "OrigEvent".
						if (ucCWFData.myState["UploadWorkflow"] == "false")
						{
							ucCWFData.myState["OrigEvent"] = WFSettings.Event;
						}
					}
				}
			}

			

			// The cache entry is inserted only on the first workflow load. Clearing FirstWFLoad
			// makes later visits reuse the same id and entry.
			if (ucCWFData.myState["FirstWFLoad"] == "true")
			{
				InitCacheObject();
			}

			ucCWFData.myState["FirstWFLoad"] = "false";
		}

		/// <summary>
		/// DateTime.MaxValue means no absolute expiry, so the entry is dropped only after 30
		/// minutes without access. No removal callback is registered.
		/// </summary>
		private void InitCacheObject()
		{
			// cache the settings
			this.Cache.Insert(ucCWFData.myState["UniqueWFID"],WFSettings,null,DateTime.MaxValue,new TimeSpan(0,30,0),CacheItemPriority.Normal,null);
		}

		/// <summary>
		/// PopulateTypes must run before LoadData, because LoadData sets ddlTypes.SelectedIndex,
		/// which needs the items to exist.
		/// </summary>
		private void LoadAll()
		{
			SetupControls();
			AddHiddenFieldValues();
					
			PopulateTypes();
			LoadData();

			if (ucCWFData.myState["NewStage"] != null && ucCWFData.myState["NewStage"] == "true" && ucCWFData.myState["StageAdded"] == "false")
			{
				//cancelling new stage setup, reflect this in the XML!
				ucCWFData.WFConfig.Stages.Remove(ucCWFData.currentStage);
			}

		}

		/// <summary>
		/// Title and description are stored XML-name-encoded, and DecodeName reverses that; for
		/// example "My_x0020_Flow" shows as "My Flow".
		/// </summary>
		private void LoadData()
		{
			txtName.Text = System.Xml.XmlConvert.DecodeName(WFSettings.Title);			
			txtDesc.Text = System.Xml.XmlConvert.DecodeName(WFSettings.Description);

			SetEscalation();
			
			// Type holds the type list index as a string, so "0" selects the first type. int.Parse
			// throws on text that is not a number, which sends the user to the error panel.
			if (WFSettings.Type.Length > 0)
			{
				ddlTypes.SelectedIndex = int.Parse(WFSettings.Type);
			}
			
			// The event list is rebuilt after the type is chosen, because its contents depend on
			// ddlTypes.SelectedIndex.
			SetEvents();
			
			if (WFSettings.Event != "")
			{
				// If the stored event is not in the list, FindByValue gives null and IndexOf gives
				// -1, which clears the selection.
				ddlEvents.SelectedIndex = ddlEvents.Items.IndexOf(ddlEvents.Items.FindByValue(WFSettings.Event)); 
			}

			// SetEvents sets "SubmitOnly" when no event is left. This forces type index 1, locks
			// the type list and records the state in the hidden field. The flag is then cleared so
			// the next render works it out again.
			if (ucCWFData.myState["SubmitOnly"] == "true") 
			{
				ddlTypes.SelectedIndex = 1;
				this.SetEvents();
				ddlTypes.Enabled = false;
				hSubmitOnly.Value = "true";
				ucCWFData.myState["SubmitOnly"] = "false";
			}
			else 
			{
				ddlTypes.Enabled = true;
				hSubmitOnly.Value = "false";
			}
		}

		/// <summary>
		/// Makes sure an Escalation object exists, then picks the status text and link caption
		/// depending on whether it is enabled.
		/// </summary>
		private void SetEscalation()
		{
			if (WFSettings.Escalation == null) 
			{
                WFSettings.Escalation = new Escalation();
			}
			
			if (WFSettings.Escalation.Enabled)
			{
				this.lblEscalationStatus.Text = ConfigWFRM.GetString("LabelEscalationStatusEnabled");
				this.lnkEscalations.Text = ConfigWFRM.GetString("lnkEditEscalation",ci);
			}
			else
			{
				this.lblEscalationStatus.Text = ConfigWFRM.GetString("LabelEscalationStatusDisabled");
				this.lnkEscalations.Text = ConfigWFRM.GetString("lnkAddEscalation",ci);
			}
            AddEscalationLink();
		}

		/// <summary>
		/// Builds one item per EventType entry, with hyphens and spaces removed for both the value
		/// and the resource key. For example, an entry "On Check-In" would become the value
		/// "OnCheckIn".
		/// </summary>
		private void SetEvents()
		{			
			//clear the DDL first
			ddlEvents.Items.Clear();
			ddlEvents.Enabled = true;


			for(int i = 0; i <= EventType.GetUpperBound(0) ; i++ )
			{

				ListItem newItem = new ListItem();

				newItem.Text = ConfigWFRM.GetString(EventType[i].Replace("-", "").Replace(" ", "").Trim(),ci);
				newItem.Value = EventType[i].Replace("-", "").Replace(" ", "").Trim();

				ddlEvents.Items.Add(newItem);
			}
			
			this.CheckAvailableEvents();
			
			//If no events are available, enable Submit Only workflow
			
			if (ddlEvents.Items.Count == 0) 
			{
				ucCWFData.myState["SubmitOnly"] = "true";
			}

			// Type index 1 replaces the choices with one disabled "Manual" item, so UpdateData and
			// SaveData read "Manual" as the event.
			if (ddlTypes.SelectedIndex == 1) //same as submit only workflow
			{
				ddlEvents.Enabled = false;
				ddlEvents.Items.Clear();
				ddlEvents.Items.Add("Manual");
			}

			//show the worktype description
			this.lblWorkTypeDescription.Text = this.ddlTypes.SelectedItem.Value;

		}

		/// <summary>
		/// Returns true when the events list has an entry whose Title is this folder's URL and
		/// whose EventType is "Manual". It stops at the first match and returns false if the list
		/// does not exist.
		/// </summary>
		private bool HasManualEvent()
		{
			bool hasManual = false;

			SPList currentEventsList = null;

			if (Common.DoesListExist(spWeb, Common.EventsList)) 
			{
				currentEventsList = spWeb.Lists[Common.EventsList];
			}

			SPListItem eventsListItem;

			if (currentEventsList != null) 
			{
                foreach (Microsoft.SharePoint.SPListItem eventsListItem_loopVariable in currentEventsList.Items)
                {
					eventsListItem = eventsListItem_loopVariable;
					if (eventsListItem["Title"].ToString() == spFolder.Url && eventsListItem["EventType"].ToString() == "Manual") 
					{
						hasManual = true;
						break;
					}
				}
			}

			return hasManual;
		}

		/// <summary>
		/// Removes from ddlEvents the events that the events list already records for this folder
		/// and library. Removal works through ListItem equality on text and value, so the text is
		/// rebuilt with the same resource lookup used in SetEvents.
		/// </summary>
		private void CheckAvailableEvents()
		{			
			SPList currentEventsList = null;

			if (Common.DoesListExist(spWeb, Common.EventsList)) 
			{
				currentEventsList = spWeb.Lists[Common.EventsList];
			}
			
			if (currentEventsList != null) 
			{
				if (currentEventsList.Items.Count > 0) 
				{
					// If the first list item has no "DocumentLibraryID" field, nothing is removed
					// and every event stays available.
					if (!Common.CheckFieldExist(currentEventsList.Items[0], "DocumentLibraryID"))
					{
						return;
					}
				}

				foreach (string typeEvent in EventType	)
				{					
					foreach (SPListItem eventsListItem in currentEventsList.Items) 
					{
						
						if (eventsListItem["DocumentLibraryID"] != null && eventsListItem["DocumentLibraryID"].ToString().Length != 0)
						{
							if (ucCWFData.myState["CreateNewWF"] == "true")
							{
								// In create mode, and in upload mode within edit further down,
								// each event already registered for this folder and list is
								// removed. Once only one item is left, a match clears the list
								// completely.
								if (eventsListItem["Title"].ToString() == spFolder.Url && eventsListItem["DocumentLibraryID"].ToString() == spList.ID.ToString() && eventsListItem["EventType"].ToString() == typeEvent.Replace("-","").Replace(" ","")) 
								{
									
									if (ddlEvents.Items.Count == 1)
									{
										ddlEvents.Items.Clear();
									}
									else
									{
										//Remove item corresponding to typeEvent
										ddlEvents.Items.Remove(new ListItem(ConfigWFRM.GetString(typeEvent.Replace("-", "").Replace(" ", ""),ci), typeEvent.Replace("-", "").Replace(" ", "")));
										break;
									}
								}
							}
							else if (ucCWFData.myState["EditWorkflow"] == "true" && ucCWFData.myState["UploadWorkflow"] == "true") 
							{
								if (eventsListItem["Title"].ToString() == spFolder.Url && eventsListItem["DocumentLibraryID"].ToString() == spList.ID.ToString() && eventsListItem["EventType"].ToString() == typeEvent.Replace("-","").Replace(" ","")) 
								{
									
									if (ddlEvents.Items.Count == 1)
									{
										ddlEvents.Items.Clear();
									}
									else
									{
										//Remove item corresponding to typeEvent
										ddlEvents.Items.Remove(new ListItem(ConfigWFRM.GetString(typeEvent.Replace("-", "").Replace(" ", ""),ci), typeEvent.Replace("-", "").Replace(" ", "")));
										break;
									}
								}
							}
                            else if (ucCWFData.myState["EditWorkflow"] == "true" && ucCWFData.myState["UploadWorkflow"] == "false")
                            { // existing workflow being edited, remove other events
                                // When editing an existing workflow, the workflow's own configured
                                // event stays available, while other registered events for this
                                // library are removed.
                                if (eventsListItem["Title"].ToString() == spFolder.Url)
                                {
                                    if (eventsListItem["DocumentLibraryID"].ToString() == spList.ID.ToString() && eventsListItem["EventType"].ToString() == typeEvent.Replace("-", "").Replace(" ", "")
                                        && eventsListItem["EventType"].ToString() != ucCWFData.WFConfig.Settings.Event)
                                    {
                                        //Remove item corresponding to typeEvent
                                        ddlEvents.Items.Remove(new ListItem(ConfigWFRM.GetString(typeEvent.Replace("-", "").Replace(" ", ""),ci), typeEvent.Replace("-", "").Replace(" ", "")));
                                        break;
                                    }
                                }
                            }
						}
					}
					
				}
			}            
		}

		/// <summary>
		/// Also copies the current SharePoint site, server, list id and folder URL into the
		/// configuration's source-library fields.
		/// </summary>
		private void UpdateData()
		{
			//this only updates the cache item not the actual xml structure
			WFSettings.Title = System.Xml.XmlConvert.EncodeName(txtName.Text);
			WFSettings.Description = System.Xml.XmlConvert.EncodeName(txtDesc.Text);
			WFSettings.Type = ddlTypes.SelectedIndex.ToString();

            // Falls back to "0" when no event is selected, for example when the event list is
            // empty.
            if (ddlEvents.SelectedIndex > -1)
            {
                WFSettings.Event = ddlEvents.SelectedItem.Value;
            }
            else
            {
                WFSettings.Event = "0";
            }

			WFSettings.Type = ddlTypes.SelectedIndex.ToString();
			// If the cached settings have no named escalation, the wizard's currentEscalation is
			// used instead; this is where an escalation set on the escalation panel is picked up.
			if (WFSettings.Escalation == null || WFSettings.Escalation.EscalationName == null|| WFSettings.Escalation.EscalationName.Length == 0) 
			{
				WFSettings.Escalation = ucCWFData.currentEscalation;
			}

			ucCWFData.WFConfig.SourceDocumentLibrary.SPSDocumentLibraryID = spList.ID.ToString();
			ucCWFData.WFConfig.SourceDocumentLibrary.SPSDocumentLibrary = spFolder.Url;
			ucCWFData.WFConfig.SourceDocumentLibrary.SPSServer = Common.ExtractServerFromURL(spServer.Url);
			ucCWFData.WFConfig.SourceDocumentLibrary.SPSSite = spWeb.Url;
		}

		/// <summary>
		/// Copies the five settings fields from the cache into the shared configuration. The
		/// callers run SaveData first so the configuration gets the current form values.
		/// </summary>
		private void UpdateCurrentSettings() 
		{
			ucCWFData.WFConfig.Settings.Title = WFSettings.Title;
			ucCWFData.WFConfig.Settings.Description = WFSettings.Description;
			ucCWFData.WFConfig.Settings.Type = WFSettings.Type;
			ucCWFData.WFConfig.Settings.Event = WFSettings.Event;
			ucCWFData.WFConfig.Settings.Escalation = WFSettings.Escalation;
		}


		/// <summary>
		/// Unlike UpdateData, stores the title as typed rather than XML-encoded, and leaves the
		/// escalation unchanged.
		/// </summary>
		private void SaveData()
		{			
			//this only updates the cache item not the actual xml structure
	
			WFSettings.Title = txtName.Text;
			WFSettings.Description = System.Xml.XmlConvert.EncodeName(txtDesc.Text);
			WFSettings.Type = ddlTypes.SelectedIndex.ToString();
            if (ddlEvents.SelectedIndex > -1)
            {
                WFSettings.Event = ddlEvents.SelectedItem.Value;
            }
            else
            {
                WFSettings.Event = "0";
            }

			ucCWFData.WFConfig.SourceDocumentLibrary.SPSDocumentLibraryID = spList.ID.ToString();
			ucCWFData.WFConfig.SourceDocumentLibrary.SPSDocumentLibrary = spFolder.Url;
			ucCWFData.WFConfig.SourceDocumentLibrary.SPSServer = Common.ExtractServerFromURL(spServer.Url);
			ucCWFData.WFConfig.SourceDocumentLibrary.SPSSite = spWeb.Url;
		}
		
		/// <summary>
		/// Fills the list only when it is empty, so later renders keep the existing items and
		/// selection. Text is the localised type name and Value is its description, and the item's
		/// index is what gets stored as Type.
		/// </summary>
		private void PopulateTypes()
		{
			if (this.ddlTypes.Items.Count == 0) 
			{
				for (int iCount = 0; iCount <= WorkFlowType.GetUpperBound(0); iCount++) 
				{
					ListItem myItem = new ListItem();

					myItem.Text = ConfigWFRM.GetString(WorkFlowType[iCount],ci);
					myItem.Value = ConfigWFRM.GetString(WorkFlowType[iCount] +  "Description",ci);

					ddlTypes.Items.Add(myItem);
				}
			}
		}
		
		private bool PublishWorkflow()
		{
			try
			{ 

				Common.PublishWorkflow(ucCWFData);
				return true;
			}
			catch(Exception ex)
			{
				// A message containing "Unable to connect to server" selects the
				// server-not-running text; any other failure gets the generic publishing error.
				if (ex.Message.IndexOf("Unable to connect to server") > -1)
				{
					ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorK2ServerNotRunning",ci);
				}
				else
				{
					ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorPublishingWorkflow",ci);
				}

				ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ucCWFData.ucBackPage = "pnlWorkflowSettings";
				ucCWFData.ucPage = "pnlErrorPage";
				this.MoveNextPage();

				// By this point the wizard has already moved to the error panel, so callers must
				// not navigate again.
				return false;
			}
		}
	
		private void AddEscalationLink()
		{
			// Clicking runs the client-side page check. Hovering shows the link text in the status
			// bar, and the context menu is blocked.
			lnkEscalations.Attributes.Add("onclick", "window.status=''; return CheckPageInfo();");
			lnkEscalations.Attributes.Add("onMouseOver", "window.status='" + lnkEscalations.Text  + "'; return true;");
			lnkEscalations.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkEscalations.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkEscalations.Attributes.Add("onContextMenu", "return false;");
		}

		/// <summary>
		/// Checks run server-side in order: description at most 8000 characters, name at most 255,
		/// the name pattern, then the description pattern. The first failure registers an alert
		/// script and returns false.
		/// </summary>
		private bool CheckFields()
		{

			//check if description length is too long
			if (txtDesc.Text.Length > 8000)
			{
				string errMsg = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000",ci).Replace("{0}",this.lblDescription.Text);
				this.Page.RegisterClientScriptBlock("","<script language='javascript'>alert('" + errMsg + "');</script>");

				return false;
			}
			
			//check if the workflow name is too long
			Regex validCharRE = new Regex(@"^[a-zA-Z0-9]*[a-zA-Z0-9\s:,.\-_\(\)]+$");
			
			if (txtName.Text.Length > 255)
			{
				string errMsg = ConfigWFRM.GetString("ErrorTextExceedingCharLimit255",ci).Replace("{0}",this.lblName.Text);
				this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + errMsg + "');</script>");
				
				return false;
			}

			//check invalid characters
			if(!validCharRE.IsMatch(txtName.Text))
			{
				string errMsg = ConfigWFRM.GetString("ErrorInvalidCharacters",ci).Replace("{0}",this.lblName.Text);
				this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + errMsg + "');</script>");
				
				return false;
			}
    
			validCharRE = new Regex(Common.DefaultRegEx);
			//check invalid characters
			if(txtDesc.Text.Length > 0)
			{
				// The description is decoded before matching, so encoded text is checked in its
				// readable form.
				if (!validCharRE.IsMatch(System.Xml.XmlConvert.DecodeName(txtDesc.Text)))
				{
					string errMsg = ConfigWFRM.GetString("ErrorInvalidCharacters",ci).Replace("{0}",this.lblDescription.Text);
					this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + errMsg + "');</script>");
					
					return false;
				}
			}

			return true;
		}

		#region Eventhandlers
		/// <summary>
		/// Next checks the fields, saves, updates the configuration and goes to the stages list. A
		/// failed check sets error, so the panel stays open and shows the alert. Back and Cancel
		/// both return to the main panel.
		/// </summary>
		private void NavButtons1_navButtonClicked(NavButton button)
		{
			string nextpage = "";
			bool error = false;

			switch (button)
			{
				case NavButton.Next:
					if (this.CheckFields())
					{
						SaveData();
						this.UpdateCurrentSettings();
						SaveTheState();
						
						//set the next page to pnlStagesList
						nextpage = "pnlStagesList";
					}
					else
					{
						error = true;
					}
					break;
				case NavButton.Back:
					//not used
					nextpage = "pnlWorkflowMain";
					break;
				case NavButton.Cancel:					
					nextpage = "pnlWorkflowMain";
					break;
				// Publish saves and publishes without running CheckFields on the server. If it
				// fails, the method returns because PublishWorkflow has already moved to the error
				// panel.
				case NavButton.Publish:
					SaveData();
					this.UpdateCurrentSettings();
					Boolean publishSuccess = false;
					publishSuccess = this.PublishWorkflow();
					if (publishSuccess == false) 
					{
						return;
					}
					else 
					{
						// Redirects to the ConfigureWorkflow layouts page with the list id in
						// upper case inside braces and the folder URL. Response.Redirect ends the
						// response, so the code after it does not run.
						Response.Redirect(spWeb.Url + "/_layouts/K2V3/SWS/ConfigureWorkflow.aspx?List={" + spList.ID.ToString().ToUpper() + "}&Folder=" + spFolder.Url);
					}
					break;

			}

			//redirect to the new page
			if (!error)
			{
				ucCWFData.ucBackPage = "pnlWorkflowSettings";
				ucCWFData.ucPage = nextpage; 
				
				this.MoveNextPage();
			}
		}
		#endregion
		/// <summary>
		/// Saves wizard state, shows the new type's description and writes the index into the
		/// configuration. It then rebuilds the events, because type index 1 limits them to
		/// "Manual".
		/// </summary>
		private void ddlTypes_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SaveTheState();

			//show the worktype description
			this.lblWorkTypeDescription.Text = this.ddlTypes.SelectedValue;			
			ucCWFData.WFConfig.Settings.Type = ddlTypes.SelectedIndex.ToString(); 
			this.SetEvents();
		}

		/// <summary>
		/// Passes the cached Escalation object to the wizard as currentEscalation, so the
		/// escalation panel edits the same settings. It also sets the flags that panel reads for
		/// its title, its mode ("Process") and its first-load setup.
		/// </summary>
		private void lnkEscalations_Click(object sender, EventArgs e)
		{
			this.SaveData();

			if (WFSettings.Escalation == null) 
			{
				WFSettings.Escalation = new Escalation();
			}
            ucCWFData.currentEscalation = WFSettings.Escalation;
	
			
			
			//redirect to the new page
			ucCWFData.ucPage = "pnlEscalations";
			ucCWFData.ucBackPage = "pnlWorkflowSettings";

			ucCWFData.myState["PageTitleID"] = "lblProcessEscalation_PageTitle";
			ucCWFData.myState["PageDescriptionID"] = "lblEscalation_PageDescription";
			ucCWFData.myState["Escalation"] = "Process";
			ucCWFData.myState["FirstEscLoad"] = "true";

			this.MoveNextPage();
		}		

		/// <summary>
		/// Only when the config list exists and the workflow is new (not being edited) or uploaded:
		/// collects the titles of workflows that share this folder's library and URL. Each title is
		/// added in lower case and as written, for use in duplicate-name checks.
		/// </summary>
		private void AddHiddenFieldValues()
		{
			if (ucCWFData.myState["ConfigListExists"] == "true") 
			{
				 if ((ucCWFData.myState["CreateNewWF"] == "true" && ucCWFData.myState["EditWorkflow"] == "false")  || ucCWFData.myState["UploadWorkflow"] == "true") 
				{
					string wfValues = "";
			
					//get the list of workflows
					SPList configList = spWeb.Lists[Common.ConfigListName];

					SPListItem configListItem;
					foreach (Microsoft.SharePoint.SPListItem configListItem_loopVariable in spWeb.Lists[Common.ConfigListName].Items)
                    {
						configListItem = configListItem_loopVariable;
						Config currConfig = Config.createObject(configListItem["Configuration"].ToString());

						// The stored library id is compared case-insensitively with the folder's
						// containing library Guid as text. The folder URL must match exactly.
						if (currConfig.SourceDocumentLibrary.SPSDocumentLibraryID.ToLower() == spFolder.ContainingDocumentLibrary.ToString().ToLower() && 
							currConfig.SourceDocumentLibrary.SPSDocumentLibrary == spFolder.Url)
						{
							wfValues += currConfig.Settings.Title.ToString().ToLower()  + "|";
							wfValues += currConfig.Settings.Title.ToString()  + "|";

						}

					}
			
					if (wfValues.Length > 0)
					{
						// Drops the trailing pipe, so "Review" and "Approve" give
						// "review|Review|approve|Approve". When nothing matches, the hidden field
						// is left unchanged.
						wfValues = wfValues.Substring(0, wfValues.Length -1);
						hWorkflowNames.Value = wfValues;
					}
				}
				else
				{
					hWorkflowNames.Value = "";
				}
			} 
			
		}


	}
}
