/*
 * Turns the user list gathered on the previous page, an XML string in
 * ucCWFData.myState["UsersXml"], into a confirmation view and, on OK, appends the resolved users
 * to the stage being edited. On each visible pre-render LoadUsers parses the XML and resolves
 * every non-blank name through Common.ResolveDestObject into DOC. PopulateTables then splits DOC
 * into a table of resolved users and a table of names marked "NotFound". Pressing OK calls
 * AddUsersToStage, which parses the XML again and adds only the resolved users to the Stage kept
 * in the ASP.NET Cache under the key in myState["UniqueID"], the same entry EditUsers reads.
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
    using System.Xml;
    using System.Text;
    using SourceCode.SharePoint.Administration;
    using SourceCode.SharePoint;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.WebPartPages;
    using SourceCode.SharePointWorkflowServices2005.ConfigObject;
    using SourceCode.SharePointWorkflowServices;
    
    /// <summary>
    ///		Summary description for ConfirmUsers.
    /// </summary>
    /// 
    public class ConfirmUsers : SourceCode.SharePointWorkflowServicesWebObject.UCBase
    {
		
		#region " Controls "
		
        protected System.Web.UI.WebControls.Label lblEditUserStep3;
		protected System.Web.UI.WebControls.Label lblEditUserStep3Description;
        protected System.Web.UI.WebControls.Table tblUsers;
        protected System.Web.UI.WebControls.Table tblUsersNotFound;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected System.Web.UI.WebControls.Panel pnlUsersNotFound;
		protected System.Web.UI.WebControls.Label lblAddUserStep3;
		protected System.Web.UI.WebControls.Label lblAddUserStep3Description;
		protected System.Web.UI.WebControls.CustomValidator cvUsersNotFound;
		
		#endregion " Controls "

		#region " Properties "

		//Used to hold the state of the stage being edited
        private SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage EditStage
        {
            // The Stage lives in the application Cache keyed by myState["UniqueID"], so it is
            // shared across postbacks and pages; the getter yields null when that Cache entry is
            // absent.
            get { return (SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage)Cache[ucCWFData.myState["UniqueID"]]; }
            set { Cache[ucCWFData.myState["UniqueID"]] = value; }
        }

		public string DefaultButton = "";
		public string BackButton = "";
		/// <summary>
		/// Filled by LoadUsers and read by PopulateTables and AddUsersToStage; it stays null when
		/// the users XML is empty, so PopulateTables then renders only the two header rows.
		/// </summary>
		public SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObjectCollection DOC = null;

		#endregion " Properties "

		#region " Events "

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.Parent.Visible)
			{
				//Set the default and back buttons
				DefaultButton = NavButtons1.btnNext.UniqueID.Replace(":", "_");
				BackButton = NavButtons1.btnCancel.UniqueID.Replace(":", "_");
				// Setting FirstLoad to "true" makes EditUsers reset and prefill its inputs the
				// next time it renders.
				ucCWFData.myState["FirstLoad"] = "true";
				NavButtons1.btnNext.Text = ConfigWFRM.GetString("btnOK", ci);
				NavButtons1.btnBack.Attributes.Add("onclick", "javascript:history.back;");

				//Load the users from the previous page
				LoadUsers();

				//Populate the tables
				PopulateTables();
			}
		}

		private void LoadUsers()
		{
			try
			{
				// If the entry is absent, the exception lands in the catch below and DOC stays
				// null.
				string XML = ucCWFData.myState["UsersXml"].ToString();

				if(XML.Length > 0)
				{
					DOC = new SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObjectCollection();

					XmlDocument xDoc = new XmlDocument();
					// With no resolver, LoadXml does not fetch external DTDs or entities
					// referenced by the XML.
					xDoc.XmlResolver = null;
					XmlNode xChildNode = null;
					int i = 1;
					string strUser = "";

					xDoc.LoadXml(XML);
					// Takes the first Users element anywhere in the document. Each child needs a
					// Name attribute, and resolved ones also need Email and Instructions; a
					// missing attribute throws, ending the loop with DOC holding the users added
					// so far.
					xChildNode = xDoc.SelectSingleNode("//Users");
					
					//Add each user to the user control
					foreach(XmlNode xNode in xChildNode.ChildNodes)
					{
						SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject DO = new SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject();
						// Names that are empty after trimming are skipped, so a name of only
						// spaces never reaches the resolver.
						strUser = xNode.Attributes["Name"].InnerText.Trim();
						if (strUser.Length > 0)
						{
							// ResolveDestObject fills DO by reference and reports success.
							// Unresolved names keep their untrimmed Name and get the marker type
							// "NotFound", which PopulateTables and AddUsersToStage both test.
							if(!Common.ResolveDestObject(strUser, ref DO))
							{
								//Couldn't resolve the user
								DO.Name = xNode.Attributes["Name"].InnerText;
								DO.Type = "NotFound";
							}
							else
							{
								DO.emailNotify = xNode.Attributes["Email"].InnerText;
								DO.Instruction = xNode.Attributes["Instructions"].InnerText;
							}

							//Add the new user if it has not already been added
							if(!DOC.doesObjectExist(DO))
								DOC.Add(DO);
							i = i + 1;
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds both tables on each pre-render: a bold header row first, then one row per DO.
		/// Resolved users go into tblUsers with four columns, and NotFound names go into
		/// tblUsersNotFound.
		/// </summary>
		private void PopulateTables()
		{
			TableRow tblRow = new TableRow();

            tblUsers.Width = new System.Web.UI.WebControls.Unit("100%");
			TableCell tblCell = new TableCell();
			//Name Label
			tblCell.Text = ConfigWFRM.GetString("lblName", ci);
			tblCell.Font.Bold = true;
			tblCell.CssClass = "ms-authoringcontrols";
			tblCell.Width = new System.Web.UI.WebControls.Unit("20%");
			tblRow.Cells.Add(tblCell);
			
			//Type Label
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString("lblType", ci);
			tblCell.Font.Bold = true;
			tblCell.CssClass = "ms-authoringcontrols";
			tblCell.Width = new System.Web.UI.WebControls.Unit("15%");
			tblRow.Cells.Add(tblCell);
			
			//Notify Label
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString("lblNotifyByEmail", ci);
			tblCell.Font.Bold = true;
			tblCell.CssClass = "ms-authoringcontrols";
			tblCell.Width = new System.Web.UI.WebControls.Unit("25%");
			tblRow.Cells.Add(tblCell);
			
			//Instructions Label
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString("lblInstructions", ci);
			tblCell.CssClass = "ms-authoringcontrols";
			tblCell.Font.Bold = true;
			tblCell.Width = new System.Web.UI.WebControls.Unit("40%");
			tblRow.Cells.Add(tblCell);

			tblUsers.Rows.Add(tblRow);

			//Users Not Found Headings
			tblRow = new TableRow();
            tblUsersNotFound.Width = new System.Web.UI.WebControls.Unit("100%");
			// Name Label
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString("lblNotFound", ci);
			tblCell.Font.Bold = true;
			tblCell.CssClass = "ms-authoringcontrols";
			tblCell.Width = new System.Web.UI.WebControls.Unit("20%");
			tblRow.Cells.Add(tblCell);

			//Add the header row to the table
			this.tblUsersNotFound.Rows.Add(tblRow);

			// Add the users to the table
			if(DOC != null)
			{
				foreach(SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject DO in DOC)
				{
					//create a new row for the table
					tblRow = new TableRow();	// for the contents
					tblRow.Attributes["Style"] = "padding-top: 3px;padding-left: 4px;";
					if(DO.Type != "NotFound")
					{
						//Name
						tblCell = new TableCell();
						tblCell.Text = HttpUtility.HtmlEncode(DO.Name);
						tblCell.CssClass = "ms-descriptiontext";
						tblRow.Cells.Add(tblCell);
			
						//Type
						tblCell = new TableCell();
						// The type becomes a resource key by capitalising its first letter; for
						// example, a Type of "user" looks up "LabelUserType".
						tblCell.Text = ConfigWFRM.GetString("Label" + GetTitleCase(DO.Type) + "Type", ci);
						tblCell.CssClass = "ms-descriptiontext";
						tblRow.Cells.Add(tblCell);
			
						//Notify By Email
						tblCell = new TableCell();
						// The notify value is also used as part of a resource key; for example,
						// "Yes" looks up "LabelYes".
						tblCell.Text = ConfigWFRM.GetString("Label" + DO.emailNotify, ci);
						tblCell.CssClass = "ms-descriptiontext";
						tblRow.Cells.Add(tblCell);
			
						//Instructions
						tblCell = new TableCell();                        
						// EditUsers stores instructions with XmlConvert.EncodeName, so they are
						// name-decoded before HTML-encoding for display.
						tblCell.Text = HttpUtility.HtmlEncode(System.Xml.XmlConvert.DecodeName(DO.Instruction));
						tblCell.CssClass = "ms-descriptiontext";
						tblRow.Cells.Add(tblCell);
						tblUsers.Rows.Add(tblRow);
					}
					else
					{
						// Name
						tblCell = new TableCell();
						tblCell.Text = HttpUtility.HtmlEncode(DO.Name);
						tblCell.CssClass = "ms-descriptiontext";
						tblRow.Cells.Add(tblCell);
						this.tblUsersNotFound.Rows.Add(tblRow);
						// Any NotFound entry marks the validator invalid and reveals the not-found
						// panel holding its message.
						this.cvUsersNotFound.IsValid = false;
                        this.cvUsersNotFound.ErrorMessage = "These users can't be added.";
                        this.pnlUsersNotFound.Visible = true;
					}
				}
			}
		}

		private void AddUsersToStage()
		{
			// Resolve the users
			LoadUsers();

			//Create an instance of the Stage
			SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage EditStage = this.EditStage;

			// New users are numbered on from the existing count. With 3 users already on the stage
			// and two resolved new ones, the new ones get Order 3 and 4; NotFound entries consume
			// no number.
			int orderNumber = (EditStage.DestinationObjects == null) ? 0 : EditStage.DestinationObjects.Count;
			if(EditStage.DestinationObjects == null)
			{
				// A stage without a collection gets an empty one first; the final assignment to
				// this.EditStage writes the Stage back into the Cache entry.
				EditStage.DestinationObjects = new SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObjectCollection();
			}

			// Add the users to the stage
			foreach(SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject DO in DOC)
			{
				if(DO.Type != "NotFound")
				{
					DO.Order = orderNumber;
					EditStage.DestinationObjects.Add(DO);
					orderNumber = orderNumber + 1;
				}
			}

			//update the stage
			this.EditStage = EditStage;
		}

		#endregion " Events "

		#region " Methods "

		private string GetTitleCase(string text)
		{
			// Uppercases only the first character and leaves the rest unchanged; for example,
			// "group" gives "Group".
			return text.Substring(0, 1).ToUpper() + text.Substring(1, text.Length - 1);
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
		
		#region " Page_Load "

		private void Page_Load(object sender, System.EventArgs e)
		{
			NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
		}
		
		#endregion " Page_Load "

		#region " NavButtons1_navButtonClicked "
		
		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
            
			string pgToDisplay = "";

			// Back returns to the add-users panel. OK adds the resolved users and goes to stage
			// settings, while Cancel goes there without touching the stage.
			switch(button)
			{
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back:
					
					pgToDisplay = "pnlAddUsers";
					break;
				
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next:   //ok was clicked
					
					pgToDisplay = "pnlStageSettings";
					AddUsersToStage();
					break;
				
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel:
					
					pgToDisplay = "pnlStageSettings";
					break;
			}
			ucCWFData.ucPage = pgToDisplay;
			MoveNextPage();
		}

		#endregion " NavButtons1_navButtonClicked "
	}
}
