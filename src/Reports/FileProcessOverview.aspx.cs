using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Xml;

using Microsoft.SharePoint;

using SourceCode.ProcessFlow2005.Runtime;

using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePoint.UserControls;
using SourceCode.SharePoint;
using SourceCode.SharePoint.HelperClasses;
using SourceCode.SharePoint.Workflow.WebService;
using SourceCode.SharePointWorkflowServices.SPS.Utilities;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SourceCode.SharePointWorkflowServices2005.PageObjects;


namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Report that shows the workflow processes of a file.
	/// </summary>
	public class FileProcessOverview : ReportUCBase
	{
		protected System.Web.UI.WebControls.Label lblCommentsLogDescription;
		protected System.Web.UI.WebControls.Label lblCommentsLog;
		protected System.Web.UI.HtmlControls.HtmlAnchor onetidGoBack1;
		protected System.Web.UI.WebControls.Label lblProcesses;
		protected System.Web.UI.WebControls.Label ProcessErrorMessageLabel;
		protected System.Web.UI.WebControls.Label lblDocuments;
		protected System.Web.UI.WebControls.Label lblParticipants;
		protected System.Web.UI.WebControls.Label lblParticipantsDescription;
		protected System.Web.UI.WebControls.Label lblDocumentsDescription;
		protected SourceCode.SharePoint.UserControls.FilesListView FilesListView1;
		protected System.Web.UI.WebControls.LinkButton lnkStagesOverview;
		protected System.Web.UI.WebControls.LinkButton lnkViewProcessFlow;
		protected System.Web.UI.WebControls.Panel pnlPageErrors;
		protected System.Web.UI.WebControls.CustomValidator cvPageErrors;
		protected System.Web.UI.WebControls.Label lblProcessesDescriptionReport;
		protected System.Web.UI.WebControls.LinkButton lnkGoBackToFolder;
		protected System.Web.UI.WebControls.DataGrid grdWorkItems;
		protected System.Web.UI.WebControls.DataGrid grdSingleWorkItem;
		
		/// <summary>
		/// Loop state for GetAllActiveWorkItems, used to skip a repeated instance id.
		/// </summary>
		private int _procInstID = 0;
		/// <summary>
		/// Starts without tables. InitDataSet creates the Worklist table when the first row is
		/// added.
		/// </summary>
		private DataSet _workListItemsDS = new DataSet();

		private int ProcInstID
		{
			get
			{
				// A missing or empty value is written back as "0", so reading this property
				// changes state. Zero means no instance.
				if(ucCWFData.myState["ProcInstID"] == null || ucCWFData.myState["ProcInstID"].Length == 0)
				{
					ucCWFData.myState["ProcInstID"] = "0";
				}
				return int.Parse(ucCWFData.myState["ProcInstID"]);
			}
			set
			{
				ucCWFData.myState["ProcInstID"] = value.ToString();
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			try
			{	
				//Controls only write their state when they are visible, so we only do stuff the first time the control is visible
				if (Visible && Parent.Visible)
				{					
					// Set labels on user control
					SetLabelsAndValues();

					// Get all active workitems
					GetAllActiveWorkItems();

					// Add to datagrid
					FillWorkItemsDataGrid();

					// This state key, not Page.IsPostBack, marks the first render of this control.
					// It is set below after the initial selection.
					if(ucCWFData.myState["IsPostBack"] == null)
					{
						// First time user control loads
						
						// SelectedIndex Changed do not fire for grdSingleWorkItem.
						// Get K2 data
						if(grdSingleWorkItem.Visible)
						{							
							// FillWorkItemsDataGrid has already set SelectedIndex to 0.
							GetProcessData(grdSingleWorkItem.SelectedItem.Cells[0].Text);								
						}
						else
						{
							// ProcessId from querystring takes presedence over SelectedIndex							
							if(Request.QueryString["ProcessId"] != null && Request.QueryString["ProcessId"].Length > 0)
							{								
								// The query string overrides the stored id and is written to
								// state. Non-numeric text throws into the catch.
								ProcInstID = int.Parse(Request.QueryString["ProcessId"]);
							}

							// Select ProcInstID if ProcInstID > 0.
							SelectDataGridItem(ProcInstID.ToString());

							// If no row carries the id, SelectedItem is null and this throws into
							// the catch.
							GetProcessData(grdWorkItems.SelectedItem.Cells[0].Text);
						}
						ucCWFData.myState["IsPostBack"] = "true";					
					}// SelectedIndexChanged will fire the user control reloads every time the user selects a new process.
					else if(grdWorkItems.Visible && grdWorkItems.SelectedIndex > - 1)
					{
						ucCWFData.myState["SelectedProcessID"] = Convert.ToString(grdWorkItems.SelectedItem.Cells[0].Text);
						// Column 5 is the status column. Completed instances are read from the
						// filter service.
						switch(grdWorkItems.SelectedItem.Cells[5].Text.Trim().ToLower())
						{
							case "completed":
								// Get Data from Filter service
								GetCompletedProcessData(grdWorkItems.SelectedItem.Cells[0].Text);
								break;
							default:
								// Get K2 data
								GetProcessData(grdWorkItems.SelectedItem.Cells[0].Text);
								break;
						}
					}
						// ProcInstID has to be > 0 otherwise you get an infinite loop
					else if(grdWorkItems.Visible && ProcInstID != 0) // ProcessId from querystring.
					{							
						SelectDataGridItem(ProcInstID.ToString());
						
						GetProcessData(grdWorkItems.SelectedItem.Cells[0].Text);
					}
					
					// Show files
					ShowFileList();

					
					// The links need a selected process. The single grid always has one.
					if(grdSingleWorkItem.Visible)
					{
						lnkStagesOverview.Enabled = true;
						lnkViewProcessFlow.Enabled = true;
					}
					else if(grdWorkItems.Visible && grdWorkItems.SelectedIndex > - 1)
					{
						lnkStagesOverview.Enabled = true;
						lnkViewProcessFlow.Enabled = true;							
					}
				}
				// Set ProcInstID
				if(grdSingleWorkItem.Visible)
				{
					ProcInstID = int.Parse(grdSingleWorkItem.SelectedItem.Cells[0].Text);					
				}
				else
				{
					ProcInstID = int.Parse(grdWorkItems.SelectedItem.Cells[0].Text);
				}
			}
			catch (Exception ex)
			{
				// Users see the generic localized message. The exception text is kept as detail.
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorWorkflowReport", ci);
				ucCWFData.myState["DetailedErrorMsg"] = ex.Message;
				ucCWFData.myState["BackPage"] = "WorkflowReport.aspx";
				ucCWFData.ucBackPage = "pnlFileProcessOverview";
				ucCWFData.ucPage = "pnlErrorPage";
				MoveNextPage();
			}
		}
		#region Sets labels
		/// <summary>
		/// Sets labels
		/// </summary>
		private void SetLabelsAndValues()
		{
			// Set labels
			onetidGoBack1.HRef = GetReturnURL();					
			lnkGoBackToFolder.Text = ConfigWFRM.GetString("lnkBack", ci) + " \"";

			//replace the breadcrumb
			if(spFolder.Url.IndexOf('/') > - 1)
			{
				lnkGoBackToFolder.Text += spFolder.Name + "\"";
			}
			else
			{
				lnkGoBackToFolder.Text += spList.Title + "\"";
			}		
		}
		#endregion

		#region Retrieval Methods
		#region Retrieves process data directly from K2 Server
		/// <summary>
		/// Initializes Config Object
		/// </summary>
		private void InitConfigObject(int procInstID)
		{
			SourceCode.ProcessFlow2005.WebService.DBServices dbs = new SourceCode.ProcessFlow2005.WebService.DBServices();
			SourceCode.K2ROM.Connection conn = new SourceCode.K2ROM.Connection();
			// Any failure is swallowed, so WFConfig and PF keep their earlier values.
			try
			{
				//Open a connection to the K2 server
				conn.Open(Common.GetK2Server, Common.ConnString);

				//Open the process instance of the main process that corresponds to the file and extract the workflow configuration
				SourceCode.K2ROM.ProcessInstance mainProcInst = conn.OpenProcessInstance(procInstID);

				//Get the configuration xml
				ucCWFData.myState["configXml"] = mainProcInst.XmlFields["Configuration"].Value.ToString();
				ucCWFData.WFConfig = Config.createObject(ucCWFData.myState["configXml"]);

				dbs.Url = Common.GetDBServicesURL;
				dbs.Credentials = System.Net.CredentialCache.DefaultCredentials;

				//Initialize ProcessFlow object for displaying the flow
				ucCWFData.PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(dbs.GetProcessFlowObject((int)mainProcInst.DataFields["MainProcessId"].Value));
				ucCWFData.PF.RecalculateCompleted();
			}
			catch
			{
			}
			finally
			{
				// Runs even when Open failed.
				conn.Close();
				dbs.Dispose();
			}
		}
		/// <summary>
		/// Like the overload above, but with the configuration XML supplied. Exceptions propagate
		/// to the caller.
		/// </summary>
		private void InitConfigObject(string _xml, int ProcInstID)
		{
			SourceCode.ProcessFlow2005.WebService.DBServices dbs = new SourceCode.ProcessFlow2005.WebService.DBServices();
			SourceCode.K2ROM.Connection conn = new SourceCode.K2ROM.Connection();
			
			try
			{	
				//Get the configuration xml
				ucCWFData.WFConfig = Config.createObject(_xml);

				dbs.Url = Common.GetDBServicesURL;
				dbs.Credentials = System.Net.CredentialCache.DefaultCredentials;

				//Initialize ProcessFlow object for displaying the flow
				ucCWFData.PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(dbs.GetProcessFlowObject(ProcInstID));
				ucCWFData.PF.RecalculateCompleted();
			}
			catch(Exception ex)
			{
				throw;
			}
			finally
			{
				conn.Close();
				dbs.Dispose();
			}
		}
		/// <summary>
		/// Gets data for K2 report
		/// </summary>
		private void GetK2ReportData()
		{
		}
		/// <summary>
		/// Gets all the active worklist items.
		/// </summary>
		private void GetAllActiveWorkItems()
		{	
			// 1. Initialize K2 server connection
			SourceCode.K2ROM.Connection conn = new SourceCode.K2ROM.Connection();
			// List of completed processes
			ArrayList CompletedProcs = new ArrayList();

			try
			{					
				// The report data comes from the first attached file, so an empty collection
				// throws.
				string ReportDataXml = AttachedFiles[0].ReportDataXml;

				// 2. Iterate through the processes. Creates a new process instance with only the ones corresponding with the selected file
				SourceCode.SharePointWorkflowServicesWebObject.ProcessCollection k2Processes = new ProcessCollection();
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(ReportDataXml);
				// Expects a Procs node with one child per process, carrying a Name attribute. Each
				// grandchild's text is parsed as a process instance id.
				XmlNode node = xmlDoc.SelectSingleNode("//Procs");
				SourceCode.SharePointWorkflowServicesWebObject.Process process = null;

				// Go through process collection
				foreach(XmlNode n in node.ChildNodes)
				{
					// Select the correct process
					foreach(SourceCode.SharePointWorkflowServicesWebObject.Process proc in Processes)
					{
						// If no entry matches, process keeps the value from the previous <Proc>
						// node, or null on the first one.
						if(proc.Name == n.Attributes.GetNamedItem("Name").InnerText)
						{
							process = proc;
							break;
						}
					}
					
					// Go through each of the proceesp of that process
					int prevProcInstID = 0;;  // Store the previous processInstId to compare against new processInstId.
					foreach(XmlNode childNode in n.ChildNodes)
					{
						// Get procInstID from file attributes
						string serialNr = childNode.InnerText; 
						// Only consecutive repeats are skipped. For ids 5, 5, 7, instance 5 is
						// opened once and 7 once. The field keeps its value across calls, and
						// UpdateDataSet drops rows for an already-listed main process.
						prevProcInstID = _procInstID;
						_procInstID = int.Parse(serialNr);

						if(_procInstID != prevProcInstID)
						{
							//Open a connection to the K2 server
							conn.Open(process.K2ServerName, Common.ConnString);
						
							try
							{
								// Get K2 fileinfo per process
								SourceCode.K2ROM.ProcessInstance procInst = conn.OpenProcessInstance(_procInstID);
								string attachedDocumentsK2 = procInst.XmlFields["AttachedDocuments"].Value.ToString();
								SourceCode.SharePoint.HelperClasses.FileCollection fileList = SPSHelper.GetFileDetailsFromK2(attachedDocumentsK2, spWeb);
								// This is overwritten for every instance opened, so afterwards it
								// holds the files of the last one read. ShowFileList uses its
								// first entry.
								AttachedFiles = fileList;

								// select files belonging to selected document
								File attachedFile = null;
								foreach (File file in fileList)
								{
									//Filename is not an appropriate way of matching. 
									//A unique id for the file retrieved from K2 would be better.
									if(file.FileName == SelectedFile.FileName)
									{
										attachedFile = file;
										break;
									}
								}
								if(attachedFile != null)
								{
									// Add to new processCollection
									SourceCode.SharePointWorkflowServicesWebObject.Process k2Process = new SourceCode.SharePointWorkflowServicesWebObject.Process();
									k2Process.Action = process.Action;
									k2Process.AttachedFiles = fileList;
									k2Process.Comments = process.Comments;
									k2Process.HistoryXml = process.HistoryXml;
									k2Process.Instructions = process.Instructions;
									k2Process.K2ServerName = process.K2ServerName;
									k2Process.Name = process.Name;
									k2Process.ProcessDetailXml = process.ProcessDetailXml;
									k2Process.SerialNr = process.SerialNr;
									k2Process.ShowInProcess = process.ShowInProcess;
									k2Process.ShowStart = process.ShowStart;
									k2Process.SmartMenusDetailXml = process.SmartMenusDetailXml;
									k2Process.Status = process.Status;
									// Replaces the serial copied above with the instance id from
									// the report data.
									k2Process.SerialNr = serialNr;

									// Add to collection
									k2Processes.Add(k2Process);

									// Update DS
									UpdateDataSet(procInst, k2Process);
								}

							}
							catch (Exception ex)
							{
								// Only this exact message marks an instance as completed. Its data
								// is fetched later from the filter service. Other errors go to the
								// validator, and the loop continues.
								if(ex.Message == "Process instance not found")
								{
									// Create completed k2process
									SourceCode.SharePointWorkflowServicesWebObject.Process k2Process = new SourceCode.SharePointWorkflowServicesWebObject.Process();
									k2Process.Action = process.Action;
									// The instance could not be opened, so the files from the
									// matched process are kept.
									k2Process.AttachedFiles = process.AttachedFiles;
									k2Process.Comments = process.Comments;
									k2Process.HistoryXml = process.HistoryXml;
									k2Process.Instructions = process.Instructions;
									k2Process.K2ServerName = process.K2ServerName;
									k2Process.Name = process.Name;
									k2Process.ProcessDetailXml = process.ProcessDetailXml;
									k2Process.SerialNr = process.SerialNr;
									k2Process.ShowInProcess = process.ShowInProcess;
									k2Process.ShowStart = process.ShowStart;
									k2Process.SmartMenusDetailXml = process.SmartMenusDetailXml;
									k2Process.Status = process.Status;
									// Add to collection
									k2Processes.Add(k2Process);

									// Store completed process in a list
									CompletedProc cp = new CompletedProc();
									cp.procInstID = _procInstID;
									cp.k2Process = k2Process;
									CompletedProcs.Add(cp);
								}
								else
								{
									cvPageErrors.ErrorMessage = ex.Message;
									cvPageErrors.Text = ex.Message;
									cvPageErrors.IsValid = false;
								}
							}// end catch							
						}// end if(_procInstID!=prevProcInstID)
					}//end foreach
				}// End Foreach
			}// End outer try statement
			catch
			{
				throw;
			}
			finally
			{
				// Close K2 server connection
				conn.Close();
			}
			
			// Keep in a list for later retrieval. Completed processes
			GetAllCompletedProcesses(CompletedProcs);			
		}
		/// <summary>
		/// Gets the filter service URL of a process from the report data
		/// </summary>
		private string GetFilterServiceURL(string processName)
		{
			// Case-insensitive, trimmed name match. Returns an empty string when no process
			// matches.
			string ReportDataXml = AttachedFiles[0].ReportDataXml;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(ReportDataXml);
			XmlNodeList nodeList = xmlDoc.SelectNodes("//Procs/Proc");

			string filterServiceURL = "";
			foreach(XmlNode node in nodeList)
			{
				if(processName.Trim().ToLower() == node.Attributes.GetNamedItem("Name").InnerText.Trim().ToLower())
				{
					filterServiceURL = node.Attributes.GetNamedItem("FilterServiceURL").InnerText;
					break;
				}
			}
			return filterServiceURL;
		}
		/// <summary>
		/// Gets all the completed processes from the filterservice
		/// </summary>
		private void GetAllCompletedProcesses(ArrayList CompletedProcs)
		{
			// Get the filterservices object
			CompletedProc cp = null;
			foreach(CompletedProc cprocs in CompletedProcs)
			{
				try
				{
					cp = cprocs;
					SharePointWorkflowServices.FilterService.FilterService fs = new SharePointWorkflowServices.FilterService.FilterService();
					fs.Url = Common.GetFilterServicesURL;
					fs.Credentials = System.Net.CredentialCache.DefaultCredentials;

					// Get completed process data
					string hostHeader = "";
					// The rights check lists processes as Anonymous. Access is granted if column 2
					// matches the process name or the SendToDestination entry is present.
					hostHeader = "Anonymous";
					DataSet dsDummyUserProcessList = new DataSet();
					bool hasRights = false;
					dsDummyUserProcessList = fs.UserProcessList(hostHeader);
					foreach(DataRow drUP in dsDummyUserProcessList.Tables[0].Rows)
					{
						if(drUP[2].ToString() == cp.k2Process.Name || drUP[2].ToString() == "SharePoint Workflow Services\\SendToDestination")
						{
							hasRights = true;
						}
					}

					if(!hasRights)
					{
						// User doesn't have rights, get the basic process properties
						UpdateDataSetNoRights(cp.procInstID, cp.k2Process.Name, cp.k2Process.Status, cp.k2Process.K2ServerName);
					}
					else
					{
						// After the rights check, all filter-service calls use the current user's
						// name.
						hostHeader = this.Context.User.Identity.Name;

						DataSet dsTemplId = fs.GetID("ProcessData", "All", hostHeader);
						// Row 0 of the first table gives the latest report and template ids. An
						// empty result throws and is reported for this instance only.
						DataRow drTemplId = dsTemplId.Tables[0].Rows[0];
						int LatestReport = 0;
						LatestReport = int.Parse(drTemplId["ReportID"].ToString());
						int LatestTempl = 0;
						LatestTempl = int.Parse(drTemplId["TemplID"].ToString());
						// Filter format is "key:value|key:value", e.g.
						// "UserName:Anonymous|ProcInstID:42".
						DataSet ds = fs.GetData(LatestReport, LatestTempl, "UserName:Anonymous|ProcInstID:" + cp.procInstID, hostHeader);
						// Reset first so a previous instance's id is not reused. If no
						// MainProcessId row comes back, int.Parse below throws for this instance.
						ucCWFData.myState["MainProcessID"] = "";
						string mainWorkflowName = "";
						foreach (DataRow getrow in ds.Tables[1].Rows)
						{
							// Table 1 rows are name/value pairs, with the name in column 2 and the
							// value in column 3.
							if (getrow[2].ToString() == "MainProcessId") ucCWFData.myState["MainProcessID"] = getrow[3].ToString();
							if (getrow[2].ToString() == "MainWorkflowName") mainWorkflowName = getrow[3].ToString();
						}

						//Get the correct reporting status
						fs.NewUserTemplate(hostHeader);
						 
						dsTemplId = fs.GetID("ProcessInstance", "All", hostHeader);
						drTemplId = dsTemplId.Tables[0].Rows[0];
						LatestReport = 0;
						LatestReport = int.Parse(drTemplId["ReportID"].ToString());
						LatestTempl = 0;
						LatestTempl = int.Parse(drTemplId["TemplID"].ToString());
						string status = GetReportingStatus(mainWorkflowName, int.Parse(ucCWFData.myState["MainProcessID"]));
						//Get correct process instance from retrieved from filter
						ds = fs.GetData(LatestReport, LatestTempl, "UserName:Anonymous|ProcessName:None|ProcessInstanceID:" + ucCWFData.myState["MainProcessID"], hostHeader);
						// The first row is taken as the main process instance. Its
						// ProcessInstanceID becomes both the ID and MainProcInstID of the new row.
						DataRow dr = ds.Tables[1].Rows[0];

						// Update WorkItemsDataGrid
						UpdateDataSet(dr, cp.k2Process, status, mainWorkflowName);
					}
				}
				catch(Exception ex)
				{
					// A failure affects only this instance. The validator shows the last message.
					cvPageErrors.ErrorMessage = ex.Message;
					cvPageErrors.Text = ex.Message;
					cvPageErrors.IsValid = false;
				}
			}
		}
		/// <summary>
		/// Fills the worklist item datagrid based on the _workListItemsDS
		/// </summary>
		private void FillWorkItemsDataGrid()
		{
			try
			{				
				// More than one row uses the selectable grid. Exactly one row uses the single
				// grid, preselected and loaded at once. With zero rows neither grid is shown.
				if(_workListItemsDS != null && _workListItemsDS.Tables[0].Rows.Count > 1)
				{
					//Datagrid column heading headertext
					grdWorkItems.Columns[1].HeaderText = ConfigWFRM.GetString("lblProcessName", ci);
					grdWorkItems.Columns[2].HeaderText = ConfigWFRM.GetString("lblProcessFolio", ci);
					grdWorkItems.Columns[3].HeaderText = ConfigWFRM.GetString("lblStartDate", ci);
					grdWorkItems.Columns[4].HeaderText = ConfigWFRM.GetString("lblFinishDate", ci);
					grdWorkItems.Columns[5].HeaderText = ConfigWFRM.GetString("lblStatus", ci);
				
					// Bind to datagrid					
					grdWorkItems.Visible = true;
					grdWorkItems.DataSource = _workListItemsDS;
					grdWorkItems.DataBind();
				}
				if(_workListItemsDS != null && _workListItemsDS.Tables[0].Rows.Count == 1)
				{
					//Datagrid column heading headertext
					grdSingleWorkItem.Columns[1].HeaderText = ConfigWFRM.GetString("lblProcessName", ci);
					grdSingleWorkItem.Columns[2].HeaderText = ConfigWFRM.GetString("lblProcessFolio", ci);
					grdSingleWorkItem.Columns[3].HeaderText = ConfigWFRM.GetString("lblStartDate", ci);
					grdSingleWorkItem.Columns[4].HeaderText = ConfigWFRM.GetString("lblFinishDate", ci);
					grdSingleWorkItem.Columns[5].HeaderText = ConfigWFRM.GetString("lblStatus", ci);

					// Bind to datagrid					
					grdSingleWorkItem.Visible = true;
					grdSingleWorkItem.DataSource = _workListItemsDS;
					grdSingleWorkItem.DataBind();
					// Set after DataBind so that SelectedItem refers to the bound row.
					grdSingleWorkItem.SelectedIndex = 0;

					ucCWFData.myState["SelectedProcessID"] = grdSingleWorkItem.Items[0].Cells[0].Text;

					GetProcessData(grdSingleWorkItem.SelectedItem.Cells[0].Text);					
				}
				if(_workListItemsDS == null || _workListItemsDS.Tables.Count == 0)
				{
					throw new Exception("No Worklist items to display");
				}
			}
			catch(Exception ex)
			{
				// Errors are shown through the validator instead of the error page, so the rest of
				// the control still renders.
				cvPageErrors.ErrorMessage = ex.Message;
				cvPageErrors.Text = ex.Message;
				cvPageErrors.IsValid = false;
			}
		}	
		#endregion
		#region Get selected process data
		/// <summary>
		/// Gets process data for selected process
		/// </summary>
		/// <param name="procInstId">Process Instance ID of selected process</param>
		private void GetProcessData(string procInstId)
		{
			try
			{
				SourceCode.ProcessFlow2005.WebService.DBServices dbs = new SourceCode.ProcessFlow2005.WebService.DBServices();
				SourceCode.K2ROM.Connection conn = new SourceCode.K2ROM.Connection();

				try
				{
					int procInstID = int.Parse(procInstId);
					// 1. Get K2 basic process data
					conn.Open(Common.GetK2Server, Common.ConnString);
					SourceCode.K2ROM.ProcessInstance procInst =  conn.OpenProcessInstance(procInstID);
					ucCWFData.myState["ProcessFolio"] = procInst.Folio;
					ucCWFData.myState["MainProcessId"] = procInst.DataFields["MainProcessId"].Value.ToString();

					// 1B. Initialize Config object
					// Get the configuration xml
					ucCWFData.myState["configXml"] = procInst.XmlFields["Configuration"].Value.ToString();
					ucCWFData.WFConfig = Config.createObject(ucCWFData.myState["configXml"]);

					// 2. Initialize the process flow object
					dbs.Url = Common.GetDBServicesURL;
					dbs.Credentials = System.Net.CredentialCache.DefaultCredentials;
					// The flow is built for the main process, not the selected instance.
					ucCWFData.PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(dbs.GetProcessFlowObject((int)procInst.DataFields["MainProcessId"].Value));
					ucCWFData.PF.RecalculateCompleted();

					// Get the main process instance.
					SourceCode.K2ROM.ProcessInstance mainProcInst =  conn.OpenProcessInstance(int.Parse(procInst.DataFields["MainProcessId"].Value.ToString()));
					// Processes report data to get the Attachments param.
					AttachedFiles = SourceCode.SharePoint.HelperClasses.SPSHelper.GetFileDetailsFromK2(mainProcInst.XmlFields["AttachedDocuments"].Value, spWeb);
				}
				catch(Exception ex)
				{
					// Falls back by grid status. "Not found" loads completed data from the filter
					// service. A "No Rights" row is not rethrown. Anything else goes to the outer
					// catch.
					string workItemstatus = "";
					if(grdWorkItems.Visible)
					{
						workItemstatus = grdWorkItems.SelectedItem.Cells[6].Text;
					}
					else if(grdSingleWorkItem.Visible)
					{
						workItemstatus = grdSingleWorkItem.SelectedItem.Cells[6].Text;
					}
					if(workItemstatus == "No Rights")
					{
						// Get process report data from filterservices
						GetProcessDataNoRights();
					}
					// Matched case-insensitively as a substring, unlike the exact comparison in
					// GetAllActiveWorkItems.
					if(ex.Message.ToLower().IndexOf("process instance not found") != -1)
					{
						// Get completed process date from filterservice because process instance no longer exists
						GetCompletedProcessData(procInstId);
					}
					else if(workItemstatus != "No Rights")
					{
						throw;
					}
				}
				finally
				{
					// Close K2 server connection
					conn.Close();
					dbs.Dispose();
				}
			}
			catch(Exception ex)
			{
				cvPageErrors.ErrorMessage = ex.Message;
				cvPageErrors.Text = ex.Message;
				cvPageErrors.IsValid = false;
			}
		}
		/// <summary>
		/// Retrieves data from filter service for selected completed process
		/// </summary>
		private void GetCompletedProcessData(string procInstId)
		{
			try
			{			
				//Set local variable and global for score
				ProcInstID = int.Parse(procInstId);
				SharePointWorkflowServices.FilterService.FilterService fs = new SharePointWorkflowServices.FilterService.FilterService();
				fs.Url = Common.GetFilterServicesURL;
				fs.Credentials = System.Net.CredentialCache.DefaultCredentials;
				// Get the Process/Process Instance Template and Report
				DataSet ds = new DataSet();
				DataRow dr;
				string hostHeader = this.Context.User.Identity.Name;
				ds = fs.GetID("ProcessInstance", "All", hostHeader);
				dr = ds.Tables[0].Rows[0];
				int LatestReport = 0;
				LatestReport = int.Parse(dr["ReportID"].ToString());
				int LatestTempl = 0;
				LatestTempl = int.Parse(dr["TemplID"].ToString());
				// Get the Process Instance data				
				ds = fs.GetData(LatestReport, LatestTempl, "UserName:Anonymous|ProcessInstanceID:" + ProcInstID, hostHeader);
				dr = ds.Tables[1].Rows[0];
				ucCWFData.myState["ProcessFolio"] = dr["Process_Folio"].ToString();
				int procID = 0;
				procID = int.Parse(dr["ProcessID"].ToString());
				//Get configuration xml
				ds = fs.GetProcxmlData(procID, ProcInstID, "Configuration");
				dr = ds.Tables[0].Rows[0];
				ucCWFData.myState["configXml"] = dr["Value"].ToString();
				//Get mainprocess instance for the AttachedDocuments node 
				ds = fs.GetProcxmlData(procID, ProcInstID, "AttachedDocuments");
				dr = ds.Tables[0].Rows[0];
				// Filterservice returns messed-up XML
				string setAttachedDocumentsK2messed = dr["Value"].ToString();
				AttachedFiles = SourceCode.SharePoint.HelperClasses.SPSHelper.GetFileDetailsFromK2(setAttachedDocumentsK2messed, spWeb);

				if(grdWorkItems.Visible)
				{
					// Column 9 is MainProcInstID. This assumes grid rows are in the same order as
					// the table rows.
					InitConfigObject(ucCWFData.myState["configXml"], int.Parse(_workListItemsDS.Tables[0].Rows[grdWorkItems.SelectedIndex].ItemArray[9].ToString()));
				}
				else
				{
					InitConfigObject(ucCWFData.myState["configXml"], int.Parse(_workListItemsDS.Tables[0].Rows[grdSingleWorkItem.SelectedIndex].ItemArray[9].ToString()));
				}
			}
			catch(Exception ex)
			{
				cvPageErrors.ErrorMessage = ex.Message;
				cvPageErrors.Text = ex.Message;
				cvPageErrors.IsValid = false;
			}
		}
		/// <summary>
		/// Sets the labels and disables buttons when the user doesn't have rights on the process
		/// </summary>
		private void GetProcessDataNoRights()
		{
		}	
		#endregion
		#endregion
		#region Helper Methods	
		/// <summary>
		/// Selects the correct item in the datagrid, based on the ProcessInstanceID.
		/// </summary>
		/// <param name="procInstID">ProcessInstanceID to select</param>
		private void SelectDataGridItem(string procInstID)
		{
			// Matches on cell text. With no match, SelectedIndex is left unchanged.
			foreach(DataGridItem dgi in grdWorkItems.Items)
			{
				if(dgi.Cells[0].Text == procInstID)
				{
					grdWorkItems.SelectedIndex = dgi.ItemIndex;
					break;
				}
			}
		}
		#region Dataset Helper Methods
		/// <summary>
		/// Initializes _workListItemsDS
		/// </summary>
		private void InitDataSet()
		{
			// Column order is relied on. The UpdateDataSet methods write by index, and
			// GetCompletedProcessData reads index 9.
			_workListItemsDS = new DataSet();

			_workListItemsDS.Tables.Add("Worklist");

			DataColumn myDataColumn;
			myDataColumn = new DataColumn("ID");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("ProcessName");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("Folio");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("Date");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("Status");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("Serial");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("K2Server");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("ProcessFullName");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("ErrorMessage");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("MainProcInstID");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);
			myDataColumn = new DataColumn("FinishDate");
			_workListItemsDS.Tables["Worklist"].Columns.Add(myDataColumn);		
		}
		/// <summary>
		/// Updates _workListItemsDS
		/// </summary>
		/// <param name="procInst">Process instance from K2ROM</param>
		/// <param name="process">SharePointWorkflowServices2005.Process object</param>
		private void UpdateDataSet(SourceCode.K2ROM.ProcessInstance procInst, SourceCode.SharePointWorkflowServicesWebObject.Process process)
		{
			try
			{
				// One row per main process. If instances 12 and 15 both have MainProcessId 10,
				// only the first one read is added.
				if(_workListItemsDS.Tables.Count == 0 || _workListItemsDS.Tables["Worklist"].Columns.Count == 0)
				{
					// 1. Initialize DS
					InitDataSet();
				}
				else
				{
					// 1B. Prevent duplicate rows from being added to the dataset.
					foreach(DataRow row in _workListItemsDS.Tables["Worklist"].Rows)
					{
						if(row["MainProcInstID"].ToString() == procInst.DataFields["MainProcessId"].Value.ToString())
						{
							return;
						}
					}
				}

				// 2. Add a row for each process
				DataRow myDataRow;

				// Get status for the main process
				string status = GetReportingStatus(procInst.DataFields["MainWorkflowName"].Value.ToString(), int.Parse(procInst.DataFields["MainProcessId"].Value.ToString()));
				myDataRow = _workListItemsDS.Tables["Worklist"].NewRow();
				myDataRow[0] =  procInst.ID;
				myDataRow[1] =  procInst.DataFields["MainWorkflowName"].Value.ToString();
				myDataRow[2] =  procInst.Folio;
				myDataRow[3] =  procInst.StartDate.ToString();
				myDataRow[4] =  ConfigWFRM.GetString("LabelStatus" + status, ci);
				myDataRow[5] =  ConfigWFRM.GetString("LabelNotAvailable", ci);
				myDataRow[6] =  process.K2ServerName;
				myDataRow[7] =  process.Name;
				myDataRow[8] =  "";
				myDataRow[9] =  procInst.DataFields["MainProcessId"].Value.ToString();
				_workListItemsDS.Tables["Worklist"].Rows.Add(myDataRow);
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Updates _workListItemsDS
		/// </summary>
		/// <param name="drCP">Datarow containing completed process</param>
		/// <param name="process">SharePointWorkflowServices2005.Process object</param>
		private void UpdateDataSet(DataRow drCP, SourceCode.SharePointWorkflowServicesWebObject.Process process, string status, string mainWorkflowName)
		{
			try
			{
				if(_workListItemsDS.Tables.Count == 0 || _workListItemsDS.Tables["Worklist"].Columns.Count == 0)
				{
					// 1. Initialize DS
				   InitDataSet();
				}

				// 1B. Prevent duplicate rows from being added to the dataset.
				foreach(DataRow row in _workListItemsDS.Tables["Worklist"].Rows)
				{
					// Compares MainProcInstID with the completed row's ProcessInstanceID, which is
					// the main instance id.
					if(row[9].ToString() == drCP["ProcessInstanceID"].ToString())
					{
						return;
					}
				}

				// 2. Add a row for each process
				DataRow myDataRow;

				myDataRow = _workListItemsDS.Tables["Worklist"].NewRow();
				myDataRow[0] =  drCP["ProcessInstanceID"].ToString();
				myDataRow[1] =  mainWorkflowName;
				myDataRow[2] =  drCP["Folio"].ToString();
				myDataRow[3] =  drCP["Start_Date"].ToString();
				myDataRow[4] =  ConfigWFRM.GetString("LabelStatus" + status, ci);
				myDataRow[5] =  "N/A";
				myDataRow[6] =  process.K2ServerName;
				myDataRow[7] =  process.Name;
				myDataRow[8] =  "";
				myDataRow[9] =  drCP["ProcessInstanceID"].ToString();
				// "1/1/1900 12:00:00 AM", or a finish not after the start, leaves FinishDate
				// empty. DateTime.Parse uses the current culture.
				if(drCP["Finish_Date"].ToString() != "1/1/1900 12:00:00 AM" && DateTime.Parse(drCP["Finish_Date"].ToString()) > DateTime.Parse(drCP["Start_Date"].ToString()))
				{
					myDataRow[10] =  drCP["Finish_Date"].ToString();
				}
				_workListItemsDS.Tables["Worklist"].Rows.Add(myDataRow);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// No duplicate check here. Date, MainProcInstID and FinishDate stay null.
		/// </summary>
		private void UpdateDataSetNoRights(int ProcessInstanceID, string ProcessName, string Status, string K2ServerName)
		{
			try
			{
				if(_workListItemsDS.Tables.Count == 0 || _workListItemsDS.Tables["Worklist"].Columns.Count == 0)
				{
					// 1. Initialize DS
					InitDataSet();
				}

				// 2. Add a row for each process
				DataRow myDataRow;

				myDataRow = _workListItemsDS.Tables["Worklist"].NewRow();
				myDataRow[0] =  ProcessInstanceID.ToString();
				myDataRow[1] =  ProcessName;
				myDataRow[2] =  "N/A";
				myDataRow[4] =  Status;
				myDataRow[5] =  "N/A";
				myDataRow[6] =  K2ServerName;
				myDataRow[7] =  ProcessName;
				myDataRow[8] =  "No Rights";
				_workListItemsDS.Tables["Worklist"].Rows.Add(myDataRow);
			}
			catch
			{
				throw;
			}
		}
		#endregion		
		/// <summary>
		/// Gets the correct reporting status for the process.
		/// </summary>
		private string GetReportingStatus(string workflowName, int procInstID)
		{
			// Status is read from the processes-instances XML of this list and folder. The first
			// node matching both name and id wins, and an empty string is returned when none
			// match.
			string listId = spList.ID.ToString();
			string folderURL = spFolder.Url;
			
			string processesInstancesXML = ReportsHelper.GetProcessesInstancesXml(listId,folderURL);
	
			XmlDocument xmlDoc2 = new XmlDocument();
			xmlDoc2.LoadXml(processesInstancesXML);
			XmlNodeList nodeList2 = xmlDoc2.SelectNodes("//ProcessInstance");
	
			foreach (XmlNode node in nodeList2)
			{
				if (node.Attributes["ProcessName"].InnerText == workflowName && int.Parse(node.Attributes["PID"].InnerText) == procInstID)
				{
					return node.Attributes["Status"].InnerText;
				}
			}
			return "";
		}
		#endregion

		#region Page Event Handlers
		#region OnClick Event Handlers
		/// <summary>
		/// Shows the file list control with the attached documents
		/// </summary>		
		private void ShowFileList()
		{			
            // The folder is derived from the first attached file's parent. AttachedFiles holds
            // whatever the last retrieval set.
            SPFile spFile = this.spWeb.GetFile(AttachedFiles[0].FolderAndFileURL);			
			FilesListView1.SiteURL = spServer.Url;
			FilesListView1.MySPWeb = spWeb;
			FilesListView1.MySPList = spList;

            this.FilesListView1.FolderURL = spFile.ParentFolder.Url;
			
			FilesListView1.WebTitle = spWeb.ServerRelativeUrl;
			FilesListView1.ListID = spList.ID;
			FilesListView1.ShowSelectedFiles = true;
			FilesListView1.ShowUnSelectedFiles = false;
			FilesListView1.ShowAllFiles = false;
			
			FilesListView1.ShowCheckBox = false; 
			FilesListView1.ShowCheckedOutTo = true;
			FilesListView1.ShowCreated = false;
			FilesListView1.ShowCreatedBy = true;
			FilesListView1.ShowFileSize = false;
			FilesListView1.ShowModified = true;
			FilesListView1.ShowModifiedBy = false;
			FilesListView1.ShowContextMenu = false;			
			
			FilesListView1.FilesFromK2 = true;
			FilesListView1.AttachedFiles = AttachedFiles;
			
			FilesListView1.ShowFiles(FilesListView1.FolderURL, FilesListView1.FolderURL);
		}

		/// <summary>
		/// Shows the Stages overview
		/// </summary>
		private void lnkStagesOverview_Click(object sender, EventArgs e)
		{		
			try
			{
				// WFConfig was set by the last process-data load. If it is null, this throws and
				// goes to the error page.
				ucCWFData.myState["ProcessName"] = ucCWFData.WFConfig.Settings.Title;
				ucCWFData.myState["ShowStagesOverview"] = "true";

				// Existing memory of Process overview, the previous page - "ReportProcessOverview.aspx"
				ucCWFData.ucBackPage = "pnlFileProcessOverview";
					// New memory for StagesOverview to get back here
				ucCWFData.myState["BackPage"] = "pnlFileProcessOverview";

					// New memory to keep context of StagesOverview. On which page to display.
				ucCWFData.ucPage = "pnlStagesOverview";
				MoveNextPage();
			}
			catch (Exception w)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("Error", ci);
				ucCWFData.myState["DetailedErrorMsg"] = w.Message + Environment.NewLine + Environment.NewLine + w.StackTrace;
				ucCWFData.ucBackPage = "pnlFileProcessOverview";
				ucCWFData.ucPage = "pnlErrorPage";
				MoveNextPage();
			}
		}

		/// <summary>
		/// Shows the overall process flow
		/// </summary>
		private void lnkViewProcessFlow_Click(object sender, EventArgs e)
		{
			// State must be written before Server.Transfer, which ends this request's execution.
			ucCWFData.myState["BackPage"] = "WorkflowReport.aspx";
			ucCWFData.ucBackPage = "pnlFileProcessOverview";
			ucCWFData.myState["RunTime"] = "true";
			AddContextItems(ucCWFData);
			Server.Transfer("ViewFlowPage.aspx");
		}

		/// <summary>
		/// Go back to library
		/// </summary>
		private void lnkGoBackToFolder_Click(object sender, EventArgs e)
		{
			Response.Redirect((GetReturnURL()));
		}				
		#endregion
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Raises OnInit event
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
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
			this.lnkGoBackToFolder.Click += new System.EventHandler(this.lnkGoBackToFolder_Click);
			this.lnkStagesOverview.Click += new System.EventHandler(this.lnkStagesOverview_Click);
			this.lnkViewProcessFlow.Click += new System.EventHandler(this.lnkViewProcessFlow_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region CompletedProc class
		/// <summary>
		/// A process instance that is no longer active on the K2 server
		/// </summary>
		private class CompletedProc
		{
			/// <summary>
			/// Pairs an instance id with its copied process so the filter-service lookup can run
			/// after the K2 connection is closed.
			/// </summary>
			internal SourceCode.SharePointWorkflowServicesWebObject.Process k2Process;
			internal int procInstID = 0;
		}
		#endregion
	}
}
