/*
 * Collects the participant list for a workflow step: a comma- or semicolon-separated user box,
 * free-text instructions and an e-mail notification flag. Values persist between requests in the
 * shared ucCWFData.myState dictionary through the Users, Instructions and Notify properties. On
 * Next the fields are validated, the users are split by GetUsers and written by AddUsersToXml as a
 * Users XML fragment under the "UsersXml" state key, and the wizard moves to the confirmation
 * panel. OnPreRender reloads resource strings and, when users were saved earlier, restores the
 * form from state.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Pages
{
    /// <summary>
    /// Allows the user to specify users who will pariticipate in the workflow
    /// </summary>
    public class AddUsers : UCBase
    {
        //local variables
        public string DefaultButton = "";
        public string BackButton = "";
        public string AddressBook = "";
        public string CancelLabel = "";        
        public string UsersDefaultEditText = "";
        public string InvalidCharacters = "";
        public string NoUsersAdded = "";
        public string NoInstructionsAdded = "";
		public string NoAddressBook = "";
		public string MSAddressBook = "";
        /// <summary>
        /// Backing cache for DOC; it stays null until DOC's getter reads it from view state or its
        /// setter assigns it.
        /// </summary>
        public DestObjectCollection _doc = null;

		#region Controls

		#region Labels

		protected System.Web.UI.WebControls.Label lblUsers;
		protected System.Web.UI.WebControls.Label lblInstructions;
		protected System.Web.UI.WebControls.Label lblAddUserStep1;
		protected System.Web.UI.WebControls.Label lblAddUserStep2;
		protected System.Web.UI.WebControls.Label lblAddUserStep1Instructions;
		protected System.Web.UI.WebControls.Label lblAddUserStep2Instructions;
		protected System.Web.UI.WebControls.CheckBox chbNotifyUserByEmail;

		#endregion

		#region Other Controls
		protected System.Web.UI.WebControls.Button btnNext;
		protected System.Web.UI.WebControls.TextBox txtUsers;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;

		protected System.Web.UI.WebControls.TextBox txtInstructions;
		#endregion

		#endregion
	
		#region UserDefinedFunctions
		/// <summary>
		/// User added to workflow
		/// </summary>
		public string Users
		{
			get
			{
				// Reading a missing key yields an empty string rather than null, so callers can
				// test Length directly.
				if(ucCWFData.myState["Users"] != null)
				{
					return ucCWFData.myState["Users"].ToString();
				}
				return "";
			}
			set
			{
				ucCWFData.myState["Users"] = value;
			}
		}//end public

        /// <summary>
        /// Instructions for the user.
        /// </summary>
		internal string Instructions
        {
			get
			{
				if(ucCWFData.myState["Instructions"] != null)
				{
					return ucCWFData.myState["Instructions"].ToString();
				}
				return "";
			}
			set
			{
				ucCWFData.myState["Instructions"] = value;
			}
		}

        /// <summary>
        /// Gets or sets whether to notify user
        /// </summary>
		internal bool Notify
        {
			get
			{
				// A missing key reads as false; a stored value must parse as "True" or "False",
				// the form the setter writes.
				return (ucCWFData.myState["NotifyByEmail"] != null && 
					bool.Parse(ucCWFData.myState["NotifyByEmail"].ToString()));
			}
			set
			{
				ucCWFData.myState["NotifyByEmail"] = value.ToString();
			}
		}

		public DestObjectCollection DOC
		{
			get
			{
                if (_doc == null)
                {
					// The first read in a request pulls the collection from view state, and later
					// reads reuse the cached field.
					_doc = (DestObjectCollection)this.ViewState["users"];
				}
				return _doc;
			}
			
			set{ _doc = value; this.ViewState["users"]=value; }
		}

		
		#endregion		
					
		#region PageFunctions
		override protected void OnPreRender(EventArgs e) 
		{
			base.OnPreRender(e);
			// Only the visible panel does its setup, so hidden wizard steps leave shared state
			// untouched.
			if(this.Visible && this.Parent.Visible)
			{
				SetupControls();
				// Form restore only runs once some users have been saved in state.
				if(ucCWFData.myState["Users"].Length > 0)
				{
					CheckUsers();					
				}
			}			
		}
		
		/// <summary>
		/// Setup the controls for the page load.
		/// </summary>
		private void SetupControls()
		{	
			DefaultButton = "";
			// Client element IDs use underscores where UniqueID uses colons, so the ID is
			// converted for script use.
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":","_");
			ucCWFData.myState["FirstLoad"] = "true";
			AddressBook = ConfigWFRM.GetString("btnAddressBook",ci);
			UsersDefaultEditText = ConfigWFRM.GetString("lblUsersDefaultEditText",ci);
			NoUsersAdded = ConfigWFRM.GetString("ErrorNoUsersSupllied",ci);
			NoInstructionsAdded = ConfigWFRM.GetString("ErrorNoInstructionsSupplied",ci);
			NoAddressBook = ConfigWFRM.GetString("ErrorNoAddressBook",ci);
			MSAddressBook = ConfigWFRM.GetString("lblMSAddressBook",ci);
			CancelLabel = ConfigWFRM.GetString("btnCancel", ci);
			// A client-side check that returns false cancels the Next postback before any server
			// validation.
			NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");

		}//end Setup controls

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The handler is attached on every load because the control and its event wiring are
			// rebuilt on each request.
			NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
			NavButtons1.HideBack = true;
		}//end Page_Load

        /// <summary>
        /// Synchronises the users text box, the instructions and the notify option with the saved state.
        /// </summary>
		private void CheckUsers()
		{
			// Text typed into the box takes priority and is saved; the saved value only refills an
			// empty box.
			if(txtUsers.Text.Length > 0)
			{
				this.Users = this.txtUsers.Text;
			}			
			else if(Users.Length > 0)
			{
				this.txtUsers.Text = this.Users;
			}

            if (Instructions.Length > 0)
            {
                // Instructions are decoded from XmlConvert name escapes such as "_x0020_" back to
                // plain characters before display.
                this.txtInstructions.Text = XmlConvert.DecodeName(Instructions);
            }

			// The box is only ever checked here; a false Notify leaves its current state as is.
			if(this.Notify)
			{
				this.chbNotifyUserByEmail.Checked = true;
			}
		}//end CheckUsers

        /// <summary>
        /// Adds the user to the XML configuration.
        /// </summary>
		private void AddUsersToXml()
		{
			try
			{
				// Users must be updated first because GetUsers reads the Users property, not the
				// text box.
				this.Users = this.txtUsers.Text;
				XmlDocument xmlDoc = new XmlDocument();
				XmlNode userNode = null;
                XmlAttribute userAtt = null;
                XmlAttribute emailAtt = null;
                XmlAttribute instructAtt = null;
				// Each user becomes a User element with Name, Email and Instructions attributes;
				// the e-mail flag and instructions are the same for every user.
				xmlDoc.LoadXml("<Users></Users>");
				Array arrayUsers = GetUsers();
				bool email = this.chbNotifyUserByEmail.Checked;
				string instructions = this.txtInstructions.Text;
				foreach(string users in arrayUsers)
				{
					userNode = xmlDoc.CreateNode(XmlNodeType.Element,"User","");
                    userAtt = xmlDoc.CreateAttribute("Name");
                    userAtt.InnerText = users;
                    userNode.Attributes.Append(userAtt);
                    
                    emailAtt = xmlDoc.CreateAttribute("Email");
                    emailAtt.InnerText = (email==true)?"Yes":"No";
                    userNode.Attributes.Append(emailAtt);

                    instructAtt = xmlDoc.CreateAttribute("Instructions");
                    // EncodeName escapes characters not allowed in XML names, e.g. a space becomes
                    // "_x0020_"; CheckUsers and CheckFields reverse this with DecodeName.
                    instructAtt.InnerText = XmlConvert.EncodeName(instructions);
                    userNode.Attributes.Append(instructAtt);

                    xmlDoc.DocumentElement.AppendChild(userNode);
				}
				// Only the serialized XML is kept, under "UsersXml", for the confirmation panel to
				// read.
				ucCWFData.myState["UsersXml"] = xmlDoc.OuterXml;				
			}
			catch{ throw; }
		}//end AddUsersToXml

        /// <summary>
        /// Gets the users in the text box
        /// </summary>
        /// <returns>An array of users</returns>
		private Array GetUsers()
		{
			// Stays null when Users is empty, and in that case null is returned.
			Array usersReturned = null;
			try
			{
				int nArraySize = 1;
				Array users = null;
				ArrayList arrList = new ArrayList();
				if(Users != "" & Users != null)
				{
					// With both separators, e.g. "a,b;c", the text splits on commas and then each
					// piece on semicolons, giving "a", "b", "c" in arrList.
					if(Users.IndexOf(",") > -1 && Users.IndexOf(";") > -1)
					{
						string[] userPart1 = Users.Split(new char[]{','});
						foreach(string user in userPart1)
						{
							string[] userPart2 = user.Split(new char[]{';'});
							foreach(string user2 in userPart2)
							{
								nArraySize ++;
								arrList.Add(user2);
							}//end foreach part 2
						}//end foreach part 1						
						// This array is replaced below by arrList.ToArray(), so its size does not
						// affect the result.
						users = Array.CreateInstance(typeof(string),nArraySize);
					}
					else if(Users.IndexOf(",") > -1)
					{
						// Single-separator input keeps the Split result, e.g. "a,b" gives "a" and
						// "b"; entries are not trimmed, so "a, b" yields " b".
						users= Users.Split(new char[]{','});					
					}
					else if(Users.IndexOf(";") > -1)
					{
						users= Users.Split(new char[]{';'});					
					}//end IndexOf
					else
					{
						// Without a separator the whole text is one user, placed in arrList so the
						// block below returns it as a one-element array.
						users = Array.CreateInstance(typeof(string),1);
						arrList.Add(Users);
					}//end else IndexOf							

					// Any branch that filled arrList returns its contents in place of the split
					// result.
					if(arrList.Count > 0)
					{
						users = arrList.ToArray();
					}				
				}			
				usersReturned = users;		
			}
			catch
			{ 
				throw; 
			}
			return usersReturned;
		}//end GetUsers

        /// <summary>
        /// Checks for invalid data
        /// </summary>
        /// <returns>True no errors.  False invalid data, error message supplied</returns>
		private bool CheckFields()
		{		
			// The user text must be one or more letters, digits, whitespace, backslashes,
			// semicolons, commas, at signs or periods; an empty box fails since "+" needs at least
			// one character.
			Regex regex = new Regex("^[a-zA-Z0-9]*[a-zA-Z0-9\\s\\\\;,@.]+$");           
			if(!regex.IsMatch(txtUsers.Text))
			{
				string sMessage = ConfigWFRM.GetString("ErrorInvalidCharacters",ci).Replace("{0}",lblUsers.Text);
				// The error is shown by a client alert on the next render, with the field label
				// put in place of "{0}".
				Page.RegisterClientScriptBlock("","<script language='javascript'>alert('" + sMessage + "');</script>");
				return false;								
			}

			regex = new Regex(SourceCode.SharePointWorkflowServicesWebObject.Common.DefaultRegEx);
			// The 8000-character limit is checked on the decoded text, so escape sequences do not
			// count toward it.
			if(XmlConvert.DecodeName(txtInstructions.Text).Length > 8000)
			{
				string sMessage = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000",ci).Replace("{0}",lblInstructions.Text);
				Page.RegisterClientScriptBlock("","<script language='javascript'>alert('" + sMessage + "');</script>");
				return false;								
			}
			if(!regex.IsMatch(XmlConvert.DecodeName(txtInstructions.Text)))
			{
				string sMessage = ConfigWFRM.GetString("ErrorInvalidCharacters",ci).Replace("{0}",lblInstructions.Text);
				Page.RegisterClientScriptBlock("","<script language='javascript'>alert('" + sMessage + "');</script>");
				return false;				
			}
			return true;
		}//CheckFields

        /// <summary>
        /// Handles the navigation buttons.
        /// </summary>
        /// <param name="button"></param>
		private void NavButtons1_navButtonClicked(UCBase.NavButton button)
		{
			string goTo = "";
			bool error = false;
			switch(button)
			{
				case UCBase.NavButton.Next:
					// Instructions and the notify flag are saved before validation, so they
					// survive a failed check and are restored on re-render.
					this.Instructions = this.txtInstructions.Text;
					this.Notify = this.chbNotifyUserByEmail.Checked;	
					// XML is only built after validation passes; a failure leaves the previous
					// "UsersXml" in place.
					if(CheckFields())
					{
						AddUsersToXml();
						goTo = "pnlConfirmUsers";			
					}
					else
					{
						// Setting error stops navigation so the page re-renders with the alert
						// script registered by CheckFields.
						error = true;
					}
					break;

				case UCBase.NavButton.Cancel:
					goTo = "pnlStageSettings";
					break;
			}
			// Any button other than Next or Cancel leaves goTo empty and still calls MoveNextPage.
			if(!error)
			{
				ucCWFData.ucPage = goTo;
				base.MoveNextPage();
			}
		}//end NavButtons_OnClick
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Raises Init event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// Load is wired before base.OnInit so Page_Load runs once the Load event is raised.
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
		#endregion
	}
}
