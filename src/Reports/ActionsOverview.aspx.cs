namespace SharePointWorkflowServices.Reports
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Xml;
	using SourceCode.SharePointWorkflowServices2005.ConfigObject;
	using SourceCode.SharePointWorkflowServicesWebObject;

	/// <summary>
	/// Summary description for ActionsOverview.
	/// </summary>
	public class ActionsOverview : ReportUCBase
	{
		protected System.Web.UI.WebControls.Label lblProcess;
		protected System.Web.UI.WebControls.Label lblProcessNameLabel;
		protected System.Web.UI.WebControls.Label lblProcessFolio;
		protected System.Web.UI.WebControls.Label lblProcessFolioLabel;
		protected System.Web.UI.WebControls.LinkButton lnkBack;
		protected System.Web.UI.WebControls.Table tblActions;

		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Methods

		/// <summary>
		/// Rows are rebuilt on every request in this order: the header, then the group for the
		/// action taken, then the other group. The last argument to BuildTable is the status shown
		/// for actions that carry none of their own.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			// Setup events
			base.OnPreRender(e);
			
			// Setup the controls on the page
			SetupControls();
		
			// Initialize the control that will hold the users already executed actions
			InitTable();

			// Create the header row for the table
			HeaderRow();

			// Determine the actions already performed based on the action taken (Approve/Decline)
			if(ucCWFData.myState["Action"] == "Approved")
			{
				// The user cicked approved
				// List all the atctions (all are executed)
				BuildTable(ucCWFData.WFConfig.ApprovalActions, ConfigWFRM.GetString("lnkApprovedActions", ci), "");
				// Still list the declined actions (these will be inactive.
				BuildTable(ucCWFData.WFConfig.DeclinedActions, ConfigWFRM.GetString("lnkDeclinedActions", ci), "Expired");
			}
			else if(ucCWFData.myState["Action"] == "Declined")
			{
				// The user cicked Declined
				// List all the atctions (all are executed)
				BuildTable(ucCWFData.WFConfig.DeclinedActions, ConfigWFRM.GetString("lnkDeclinedActions", ci), "");

				// Still list the approved actions (these will be inactive.
				BuildTable(ucCWFData.WFConfig.ApprovalActions, ConfigWFRM.GetString("lnkApprovedActions", ci), "Expired");
			}
			else
			{
				// The user has not acted on this WF instance
				// List the approved actions (these will be inactive.
				BuildTable(ucCWFData.WFConfig.ApprovalActions, ConfigWFRM.GetString("lnkApprovedActions", ci), "Pending");

				// Still list the declined actions (these will be inactive.
				BuildTable(ucCWFData.WFConfig.DeclinedActions, ConfigWFRM.GetString("lnkDeclinedActions", ci), "Pending");
			}

		}
		
		/// <summary>
		/// Setup the text on controls
		/// </summary>
		private void SetupControls()
		{
			// The back page name only picks which localized label is appended. The link target
			// itself is set in lnkBack_Click.
			if(ucCWFData.ucBackPage == "pnlFileProcessOverview")
			{
				// Add a back label to tell the user where we go back to
				lnkBack.Text = lnkBack.Text + " " + ConfigWFRM.GetString("lblProcessReport", ci);
			}
			else
			{
				// Add a back label to tell the user where we go back to
				lnkBack.Text = lnkBack.Text + " " + ConfigWFRM.GetString("lblProcessInstances", ci);
			}
			
			// customize the label values
			this.lblProcess.Text += ": ";
			// State values are HTML-encoded because a Label writes its Text into the page as
			// markup.
			this.lblProcessNameLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessName"]);
	
			this.lblProcessFolio.Text += ": ";
			this.lblProcessFolioLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessFolio"]);
		}

		/// <summary>
		/// Initialize the control properties that holds the users's already performed actions
		/// </summary>
		private void InitTable()
		{
			// Initialize control attributes
			tblActions.Width = new Unit("100%");
			tblActions.CellPadding = 0;
			tblActions.CellSpacing = 0;
		}
		/// <summary>
		/// Create the header for the action table
		/// </summary>
		private void HeaderRow()
		{
			// The header has four columns. Their widths add up to 98% (8 + 20 + 55 + 15).
			TableRow tblRow = new TableRow();
			TableCell tblCell;
			
			// Order Column Header
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString( "lblOrder", ci);
			tblCell.CssClass = "ms-vh2";
			tblCell.Width = new Unit("8%");
			tblCell.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblRow.Cells.Add(tblCell);
			
			// Action Column Header
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString( "lblAction", ci);
			tblCell.CssClass = "ms-vh2";
			tblCell.Width = new Unit("20%");
			tblCell.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblRow.Cells.Add(tblCell);
			
			// Note Column Header
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString( "lblNote", ci);
			tblCell.CssClass = "ms-vh2";
			tblCell.Width = new Unit("55%");
			tblCell.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblRow.Cells.Add(tblCell);
			
			// Status Column Header
			tblCell = new TableCell();
			tblCell.Text = ConfigWFRM.GetString( "lblStatus", ci);
			tblCell.CssClass = "ms-vh2";
			tblCell.Width = new Unit("15%");
			tblCell.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblRow.Cells.Add(tblCell);

			// Add the row
			this.tblActions.Rows.Add(tblRow);

		}
		
		/// <summary>
		/// Build the state of the given actions
		/// </summary>
		/// <param name="actions"></param>
		private void BuildTable(ActionsCollection actions, string actionType, string status)
		{
			TableRow tblRow = new TableRow();
			TableCell tblCell;
			
			// The group title spans all four header columns.
			tblCell = new TableCell();
			tblCell.HorizontalAlign = HorizontalAlign.Center;
			tblCell.Text = actionType;
			tblCell.Font.Bold = true;
			tblCell.ColumnSpan = 4;
			tblCell.CssClass = "UserConfiguration";
			tblCell.Attributes["Style"] = "PADDING-TOP: 2px;PADDING-BOTTOM: 2px;PADDING-LEFT: 5px";
			tblRow.Cells.Add(tblCell);
			
			this.tblActions.Rows.Add(tblRow);

			// A null collection and an empty one both produce the single placeholder row.
			if(actions!=null && actions.Count > 0)
			{
				// List the actions in the collection
				foreach(SourceCode.SharePointWorkflowServices2005.ConfigObject.Action action in actions)
				{
					// create a test table row
					tblRow = new TableRow();

					tblCell = new TableCell();
					// Order is zero-based, so an Order of 2 is shown as 3.
					tblCell.Text = (action.Order + 1).ToString(); // want it to start at 1 not zero
					tblCell.CssClass = "ms-vb-user";
					tblCell.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblRow.Cells.Add(tblCell);

					tblCell = new TableCell();
					// The resource key is the action name with its spaces removed, so "Send Mail"
					// looks up "SendMail".
					tblCell.Text = ConfigWFRM.GetString( action.Name.Replace(" ", ""), ci);
					tblCell.CssClass = "ms-vb-user";
					tblCell.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblRow.Cells.Add(tblCell);

					tblCell = new TableCell();
					// An empty note shows a localized placeholder. Otherwise the note is
					// XML-name-decoded and then HTML-encoded, so decoded characters cannot inject
					// markup.
					tblCell.Text = (action.UserNote.Length == 0) ? ConfigWFRM.GetString("LabelNotAvailable", ci) : HttpUtility.HtmlEncode(XmlConvert.DecodeName(action.UserNote));
					tblCell.CssClass = "ms-vb-user";
					tblCell.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblRow.Cells.Add(tblCell);

					tblCell = new TableCell();
					// The action's own status wins. If it has none, the caller's group status is
					// used, so "Pending" looks up "LabelStatusPending".
					if(action.Status.Length > 0)
					{
						// Get this value from the VirtualDirectory config file.
						tblCell.Text = ConfigWFRM.GetString("LabelStatus" + action.Status, ci);
					}
					else
					{
						tblCell.Text = ConfigWFRM.GetString("LabelStatus" + status, ci);
					}
					tblCell.CssClass = "ms-vb-user";
					tblCell.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblRow.Cells.Add(tblCell);

					// Add the row
					this.tblActions.Rows.Add(tblRow);
				}
			}
			else
			{
				// No Actions in this collection
				TableRow noActionsRow = new TableRow();
				noActionsRow.ID = "NoActions";
				
				TableCell noActionsCell = new TableCell();
				noActionsCell.CssClass = "ms-vb-user";
				noActionsCell.ColumnSpan = 6;
				noActionsCell.Text = ConfigWFRM.GetString("LabelNoActionsToList", ci);
				noActionsCell.Attributes["Style"] = "PADDING-LEFT: 10px";
				
				noActionsRow.Cells.Add(noActionsCell);

				//add the row
				this.tblActions.Rows.Add(noActionsRow);
			}
			
			// Add space between the approved and the declined
			tblRow = new TableRow();
			// A 10px spacer row ends every group, including the last one.
			TableCell cell = new TableCell();
			cell.Height = new Unit("10px");
			cell.ColumnSpan = 4;
			tblRow.Cells.Add(cell);

			// Add the row
			this.tblActions.Rows.Add(tblRow);

		}

		#endregion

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
		/// This method is required for Designer support. Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.lnkBack.Click += new System.EventHandler(this.lnkBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void lnkBack_Click(object sender, System.EventArgs e)
		{
			// Returns to whichever page was recorded as the back page, then navigates there.
			ucCWFData.ucPage = this.ucCWFData.ucBackPage;
			MoveNextPage();
		}

	}
}
