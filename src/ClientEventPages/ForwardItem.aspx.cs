/*
 * Runs the wizard step that forwards the current item to another user, with instructions, a review
 * or edit type, an option flag and an email flag. Every value it keeps lives as a string in the
 * shared ucCWFData.myState, through the typed properties, so it survives between steps.
 * OnPreRender loads the localized text and builds the client script, disables Next while any
 * attached file is checked out, and shows or hides options from the state flags. When Next passes
 * CheckFields, the inputs are saved, AddUserToXml writes them to "UsersXml", and the wizard moves
 * to "pnlConfirmForwarding".
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Text.RegularExpressions;
using SourceCode.SharePoint;
using SourceCode.SharePoint.HelperClasses;
using SourceCode.SharePoint.UserControls;
using SourceCode.SharePointWorkflowServicesWebObject;
using SharePointWorkflowServices.UserControls;
using Microsoft.SharePoint;

namespace SharePointWorkflowServices.ClientEventPages
{
	public class ForwardItem : UCBase
	{
		protected System.Web.UI.WebControls.Panel pnlAuthorize;
		protected System.Web.UI.WebControls.Label lblForwardStep1;
		protected System.Web.UI.WebControls.Label lblForwardStep2;
		protected System.Web.UI.WebControls.Label lblForwardStep3;			
		protected System.Web.UI.WebControls.Label lblInstructions;		
		protected System.Web.UI.WebControls.CheckBox chbNotifyUserByEmail;
		protected System.Web.UI.WebControls.TextBox txtInstructions;
		protected System.Web.UI.WebControls.RadioButton rbSendForReview;
		protected System.Web.UI.WebControls.RadioButton rbSendForEditing;
		protected System.Web.UI.WebControls.CheckBox chbAuthorizeForwardedUser;
		protected System.Web.UI.WebControls.CheckBox chbDontReturnToMe;
		protected System.Web.UI.WebControls.Label lblForwardStep1Instructions;
		protected System.Web.UI.WebControls.Label lblForwardStep2Instructions;
		protected System.Web.UI.WebControls.Label lblForwardStep3Instructions;
		protected System.Web.UI.WebControls.TextBox txtUsers;
		protected System.Web.UI.WebControls.Label lblUser;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;		
		protected System.Web.UI.WebControls.CheckBox chbOriginator;	
		protected System.Web.UI.WebControls.Label lblCheckedOutErrMsg;
		protected System.Web.UI.WebControls.Panel pnlOriginator;
		protected System.Web.UI.WebControls.Label lblSendForEditingDescription;
		protected System.Web.UI.WebControls.Label lblSendForReviewDescription;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdUserSpace;
		protected System.Web.UI.WebControls.Label lblAuthorizeForwardedUser;
		protected System.Web.UI.WebControls.Label lblDontReturnToMe;
		
		public string AddressBook = "";
		public string UsersDefaultEditText = "";
		public string InvalidCharacters = "";
		public string NoUsersAdded = "";
		public string NoInstructionsAdded = "";
		public string NoOptionSelected = "";
		public string CanOnlyForwardToOneUser = "";
		public string NoAddressBook = "";
		public string MSAddressBook = "";
		/// <summary>
		/// Returns "" when the key is absent, so callers can test Length without a null check.
		/// </summary>
		public string Users
		{
			get
			{
				if(ucCWFData.myState["Users"] != null)
					return ucCWFData.myState["Users"].ToString();
				else
					return "";
			}
			set
			{
				ucCWFData.myState["Users"] = value;
			}
		}
		internal string Instructions
		{
			get
			{
				if(ucCWFData.myState["Instructions"] != null)
					return ucCWFData.myState["Instructions"].ToString();
				else
					return "";
			}
			set
			{
				ucCWFData.myState["Instructions"] = value;
			}
		}
		internal string Type
		{
			get
			{
				if(ucCWFData.myState["Type"] != null)
					return ucCWFData.myState["Type"].ToString();
				else
					return "";
			}
			set
			{
				ucCWFData.myState["Type"] = value;
			}
		}
		/// <summary>
		/// Stored as bool.ToString(), that is "True" or "False", which bool.Parse reads back
		/// without regard to case.
		/// </summary>
		internal bool Authorize
		{
			get
			{
				if(ucCWFData.myState["Authorize"] != null)
					return bool.Parse(ucCWFData.myState["Authorize"].ToString());
				else
					return false;
			}
			set
			{
				ucCWFData.myState["Authorize"] = value.ToString();
			}
		}
		/// <summary>
		/// Both an absent and an empty stored value read as false; anything else must parse as a
		/// bool or bool.Parse throws.
		/// </summary>
		internal bool SendOriginator
		{
			get
			{
				if(ucCWFData.myState["SendOriginator"] != null && ucCWFData.myState["SendOriginator"].Length > 0)
					return bool.Parse(ucCWFData.myState["SendOriginator"].ToString());
				else
					return false;
			}
			set
			{
				ucCWFData.myState["SendOriginator"] = value.ToString();
			}
		}
		internal bool Notify
		{
			get
			{
				if(ucCWFData.myState["NotifyByEmail"] != null && ucCWFData.myState["NotifyByEmail"].Length > 0)
					return bool.Parse(ucCWFData.myState["NotifyByEmail"].ToString());
				else
					return false;
			}
			set
			{
				ucCWFData.myState["NotifyByEmail"] = value.ToString();
			}
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// The base PreRender runs first; everything below is skipped while this step or its
			// container is hidden.
			base.OnPreRender(e);

			if (this.Visible && this.Parent.Visible)
			{
				SetupControls();
				CheckFileStatus();
				// IsOriginator and IAmRoot must hold parseable bool text here, or Boolean.Parse
				// throws.
				bool pIsOriginator = Boolean.Parse(ucCWFData.myState["IsOriginator"]);
				string sEdit = ucCWFData.myState["EditMode"];
				bool isRoot = Boolean.Parse(ucCWFData.myState["IAmRoot"]);
				

				// An empty or "Review" EditMode shows the authorize panel and "Edit" hides it; any
				// other value leaves the panel's visibility unchanged.
				if(sEdit.Length == 0 || sEdit == "Review")
				{
					pnlAuthorize.Visible = true;
				}
				else if(sEdit == "Edit")
				{
					pnlAuthorize.Visible = false;
				}
				// The root user never sees the "don't return to me" option; anyone else sees it
				// only when IsAuthorized is "false", in any letter case.
				if(isRoot)
				{
					chbDontReturnToMe.Visible = false;
					lblDontReturnToMe.Visible = false;
				}
				else if(ucCWFData.myState["IsAuthorized"].ToLower() == "false")
				{
					chbDontReturnToMe.Visible = true;
					lblDontReturnToMe.Visible = true;
				}
				else
				{
					chbDontReturnToMe.Visible = false;
					lblDontReturnToMe.Visible = false;
				}
				
				// An originator cannot forward to themself, so the checkbox is hidden and the
				// stored choice is forced to "false".
				if(pIsOriginator)
				{
					chbOriginator.Visible = false;
					ucCWFData.myState["SendOriginator"] = "false";
				}
				// Inputs are refilled from state only on the render after ReLoadInput was set;
				// clearing the flag stops later renders from overwriting what the user types.
				if(ucCWFData.myState["ReLoadInput"] == "true")
				{
					CheckUsers();
				}
				ucCWFData.myState["ReLoadInput"] = "";
			}
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (this.Visible && this.Parent.Visible)
			{
				NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
				NavButtons1.HideBack = true;
			}
		}
		private void SetupControls()
		{
			AddressBook			 = ConfigWFRM.GetString("btnAddressBook", ci);
			UsersDefaultEditText = ConfigWFRM.GetString("lblUsersDefaultEditText", ci);
			NoUsersAdded		 = ConfigWFRM.GetString("ErrorNoUsersEntered", ci);
			NoInstructionsAdded	 = ConfigWFRM.GetString("ErrorInstructionsRequired", ci);
			CanOnlyForwardToOneUser = ConfigWFRM.GetString("ErrorCanOnlyForwardToOneUser", ci);

			NoOptionSelected	 = ConfigWFRM.GetString("ErrorNoOptionSelected", ci);
			NoAddressBook		 = ConfigWFRM.GetString("ErrorNoAddressBook", ci);
			MSAddressBook		 = ConfigWFRM.GetString("lblMSAddressBook", ci);
			lblCheckedOutErrMsg.Text = ConfigWFRM.GetString("ErrorFileCheckedOut", ci);

			// For the originator, the originator panel and its spacer cell are hidden, so the
			// CheckOriginator handler is attached only for other users.
			if(Boolean.Parse(ucCWFData.myState["IsOriginator"]))
			{
				pnlOriginator.Visible = false;
				tdUserSpace.Visible = false;
			}
			else
			{
				chbOriginator.Attributes.Add("onclick", "CheckOriginator();");
			}

			rbSendForEditing.Attributes.Add("onClick", "JavaScript:ShowCheck();");
			rbSendForReview.Attributes.Add("onClick", "JavaScript:ShowCheck();");
			// Builds Next's onclick: CheckPage and, when present, ASP.NET's Page_ClientValidate
			// can each cancel the click, then all three buttons are disabled and the busy text is
			// shown.
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			s.Append("if (CheckPage() == false) { return false }");
			s.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			s.Append("if (Page_ClientValidate() == false) { return false; }} ");
			// These element ids assume the rendered control path
			// ClientPanels1_ForwardItem1_NavButtons1; renaming a parent control breaks the script.
			s.Append("document.forms[0].ClientPanels1_ForwardItem1_NavButtons1_btnBack.disabled = true;");
			s.Append("document.forms[0].ClientPanels1_ForwardItem1_NavButtons1_btnNext.disabled = true;");
			s.Append("document.forms[0].ClientPanels1_ForwardItem1_NavButtons1_btnCancel.disabled = true;");
			s.Append("this.value = '" + ConfigWFRM.GetString("LabelBusy", ci) + "';");
			s.Append("this.disabled = true;");
			// A disabled button does not submit the form, so the postback is raised explicitly
			// after this.disabled is set.
			s.Append(this.Page.GetPostBackEventReference(NavButtons1.btnNext));
			s.Append(";");
			
			NavButtons1.btnNext.Attributes.Add("onclick", s.ToString());
		}

		private void CheckUsers()
		{			
			// Sending to the originator clears and disables the user box, so no other names are
			// kept alongside it.
			if(SendOriginator)
			{
				chbOriginator.Checked = true;
				txtUsers.Text = "";
				txtUsers.Enabled = false;
			}
			else
			{				
				// A non-empty text box wins and is copied into state; only an empty box is
				// refilled from the stored Users.
				if(txtUsers.Text.Length > 0)
				{
					Users = txtUsers.Text;
				}
				else if(Users.Length > 0)
				{
					txtUsers.Text = Users;
				}
			}
			
			if(Instructions.Length > 0)
			{
				txtInstructions.Text = Instructions;
			}

			// For "Review" the stored Authorize flag restores the authorize checkbox; for any
			// other non-empty type, such as "Edit", it restores the "don't return to me" checkbox,
			// mirroring GetOptionSelected.
			if(Type.Length > 0)
			{
				if(Type == "Review")
				{
					rbSendForReview.Checked = true;
					if(Authorize)
					{
						chbAuthorizeForwardedUser.Checked = true;
					}
				}
				else
				{
					rbSendForEditing.Checked = true;
					if(Authorize)
					{
						chbDontReturnToMe.Checked = true;
					}
				}
			}
			if(Notify)
			{
				chbNotifyUserByEmail.Checked = true;
			}			
		}

		/// <summary>
		/// Builds a single User element under Users holding Name, Email ("Yes"/"No"), Instructions,
		/// Type and Option, and stores the serialized document in "UsersXml".
		/// </summary>
		private void AddUserToXml()
		{
			try
			{
				Users = txtUsers.Text;
				if(chbOriginator.Checked)
				{
					SendOriginator = true;
					// The originator's value is appended with no separator; with an empty user box
					// the Name is just the originator.
					Users = Users + ucCWFData.myState["Originator"];
				}
				else
					SendOriginator = false;
				XmlDocument userTable = new XmlDocument();
				userTable.LoadXml("<Users></Users>");
				XmlNode newUserNode;
				XmlAttribute name;
				XmlAttribute email;
				XmlAttribute instructions;
				XmlAttribute type;
				XmlAttribute option;
				bool boolEmail = chbNotifyUserByEmail.Checked;
				string strInstructions = txtInstructions.Text;
				newUserNode = userTable.CreateNode(XmlNodeType.Element, "User", "");
				name = userTable.CreateAttribute("Name");
				name.InnerText = Users;
				newUserNode.Attributes.Append(name);
				email = userTable.CreateAttribute("Email");
				email.InnerText = boolEmail ? "Yes" : "No";
				newUserNode.Attributes.Append(email);
				instructions = userTable.CreateAttribute("Instructions");
				// EncodeName escapes characters not allowed in XML names, for example "see it"
				// becomes "see_x0020_it", so readers of UsersXml must decode it.
				instructions.InnerText = XmlConvert.EncodeName(strInstructions);
				newUserNode.Attributes.Append(instructions);
				type = userTable.CreateAttribute("Type");
				type.InnerText = GetTypeSelected();
				newUserNode.Attributes.Append(type);
				option = userTable.CreateAttribute("Option");
				// Written as "True" or "False" by bool.ToString().
				option.InnerText = GetOptionSelected().ToString();
				newUserNode.Attributes.Append(option);
				userTable.DocumentElement.AppendChild(newUserNode);				
				ucCWFData.myState["UsersXml"] = userTable.OuterXml;
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Returns "" when neither radio button is checked.
		/// </summary>
		private string GetTypeSelected()
		{
			if(rbSendForReview.Checked)
				return "Review";
			else if(rbSendForEditing.Checked)
				return "Edit";
			else
				return "";
		}
		/// <summary>
		/// One flag covers both checkboxes; which one it meant is recovered from Type, as in
		/// CheckUsers.
		/// </summary>
		private bool GetOptionSelected()
		{
			if(chbAuthorizeForwardedUser.Checked || chbDontReturnToMe.Checked)
				return true;
			else
				return false;
		}
		private void CheckFileStatus()
		{
			// Next stays disabled for as long as any attached file is checked out.
			if(Common.HasFilesCheckedOut(spWeb, AttachedFiles))
			{
				lblCheckedOutErrMsg.Visible = true;
				NavButtons1.btnNext.Enabled = false;
			}
			else
			{
				lblCheckedOutErrMsg.Visible = false;
				NavButtons1.btnNext.Enabled = true;
			}
		}
		private bool CheckFields()
		{
			Regex ValidUser    = new Regex(@"^[a-zA-Z0-9]*[a-zA-Z0-9\s,.\-_\(\)\\@.]+$");
			Regex ValidComment = new Regex(@"^[a-zA-Z0-9]*[a-zA-Z0-9\s,.\-_\(\)]+$");
			if(!this.chbOriginator.Checked && !ValidUser.IsMatch(this.txtUsers.Text))
			{
				// The "{0}" placeholder takes the field's label, and the alert runs when the page
				// reloads; returning false keeps the user on this step.
				string sMsg = ConfigWFRM.GetString("ErrorInvalidCharacters", ci).Replace("{0}", this.lblUser.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + sMsg + "');</script>");
				return false;
			}
			ValidComment = new Regex(@"^[a-zA-Z0-9]*[a-zA-Z0-9\s,.\-_\(\)]+$");
			// Instructions longer than 8000 characters are rejected before the pattern check.
			if(this.txtInstructions.Text.Length > 8000)
			{
				string sMsg = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000", ci).Replace("{0}", this.lblInstructions.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + sMsg + "');</script>");
				return false;
			}
			// The instructions must also match the shared pattern in Common.DefaultRegEx.
			ValidComment = new Regex(Common.DefaultRegEx);
			
			if(!ValidComment.IsMatch(this.txtInstructions.Text))
			{
				string sMsg = ConfigWFRM.GetString("ErrorInvalidCharacters", ci).Replace("{0}", this.lblInstructions.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + sMsg + "');</script>");
				return false;
			}
			return true;		}
		#region Web Form Designer generated code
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Any button other than Next and Back, such as Cancel, reaches MoveNextPage with ucPage
		/// unchanged.
		/// </summary>
		private void NavButtons1_navButtonClicked(NavButton button)
		{
			bool stayOnPage = false;
			switch (button)
			{
				case NavButton.Next:
					if (this.CheckFields())
					{
						// Instructions, Type, Authorize and Notify are saved before AddUserToXml
						// runs, and AddUserToXml sets Users and SendOriginator itself.
						Instructions = txtInstructions.Text;
						Type = GetTypeSelected();
						Authorize = GetOptionSelected();
						Notify = chbNotifyUserByEmail.Checked;
						AddUserToXml();
						ucCWFData.ucPage = "pnlConfirmForwarding";
					}
					else
						stayOnPage = true;
					break;
				case NavButton.Back:
					// Going back clears the instructions and users and returns to the "pnlGeneral"
					// step.
					Instructions = "";
					Users = "";
					ucCWFData.ucPage = "pnlGeneral";
					break;
			}
			if (!stayOnPage) {
				base.MoveNextPage();
			}
		}

	}
}
