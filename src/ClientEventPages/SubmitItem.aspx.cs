/*
 * Drives the submit step for a document: it lists the manually started processes configured for
 * the current library folder and shows the attached files. On Next it checks checkout state and
 * comment text, starts a workflow instance and redirects back. State is shared with other steps
 * through ucCWFData.myState, WFConfig and PF, while ReturnURL and a first-load flag live in
 * ViewState. The first request only records the return URL; OnPreRender then fills the process
 * list once and loads the matching configuration. Errors move to the error panel through
 * MoveNextPage.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Xml;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DCL = SourceCode.SharePointWorkflowServices2005.ConfigObject.Config;
using Microsoft.SharePoint;

namespace SharePointWorkflowServices.ClientEventPages{
	/// <summary>
	///		Summary description for SubmitItem.
	/// </summary>
	public class SubmitItem : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected System.Web.UI.WebControls.Label lblDocumentLibraryTitle;
		protected System.Web.UI.WebControls.Label lblProcesses;
		protected System.Web.UI.WebControls.Label lblProcessesDescription;
		protected System.Web.UI.WebControls.Label lblProcessList;
		protected System.Web.UI.WebControls.ListBox lstProcesses;
		protected System.Web.UI.WebControls.Label lblDocuments;
		protected System.Web.UI.WebControls.Label lblDocumentsDescription;
		protected System.Web.UI.WebControls.Label lblInformation;
		protected System.Web.UI.WebControls.Label lblInformationDescription;
		protected System.Web.UI.WebControls.HyperLink lnkClearData;
		protected System.Web.UI.WebControls.Panel pnlInformation;
		protected System.Web.UI.HtmlControls.HtmlAnchor onetidGoBack1;
		protected System.Web.UI.HtmlControls.HtmlAnchor onetidGoBack;
		protected System.Web.UI.WebControls.LinkButton lnkAddDocument;
		protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
		protected SourceCode.SharePoint.UserControls.FilesListView FilesListView1;
		protected System.Web.UI.WebControls.Label lblCheckedOutErrMsg;
		private string _configXml = "";
		protected System.Web.UI.WebControls.Panel pnlProcessList;
		protected System.Web.UI.HtmlControls.HtmlInputHidden hAlreadyInProcess;
		protected System.Web.UI.WebControls.Label lblProcessErrorMessage;
		public string ResubmitWarningMsg = "";
        protected System.Web.UI.WebControls.Label lnkBack;
        protected System.Web.UI.WebControls.Label lblComments;
        protected System.Web.UI.WebControls.TextBox txtComments;

		public delegate void SaveAttachedFiles(SourceCode.SharePoint.HelperClasses.FileCollection Files);
		/// <summary>
		/// Backing field for SaveFiles; FilesListView1_SaveFiles raises it with the collection that
		/// FilesListView1 reports.
		/// </summary>
		private event SaveAttachedFiles _SaveFiles;
		public event SaveAttachedFiles SaveFiles
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add{
				_SaveFiles += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_SaveFiles -= value;
			}
		}
		/// <summary>
		/// Kept in ViewState so the value captured on the first load survives postbacks; reads as
		/// an empty string until it is set.
		/// </summary>
		private string ReturnURL
		{
			get{
				if (this.ViewState["ReturnURL"]!=null)
					return this.ViewState["ReturnURL"].ToString();
				else
					return "";
			}
			set{ this.ViewState["ReturnURL"] = value; }
		}



		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.Parent.Visible)
			{
				// Security Check	
				if (!CanAccessPage())
				{
					// Without Start permission the user is sent to the request-access page, with
					// the list id HTML-encoded in the query string.
					Response.Redirect(spWeb.Url +     
						"/_layouts/1033/reqacc.aspx?type=list&name=" + 
						Microsoft.SharePoint.Utilities.SPEncode.HtmlEncode(spList.ID.ToString()));
				}
				else
				{ 
					try
					{
						SetupControls();
						SetLabelsAndValues();

						// The result is ignored here; the call only shows or hides the checked-out
						// message and enables or disables Next.
						CheckFileStatus();
			
						//get the WF that are attached to the doc library
						if(lstProcesses.Items.Count == 0)
						{
							// The list box keeps its items across postbacks, so this block runs
							// only while the list is still empty. The query-string process is
							// stored first as a default, GetProcsAttachedToDocLib may replace it
							// with the list selection, and the configuration lookup then filters
							// on that stored name.
							ucCWFData.myState["SelectedProcess"] = Request.QueryString["Process"] ;
                            GetProcsAttachedToDocLib();

							_configXml = GetWorkflowConfigXml();
							ucCWFData.WFConfig = DCL.createObject(_configXml);
							ucCWFData.PF = new SourceCode.ProcessFlow2005.Runtime.ProcessFlow(ucCWFData.WFConfig.ProcessUserViewXML, false);
						
						
						}

						ShowFileList();

						// Finds the list item of SelectedFile by file name in the current folder.
						// If no name matches it stays null, AlreadyInProcess then throws on it,
						// and the catch below handles that.
						SPListItem _myListItem = null;
						foreach (SPFile file in spFolder.Files)
						{
							if (file.Name==SelectedFile.FileName)
							{
								_myListItem = file.Item;
								break;
							}
						}

						if(ucCWFData.myState["SelectedProcess"]!=null)
						{
							if(AlreadyInProcess(_myListItem, ucCWFData.myState["SelectedProcess"]))
							{
								// Records in a hidden input whether the file's report data already
								// names the selected process.
								hAlreadyInProcess.Value = "True";
							}
							else
							{
								hAlreadyInProcess.Value = "False";
							}
						}
					}
					catch(Exception exp)
					{
						// The text is chosen by searching the exception message: a connection
						// failure gets the server-not-running text, and anything else gets the
						// generic open error.
						if (exp.Message.IndexOf("Unable to connect to server ")>-1)
						{
							ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorK2ServerNotRunning", ci);
						}
						else
						{
							ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorUnableToOpenStartItem", ci);
						}

						ucCWFData.myState["DetailErrorMsg"] = exp.Message;
						ucCWFData.ucPage = "pnlErrorPage";
						MoveNextPage();
					}
				}
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (this.Visible && this.Parent.Visible)
			{
				
				// Handlers are attached on every load because event wiring on controls does not
				// persist between requests.
				FilesListView1.SaveFiles +=new SourceCode.SharePoint.UserControls.FilesListView.SavedFiles(FilesListView1_SaveFiles);
				FilesListView1.FileCheckedInOrOut +=new SourceCode.SharePoint.UserControls.FilesListView.CheckInOrOutFile(FilesListView1_FileCheckedInOrOut);
			
				// On the first request the return URL is captured and the method returns at once,
				// leaving the rest of the setup to OnPreRender. Because the flag is kept in
				// ViewState, every later postback falls through.
				if (ViewState["IsPostBack"]==null)
				{
					ReturnURL = GetReturnURL();
					ViewState["IsPostBack"] = true;
					return;
				}

				// On a submit postback the selection, configuration and process flow are rebuilt
				// from the posted list selection, so StartProcess works with the process chosen in
				// this post. The value is lowercased, so "True" also counts.
				if (ucCWFData.myState["IsSubmit"].ToLower() == "true")
				{
					GetSelectedProcess();
					_configXml = GetWorkflowConfigXml();
					ucCWFData.WFConfig = DCL.createObject(_configXml);
					ucCWFData.PF = new SourceCode.ProcessFlow2005.Runtime.ProcessFlow(ucCWFData.WFConfig.ProcessUserViewXML, false);
					ShowFileList();
					
				}
			}
		}

		#region Union Methods

		public void SetupControls()
		{
			NavButtons1.HideBack = true;
			NavButtons1.NextLabel = ConfigWFRM.GetString("btnSubmit", ci);

			NavButtons1.navButtonClicked +=new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);

			lblCheckedOutErrMsg.Text = ConfigWFRM.GetString("ErrorFileCheckedOut", ci);
			ResubmitWarningMsg = ConfigWFRM.GetString("LabelResubmitWarning", ci);

            System.Text.StringBuilder EventCallFunction = new System.Text.StringBuilder();
            // The click script stops when AllowResubmit or the page validators return false.
            // Otherwise it disables Next and Cancel, shows the busy label and posts back. The
            // element names are the generated client ids for NavButtons1 inside SubmitItem1 inside
            // ClientPanels1, so they must change if those controls are renamed or moved.
            EventCallFunction.Append("if (AllowResubmit() == false) { return false }");
            EventCallFunction.Append("if (typeof(Page_ClientValidate) == 'function') { ");
            EventCallFunction.Append("if (Page_ClientValidate() == false) { return false; }} ");
            EventCallFunction.Append("document.forms[0].ClientPanels1_SubmitItem1_NavButtons1_btnNext.disabled = true;");
			EventCallFunction.Append("document.forms[0].ClientPanels1_SubmitItem1_NavButtons1_btnCancel.disabled = true;");
			EventCallFunction.Append("this.value = '" + ConfigWFRM.GetString("LabelBusy", ci) + "';");
			EventCallFunction.Append("this.disabled = true;");
			// The postback reference comes last, so the form is submitted only after every check
			// before it has passed.
			EventCallFunction.Append(Page.GetPostBackEventReference(NavButtons1.btnNext));
			EventCallFunction.Append(";");

			NavButtons1.btnNext.Attributes.Add("onclick", EventCallFunction.ToString()); 

		}


		private void ShowFileList()
		{
			// get the Folder Path
			SPFile _spFile = spWeb.GetFile(AttachedFiles[0].FolderAndFileURL);		

			FilesListView1.SiteURL = spServer.Url;
			FilesListView1.MySPWeb = spWeb;
			FilesListView1.MySPList = spList;
			FilesListView1.FolderURL = _spFile.ParentFolder.Url;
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
			FilesListView1.ShowContextMenu = true;
			FilesListView1.AttachedFiles = AttachedFiles;
			FilesListView1.ShowFiles(FilesListView1.FolderURL, FilesListView1.FolderURL);

		}

		/// <summary>
		/// Get the Configuration XML from the Config List. Note: This method only returns the first Config XML, once it has found it.
		/// </summary>
		/// <returns></returns>
		private string GetWorkflowConfigXml()
		{
			SPListItemCollection _items;
			try
			{
				_items = spWeb.Lists[Common.ConfigListName].Items;
				foreach (SPListItem _myListItem in _items)
				{
					// An item matches when its library id and title equal the current library and
					// the selected process, ignoring case, and its DocumentLibrary equals
					// spFolder.Url exactly. For example, title "Approval" matches a selected
					// "approval", but a folder URL that differs only in case does not. With no
					// match the result is an empty string.
					if ((_myListItem["DocumentLibraryID"]).ToString().ToLower()==spFolder.ContainingDocumentLibrary.ToString().ToLower() &&
						(_myListItem["DocumentLibrary"]).ToString() == spFolder.Url &&
						(_myListItem["Title"]).ToString().ToLower()==ucCWFData.myState["SelectedProcess"].ToLower())
					{
						return _myListItem["Configuration"].ToString();
					}
				}
				return "";
			}
			catch
			{
				throw;
			}
		}


		private void SetLabelsAndValues()
		{
			onetidGoBack.HRef = GetReturnURL();
			onetidGoBack1.HRef = GetReturnURL();
			
			// At the library root the list title is shown; in a subfolder the text comes from
			// GetSubFoldersOnly.
			if (spFolder.Url == spList.RootFolder.Name)
			{
				lblDocumentLibraryTitle.Text = spList.Title;
			}
			else
			{
				lblDocumentLibraryTitle.Text = GetSubFoldersOnly();
				
			}
		}


		private string GetSelectedProcess()
		{
			// With nothing selected it returns an empty string and leaves the stored process
			// alone, and an item with empty text also keeps the stored name. Otherwise it writes
			// the selection to myState; callers here ignore the return value and rely on that
			// write.
			if (lstProcesses.SelectedIndex>-1)
			{
				if (lstProcesses.SelectedItem.Text.Length == 0)
				{
					return ucCWFData.myState["SelectedProcess"];
				}
				else
				{
					ucCWFData.myState["SelectedProcess"] = lstProcesses.SelectedItem.Text;
					return lstProcesses.SelectedItem.Text;
				}
			}
			else
			{
				return "";
			}
		}


		private void GetProcsAttachedToDocLib()
		{

			 // Any exception, such as a missing list or bad configuration XML, leaves lstProcesses
			 // with whatever was added so far and skips the selection step.
			 try 
			{
                SPList configMaster = spWeb.Lists[Common.ConfigListName];
                SPList instanceMaster = spWeb.Lists["K2.net Integration"];

                SPListItemCollection _items = configMaster.Items;
                SPListItemCollection _itemsK2 = instanceMaster.Items;

				// A configuration item counts when it belongs to this library and folder and its
				// XML is manual. Its title is then added once for each integration-list item with
				// the same library, folder and process name whose ShowStart is "true". Names and
				// ShowStart are compared ignoring case.
				foreach (SPListItem _myListItemConfig in _items)
				{
					//Get Only Manul Processes
					if ((_myListItemConfig["DocumentLibraryID"]).ToString().ToLower()==spFolder.ContainingDocumentLibrary.ToString().ToLower() && 
						(_myListItemConfig["DocumentLibrary"]).ToString() == spFolder.Url && IsManualProcess((_myListItemConfig["Configuration"]).ToString()))
					{
						foreach (SPListItem _myListItemK2 in _itemsK2)
						{
							//check to see if the ShowStart is set to true in the K2.net Integration List
							if ((_myListItemK2["DocumentLibraryID"]).ToString().ToLower()==spFolder.ContainingDocumentLibrary.ToString().ToLower() && 
								(_myListItemK2["DocumentLibrary"]).ToString() == spFolder.Url &&
								(_myListItemK2["ProcessName"]).ToString().ToLower()==(_myListItemConfig["Title"]).ToString().ToLower() &&
								(_myListItemK2["ShowStart"]).ToString().ToLower() == "true")
							{
								lstProcesses.Items.Add((_myListItemConfig["Title"]).ToString());
							}
						}
					}
				}

				// автоматически выбрать процесс, 
				// если переходим на эту страницу из ссылки с меню для документа, 
				// минуя страницу с выбором процесса 
				if (lstProcesses.Items.Count==1)
				{
					pnlProcessList.Visible = true;
					lstProcesses.SelectedIndex = 0;
					GetSelectedProcess();
					pnlInformation.Visible = true;
				}
				else
				{
					pnlProcessList.Visible = true;
					// FindByText returns null when the query-string name is absent or differs in
					// case. IndexOf then gives -1, nothing is selected, and GetSelectedProcess
					// leaves the stored name unchanged.
					lstProcesses.SelectedIndex = lstProcesses.Items.IndexOf(lstProcesses.Items.FindByText(Request.QueryString["Process"]));

					GetSelectedProcess();
					pnlInformation.Visible = true;
				}
              
			}
			catch
			{
				//Just need to capture error here and continue process so that the page will show
				//This will cause in problems on any error because we dont know what caused an error
			}
		}

		private bool IsManualProcess(string xml)
		{
			try
			{
				XmlDocument xd = new XmlDocument();
				xd.XmlResolver = null;
				xd.LoadXml(xml);
				// Reads the first Event element anywhere in the document and accepts "manual" in
				// any case. A configuration with no Event element throws a NullReferenceException,
				// and malformed XML throws from LoadXml.
				return xd.SelectSingleNode("//Event").InnerText.ToLower() == "manual";
			}
			catch{throw;}
		}

		private bool StartProcess()
		{
			// Without Start permission nothing is started and false is returned, with no message
			// shown.
			if (SecurityHelper.HasPermission(permissionsList, SecurityHelper.PermissionTypes.Start))
			{
				SourceCode.K2ROM.Connection MyK2Cnn = new SourceCode.K2ROM.Connection();
				string _K2Server = Common.GetK2Server;
				string _Connection = "[;];Authentication=Anonymous;";
			
				try
				{
					MyK2Cnn.Open(_K2Server, _Connection);

					// create the K2 process
					SourceCode.K2ROM.ProcessInstance MyK2ProcessInstance = MyK2Cnn.CreateProcessInstance(Common.GetConfigProcessName());
					// Set the folio of the workflow
					MyK2ProcessInstance.Folio = ucCWFData.WFConfig.Settings.Title + ": " + ucCWFData.WFConfig.Stages.Item(0).Title;
					MyK2ProcessInstance.XmlFields["AttachedDocuments"].Value = Common.GetAttachedDocumentsXml(AttachedFiles);
					MyK2ProcessInstance.XmlFields["EventDetail"].Value	= Common.GetEventDetailXml(SelectedFile);
					
                        MyK2ProcessInstance.XmlFields["Configuration"].Value = ucCWFData.WFConfig.getSerializedXML();
                        MyK2ProcessInstance.DataFields["K2Originator"].Value = Context.User.Identity.Name;
					MyK2ProcessInstance.DataFields["K2Comments"].Value = txtComments.Text;

					
					MyK2Cnn.StartProcessInstance(MyK2ProcessInstance);
						

					return true;
					
				}
				catch(Exception exp)
				{
					// A failure records the error, makes this panel the back page and moves to the
					// error page. Returning false stops the redirect in
					// NavButtons1_navButtonClicked.
					ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorSubmittingProcess", ci);
					ucCWFData.myState["DetailedErrorMsg"] = exp.Message;
					ucCWFData.ucBackPage = "pnlSubmitItem";
					ucCWFData.ucPage = "pnlErrorPage";
					MoveNextPage();
					return false;
				}
				finally
				{
					// Runs on both paths, including when Open itself fails.
					MyK2Cnn.Close();
				}
			}
			else
			{
				return false;
			}
		}


		private bool AlreadyInProcess(SPListItem _myListItem, string processName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			XmlNode xmlProc = null;
			string _itemValue;
			_itemValue = "";

			bool blnEmptyXml = false;

			string _xml = "";

			// A missing or whitespace-only K2ReportData value means no process is recorded, so the
			// result is false.
			if (_myListItem["K2ReportData"]!=null)
			{
				if (_myListItem["K2ReportData"].ToString().Trim().Length == 0)
				{
					blnEmptyXml = true;
				}
					
				else 
				{
					_xml = _myListItem["K2ReportData"].ToString();
				}
			}
				
			else 
			{
				blnEmptyXml = true;
			}
		
			if (blnEmptyXml)
			{
				return false;
			}
		
		
			xmlDoc.LoadXml(_xml);
			XmlNode xmlProcs = xmlDoc.SelectSingleNode("//Procs");
			foreach (XmlNode procNode in xmlDoc.SelectNodes("//Procs/Proc"))
			{
				// Name must equal processName exactly, case included. For example, <Procs><Proc
				// Name="Approval"/></Procs> gives true for "Approval" and false for "approval".
				if (procNode.Attributes["Name"] != null && procNode.Attributes["Name"].Value == processName)
				{
					xmlProc = procNode;
					break;
				}
			}

			if (xmlProc == null)
			{
				return false;
			} 
			else
			{
				return true;
			}
		}


		#endregion

		#region Control Events

		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			switch (button)
			{
				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel:
					Response.Redirect(ReturnURL);
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next:
					// The && chain runs in order and stops at the first false: file checkout, then
					// the comment checks, then the start itself. Only full success redirects to
					// ReturnURL.
					if (CheckFileStatus() && CheckFields() && StartProcess())
					{
						Response.Redirect(ReturnURL);
					}
					break;

				case SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back:
					break;

				default:
					break;
			}
		}

		private void lnkAddDocument_Click(object sender, System.EventArgs e)
		{
			// Hands over to the add-document panel, with this panel as the page to return to.
			ucCWFData.myState["ShowInitial"] = "true";
			ucCWFData.ucBackPage = "pnlSubmitItem";
			ucCWFData.ucPage = "pnlAddDocument";
			MoveNextPage();
		}

		private void FilesListView1_SaveFiles(SourceCode.SharePoint.HelperClasses.FileCollection files)
		{
			_SaveFiles(files);
		}

		private void FilesListView1_FileCheckedInOrOut()
		{
		}

		
		#endregion

		#region Other Methods		
		private bool CanAccessPage()
		{
			// Returns true only when permissionsList contains Start; an empty list denies access.
			foreach (SecurityHelper.PermissionTypes PermissionType in permissionsList)
			{
				if (PermissionType == SecurityHelper.PermissionTypes.Start)
				{
					return true;
				}
			}

			return false;
		}

		private bool CheckFileStatus()
		{
			// If any attached file is checked out, the message is shown and Next is disabled.
			if (Common.HasFilesCheckedOut(spWeb, AttachedFiles))
			{
				lblCheckedOutErrMsg.Visible = true;
				NavButtons1.btnNext.Enabled = false;
				return false;
			}
			else
			{
				//this is set because we are coming back to this page to during the process the error is okay not to show just display
				lblCheckedOutErrMsg.Visible = false;
				NavButtons1.btnNext.Enabled = true;
				return true;
			}
		}


		private bool CheckFields()
		{
			string _errorText;

			//check to see if the text is greater than the database size of 8000 characters
			if (txtComments.Text.Length > 8000)
			{
				_errorText = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000", ci).Replace("{0}", lblComments.Text);
				this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + _errorText + "');</script>" );
				return false;
			}

			System.Text.RegularExpressions.Regex rx;
			rx = new System.Text.RegularExpressions.Regex(Common.DefaultRegEx);

			//check for bad characters
			if ((txtComments.Text.Length > 0) && (!rx.IsMatch(txtComments.Text)))
			{
				string _message = ConfigWFRM.GetString("ErrorInvalidCharacters", ci).Replace("{0}", lblComments.Text);
				this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + _message + "');</script>" );
				return false;
			}

			return true;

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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.lnkAddDocument.Click += new System.EventHandler(this.lnkAddDocument_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
