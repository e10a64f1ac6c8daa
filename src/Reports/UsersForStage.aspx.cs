/*
 * Shows which users were assigned to the workflow stage chosen in the shared ucCWFData state, as a
 * report table. During pre-render the process is pointed at that stage and the heading labels are
 * filled. tblUsers is then built: first a header row, then one row per ungrouped member in
 * start-date order, then for each group a heading row followed by a hidden nested table of that
 * group's members. Any exception is not rethrown; its message goes into myState["ErrorMsg"], this
 * panel is recorded as the back page, and MoveNextPage is called. ReportMember carries one row's
 * values and turns sentinel dates into display text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.SharePointWorkflowServicesWebObject;
using MemberArrayList = SourceCode.ProcessFlow2005.Runtime.Collections.MemberArrayList.MemberArrayList;

namespace SharePointWorkflowServices.Reports
{
	public class UsersForStage : ReportUCBase
	{
		protected System.Web.UI.WebControls.Table tblUsers;
		protected System.Web.UI.WebControls.Label lblProcessNameLabel;
		protected System.Web.UI.WebControls.Label lblProcess;
		protected System.Web.UI.WebControls.Label lblStage;
		protected System.Web.UI.WebControls.Label lblStageNameLabel;
		protected System.Web.UI.WebControls.Label lblProcessFolio;
		protected System.Web.UI.WebControls.Label lblProcessFolioLabel;
        protected System.Web.UI.WebControls.LinkButton lnkBack;

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// All rendering work happens here rather than in Page_Load, so it runs after the postback
		/// events have changed the shared state.
		/// </summary>
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender (e);
			try
			{
				// CurrentStep has to be set before anything else in this block, because the stage
				// label and BuildTable both read PF.CurrentStep.
				ucCWFData.PF.CurrentStep = ucCWFData.PF.Steps[ucCWFData.currentStage];
				// The labels use +=, so the localized or separator text is appended to the text
				// the control already holds.
				lnkBack.Text += " " + ConfigWFRM.GetString("lblStagesOverview", ci);
				lblProcess.Text += ": ";
                // The state values are HTML-encoded because Label.Text is written to the page
                // without encoding.
                lblProcessNameLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessName"]);
				lblProcessFolio.Text += ": ";
				lblProcessFolioLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessFolio"]);
				lblStage.Text += ": ";
				lblStageNameLabel.Text = HttpUtility.HtmlEncode(ucCWFData.PF.CurrentStep.Name);
				// InitTable, HeaderRow and BuildTable must run in this order, so the header row is
				// the first row of tblUsers.
				InitTable();
				HeaderRow();
				BuildTable();
			}
			catch (Exception ex)
			{
				// ucBackPage names this panel so the page reached by MoveNextPage can return here.
				ucCWFData.myState["ErrorMsg"] = ex.Message;
				ucCWFData.ucBackPage = "pnlUsersForStage";
				MoveNextPage();
			}
		}

		private void InitTable()
		{
			tblUsers.Width = Unit.Parse("100%");
			tblUsers.CellPadding = 0;
			tblUsers.CellSpacing = 0;
		}

		/// <summary>
		/// Builds the six column headings: a blank icon column, then user, start date, finish date,
		/// status and duration. Every data row and the ColumnSpan of 6 used elsewhere line up with
		/// these six columns.
		/// </summary>
		private void HeaderRow()
		{
			TableRow tblrw = new TableRow();

			TableCell tc = new TableCell();
			tc.Text = "&nbsp;";
			tc.CssClass = "ms-vh2";
			tc.Width = Unit.Parse("10px");
			tc.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc);

			TableCell tc1 = new TableCell();
			tc1.Text = ConfigWFRM.GetString("lblUser", ci);
			tc1.CssClass = "ms-vh2";
			tc1.Width = Unit.Parse("24%");
			tc1.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc1);

			TableCell tc2 = new TableCell();
			tc2.Text = ConfigWFRM.GetString("lblStartDate", ci);
			tc2.CssClass = "ms-vh2";
			tc2.Width = Unit.Parse("23%");
			tc2.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc2);

			TableCell tc3 = new TableCell();
			tc3.Text = ConfigWFRM.GetString("lblFinishDate", ci);
			tc3.CssClass = "ms-vh2";
			tc3.Width = Unit.Parse("23%");
			tc3.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc3);

			TableCell tc4 = new TableCell();
			tc4.Text = ConfigWFRM.GetString("lblStatus", ci);
			tc4.CssClass = "ms-vh2";
			tc4.Width = Unit.Parse("15%");
			tc4.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc4);

			TableCell tc5 = new TableCell();
			tc5.Text = ConfigWFRM.GetString("lblDuration", ci);
			tc5.CssClass = "ms-vh2";
			tc5.Width = Unit.Parse("15%");
			tc5.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc5);

			tblUsers.Rows.Add(tblrw);

		}

		private void BuildTable()
		{

			// A step with no targets gets only the single "no users" row from the else branch.
			if (ucCWFData.PF.CurrentStep.Targets.Count > 0)
			{
				TableRow tblrw = null;

				// Each FindMembers call appends to the same list through ref. The list ends up
				// holding members of all five statuses, grouped by the order of these calls.
				MemberArrayList memberList = new MemberArrayList();
				ucCWFData.PF.CurrentStep.FindMembers(Statuses.Open, ref memberList);
				ucCWFData.PF.CurrentStep.FindMembers(Statuses.Passed, ref memberList);
				ucCWFData.PF.CurrentStep.FindMembers(Statuses.Pending, ref memberList);
				ucCWFData.PF.CurrentStep.FindMembers(Statuses.Current, ref memberList);
				ucCWFData.PF.CurrentStep.FindMembers(Statuses.Expired, ref memberList);

				ArrayList members = new ArrayList();
				ArrayList groupMembers = new ArrayList();
				foreach(Member member in memberList)
				{
					// Members without a StartDate hidden property are left out of the report.
					// Members with a null or empty GroupName become individual rows, and the rest
					// are collected per group.
					if(member.HiddenProperties["StartDate"] != null)
					{
						if(member.HiddenProperties["GroupName"] == null || member.HiddenProperties["GroupName"].Length == 0)
						{
							// GetStatus turns the raw status and action into the key suffix that
							// is later used to look up the status text.
							members.Add(new ReportMember(member.Name, ReportsHelper.CheckForNullValue(member.HiddenProperties["StartDate"]), ReportsHelper.CheckForNullValue(member.HiddenProperties["FinishDate"]), GetStatus(member.Status.ToString(), member.Action.ToString()), ReportsHelper.CalculateDuration(member.HiddenProperties["StartDate"], member.HiddenProperties["FinishDate"]), ""));
						}
						else
						{
							groupMembers.Add(new ReportMember(member.Name, ReportsHelper.CheckForNullValue(member.HiddenProperties["StartDate"]), ReportsHelper.CheckForNullValue(member.HiddenProperties["FinishDate"]), GetStatus(member.Status.ToString(), member.Action.ToString()), ReportsHelper.CalculateDuration(member.HiddenProperties["StartDate"], member.HiddenProperties["FinishDate"]), member.HiddenProperties["GroupName"]));
						}
					}
				}
					
				// The names passed to GenericSort match ReportMember's GetStartDate and GroupName
				// methods. The final sort, by group name, brings each group's members next to each
				// other, and the grouping loop below depends on that.
				groupMembers.Sort(new GenericSort("GetStartDate", "asc"));
				groupMembers.Sort(new GenericSort("GroupName", "asc"));

				members.Sort(new GenericSort("GetStartDate", "asc"));

				// Each individual member gets one row whose six cells match the header columns.
				foreach(ReportMember member in members)
				{
					tblrw = new TableRow();
					tblrw.Height = Unit.Parse("22px");
					tblrw.VerticalAlign = VerticalAlign.Middle;


					TableCell tc = new TableCell();
					Image img = new Image();
					img.ImageUrl = "../images/user.gif";
					img.AlternateText="User";
					tc.Controls.Add(img);
					tc.CssClass = "ms-vb-user";
					tc.Attributes["Style"] = "PADDING-LEFT: 2px";
					tblrw.Cells.Add(tc);

					TableCell tc1 = new TableCell();
					tc1.VerticalAlign = VerticalAlign.Middle;	
					tc1.Text = HttpUtility.HtmlEncode(member.Name);
					tc1.CssClass = "ms-vb-user";						
					tc1.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblrw.Cells.Add(tc1);

					TableCell tc2 = new TableCell();		
					tc2.Text = member.StartDateDisplay;
					tc2.CssClass = "ms-vb-user";						
					tc2.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblrw.Cells.Add(tc2);

					TableCell tc3 = new TableCell();
					tc3.Text = member.FinishDateDisplay;
					tc3.CssClass = "ms-vb-user";						
					tc3.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblrw.Cells.Add(tc3);

					TableCell tc4 = new TableCell();
					// The status text is looked up by a composed key. For example, status "Active"
					// reads the resource "LabelStatusActive".
					tc4.Text = ConfigWFRM.GetString("LabelStatus" + member.Status, ci);
					tc4.CssClass = "ms-vb-user";	
					tc4.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblrw.Cells.Add(tc4);

					TableCell tc5 = new TableCell();
					tc5.Text = member.Duration;
					tc5.CssClass = "ms-vb-user";						
					tc5.Attributes["Style"] = "PADDING-LEFT: 5px";
					tblrw.Cells.Add(tc5);

					tblUsers.Rows.Add(tblrw);
				}	

				// group holds the previous member's group name. When it changes, a new spacer row,
				// group heading and nested table are started.
				string group = "";
				Table tblUsersFor = null;
				TableRow rowUsersFor = null;
				TableCell cellUsersFor = null;

				foreach(ReportMember member in groupMembers)
				{
					// group starts as "" and grouped members always have a non-empty name, so the
					// first grouped member always opens a group.
					if(member.Group != group)
					{
						tblrw = new TableRow();
						tblrw.Height = Unit.Parse("4px");
		
						TableCell cellSpacer = new TableCell();
						cellSpacer.ColumnSpan = 6;
						tblrw.Cells.Add(cellSpacer);
						tblUsers.Rows.Add(tblrw);


						tblrw = new TableRow();
						tblrw.CssClass = "ms-back";
				
						TableCell tc = new TableCell();
					
						Image img = new Image();
						img.ImageUrl= "../images/groups.gif";
						img.AlternateText="Group";

					
						// The client id is made of UniqueID with ':' replaced by '_', then "_",
						// then the group name. For example, "ctl0:users" with group "Reviewers"
						// gives "ctl0_users_Reviewers". It is script-encoded so it can sit inside
						// the JavaScript string literal.
						string uniqueid = this.UniqueID.Replace(":", "_");
						img.Attributes.Add("style", "CURSOR: hand;");
						img.Attributes.Add("onClick", "ShowDetails('" + Microsoft.SharePoint.Utilities.SPEncode.ScriptEncode(uniqueid + "_" + member.Group) + "')");

						tc.Controls.Add(img);
						tc.CssClass = "ms-vb";
						tc.Attributes["Style"] = "PADDING-LEFT: 2px";
					
						tblrw.Cells.Add(tc);

						TableCell tc1 = new TableCell();
						tc1.Text = HttpUtility.HtmlEncode(member.Group);
						tc1.ColumnSpan = 5;
						tc1.CssClass = "ms-vb";						
						tc1.Attributes["Style"] = "PADDING-LEFT: 5px";
						tblrw.Cells.Add(tc1);

						tblUsers.Rows.Add(tblrw);

						tblrw = new TableRow();

						cellUsersFor = new TableCell();
						cellUsersFor.ColumnSpan = 6;

						tblUsersFor = new Table();
						// The nested table is hidden with display:none, and its ID comes from the
						// attribute-encoded group name.
						tblUsersFor.ID = HttpUtility.HtmlAttributeEncode(member.Group);
						tblUsersFor.CellPadding = 0;
						tblUsersFor.CellSpacing = 0;
						tblUsersFor.Width = Unit.Parse("100%");
						tblUsersFor.Attributes.Add("style", "Display:none");
						
						rowUsersFor = new TableRow();
					}

					// Each group member gets a seven-cell row inside the nested table, which sits
					// in one cell spanning all six outer columns.
					rowUsersFor = new TableRow();
					rowUsersFor.Height = Unit.Parse("22px");
					rowUsersFor.VerticalAlign = VerticalAlign.Middle;


					TableCell tc2 = new TableCell();
					tc2.Text = "&nbsp;&nbsp;";
					tc2.Width = Unit.Parse("2%");
					tc2.CssClass = "ms-vb-user";
					rowUsersFor.Cells.Add(tc2);

					TableCell tc3 = new TableCell();
					Image img1 = new Image();
					img1.ImageUrl = "../images/user.gif";
					img1.AlternateText="User";
					tc3.Controls.Add(img1);
					tc3.CssClass = "ms-vb-user";
					tc3.Width = Unit.Parse("2%");
					rowUsersFor.Cells.Add(tc3);

					TableCell tc4 = new TableCell();
					tc4.Text = HttpUtility.HtmlEncode(member.Name);
					tc4.CssClass = "ms-vb-user";						
					tc4.Width = Unit.Parse("23%");
					rowUsersFor.Cells.Add(tc4);

					TableCell tc5 = new TableCell();
					tc5.Text = member.StartDateDisplay;
					tc5.CssClass = "ms-vb-user";						
					tc5.Width = Unit.Parse("22%");
					rowUsersFor.Cells.Add(tc5);

					TableCell tc6 = new TableCell();
					tc6.Text = member.FinishDateDisplay;
					tc6.CssClass = "ms-vb-user";						
					tc6.Width = Unit.Parse("22%");
					rowUsersFor.Cells.Add(tc6);

					TableCell tc7 = new TableCell();
					tc7.Text = ConfigWFRM.GetString("LabelStatus" + member.Status, ci);
					tc7.CssClass = "ms-vb-user";						
					tc7.Width = Unit.Parse("15%");
					rowUsersFor.Cells.Add(tc7);

					TableCell tc8 = new TableCell();
					tc8.Text = member.Duration;
					tc8.CssClass = "ms-vb-user";						
					tc8.Width = Unit.Parse("15%");
					rowUsersFor.Cells.Add(tc8);

					tblUsersFor.Rows.Add(rowUsersFor);
					

					// The container row is added to tblUsers only once, on a group's first member.
					// Later members of the same group still render there, because their rows go
					// into the same tblUsersFor object.
					if(member.Group != group)
					{
						cellUsersFor.Controls.Add(tblUsersFor);
						tblrw.Cells.Add(cellUsersFor);
						tblUsers.Rows.Add(tblrw);				
					}					
					

					// This must run after the check above; otherwise the container row would never
					// be added.
					group = member.Group;
				}
			}
			else
			{
				// This row spans all six header columns and has the fixed ID "NoUsers".
				TableRow tblrw = new TableRow();
				tblrw.ID = "NoUsers";
				TableCell tc = new TableCell();
				tc.CssClass = "ms-descriptiontext";
				tc.ColumnSpan = 6;
				tc.Text = ConfigWFRM.GetString("lblNoUsersAdded", ci);
				tc.Attributes["Style"] = "PADDING-LEFT: 10px";
				tblrw.Cells.Add(tc);
				tblUsers.Rows.Add(tblrw);
			}
		}

		/// <summary>
		/// Checks run in this order. Pending or Current gives "Active" whatever the action.
		/// Otherwise an Expired status or an action of "None" gives "Expired". Anything else
		/// returns the action text, so status "Passed" with action "Approve" gives "Approve".
		/// </summary>
		private string GetStatus(string status, string action)
		{
			if(status == "Pending" || status == "Current")
			{
				return "Active";
			}
			else if(status == "Expired" || action == "None")
			{
				return "Expired";
			}
			else
			{
				return action;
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
			this.lnkBack.Click += new System.EventHandler(this.lnkBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// This sets the next panel to the stages overview and navigates there through
		/// MoveNextPage.
		/// </summary>
		private void lnkBack_Click(object sender, System.EventArgs e)
		{	
			ucCWFData.ucPage = "pnlStagesOverview";
			MoveNextPage();
		}



	}
	/// <summary>
	/// Holds one report row. DateTime.MinValue in a date field stands for "N/A" and
	/// DateTime.MaxValue for no date, and the display properties turn these back into text.
	/// </summary>
	public class ReportMember
	{
		public string Name;
		public DateTime StartDate;
		public DateTime FinishDate;
		public string Status;
		public string Duration;
		public string Group;

		private string startDateDisplay;
		private string finishDateDisplay;

		/// <summary>
		/// The value is recomputed on every get. MinValue gives "N/A", MaxValue gives an empty
		/// string, and any other date is formatted with DateTime.ToString in the current culture.
		/// </summary>
		public string StartDateDisplay
		{
			get{
				if(StartDate == DateTime.MinValue)
				{
					startDateDisplay = "N/A";				
				}
				else if(StartDate == DateTime.MaxValue)
				{
					startDateDisplay = "";
				}
				else
				{
					startDateDisplay = StartDate.ToString();
				}
				return startDateDisplay;
			}
		}

		/// <summary>
		/// Uses the same mapping as StartDateDisplay, applied to FinishDate.
		/// </summary>
		public string FinishDateDisplay
		{
			get{
				if(FinishDate == DateTime.MinValue)
				{
					finishDateDisplay = "N/A";					
				}
				else if(FinishDate == DateTime.MaxValue)
				{
					finishDateDisplay = "";
				}
				else
				{
					finishDateDisplay = FinishDate.ToString();					
				}
				return finishDateDisplay;
			}
		}

		/// <summary>
		/// Each date string maps as follows: "N/A" becomes MinValue, an empty string becomes
		/// MaxValue, and anything else goes through DateTime.Parse. Text that cannot be parsed
		/// throws FormatException, which ends up in OnPreRender's catch. A null finishDate is
		/// treated like an empty one.
		/// </summary>
		public ReportMember(string name, string startDate, string finishDate, string status, string duration, string group)
		{
			Name = name;

			if(startDate.Length > 0 && startDate != "N/A")
			{
				StartDate = DateTime.Parse(startDate);
			}
			else if(startDate == "N/A")
			{
				StartDate = DateTime.MinValue;
			}
			else
			{
				StartDate = DateTime.MaxValue;
			}

			if(finishDate != null && finishDate.Length > 0 && finishDate != "N/A")
			{
				FinishDate = DateTime.Parse(finishDate);
			}
			else if(finishDate == "N/A")
			{
				FinishDate = DateTime.MinValue;
			}
			else
			{
				FinishDate = DateTime.MaxValue;
			}
			
			Status= status;
			Duration = duration;
			Group = group;
		}

		public string GetName()
		{
			return Name;
		}

		/// <summary>
		/// This is the method named in BuildTable's GenericSort by start date.
		/// </summary>
		public DateTime GetStartDate()
		{
			return StartDate;
		}

		/// <summary>
		/// This is the method named in BuildTable's GenericSort by group.
		/// </summary>
		public string GroupName()
		{
			return Group;
		}

		public string GetDuration()
		{
			return Duration;
		}

	}
}
