using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using SourceCode.SharePoint;
using System.Resources;
using SourceCode.K2;
using System.Web.SessionState;

using SourceCode.SharePointWorkflowServices20062007.WFSearch;

using SourceCode.SharePointWorkflowServicesWebObject;
using static SourceCode.SharePointWorkflowServices2005.ConfigObject.Config;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;

namespace SharePointWorkflowServices.Pages
{
	/// <summary>
	/// Edits ucCWFData.currentEscalation and writes it back either to the cached Stage or to the
	/// cached workflow settings, depending on myState["Escalation"].
	/// </summary>
	public class Escalations : UCBase
	{
		protected System.Web.UI.WebControls.Label lblTimes;
		protected System.Web.UI.WebControls.DropDownList ddlRepeatFor;
		protected System.Web.UI.WebControls.Label lblHours;
		protected System.Web.UI.WebControls.DropDownList ddlHours;
		protected System.Web.UI.WebControls.Label lblDays;
		protected System.Web.UI.WebControls.DropDownList ddlDays;
		protected System.Web.UI.WebControls.Label lblEscalateAfter;
		protected System.Web.UI.WebControls.Label lblEscalationName;
		protected System.Web.UI.WebControls.TextBox txtEName;
		protected System.Web.UI.WebControls.Label lblMinutes;
		protected System.Web.UI.WebControls.CheckBox chbRepeatFor;
		protected System.Web.UI.WebControls.Label lblEscalationInstructions;
		protected System.Web.UI.WebControls.DropDownList ddlMinutes;
		protected System.Web.UI.WebControls.Label lblEscalationAction;
		protected System.Web.UI.WebControls.Label lblEscalationActionInstructions;
		protected System.Web.UI.WebControls.CheckBox chbEmailSpecific;
		protected System.Web.UI.WebControls.TextBox txtEmail;
		protected System.Web.UI.WebControls.CheckBox chbEmailCurrent;
		protected System.Web.UI.WebControls.Label lblEscalationMessage;
		protected System.Web.UI.WebControls.TextBox txtEMessage;
		protected System.Web.UI.WebControls.CheckBox chbEmailOriginator;
		protected System.Web.UI.WebControls.Label lblEscalation;
		protected System.Web.UI.WebControls.Panel pnlEmailCurrent;

		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hError;
	
		public string DefaultButton = "";
		public string BackButton = "";
		public string AddressBook = "";
		public string UsersDefaultEditText = "";
		public string InvalidCharacters = "";
		public string NoUsersAdded = "";
		public string NoAddressBook = "";
		public string MSAddressBook = "";
		public string EscalationRuleNotSet = "";
		public string NoEmailOptionSelected = "";
		public string NoMessageSupplied = "";

		#region Define the properties

		/// <summary>
		/// Reads the Cache on every access with no local copy. The setter replaces the cache entry
		/// under the current UniqueID.
		/// </summary>
		private Stage EditStage 
		{
			get
			{
				return (Stage)Cache[ ucCWFData.myState["UniqueID"] ];
			}
			set { Cache[ ucCWFData.myState["UniqueID"] ] = value; }
		}

		private cSetting WFSettings 
		{
			get 
			{
				return (cSetting)Cache[ ucCWFData.myState["UniqueWFID"] ];
			}
			set { Cache[ ucCWFData.myState["UniqueWFID"] ] = value; }
		}
		#endregion

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			// Runs only when both this control and its parent are visible, so a hidden panel does
			// not load or validate escalation data.
			if(this.Visible && this.Parent.Visible)
			{
				ucCWFData.myState["FirstLoad"] = "true";


				try 
				{

				SetupControls();

				// LoadData runs once per entry, when FirstEscLoad is "true". Later postbacks keep
				// the user's selections instead of reloading the stored values.
				if (ucCWFData.myState["FirstEscLoad"] == "true")
				{
					LoadData();
					ucCWFData.myState["FirstEscLoad"] = "false";
				}
				}
				catch (Exception ex)
				{
					// Any failure sends the user to the error panel, which shows and then clears
					// ErrorMsg and DetailedErrorMsg.
					ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnexpectedError",ci);
					ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
					ucCWFData.ucPage = "pnlErrorPage";
					this.MoveNextPage();
				}
			}
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{

			NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(this.NavButtons1_navButtonClicked);
		}

		#region local functions

		/// <summary>
		/// This sub gets called on the PreRender event.  It sets up the Controls
		/// on the page i.e. all the text.
		/// </summary>
		private void SetupControls()
		{
			DefaultButton = "";
			// The client id is the UniqueID with ':' turned into '_', for example
			// "NavButtons1:btnCancel" becomes "NavButtons1_btnCancel".
			BackButton = this.NavButtons1.btnCancel.UniqueID.Replace(":","_");

			// Only show the Delete button
			// if there is en Escalation setup.
			if (ucCWFData.currentEscalation.Enabled)
				this.NavButtons1.ShowDelete = true;

			//initialize the pagetitle
			InitThePageTitle(ucCWFData.myState["PageTitleID"]);
			NavButtons1.HideBack = true;
			
			AddressBook = ConfigWFRM.GetString("btnAddressBook", ci);
			UsersDefaultEditText = ConfigWFRM.GetString("lblUsersDefaultEditText", ci);
			NoUsersAdded = ConfigWFRM.GetString("ErrorNoUsersEntered", ci);
			NoAddressBook = ConfigWFRM.GetString("ErrorNoAddressBook", ci);
			MSAddressBook = ConfigWFRM.GetString("lblMSAddressBook", ci);
			EscalationRuleNotSet = ConfigWFRM.GetString("ErrorEscalationRuleNotSet", ci);
			NoEmailOptionSelected = ConfigWFRM.GetString("ErrorNoEmailOptionSelected", ci);
			NoMessageSupplied = ConfigWFRM.GetString("ErrorNoMessageSupplied", ci);
	
			NavButtons1.NextLabel = ConfigWFRM.GetString("btnOK", ci);
			// Next starts disabled. On the server only LoadData turns it on, and only when the
			// escalation is already enabled.
			this.NavButtons1.btnNext.Enabled = false;
			this.NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");
			this.txtEName.Attributes.Add("onchange", "Initialize();");


			if((ucCWFData.myState["PageTitleID"] =="lblProcessEscalation_PageTitle"))
			{
				// When set up for a process the option to e-mail current users is not offered
				pnlEmailCurrent.Visible = false;
			}

		}


		/// <summary>
		/// This sub gets called from the PreRender event on the first load. It is used to
		/// load the contents that is stored in the state object.
		/// </summary>
		private void LoadData()
		{
			// Next is enabled only for an escalation that was saved before.
			if (ucCWFData.currentEscalation.Enabled)
				this.NavButtons1.btnNext.Enabled = true;

			// Make sure all the lists are clear as
			// this does get called more than once
			this.ddlDays.Items.Clear();
			this.ddlHours.Items.Clear();
			this.ddlMinutes.Items.Clear();
			this.ddlRepeatFor.Items.Clear();

			// populate the minutes
			for(int m=0; m<=60;m++)
			{
				ddlMinutes.Items.Add(m.ToString());
			}
			// Set it to 1 minutes
			ddlMinutes.SelectedIndex = 1;

			// populate the Hours
			for(int j=0; j<=24;j++)
			{
				ddlHours.Items.Add(j.ToString());
			}

			// populate the Days
			for(int i=0; i<=100;i++)
			{
				ddlDays.Items.Add(i.ToString());
			}

			// populate the repeated
			for(int r=1; r<10;r++)
			{
				this.ddlRepeatFor.Items.Add(r.ToString());
			}

			// populate existing data
			ddlHours.SelectedValue = ucCWFData.currentEscalation.Hours.ToString();
			ddlMinutes.SelectedValue = ucCWFData.currentEscalation.Minutes.ToString();
			this.txtEmail.Text = ucCWFData.currentEscalation.EmailAddressSpecific;
			this.chbEmailSpecific.Checked = ucCWFData.currentEscalation.EmailSpecific;
			// When the panel is hidden for a process escalation, the checkbox is neither loaded
			// nor saved, so the stored EmailCurrentUsers value is left unchanged.
			if(pnlEmailCurrent.Visible)
				this.chbEmailCurrent.Checked = ucCWFData.currentEscalation.EmailCurrentUsers;
			this.chbEmailOriginator.Checked = ucCWFData.currentEscalation.EmailOriginator;
			ddlDays.SelectedValue = ucCWFData.currentEscalation.Days.ToString();
			this.txtEName.Text = ucCWFData.currentEscalation.EscalationName;
			this.txtEMessage.Text = ucCWFData.currentEscalation.EscalationMessage;
			this.chbRepeatFor.Checked = ucCWFData.currentEscalation.Repeated;
			// A RepeatedTimes of 0 has no item in the 1 to 9 list, so it is shown as "1".
			if (ucCWFData.currentEscalation.RepeatedTimes == 0)
				this.ddlRepeatFor.SelectedValue = "1";
			else
				this.ddlRepeatFor.SelectedValue = ucCWFData.currentEscalation.RepeatedTimes.ToString();
		}

		/// <summary>
		/// This function checks all the fields on the Page via RegEx.
		/// It returns true if all the fields are valid else it returns 
		/// false and displays an error.
		/// </summary>
		private bool CheckFields()
		{
			string strError;

			// Check to see if the Name is larger than 255 char
			if(txtEName.Text.Length > 255)
			{
				strError = ConfigWFRM.GetString("ErrorTextExceedingCharLimit255", ci);
				strError = strError.Replace("{0}", lblEscalationName.Text);
				this.Page.RegisterClientScriptBlock("" , "<script language='javascript'>alert('"  + strError + "');</script>");
				return false;
			}

			// Check to see if the Message is larger than 8000 char
			if(txtEMessage.Text.Length > 8000)
			{
				strError = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000", ci);
				strError = strError.Replace("{0}", lblEscalationMessage.Text);
				this.Page.RegisterClientScriptBlock("" , "<script language='javascript'>alert('"  + strError + "');</script>");
				return false;
			}

			// Check the Name field
			System.Text.RegularExpressions.Regex nameExpression = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]*[a-zA-Z0-9\\s,.\\-_\\(\\)]+$");
			if(!nameExpression.IsMatch(txtEName.Text))
			{
				strError = ConfigWFRM.GetString("ErrorInvalidCharacters", ci);
				strError = strError.Replace("{0}", lblEscalationName.Text);
				this.Page.RegisterClientScriptBlock("" , "<script language='javascript'>alert('"  + strError + "');</script>");
				return false;
			}

			// Check the Email Message field
			System.Text.RegularExpressions.Regex emailMessageExpression = new System.Text.RegularExpressions.Regex(Common.DefaultRegEx);
			// The message is optional and is checked against Common.DefaultRegEx only when it is
			// not empty.
			if(txtEMessage.Text.Length > 0)
			{
				if(!emailMessageExpression.IsMatch(txtEMessage.Text))
				{
					strError = ConfigWFRM.GetString("ErrorInvalidCharacters", ci);
					strError = strError.Replace("{0}", lblEscalationMessage.Text.Replace(":",""));
					this.Page.RegisterClientScriptBlock("" , "<script language='javascript'>alert('"  + strError + "');</script>");
					return false;					
				}
			}
			

			// everything fell through ok return true.
			return true;
		}


		/// <summary>
		/// This function checks all the users associated with the question
		/// for names that are invalid and returns a true or false accordingly.
		/// </summary>
		private bool IsValidUsers()
		{
			System.Array sUsers;
			DestObject dest;

			// Addresses are checked only when the specific e-mail option is ticked and the box
			// holds text. Otherwise the check passes.
			if(chbEmailSpecific.Checked == true )
			{
				if(this.txtEmail.Text.Length > 0)
				{

					sUsers = GetUsers();
				

					foreach (string name in sUsers)
					{
						dest = new DestObject();
						// Each entry must resolve through Common.ResolveDestObject. The first
						// entry that does not resolve sets hError to "error" and fails the whole
						// check.
						if(!Common.ResolveDestObject(name, ref dest))
						{
							this.Page.RegisterStartupScript("", "<script language='javascript'>alert('" + ConfigWFRM.GetString("ErrorInvalidUsers", ci) + "');</script>");
							hError.Value = "error";
							return false;
						}
					}
				}
			}
			return true;
		}

		private void AddEscalation()
		{
			// The list items are all numeric, so these conversions take only in-range values.
			ucCWFData.currentEscalation.Hours = Convert.ToInt32(ddlHours.SelectedValue);
			ucCWFData.currentEscalation.Days = Convert.ToInt32(ddlDays.SelectedValue);
			ucCWFData.currentEscalation.Minutes = Convert.ToInt32(ddlMinutes.SelectedValue);
			ucCWFData.currentEscalation.RepeatedTimes = Convert.ToInt32(ddlRepeatFor.SelectedValue);
			if(pnlEmailCurrent.Visible)
				ucCWFData.currentEscalation.EmailCurrentUsers = chbEmailCurrent.Checked;
			ucCWFData.currentEscalation.EmailOriginator = chbEmailOriginator.Checked;

			ucCWFData.currentEscalation.EmailAddressSpecific = txtEmail.Text; 
			ucCWFData.currentEscalation.EmailSpecific = chbEmailSpecific.Checked;
			// Enabled marks the escalation as set. Next time this enables Next and shows the
			// Delete button.
			ucCWFData.currentEscalation.Enabled = true;
			ucCWFData.currentEscalation.Repeated = chbRepeatFor.Checked;
			ucCWFData.currentEscalation.EscalationName = txtEName.Text;
			ucCWFData.currentEscalation.EscalationMessage = txtEMessage.Text;

			// "Stage" stores the escalation on the cached Stage. Any other value stores it on the
			// cached workflow settings.
			if(ucCWFData.myState["Escalation"] == "Stage")
				EditStage.Escalation = ucCWFData.currentEscalation;
			else
				WFSettings.Escalation = ucCWFData.currentEscalation;
		}


		/// <summary>
		/// This function gets the users from the Email text box and
		/// returns them as an array.
		/// </summary>
		/// <returns></returns>
		private System.Array GetUsers()
		{
			// Splits the e-mail text into names. "a,b;c" gives a, b and c; "a,b" gives a and b;
			// "a" gives a. Pieces are not trimmed, and empty pieces from a trailing separator are
			// kept, so "a;" gives "a" and "".
			try
			{
				int i=1;

				string[] aUsers;
				System.Array users = null;

				ArrayList list = new ArrayList();
				
				if(this.txtEmail.Text != "" & this.txtEmail.Text != null)
				{
					if(this.txtEmail.Text.IndexOf(",") > -1 && this.txtEmail.Text.IndexOf(";") > -1)
					{
						aUsers = this.txtEmail.Text.Split(',');

						foreach(string x in aUsers)
						{
							foreach(string y in x.Split(';'))
							{
								i += 1;
								list.Add(y);
							}
						}
						users = System.Array.CreateInstance(typeof(System.String), i);
					}
					else if(this.txtEmail.Text.IndexOf(",") > -1)
					{
						users = this.txtEmail.Text.Split(',');
					}
					else if(this.txtEmail.Text.IndexOf(";") > -1)
					{
						users = this.txtEmail.Text.Split(';');
					}
					else
					{
						users = System.Array.CreateInstance(typeof(System.String), 1);
						list.Add(this.txtEmail.Text);
					}
					
					if (list.Count > 0)
						users = list.ToArray();
				}

				return users;
			}
			catch
			{
				throw;
			}
		}



		/// <summary>
		/// This function sets an Escalation to Not Enabled and resets all the
		/// variables.
		/// Then it saves the data. Returning nothing.
		/// </summary>
		private void DeleteEscalation()
		{
			// RepeatedTimes goes back to 1, not 0, which matches the lowest item in the repeat
			// list.
			ucCWFData.currentEscalation.Hours = 0;
			ucCWFData.currentEscalation.Days = 0;
			ucCWFData.currentEscalation.Minutes = 0;
			ucCWFData.currentEscalation.RepeatedTimes = 1;
			ucCWFData.currentEscalation.EmailAddressSpecific = ""; 
			ucCWFData.currentEscalation.EmailOriginator = false;
			ucCWFData.currentEscalation.EmailSpecific = false;
			ucCWFData.currentEscalation.EmailCurrentUsers = false;
			ucCWFData.currentEscalation.Enabled = false;
			ucCWFData.currentEscalation.Repeated = false;
			ucCWFData.currentEscalation.EscalationName = "";
			ucCWFData.currentEscalation.EscalationMessage = "";


			if(ucCWFData.myState["Escalation"] == "Stage")
				EditStage.Escalation = ucCWFData.currentEscalation;
			else
				WFSettings.Escalation = ucCWFData.currentEscalation;
		}

		#endregion

		#region Delegates

		private void NavButtons1_navButtonClicked(UCBase.NavButton button)
		{
			// flag keeps the user on the page to see the alert. Every other button, Cancel
			// included, returns to ucBackPage without saving.
			bool flag = false;

			switch (button)
			{
					// if its next then save the data, set the back page and move across
				case NavButton.Next:
					// Users are validated before the fields, so a bad address is reported first.
					if (IsValidUsers())
					{
						if (CheckFields())
						{
							AddEscalation();
						}
						else 
						{
							flag = true;
						}
					}
					else
					{
						flag = true;
					}
					break;
				case NavButton.Delete:
					DeleteEscalation();
					break;
			}
			if (!flag)
			{
				ucCWFData.ucPage = ucCWFData.ucBackPage; 
				MoveNextPage();
			}
		}

		#endregion

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
