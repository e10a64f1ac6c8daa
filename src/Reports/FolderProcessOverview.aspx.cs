/*
 * Builds a per-process summary table for the current list folder and turns clicks on it into panel
 * navigation. OnPreRender sizes the table and adds one header row. It then fills the table from
 * the XML that ReportsHelper returns for the list ID and folder URL, one row per Process element,
 * or shows a single message row when there are none. Each process name renders as a script link
 * that posts back with target lnkProcessInstances. Page_Load reads that post back, stores the name
 * in the shared ucCWFData state and asks for the instances panel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SharePointWorkflowServices;
using K2SPUtilities;
using SourceCode.SharePoint;
using Microsoft.SharePoint;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Summary description for FolderProcessOverview.
	/// </summary>
	public class FolderProcessOverview : SourceCode.SharePointWorkflowServicesWebObject.ReportUCBase
	{		
		protected Table tblReport;
		protected System.Web.UI.WebControls.CustomValidator cvPageErrors;
		protected System.Web.UI.WebControls.LinkButton lnkBack;
		protected System.Web.UI.WebControls.LinkButton lnkGoBackTo;
		protected System.Web.UI.HtmlControls.HtmlTable tblError;

		/// <summary>
		/// Runs during load, before OnPreRender builds the table, so a post back from one of the
		/// generated links requests its navigation before this page is rendered again.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			ucCWFData.myState["PageTitleID"] = "lblProcessOverview";
			InitThePageTitle(ucCWFData.myState["PageTitleID"]);					

			if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].Length>0)
			{
				string EVENTTARGET = Request.Form["__EVENTTARGET"].ToString();
				string EVENTARGUMENT = Request.Form["__EVENTARGUMENT"].ToString();
				// Recorded for any non-empty event target, including one that neither branch below
				// handles.
				ucCWFData.ucBackPage = "pnlFolderProcessOverview";

				// A target beginning with "rep" opens the panel whose ID arrives as the event
				// argument.
				if (EVENTTARGET.StartsWith("rep"))
				{
					ucCWFData.ucPage = EVENTARGUMENT;			
					MoveNextPage();	
				}
				else if (EVENTTARGET == "lnkProcessInstances")
				{	
					// The argument is the process name that CreateTable escaped into the link; the
					// browser has already turned the escapes back into the original characters.
					ucCWFData.myState["ProcessName"] = EVENTARGUMENT;
					ucCWFData.ucPage = "pnlFolderProcessInstances";
					MoveNextPage();	
				}
			}
		}

		#region OnPreRender

		protected override void OnPreRender(EventArgs e) 
		{
			base.OnPreRender (e);
		
			// Order matters: BuildTable's empty check counts rows and expects exactly the header
			// row to be present already.
			InitTable();
			ShowHeaderRow();
			BuildTable();
		}

		#endregion

		#region BuildTable
		private void BuildTable() 
		{
			try
			{
				string Sharepointlistid = this.spList.ID.ToString();
                string FolderUrl = this.spFolder.Url;
                
                string ReportXml = ReportsHelper.GetProcessOverviewXml(Sharepointlistid, FolderUrl);

				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml(ReportXml);

				XmlNodeList nodes = xmldoc.SelectNodes("//Process");
				
				string ProcessName;
				string Instances;
				int Duration;

				foreach(XmlNode node in nodes)
				{
					// If a Process element lacks any of the three attributes, the indexer returns
					// null and this throws. The catch below reports it, and rows already added
					// stay in the table.
					ProcessName = node.Attributes["ProcessName"].InnerText;
					Instances = node.Attributes["Instances"].InnerText;
					// The duration may have a fractional part, which the cast truncates toward
					// zero, so "125.9" becomes 125; double.Parse follows the current culture.
					Duration = (int)double.Parse(node.Attributes["Duration"].InnerText);

					CreateTable(ProcessName, Instances,Duration);
				}
                //If GetProcessOverview report doesnt return any process's then a default table must be displayed.
                //If a header row is the only record then add a default record
                if (tblReport.Rows.Count == 1)
                {
                    CreateEmptyTable();
                }
			}
			catch (Exception ex)
			{
                // Failures surface through the page validator instead of propagating, so the page
                // still renders with whatever rows were built.
                cvPageErrors.ErrorMessage = ex.Message;
                cvPageErrors.IsValid = false;
			}
		}
		#endregion

		#region InitTable
		private void InitTable() 
		{
			tblReport.Width = Unit.Percentage(100);
			tblReport.CellPadding = 0;
			tblReport.CellSpacing = 0;
		}
		#endregion

		#region ShowHeaderRow
		private void ShowHeaderRow()
		{
			// Skips adding a second header when the first row already is the header, which keeps
			// the row-count test in BuildTable meaningful.
			if (tblReport.Rows.Count > 0 && tblReport.Rows[0].ID == "HeaderRow")
				return;
			
			TableRow tr = new TableRow();
			tr.ID = "HeaderRow";
			TableCell tc = new TableCell();
			tc.CssClass = "ms-vh2";
			tc.Text = ConfigWFRM.GetString("lblProcessName", ci);
		
			tr.Cells.Add(tc);

            tc = new TableCell();
			tc.CssClass = "ms-vh2";
            tc.Text = ConfigWFRM.GetString("lblNumberOfInstances", ci);
			tr.Cells.Add(tc);    
		
			tc = new TableCell();
			tc.CssClass = "ms-vh2";
			tc.Text = ConfigWFRM.GetString("lblDuration", ci).ToString();
		
			tr.Cells.Add(tc);

			tblReport.Rows.Add(tr);
		}
		#endregion

        #region CreateTable
        private void CreateTable(string procName, string instances, int duration)
        {
            TableRow tr = new TableRow();

            tr.Height = Unit.Pixel(18);
            tr.VerticalAlign = VerticalAlign.Middle;

            TableCell tc = new TableCell();

            tc.CssClass = "ms-vb2";
            tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";

            HtmlAnchor link = new HtmlAnchor();

            // Posts back with target lnkProcessInstances and the escaped name as argument, but
            // only when no client validation function exists or it passes.
            link.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('lnkProcessInstances','" + EncodeScriptArgument(procName) + "')}";
            link.InnerText = procName;

            tc.Controls.Add(link);

            tr.Cells.Add(tc);

            tc = new TableCell();

            tc.CssClass = "ms-vb2";
            tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
            tc.Text = instances;

            tr.Cells.Add(tc);

            tc = new TableCell();

            tc.CssClass = "ms-vb2";
            tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
            tc.Text = ReportsHelper.FormDate(duration);

            tr.Cells.Add(tc);

            tblReport.Rows.Add(tr);
        }

        private static string EncodeScriptArgument(string value)
        {
            if (value == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
                    sb.Append(c);
                else
                    sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            return sb.ToString();
        }

        private void CreateEmptyTable()
        {
            TableRow tr = new TableRow();
            TableCell tc = new TableCell();

            // Spans the three header columns so the message fills its row.
            tc.ColumnSpan = 3;
            tc.CssClass = "ms-vb2";
            tc.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
            tc.Text = ConfigWFRM.GetString("LabelEmptyProcessOverviewReport", ci);

            tr.Cells.Add(tc);

            tblReport.Rows.Add(tr);
        }

        #endregion

		#region lnkGoBackTo_Click
		private void lnkGoBackTo_Click(object sender, System.EventArgs e)
		{
			
			// Leaves the report through a redirect instead of switching panels.
			Response.Redirect(GetReturnURL());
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
			this.lnkGoBackTo.Click += new System.EventHandler(this.lnkGoBackTo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	
	}
}
