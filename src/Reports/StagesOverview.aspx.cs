/*
 * Shows the stages a workflow instance has passed through as a table sorted by start time, and
 * sends clicks on a stage or the back link to other panels. ReportStage turns one step's raw date,
 * status and duration strings into a sortable row value. OnPreRender fills the process name and
 * folio labels from the shared ucCWFData state, and builds the table only when that state's
 * ShowStagesOverview entry is "true". Any failure there sends the user to the error panel instead.
 * Each stage name posts back with its step number, which Page_Load stores before moving to the
 * users panel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Xml.XPath;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SharePointWorkflowServices;
using SourceCode.SharePoint;
using Microsoft.SharePoint;
using K2SPUtilities;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.ProcessFlow2005.Runtime.Collections.StepArrayList;

namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Holds the values for one stage row; PopulateSection reads the public fields directly.
	/// </summary>
	public class ReportStage
	{
		public ulong Number;
		public string Name;
		public DateTime StartDate;
		public DateTime FinishDate;	
		public string Status;
		public string Duration;

		string _finishDateDisplay;
		public string FinishDateDisplay
		{
			get { return _finishDateDisplay; }
			set { _finishDateDisplay = value;  }
		}

		public ReportStage(ulong number, string name, string startDate, string finishDate, string status, string duration)
		{	
			Number = number;
			Name = name;

			// An empty or "N/A" start falls back to the current time, which places such a stage
			// after every stage that started earlier once sorted.
			if((startDate.Length > 0) && ( startDate != "N/A"))
				StartDate = DateTime.Parse(startDate);
			else
				StartDate = DateTime.Now;
			// The finish date may be null. Without a usable value, FinishDate is set to now but
			// the display text stays empty, so an unfinished stage shows a blank finish cell.
			if((finishDate != null) && (finishDate.Length > 0) && ( finishDate != "N/A"))
			{
				FinishDate = DateTime.Parse(finishDate);
				// Display text uses the default DateTime format of the current culture.
				this.FinishDateDisplay = FinishDate.ToString();
			}
			else
			{
				FinishDate = DateTime.Now;
				FinishDateDisplay = "";
			}
			Status = status;			
			Duration = duration;	
		}
		public string GetName()
		{
			return Name;
		}
		/// <summary>
		/// Named in the GenericSort call in PopulateSection, which orders stages by this value.
		/// </summary>
		public DateTime GetStartDate()
		{
			return StartDate;
		}

	}
	public class StagesOverview : SourceCode.SharePointWorkflowServicesWebObject.ReportUCBase
	{
		protected System.Web.UI.WebControls.Table tblStages;
		protected System.Web.UI.WebControls.Label lblProcessNameLabel;
		protected System.Web.UI.WebControls.Label lblProcess;
		protected System.Web.UI.WebControls.Label lblProcessFolio;
		protected System.Web.UI.WebControls.Label lblProcessFolioLabel;	
		protected System.Web.UI.WebControls.LinkButton lnkBack;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Handles the post back from a stage link built in PopulateSection, whose argument is
			// the step number.
			if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].Length>0)
			{
				string EVENTTARGET = Request.Form["__EVENTTARGET"].ToString();
				string EVENTARGUMENT = Request.Form["__EVENTARGUMENT"].ToString();

				if (EVENTTARGET.StartsWith("lnkUsersForStage"))
				{	
					// int.Parse throws if the argument is not a whole number within int range.
					ucCWFData.currentStage = int.Parse(EVENTARGUMENT);
					ucCWFData.ucPage = "pnlUsersForStage";
					MoveNextPage();	
				}
			}
		}

		#region OnPreRender
		protected override void OnPreRender(EventArgs e) 
		{
			base.OnPreRender (e);

			try
			{		
				// The label is appended to, so the back link shows its markup text followed by the
				// name of the panel it returns to, chosen from ucBackPage.
				if(ucCWFData.ucBackPage == "pnlFileProcessOverview")
					lnkBack.Text += " " + ConfigWFRM.GetString("lblProcessReport", ci);		
				else
					lnkBack.Text += " " + ConfigWFRM.GetString("lblProcessInstances", ci);		
				
				lblProcess.Text += ": ";
				// Name and folio come from stored state and are HTML-encoded before going into the
				// labels.
				lblProcessNameLabel.Text  = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessName"]);
				lblProcessFolio.Text += ": ";
				lblProcessFolioLabel.Text = HttpUtility.HtmlEncode(ucCWFData.myState["ProcessFolio"]);

				if(ucCWFData.myState["ShowStagesOverview"] == "true")
					PopulateSection();
			}
			catch(Exception ex)
			{
				// Any exception while filling the page switches to the error panel, passing a
				// localized message and the exception's own message through myState.
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorOpeningPage", ci);
				ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ucCWFData.ucPage = "pnlErrorPage";
				MoveNextPage();
			}
		}
		#endregion

		#region PopulateSection
		private void PopulateSection()
		{	

			tblStages.Width = Unit.Percentage(100);
			tblStages.CellPadding = 0;
			tblStages.CellSpacing = 0;

			#region headerRow
			TableRow tr = new TableRow();
			tr.ID = "HeaderRow";
			TableCell tc = new TableCell();

			tc.Text = ConfigWFRM.GetString("lblName", ci);			
			tc.CssClass = "ms-vh2";
			// The five column widths add up to 100 percent: 30, 20, 20, 15 and 15.
			tc.Width = Unit.Percentage(30);
			tc.Wrap = false;
			tc.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

			tr.Cells.Add(tc);

			tc = new TableCell();
			tc.Text = ConfigWFRM.GetString("lblStartDate", ci);			
			tc.CssClass = "ms-vh2";
			tc.Width = Unit.Percentage(20);
			tc.Wrap = false;
			tc.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

			tr.Cells.Add(tc);

			tc = new TableCell();
			tc.Text = ConfigWFRM.GetString("lblFinishDate", ci);			
			tc.CssClass = "ms-vh2";
			tc.Width = Unit.Percentage(20);
			tc.Wrap = false;
			tc.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

			tr.Cells.Add(tc);

			tc = new TableCell();
			tc.Text = ConfigWFRM.GetString("lblStatus", ci);			
			tc.CssClass = "ms-vh2";
			tc.Width = Unit.Percentage(15);
			tc.Wrap = false;
			tc.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

			tr.Cells.Add(tc);

			tc = new TableCell();
			tc.Text = ConfigWFRM.GetString("lblDuration", ci);			
			tc.CssClass = "ms-vh2";
			tc.Width = Unit.Percentage(15);
			tc.Wrap = false;
			tc.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

			tr.Cells.Add(tc);

			tblStages.Rows.Add(tr);
			#endregion

			StepArrayList steps = ucCWFData.PF.Steps;

			if(steps!=null && steps.Count>0) 
			{
				//ArrayList stages contains data from all stages that have passed
				ArrayList stages = new ArrayList();

				foreach(Step step in steps) 
				{
					// Only steps with a StartDate hidden property become rows. If steps exist but
					// none has one, the table keeps just its header and the no-stages message is
					// not shown.
					if(step.HiddenProperties["StartDate"] != null )
						stages.Add(new ReportStage(step.Number, step.Name, ReportsHelper.CheckForNullValue(step.HiddenProperties["StartDate"]), ReportsHelper.CheckForNullValue(step.HiddenProperties["FinishDate"]), step.HiddenProperties["Status"], ReportsHelper.CalculateDuration(step.HiddenProperties["StartDate"], step.HiddenProperties["FinishDate"])));									
				}
				// Sorts ascending by start time, so a step started at 09:00 is listed above one
				// started at 10:30.
				stages.Sort(new GenericSort( "GetStartDate" ,"asc"));

				foreach(ReportStage stage in stages) 
				{
					tr = new TableRow();

					tc = new TableCell();

					HtmlAnchor link = new HtmlAnchor();

					// The step number is rendered as plain digits, so it needs no escaping inside
					// the script literal.
					link.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('lnkUsersForStage','" + stage.Number + "')}";
					link.InnerText = stage.Name;
					tc.Controls.Add(link);

					tc.CssClass = "ms-vb-user";
					tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
					tc.Wrap = false;

					tr.Cells.Add(tc);

					tc = new TableCell();
					tc.Text = stage.StartDate.ToString();
					tc.CssClass = "ms-vb-user";
					tc.Wrap = false;
					tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";

					tr.Cells.Add(tc);

					tc = new TableCell();
					tc.Text = stage.FinishDateDisplay;
					tc.CssClass = "ms-vb-user";
					tc.Wrap = false;
					tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";

					tr.Cells.Add(tc);

					tc = new TableCell();
					// Status picks a resource key by concatenation, so a status of "Active" looks
					// up "LabelStatusActive".
					tc.Text = ConfigWFRM.GetString("LabelStatus" + stage.Status, ci);
					tc.CssClass = "ms-vb-user";
					tc.Wrap = false;
					tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";

					tr.Cells.Add(tc);

					tc = new TableCell();
					tc.Text = stage.Duration;
					tc.CssClass = "ms-vb-user";
					tc.Wrap = false;
					tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";

					tr.Cells.Add(tc);

					tblStages.Rows.Add(tr);
				}				
			}
			else
			{
				tr = new TableRow();
				tr.ID = "NoStages";

				tc = new TableCell();
				// Spans the table width so the message fills the single row under the header.
				tc.ColumnSpan = 6;
				tc.Text = ConfigWFRM.GetString("LabelNoStagesConfigured", ci);
				tc.CssClass = "ms-descriptiontext";
				tc.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

				tr.Cells.Add(tc);

				tblStages.Rows.Add(tr);
			}
		}

		private string CalculateDuration(string startDate)
		{
			DateTime sdate = DateTime.Parse(startDate);
			DateTime curTime = DateTime.Now;

			TimeSpan diff = curTime.Subtract(sdate);

			int days = diff.Days;
			int hours = diff.Hours;
			int minutes = diff.Minutes;
			int seconds = diff.Seconds;

			string strDays = "";
			string strHours ="";
			string strMinutes = "";
			string strSeconds = "";

			if(days.ToString().Trim().Length == 1)
				strDays = "0" + days.ToString().Trim();
			else
				strDays = days.ToString().Trim();

			if(hours.ToString().Trim().Length == 1)
				strHours = "0" + hours.ToString().Trim();
			else
				strHours = hours.ToString().Trim();

			if(minutes.ToString().Trim().Length == 1)
				strMinutes = "0" + minutes.ToString().Trim();
			else
				strMinutes = minutes.ToString().Trim();

			if(seconds.ToString().Trim().Length == 1)
				strSeconds = "0" + seconds.ToString().Trim();
			else
				strSeconds = seconds.ToString().Trim();

			return strDays + ":" + strHours + ":" + strMinutes + ":" + strSeconds;
		}

		private string FormatTitleCase(string text)
		{
			string titleCase = text.Substring(0, 1);
			return titleCase.ToUpper() + text.Substring(1, text.Length - 1);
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lnkBack.Click += new System.EventHandler(this.lnkBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region lnkBack_Click
		private void lnkBack_Click(object sender, System.EventArgs e)
		{
			// Returns to whichever panel is stored under BackPage in the shared state.
			ucCWFData.ucPage = ucCWFData.myState["BackPage"];			
			MoveNextPage();	
		}
		#endregion
	}
}
