/*
 * Edits the instructions and email-notification flag of users already on the stage being edited.
 * The stage is the Cache entry keyed by myState["UniqueID"], and the users are the names in
 * myState["SelectedUsers"], separated by '|'. On each visible pre-render PopulateTables lists
 * every matching user. The inputs are reset only on the first render after FirstLoad was set to
 * "true", and prefilled when exactly one user matched. OK validates with CheckFields and then
 * UpdateUsers writes to every selected user; any button returns to stage settings unless
 * validation fails.
 */
namespace SharePointWorkflowServices.Pages
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using SourceCode.SharePointWorkflowServices2005.ConfigObject;
	using SourceCode.SharePointWorkflowServices;
	
	/// <summary>
	///		Summary description for EditUsers.
	/// </summary>
	/// 
	public class EditUsers : SourceCode.SharePointWorkflowServicesWebObject.UCBase
    
	{

		#region " Controls "

		protected System.Web.UI.WebControls.Label lblInstructions;
		protected System.Web.UI.WebControls.CheckBox chbNotifyUserByEmail;
		protected System.Web.UI.WebControls.Label lblUsers;
		protected System.Web.UI.WebControls.Table tblUsers;
		protected System.Web.UI.WebControls.Label lblEditUsersProperties;
		protected System.Web.UI.WebControls.Label lblEditUsersNote;
		protected System.Web.UI.WebControls.TextBox txtInstructions;
		protected System.Web.UI.WebControls.Label lblEditUsersPropertiesInstructions;
		protected System.Web.UI.WebControls.Label lblEditUsersDescription;
		protected System.Web.UI.WebControls.Label lblEditUsers;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		
		#endregion " Controls "

		#region " Properties "

		public string DefaultButton = "";
		public string BackButton = "";
		public string NoInstructionsAdded = "";
		/// <summary>
		/// Values of the last user matched by PopulateTables, used to prefill the inputs when only
		/// one user is selected.
		/// </summary>
		private string  _instructions = "";
		private bool _emailNotify = false;

		#endregion " Properties "

		#region " Events "

		private void Page_Load(object sender, System.EventArgs e)
		{
			NavButtons1.navButtonClicked +=new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.Parent.Visible)
			{
				SetupControls();

				//Get the stage details
				SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage ST = (SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage) Cache[ucCWFData.myState["UniqueID"]];

				//Populate the tables
                this.PopulateTables(ST.DestinationObjects);
				
				// The FirstLoad gate keeps typed values across later postbacks; the flag is
				// cleared at the end of this block.
				if (ucCWFData.myState["FirstLoad"] == "true")
				{
					txtInstructions.Text = "";
					chbNotifyUserByEmail.Checked = false;

                    // tblUsers has no header row, so one row means exactly one matched user. With
                    // several users the note stays visible and the inputs start empty.
                    if (tblUsers.Rows.Count == 1)
                    {
                        lblEditUsersNote.Visible = false;
						// Instructions are stored with XmlConvert.EncodeName and decoded here for
						// editing.
						txtInstructions.Text = System.Xml.XmlConvert.DecodeName(_instructions);
						chbNotifyUserByEmail.Checked = _emailNotify;
                    }
					ucCWFData.myState["FirstLoad"] = "false";
				}
			}
		}

		private void SetupControls()
		{
			DefaultButton = "";
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":", "_");
			NoInstructionsAdded = ConfigWFRM.GetString("ErrorInstructionsRequired", ci);
			NavButtons1.btnNext.Text = ConfigWFRM.GetString("btnOK", ci);
			// OK first runs the client function CheckPageInfo, and a false return cancels the
			// postback.
			NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");
		}

		private bool CheckFields()
		{

			// Check for more than the maximum allowed characters
			if(txtInstructions.Text.Length > 8000){
				// The limit is 8000 characters. The label text replaces "{0}" in the localized
				// message, which is shown through a client alert.
				string strMsg = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000", ci).Replace("{0}", lblInstructions.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('"+ strMsg + "');</script>");				
				return false;
			}
			// The text must also match Common.DefaultRegEx, or the same kind of alert is raised.
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(Common.DefaultRegEx);
			if (!r.IsMatch(txtInstructions.Text))
			{
				string strMsg = ConfigWFRM.GetString("ErrorInvalidCharacters", ci).Replace("{0}", lblInstructions.Text);
				Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + strMsg +  "');</script>");
				return false;
			}
			return true;
		}

		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			// bolOK true means stay on this page. It is set only when validation fails, so Back,
			// Cancel and a successful OK all return to pnlStageSettings, and only OK changes data.
			bool bolOK = false;
			switch(button)
			{
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next:
					if(CheckFields())
						UpdateUsers();
					else
						//Validation failed so stay on this page
						bolOK = true;
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back:
					// Go back without doing anything
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel:
					// Adding users was cancelled so don't update anything
					break;
			}

			if(!bolOK)
			{
				ucCWFData.ucPage = "pnlStageSettings";
				MoveNextPage();
			}
		}
		#endregion " Events "
		
		#region " Methods "

        private void PopulateTables(SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObjectCollection OBC)
        {
			tblUsers.Width = new System.Web.UI.WebControls.Unit("100%");
			tblUsers.CellPadding = 0;
			tblUsers.CellSpacing = 0;

			// Each selected name is compared exactly with every destination's Name, so a name
			// matching two destinations gives two rows.
			string[] arrUsers = ucCWFData.myState["SelectedUsers"].Split('|');

			foreach (string n in arrUsers)
			{
				foreach (SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject D in OBC)
				{
					if (n == D.Name)
					{
						TableRow tblRow = new TableRow();
						TableCell tblCell = new TableCell();
						//Name
						tblCell.Text = HttpUtility.HtmlEncode(D.Name);
						tblCell.CssClass = "ms-descriptiontext";
						tblRow.Cells.Add(tblCell);
						tblUsers.Rows.Add(tblRow);
						
						this._instructions = D.Instruction;
						// Only "yes", in any letter case, counts as notify; any other value is
						// false.
						this._emailNotify = (D.emailNotify.ToLower() == "yes" ? true : false);
					}
				}
			}
        }

		private void UpdateUsers()
		{
			//Get the stage details
			SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage ST = (SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage) Cache[ucCWFData.myState["UniqueID"]];

			SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObjectCollection OBC = ST.DestinationObjects;
			try
			{
				string[] arrUsers = ucCWFData.myState["SelectedUsers"].Split('|');

				foreach (string n in arrUsers)
				{
					foreach (SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject D in OBC)
					{
						if (n == D.Name)
						{
							// Every selected user gets the same XML-name-encoded text (for
							// example, a space becomes "_x0020_") and "Yes" or "No". The changes
							// go to objects reached through the cached Stage, and the Stage is not
							// reassigned to the Cache here. An exception stops the update and
							// leaves earlier users changed.
							D.Instruction = System.Xml.XmlConvert.EncodeName(txtInstructions.Text);
							D.emailNotify = (chbNotifyUserByEmail.Checked) ?  "Yes":"No";
						}
					}
				}
			}
			catch
			{
			}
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
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion



	}
}
