/*
 * Lists the workflow process instances in the current SharePoint list folder that belong to the
 * process named in ucCWFData.myState["ProcessName"], and routes clicks on each row to other report
 * panels or to a flow page. Page_Load resets the error flag, builds the header row and one row per
 * matching instance, then reads the __EVENTTARGET and __EVENTARGUMENT values that the rows'
 * __doPostBack links send. For any of the four link kinds it first loads the instance's folio,
 * configuration, attached-document XML and process flow into ucCWFData through InitConfigObject.
 * If that fails, the error text is stored and the error panel is shown instead. Navigation sets
 * ucCWFData.ucPage and calls MoveNextPage, except the flow view, which passes state through
 * Context.Items and Server.Transfer; OnPreRender fills the labels last.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net;
using System.Xml;
using System.Diagnostics;

namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Reads spList, spFolder, ucCWFData, ConfigWFRM, ci and AttachedFiles from ReportUCBase, and
	/// none of them is assigned in this class, so they must already be set when Load fires.
	/// </summary>
	public class FolderProcessInstances : SourceCode.SharePointWorkflowServicesWebObject.ReportUCBase
	{
		protected System.Web.UI.WebControls.Table tblProcessInstances;
		protected System.Web.UI.WebControls.Label lblProcessNameLabel;
		protected System.Web.UI.WebControls.Label lblProcess;
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.LinkButton lnkBack;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Each of the four navigation branches below requires this flag to be "false", and
			// nothing in this class sets it to any other value.
			ucCWFData.myState["InErrorState"] = "false";

			// The table is rebuilt on every request, postbacks included, because rows added in
			// code are not restored from view state; ShowHeaderRow skips the header if row 0
			// already has the ID HeaderRow.
			InitTable();
			ShowHeaderRow();

			// With no process name in state, only the header row is shown.
			if(ucCWFData.myState["ProcessName"] != null && ucCWFData.myState["ProcessName"].Length > 0)
				BuildTable(ucCWFData.myState["ProcessName"]);

			// The row links call __doPostBack with a link name as the target and the PID as the
			// argument, so clicking the folio of instance 57 posts target "lnkViewStages" and
			// argument "57".
			if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].Length > 0)
			{
				string EventTarget = Request.Form["__EVENTTARGET"].ToString();
				string EventArgument = Request.Form["__EVENTARGUMENT"].ToString();

				// Set back button to 'detailed reports' page
				ucCWFData.ucBackPage = "pnlFolderProcessInstances";

				// StartsWith treats the target as a prefix, so only these four link names start
				// the instance-loading path.
				if(EventTarget.StartsWith("lnkViewStages") || EventTarget.StartsWith("lnkViewFlow") ||
							EventTarget.StartsWith("lnkAttachedDocs") ||
							EventTarget.StartsWith("lnkActions"))
				{
					// The configuration is loaded before any branch runs, so every target panel
					// finds the instance's data in ucCWFData; a non-numeric argument makes
					// Int32.Parse throw and leads to the error panel.
					try
					{
						// Get WFConfig object
						InitConfigObject(Int32.Parse(EventArgument));
					}
					catch (Exception ex)
					{
						// The user-facing message is chosen by searching the exception text; any
						// message that matches neither phrase gets the generic unexpected-error
						// resource.
						if (ex.Message.IndexOf("Unable to connect to server ") > -1)
						{
							ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorK2ServerNotRunning",ci);
						}
						else if (ex.Message.IndexOf("The request failed with HTTP status 404: Not Found") > -1)
						{
							ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorFilterServiceUnavailabe",ci);
						}
						else
						{
							ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnexpectedError",ci);
						}

						// The detailed text keeps the message and, when present, the stack trace
						// separated by a blank line, for the error panel to show.
						if (ex.StackTrace != null && ex.StackTrace.Length > 0)
							ucCWFData.myState["DetailedErrorMsg"] = ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;
						else
							ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
							

						// The return stops the navigation branches below from acting on an
						// instance whose data was only partly loaded.
						ucCWFData.myState["BackPage"] = "FolderWorkflowReport.aspx";
						ucCWFData.myState["ShowStagesOverview"] = "false";
						ucCWFData.ucBackPage = "pnlFolderProcessInstances";
						ucCWFData.ucPage = "pnlErrorPage"; 
						MoveNextPage();
						return;
					}


					// Shows the stages overview for the clicked instance and sets the back target
					// to this panel.
					if(EventTarget.StartsWith("lnkViewStages")  && ucCWFData.myState["InErrorState"] == "false")
					{
						ucCWFData.myState["BackPage"] = "pnlFolderProcessInstances";
						ucCWFData.myState["ShowStagesOverview"] = "true";
						ucCWFData.ucPage = "pnlStagesOverview"; 
						MoveNextPage();
					}

					// Request data from web service & pass to ViewFlowPage.aspx
					if(EventTarget.StartsWith("lnkViewFlow") && ucCWFData.myState["InErrorState"] == "false")
					{
						// RunTime "true" is stored with the back targets before the state is
						// copied into Context.Items for the page that receives the transfer.
						ucCWFData.myState["BackPage"] = "FolderWorkflowReport.aspx";
						ucCWFData.ucBackPage = "pnlFolderProcessInstances";
						ucCWFData.myState["RunTime"] = "true";

						// Pass back CWFData
						AddContextItems(ucCWFData);
	
						// Context.Items is a dictionary whose Add throws on a key that already
						// exists, so an existing ProcInstID is overwritten instead.
						if(!Context.Items.Contains("ProcInstID"))
						{
							Context.Items.Add("ProcInstID", EventArgument);
						}
						else
						{
							Context.Items["ProcInstID"] = EventArgument;
						}

						// Server.Transfer ends the current request, so the branches after this one
						// do not run for a flow view.
						Server.Transfer("ViewFlowPage.aspx");
					}

					// The PID is kept in myState because the attached-documents panel has no post
					// argument of its own to read it from.
					if(EventTarget.StartsWith("lnkAttachedDocs")  && ucCWFData.myState["InErrorState"] == "false")
					{
						ucCWFData.myState["ProcInstID"] = EventArgument;
						ucCWFData.ucPage = "pnlAttachedDocuments"; 
						MoveNextPage();
					}

					// Same hand-off as above, for the actions panel.
					if(EventTarget.StartsWith("lnkActions")  && ucCWFData.myState["InErrorState"] == "false")
					{
						ucCWFData.myState["ProcInstID"] = EventArgument;
						ucCWFData.ucPage = "pnlActionsOverview"; 
						MoveNextPage();
					}

				}
			}
		}

		/// <summary>
		/// Runs after Load and the click handlers, so the labels are filled in whichever panel
		/// state those left.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			SetupControls();
		}

		/// <summary>
		/// Loads the instance's folio, attached-document XML, configuration and process flow into
		/// ucCWFData. It tries the live instance through K2ROM first and falls back to the filter
		/// service when the instance cannot be found.
		/// </summary>
		private void InitConfigObject(int PID)
		{
			// Created here so the finally block has a connection to close even if an exception is
			// thrown before the reassignment inside the try.
			SourceCode.K2ROM.Connection K2ROMConnection = new SourceCode.K2ROM.Connection();
            SourceCode.ProcessFlow2005.WebService.DBServices	ProcessFlowAPI = new SourceCode.ProcessFlow2005.WebService.DBServices();
			
			try
			{
				// The DBServices web service supplies the process flow object on both the live and
				// the completed path.
				ProcessFlowAPI.Url = Common.GetDBServicesURL;
				ProcessFlowAPI.Credentials = CredentialCache.DefaultCredentials;

				// Get WFConfig object
				// Init process flow object
				try
				{
					K2ROMConnection = new SourceCode.K2ROM.Connection();
					// Opening the connection and the instance can throw; the message text decides
					// the handling in the catch below.
					K2ROMConnection.Open(Common.GetK2Server, "[;];Anonymous=true;");
					SourceCode.K2ROM.ProcessInstance K2ROMProcessInstance = K2ROMConnection.OpenProcessInstance(PID);
					// need Folio to determine HeaderInfo
					ucCWFData.myState["ProcessFolio"] = K2ROMProcessInstance.Folio;
					ucCWFData.myState["Action"] = "None";
					// These fields are copied as strings so the attached-documents panel can read
					// them from myState.
					ucCWFData.myState["AttachedDocumentsXml"] = K2ROMProcessInstance.XmlFields["AttachedDocuments"].Value.ToString();
					ucCWFData.myState["UpdatedAttachedDocsXml"] = K2ROMProcessInstance.XmlFields["UpdatedAttachedDocs"].Value.ToString();

					ucCWFData.WFConfig = SourceCode.SharePointWorkflowServices2005.ConfigObject.Config.createObject(
						K2ROMProcessInstance.XmlFields["Configuration"].Value);

					// Init process to determine commands
					ucCWFData.PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(
						ProcessFlowAPI.GetProcessFlowObject(PID));
					// Both paths create the process flow from the web service and call
					// RecalculateCompleted before it is used.
					ucCWFData.PF.RecalculateCompleted();
				}
				catch(Exception ex)
				{
					// Rethrown with the same message so that Page_Load's text match can show the
					// server-not-running message.
					if (ex.Message.StartsWith("Unable to connect to server"))
					{
						throw new Exception(ex.Message, ex.InnerException);
					}
					
					// When the live lookup reports the instance as not found, its data is read
					// through the filter service.
					if (ex.Message.StartsWith("Process instance not found"))
					{
						string wfconfig = "";
						string attDocsXml = "";
						string updatedAttDocsXml = "";
						try
						{
							GetCompletedProcessData(PID, ref wfconfig, ref attDocsXml, ref updatedAttDocsXml);
						}
						catch(Exception ex2)
						{
							throw new Exception(ex2.Message, ex2.InnerException);
						}
						
						ucCWFData.myState["AttachedDocumentsXml"] = attDocsXml;
						ucCWFData.myState["UpdatedAttachedDocsXml"] = updatedAttDocsXml;

						// When no configuration XML comes back, WFConfig keeps whatever value it
						// already held.
						if (wfconfig.Length > 0)
							ucCWFData.WFConfig = SourceCode.SharePointWorkflowServices2005.ConfigObject.Config.createObject(wfconfig);

						// Init process to determine commands
						ucCWFData.PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(ProcessFlowAPI.GetProcessFlowObject(PID));
						ucCWFData.PF.RecalculateCompleted();
					}
					else
					{
						// Any other failure is rethrown with its message, and Page_Load maps it to
						// a user message.
						throw new Exception(ex.Message, ex.InnerException);
					}
				}
			}
			finally
			{
				// The connection is closed and the web service proxy disposed whether loading
				// succeeded or threw.
				K2ROMConnection.Close();
				ProcessFlowAPI.Dispose();
			}
		}

		/// <summary>
		/// Looks up a completed instance through a chain of filter service calls: report and
		/// template IDs, then the instance row, then three named XML fields, then the data fields.
		/// Each step reads only row 0, so an empty result table makes Rows[0] throw, and
		/// InitConfigObject rethrows that.
		/// </summary>
		private void GetCompletedProcessData(int procInstID, ref string xml, ref string attDocsXml, ref string updatedAttDcsXml)
		{
			SharePointWorkflowServices.FilterService.FilterService fs = new SharePointWorkflowServices.FilterService.FilterService();
			fs.Url = Common.GetFilterServicesURL;
			fs.Credentials = CredentialCache.DefaultCredentials;

			DataSet ds = new DataSet();
			DataRow dr;
			string windowsUser = "";

			windowsUser = Context.User.Identity.Name;

			// The user template is created before GetID, which is called with the same user name.
			fs.NewUserTemplate(windowsUser);

			// GetID returns the report and template IDs used by the GetData call that follows.
			ds = fs.GetID("ProcessInstance", "All", windowsUser);
			dr = ds.Tables[0].Rows[0];

			int reportID = 0;
			reportID = Int32.Parse(dr["ReportID"].ToString());
			int templateID = 0;
			templateID = Int32.Parse(dr["TemplID"].ToString());

			// The filter is a pipe-separated list of name:value pairs; for instance 57 it reads
			// "UserName:Anonymous|ProcessInstanceID:57", and the rows come back in table 1, not
			// table 0.
			ds = fs.GetData(reportID, templateID, "UserName:Anonymous|ProcessInstanceID:" + procInstID, windowsUser);
			dr = ds.Tables[1].Rows[0];

			ucCWFData.myState["ProcessFolio"] = dr["Folio"].ToString();
			
			int procID = 0;

			// The ProcessID from the instance row is needed to fetch the instance's XML fields by
			// name.
			procID = Int32.Parse(dr["ProcessID"].ToString());

			ds = fs.GetProcxmlData(procID, procInstID, "Configuration");

			dr = ds.Tables[0].Rows[0];

			xml = dr["Value"].ToString();

			ds = fs.GetProcxmlData(procID, procInstID, "AttachedDocuments");

			dr = ds.Tables[0].Rows[0];

			attDocsXml = dr["Value"].ToString();

			ds = fs.GetProcxmlData(procID, procInstID, "UpdatedAttachedDocs");

			dr = ds.Tables[0].Rows[0];

			updatedAttDcsXml = dr["Value"].ToString();

			// Get Action taken - If any

			ds = fs.GetID("ProcessData", "All", windowsUser);
			// A second report/template lookup, this time for process data, replaces the IDs used
			// above.
			dr = ds.Tables[0].Rows[0];
			reportID = 0;
			reportID = Int32.Parse(dr["ReportID"].ToString());
			templateID = 0;
			templateID = Int32.Parse(dr["TemplID"].ToString());

			// This filter names the instance key ProcInstID, not ProcessInstanceID as in the
			// earlier filter.
			ds = fs.GetData(reportID, templateID, "UserName:Anonymous|ProcInstID:" + procInstID, windowsUser);

			foreach(DataRow nextRow in ds.Tables[1].Rows)
			{
				// The name is matched without regard to case and the first match wins; if no row
				// is named action, myState["Action"] keeps its earlier value.
				if(nextRow["Data_Name"].ToString().ToLower()=="action")
				{
					ucCWFData.myState["Action"] = nextRow["Data_Value"].ToString();
					break;
				}
			}
		}

		/// <summary>
		/// Get the filter service URL attached to the report based on the selected process.
		/// Will be the default service for a stages overview based on the current process
		/// </summary>
		/// <param name="processName">The selected process</param>
		/// <returns>The filter service URL</returns>
		private string GetFilterServiceURL(string processName)
		{
			// Only the first attached file's ReportDataXml is searched.
			string xml = AttachedFiles[0].ReportDataXml;
			XmlDocument xfile = new XmlDocument();
			xfile.LoadXml(xml);


            XmlNodeList nl = xfile.SelectNodes("//Procs/Proc");
			string filterServiceURL = "";

			foreach(XmlNode procNode in nl)
			{
				// Names are compared after trimming and lowercasing; if no Proc element matches,
				// the empty string is returned.
				if(processName.Trim().ToLower() ==  procNode.Attributes.GetNamedItem("Name").InnerText.Trim().ToLower())
				{
					filterServiceURL = procNode.Attributes.GetNamedItem("FilterServiceURL").InnerText;
					break;
				}
			}

			return filterServiceURL;
		}

		private void SetupControls()
		{
			// Appends localized text to whatever text the back link and the process label already
			// carry.
			lnkBack.Text = lnkBack.Text + " " + ConfigWFRM.GetString("LabelProcessOverview", ci);
			lblProcess.Text = lblProcess.Text + ": ";
			lblProcessNameLabel.Text = ucCWFData.myState["ProcessName"];
		}

		/// <summary>
		/// Builds one table row for each process instance in the folder's instance XML whose
		/// ProcessName equals the given name.
		/// </summary>
		private void BuildTable(string processName)
		{
			// Get process instances XML
			string spListID = spList.ID.ToString();
			string folderURL	= spFolder.Url;
			// The instances come from ReportsHelper for the current list ID and folder URL.
			string xml = ReportsHelper.GetProcessesInstancesXml(spListID, folderURL);

			// iterate through the XML searching for the
			// process instances that match the process passed in.
			XmlDocument xnew = new XmlDocument();
			xnew.LoadXml(xml);
			System.Xml.XmlNodeList nl = xnew.SelectNodes(@"//ProcessInstance");


			// Process each process instances
			foreach(XmlNode procInstanceNode in nl)
			{

				// This comparison is exact and case-sensitive.
				if(procInstanceNode.Attributes["ProcessName"].InnerText == processName)
				{
					string pid = procInstanceNode.Attributes["PID"].InnerText;
					
					string folio = procInstanceNode.Attributes["Folio"].InnerText;
					DateTime startDate = DateTime.Parse(procInstanceNode.Attributes["StartDate"].InnerText);
					DateTime finishDate = DateTime.Parse(procInstanceNode.Attributes["FinishDate"].InnerText);
					string originator = procInstanceNode.Attributes["Originator"].InnerText;
					// The raw status picks a resource key: Status "Active" gives the key
					// "LabelStatusActive", so the status shown is localized text.
					string status = ConfigWFRM.GetString("LabelStatus" + procInstanceNode.Attributes["Status"].InnerText,ci);
					// Duration is parsed as a double and truncated, so "125.7" becomes 125.
					int duration = (int)(double.Parse(procInstanceNode.Attributes["Duration"].InnerText));

					// An instance without a folio shows the process name as its link text instead.
					if(folio.Length == 0)
						folio = processName;

					// Create table	
					CreateTable(pid, folio, startDate.ToString(), finishDate.ToString(), originator,status, duration);

					// Overwritten for each matching instance, so it ends holding the status of the
					// last row built.
					ucCWFData.myState["ProcStatus"] = status;
				}

			}
		}

		private void InitTable()
		{
			tblProcessInstances.Width = new Unit("100%");
			tblProcessInstances.CellPadding = 0;
			tblProcessInstances.CellSpacing = 0;
			tblProcessInstances.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
			tblProcessInstances.BorderWidth = 0;
		}

		private void ShowHeaderRow()
		{
			// Check if we have a header row
			if (tblProcessInstances.Rows.Count > 0 && tblProcessInstances.Rows[0].ID == "HeaderRow") 
				return;

			// The three unlabelled header cells, 22, 20 and 22 wide, sit above the icon columns
			// that CreateTable adds.
			TableRow tr = new TableRow();
			tr.ID = "HeaderRow";
			TableCell td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = "";
			td.Width = new Unit("22");
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = "";
			td.Width = new Unit("20");
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = "";
			td.Width = new Unit("22");
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = ConfigWFRM.GetString("lblProcessFolio",ci);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = ConfigWFRM.GetString("lblStartDate",ci);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = ConfigWFRM.GetString("lblFinishDate",ci);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text =  ConfigWFRM.GetString("lblOriginator",ci);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text = ConfigWFRM.GetString("lblStatus",ci);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.Text =  ConfigWFRM.GetString("lblDuration",ci).ToString();
			tr.Cells.Add(td);
	
			tblProcessInstances.Rows.Add(tr);
		}


		/// <summary>
		/// Adds one data row: three icon links and a folio link that each post back with the PID,
		/// then start date, finish date, originator, status and formatted duration.
		/// </summary>
		private void CreateTable(string pid, string folio, string startDate, string finishDate,
			string originator, string status, int duration)
		{

			TableRow tr = new TableRow();
			tr.Height = new Unit("26");
			TableCell td = new TableCell();
			td.CssClass = "ms-vh2";
			System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
			img.ImageUrl="../images/view.gif";
			img.AlternateText = ConfigWFRM.GetString("LabelViewFlow",ci);

			HtmlAnchor anchor = new HtmlAnchor();
			// The postback is skipped when a client validation function exists and returns false;
			// the typeof test lets the link work on pages without validator script.
			anchor.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('lnkViewFlow','" + pid + "')}";
			anchor.Title = ConfigWFRM.GetString("LabelViewFlow",ci);
			anchor.Controls.Add(img);
			td.Controls.Add(anchor);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			td.HorizontalAlign = HorizontalAlign.Right;
			img = new System.Web.UI.WebControls.Image();
			img.ImageUrl="/_layouts/1033/images/rtecopy.gif";
			img.AlternateText = ConfigWFRM.GetString("LabelViewAttachedDocuments",ci);

			anchor = new HtmlAnchor();
			anchor.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('lnkAttachedDocs','" + pid + "')}";
			anchor.Title = ConfigWFRM.GetString("LabelViewAttachedDocuments",ci);
			anchor.Controls.Add(img);
			td.Controls.Add(anchor);
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vh2";
			img = new System.Web.UI.WebControls.Image();
			img.ImageUrl="../images/settings.gif";
			img.AlternateText = ConfigWFRM.GetString("LabelViewActions",ci);

			anchor = new HtmlAnchor();
			anchor.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('lnkActions','" + pid + "')}";
			anchor.Title = ConfigWFRM.GetString("LabelViewActions",ci);
			anchor.Controls.Add(img);
			td.Controls.Add(anchor);
			tr.Cells.Add(td);

			td = new TableCell();
			
			anchor = new HtmlAnchor();
			anchor.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('lnkViewStages','" + pid + "')}";
			anchor.InnerText = folio;
			td.Controls.Add(anchor);
			td.CssClass = "ms-vb2";
			td.Attributes["Style"]= @"PADDING-LEFT: 5px; PADDING-TOP: 3px;";

			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vb2";
			td.Attributes["Style"]= @"PADDING-LEFT: 5px; PADDING-TOP: 3px;";
			td.Text = startDate;
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vb2";
			td.Attributes["Style"]= @"PADDING-LEFT: 5px; PADDING-TOP: 3px;";
			// The finish date is blanked for active or error rows; the test uses the localized
			// status text, so it depends on what the resource strings contain.
			if(status.ToLower() == "active" || status.ToLower() == "error")
			{
				td.Text = "";
			}
			else
			{
				td.Text = finishDate;
			}
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vb2";
			td.Attributes["Style"]= @"PADDING-LEFT: 5px; PADDING-TOP: 3px;";
			td.Text = originator;
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vb2";
			td.Attributes["Style"]= @"PADDING-LEFT: 5px; PADDING-TOP: 3px;";
			td.Text = status;
			tr.Cells.Add(td);

			td = new TableCell();
			td.CssClass = "ms-vb2";
			td.Attributes["Style"]= @"PADDING-LEFT: 5px; PADDING-TOP: 3px;";
			td.Text = ReportsHelper.FormDate(duration);
			tr.Cells.Add(td);

			tblProcessInstances.Rows.Add(tr);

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
		/// Returns to the folder process overview panel through the same MoveNextPage routing that
		/// the other links use.
		/// </summary>
		private void lnkBack_Click(object sender, System.EventArgs e)
		{
			ucCWFData.ucPage = "pnlFolderProcessOverview";
			MoveNextPage();
		}


	}
}
