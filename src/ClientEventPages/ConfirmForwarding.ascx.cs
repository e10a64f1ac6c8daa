/*
 * Confirms a forward: the first User entry in the shared UsersXml state is resolved to a
 * destination and shown in a one-row table. Next raises OkButtonClicked with that destination,
 * which ClientPanels handles by forwarding the item. Back returns to pnlForwardItem and Cancel
 * returns to pnlGeneral. Next is disabled while attached files are checked out or when the entry
 * is not a resolvable user.
 */
namespace SharePointWorkflowServices.ClientEventPages
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Xml;
	using System.Text;
	using Microsoft.SharePoint;
	using SourceCode.SharePoint.HelperClasses;	
	using SharePointWorkflowServices.UserControls;	
	using SourceCode.SharePointWorkflowServices2005.ConfigObject;


	/// <summary>
	///		Summary description for ConfirmForwarding.
	/// </summary>
	public class ConfirmForwarding : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected System.Web.UI.WebControls.Label lblConfirmUser;
		protected System.Web.UI.WebControls.Label lblConfirmUserInstructions;
		protected System.Web.UI.WebControls.CustomValidator cvUserNotFound;
		protected System.Web.UI.WebControls.Table tblUsers;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected System.Web.UI.WebControls.Panel pnlUsersNotFound;
		protected System.Web.UI.WebControls.CustomValidator cvPageErrors;
		protected System.Web.UI.WebControls.Label lblCheckedOutErrMsg;
		
		#region Member Variables
	
		/// <summary>
		/// Rebuilt by each LoadUsers call and not persisted, so the Next handler loads it again on
		/// postback.
		/// </summary>
		DestObject DO = null;

		public event EventHandlerOkButtonClicked OkButtonClicked;
		public delegate void EventHandlerOkButtonClicked(SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject forwardDO);
		
		/// <summary>
		/// Kept in ViewState so it survives postbacks; a missing entry reads as an empty string.
		/// </summary>
		private string UserName
		{
			get
			{
				return (this.ViewState["UserName"]!=null)?this.ViewState["UserName"].ToString():"";
			}
			set
			{
				this.ViewState["UserName"] = value;
			}
		}
	
		#endregion

		/// <summary>
		/// Work runs only while this control and its parent panel are visible. This runs after
		/// Page_Load, so the Next label set in SetupControls replaces the one set there.
		/// CheckFileStatus enables or disables Next first, and a failed LoadUsers then disables it,
		/// so an unresolvable entry overrides the file check.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if(this.Visible && this.Parent.Visible)
			{
				this.SetupControls();
				this.CheckFileStatus();
				if (this.LoadUsers())
				{
					this.PopulateTables();
				}
				else
				{
					// LoadUsers sets Type to "NotFound" when resolution fails and to "GROUP" for a
					// group, so only the first case gets the user-not-found message.
					if(this.DO.Type.ToLower() == "notfound")
					{
						this.cvUserNotFound.ErrorMessage = ConfigWFRM.GetString("ErrorUserNotFound",this.ci);
					}
					else
					{
						this.cvUserNotFound.ErrorMessage = ConfigWFRM.GetString("ErrorCanOnlyForwardToUser",this.ci);
					}
					this.cvUserNotFound.IsValid = false;
					this.NavButtons1.btnNext.Enabled = false;
				}
			}
		}		

		#region SetupControls

		private void SetupControls()
		{
			this.NavButtons1.NextLabel = ConfigWFRM.GetString("btnSubmit",this.ci);
			this.lblCheckedOutErrMsg.Text = ConfigWFRM.GetString("ErrorFileCheckedOut",this.ci);
			
			// The script runs client validation when the validation function exists, then disables
			// the three navigation buttons by their rendered IDs and shows the busy label. It
			// posts back explicitly because a disabled button is not submitted with the form. The
			// IDs assume this control is ConfirmForwarding1 inside ClientPanels1.
			StringBuilder js = new StringBuilder();
			js.Append("if (typeof(Page_ClientValidate) == 'function') { ");
			js.Append("if (Page_ClientValidate() == false) { return false; }} ");
			js.Append("document.forms[0].ClientPanels1_ConfirmForwarding1_NavButtons1_btnBack.disabled = true;");
			js.Append("document.forms[0].ClientPanels1_ConfirmForwarding1_NavButtons1_btnNext.disabled = true;");
			js.Append("document.forms[0].ClientPanels1_ConfirmForwarding1_NavButtons1_btnCancel.disabled = true;");
			js.Append("this.value = '" + ConfigWFRM.GetString("LabelBusy",this.ci) + "';");
			js.Append("this.disabled = true;");
			js.Append(this.Page.GetPostBackEventReference(this.NavButtons1.btnNext));
			js.Append(";");
			this.NavButtons1.btnNext.Attributes.Add("onclick", js.ToString());
		}
		
		#endregion 

		#region Event Handlers

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Subscribes to the navigation buttons only when shown, so hidden instances ignore
			// clicks.
			if(this.Visible && this.Parent.Visible)
			{
				this.NavButtons1.NextLabel = ConfigWFRM.GetString("btnForward",this.ci);
				this.NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(this.NavButtons1_navButtonClicked);
			}
		}

		private void ForwardWorkItem()
		{
			// LoadUsers runs again because DO is not kept between requests. On failure a page
			// error is shown instead of raising the event.
			if(this.LoadUsers())
			{
				OkButtonClicked(this.DO);
			}
			else
			{
				this.cvPageErrors.ErrorMessage = "Error ocurred while trying to forward the workflow item.";
				this.cvPageErrors.IsValid = false;
			}
		}

		#endregion
		#region Utility Tasks

		private bool LoadUsers()
		{
			// An empty UsersXml leaves DO unset and returns true; PopulateTables then draws only
			// the header row.
			string UsersXml = this.ucCWFData.myState["UsersXml"].ToString();
			bool bFound = true;
			
			if(UsersXml.Length > 0)
			{
				this.DO = new DestObject();
				System.Xml.XmlDocument xmlUsersDoc = new XmlDocument();
				System.Xml.XmlNode thisUser = null;

				xmlUsersDoc.LoadXml(UsersXml);
				// Only the first User element in document order is used.
				thisUser = xmlUsersDoc.SelectSingleNode("//User");
				this.UserName = thisUser.Attributes["Name"].InnerText;
				
				// Failed resolution marks the destination NotFound. A group resolves but is
				// rejected as GROUP, and only a non-group receives the details below.
				if(!Common.ResolveDestObject(this.UserName,ref this.DO))
				{
					this.DO.Name = thisUser.Attributes["Name"].InnerText;
					this.DO.Type = "NotFound";
					bFound = false;
				}
				else if(this.DO.Type.ToLower() != "group")
				{
					this.DO.emailNotify = thisUser.Attributes["Email"].InnerText;
					// XmlConvert.DecodeName restores escaped characters, e.g. "a_x0020_b" becomes
					// "a b".
					this.DO.Instruction = System.Xml.XmlConvert.DecodeName(thisUser.Attributes["Instructions"].InnerText);
					this.DO.Type = "User";
					this.DO.ForwardType = thisUser.Attributes["Type"].InnerText;
					//need to check if the attribute exists, older XML files may not have the Option attribute
					bool opt =false;
					// A missing or empty Option leaves Authorize false. Otherwise
					// Convert.ToBoolean accepts "true" or "false" in any case and throws on other
					// text.
					if (thisUser.Attributes["Option"]!=null && thisUser.Attributes["Option"].InnerText.Length>0)
					{						
						opt = System.Convert.ToBoolean(thisUser.Attributes["Option"].InnerText);
					}
					this.DO.Authorize = opt;
					bFound = true;
				}
				else
				{
					this.DO.Name = thisUser.Attributes["Name"].InnerText;
					this.DO.Type = "GROUP";
					bFound = false;
				}
			}
			return bFound;
		}		
		
		private void PopulateTables()
		{
			// Headers
			TableRow headerRow = new TableRow();
			// Column widths of 20%, 15%, 25% and 40% add up to the table's 100%.
			this.tblUsers.Width = new Unit("100%");
			
			TableCell headerUser = new TableCell();
			headerUser.Text = ConfigWFRM.GetString("lblName",this.ci);
			headerUser.Font.Bold = true;
			headerUser.CssClass = "ms-authoringcontrols";
			headerUser.Width = new Unit("20%");
			headerRow.Cells.Add(headerUser);
			
			TableCell headerType = new TableCell();
			headerType.Text = ConfigWFRM.GetString("lblType",this.ci);
			headerType.Font.Bold = true;
			headerType.CssClass = "ms-authoringcontrols";
			headerType.Width = new Unit("15%");
			headerRow.Cells.Add(headerType);
			
			TableCell headerEmail = new TableCell();
			headerEmail.Text = ConfigWFRM.GetString("lblNotifyByEmail",this.ci);
			headerEmail.Font.Bold = true;
			headerEmail.CssClass = "ms-authoringcontrols";
			headerEmail.Width = new Unit("25%");
			headerRow.Cells.Add(headerEmail);

			TableCell headerInstruction = new TableCell();
			headerInstruction.Text = ConfigWFRM.GetString("lblInstructions",this.ci);
			headerInstruction.CssClass = "ms-authoringcontrols";
			headerInstruction.Font.Bold = true;
			headerInstruction.Width = new Unit("40%");
			headerRow.Cells.Add(headerInstruction);

			this.tblUsers.Rows.Add(headerRow);

			if(this.DO != null)
			{
				TableRow thisRow = new TableRow();
				thisRow.Attributes["Style"] = "padding-top: 3px;padding-left: 4px;";
				if(this.DO.Type != "NotFound")
				{
					TableCell userName = new TableCell();
          // Boolean.Parse throws unless SendOriginator holds boolean text, so that state must be
          // set before this step renders.
          if(Boolean.Parse(this.ucCWFData.myState["SendOriginator"])==true)
					{
						userName.Text = "[Originator]";
					}
					else
					{
						userName.Text = HttpUtility.HtmlEncode(this.DO.Name);
					}
					userName.CssClass = "ms-descriptiontext";
					thisRow.Cells.Add(userName);
					TableCell userType = new TableCell();
					// The type and email cells look up resource keys built from the values, e.g.
					// Type "User" reads "LabelUserType". Name and instructions come from user data
					// and are HTML-encoded.
					userType.Text = ConfigWFRM.GetString("Label"+this.DO.Type+"Type",this.ci);
					userType.CssClass = "ms-descriptiontext";
					thisRow.Cells.Add(userType);
					TableCell userEmail = new TableCell();
					userEmail.Text = ConfigWFRM.GetString("Label"+this.DO.emailNotify,this.ci);
					userEmail.CssClass = "ms-descriptiontext";
					thisRow.Cells.Add(userEmail);
					TableCell userInstruction = new TableCell();
					userInstruction.Text = HttpUtility.HtmlEncode(this.DO.Instruction);
					userInstruction.CssClass = "ms-descriptiontext";
					thisRow.Cells.Add(userInstruction);

					this.tblUsers.Rows.Add(thisRow);
				}
			}
		}

		private void CheckFileStatus()
		{
			// Checked again on every render, so Next becomes enabled again once no file is checked
			// out.
			if (Common.HasFilesCheckedOut(this.spWeb,this.AttachedFiles))
			{
				this.lblCheckedOutErrMsg.Visible = true;
				this.NavButtons1.btnNext.Enabled = false;
			}
			else
			{
				this.lblCheckedOutErrMsg.Visible = false;
				this.NavButtons1.btnNext.Enabled = true;
			}
		}
		
		#endregion
		
private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
{
	string panel="";
	switch (button)
	{
		// Back sets ReLoadInput to "true" for the forward step. Back and Cancel both set ucPage
		// and then hand off through MoveNextPage, while Next runs the forward.
		case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back:
			this.ucCWFData.myState["ReLoadInput"] = "true";
			panel = "pnlForwardItem";
			this.ucCWFData.ucPage = panel;
			this.MoveNextPage();
			break;
		case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next:
			this.ForwardWorkItem();
			break;
		case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel:
			panel = "pnlGeneral";
			this.ucCWFData.ucPage = panel;
			this.MoveNextPage();
			break;
	}
}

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
	}
}
