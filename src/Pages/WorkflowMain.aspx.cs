/*
 * A user-control page that lists the workflow configurations attached to the current document
 * library folder, lets the user edit, delete, download or create them, and hands control to other
 * panels by writing flags into ucCWFData.myState, setting ucCWFData.ucPage and calling
 * MoveNextPage. Each request runs CanAccessPage first, because it sets the permission flags that
 * SetupControls, the postback handlers and the click handlers all read. GetWorkflows rebuilds the
 * list from the configuration list in Page_Load, so a row index posted back from the browser
 * resolves against fresh data, and again in OnPreRender, so the final render reflects any change.
 * The rows live in a DataSet kept in ViewState through the ProcDS property.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using SourceCode.SharePointWorkflowServices.Common;
using SourceCode.SharePointWorkflowServices;

using Microsoft.SharePoint;

using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SourceCode.SharePointWorkflowServicesWebObject;
namespace SharePointWorkflowServices.Pages
{
    public class WorkflowMain : SourceCode.SharePointWorkflowServicesWebObject.UCBase
    {
        #region Web Form Designer generated code
        /// <summary>
        /// Public string fields filled during load and prerender with the site URL, list data,
        /// localized labels and error texts, and client-script snippets for the row actions.
        /// </summary>
        public string HttpPath = "";
        public string Folder = "";
        public string ListID = "";
        public string CreateNotAllowed = "";
        public string SaveNotAllowed = "";
        public string DeleteNotAllowed = "";
        public string EditNotAllowed = "";
        public string UploadNotAllowed = "";
        public string EditAction = "";
        public string DeleteAction = "";
        public string SaveAction = "";
        public string ConfirmDeleteMsg = "";
        public string EditWorkflowLabel = "";
        public string DeleteWorkflowLabel = "";
        public string SaveWorkflowLabel = "";
        public string DefaultButton = "";
        public string BackButton = "";
        public string ProcessName = "";
        public string Description = "";
        public string Type = "";
        public string Event = "";
        public string Escalation = "";
        /// <summary>
        /// Permission flags start false for each request and are only ever set to true, by
        /// CanAccessPage.
        /// </summary>
        private bool _hasCreatePerm = false;
        private bool _hasEditPerm = false;
        private bool _hasDeletePerm = false;
        private bool _hasSavePerm = false;
        private bool _hasUploadPerm = false;

        #endregion

        protected System.Web.UI.HtmlControls.HtmlTableCell s;
        protected System.Web.UI.HtmlControls.HtmlAnchor onetidGoBack1;
        protected System.Web.UI.WebControls.Label ID_Actions;
        protected System.Web.UI.WebControls.LinkButton lnkAdmin;
        protected System.Web.UI.WebControls.Panel pnlAdminLink;
        protected System.Web.UI.WebControls.LinkButton lnkCreateNewWorkflow;
        protected System.Web.UI.WebControls.LinkButton lnkUploadWorkflow;
        protected System.Web.UI.WebControls.LinkButton lnkBack;
        protected System.Web.UI.WebControls.LinkButton lnkGoBackTo;
        protected System.Web.UI.WebControls.LinkButton lnkEditItem;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hDelete;
        protected System.Web.UI.WebControls.Repeater rptProcesses;
        protected System.Web.UI.WebControls.Repeater rptNoProcesses;
        protected System.Web.UI.WebControls.LinkButton lnkRefresh;
        #region Variables

        /// <summary>
        /// Backing field for ProcDS; null on each new request until GetWorkflows or BuildDataSet
        /// fills it or the getter restores it from ViewState.
        /// </summary>
        private DataSet _procDS;
        #endregion

        #region Properties
        /// <summary>
        /// The setter writes both the field and ViewState, so assigning null also clears the stored
        /// copy.
        /// </summary>
        protected DataSet ProcDS
        {
            set
            {
                this._procDS = value;
                this.ViewState["ProcDS"] = value;
            }
            get
            {
                // On a postback the page object is new and the field is null, so the copy saved in
                // ViewState by the previous request is used.
                if (this._procDS == null)
                {
                    _procDS = (DataSet)this.ViewState["ProcDS"];

                }
                return _procDS;
            }
        }
        /// <summary>
        /// Every read sets the view sort to Title and renumbers the Index column from the
        /// underlying Rows order. A repeater bound to the table shows it through its sorted default
        /// view, but each shown row still carries its Rows position. With rows B, A, C in that
        /// order, the list shows A (Index 1), B (0), C (2), and a posted index of 1 finds A in
        /// Rows.
        /// </summary>
        protected DataTable ProcessTable
        {
            get
            {
                DataTable Processes = ProcDS.Tables[0];
                Processes.DefaultView.Sort = "Title ASC";
                int i = 0;
                foreach (DataRow row in Processes.Rows)
                {
                    row["Index"] = i.ToString();
                    i++;
                }
                return Processes;
            }
        }
        #endregion

        #region Page Events
        private void Page_Load(object sender, System.EventArgs e)
        {

            // The control can sit on a hidden panel; nothing runs unless both it and its parent
            // are visible.
            if (Visible && Parent.Visible)
            {
                try
                {

                    // CanAccessPage must run before SetupControls and the event branches, because
                    // it sets the _has* flags they test.
                    if (!this.CanAccessPage())
                    {
                        // Response.Redirect ends the request with a ThreadAbortException, which
                        // the first catch clause rethrows so the redirect is not shown as an
                        // error.
                        Response.Redirect("/_layouts/1033/reqacc.aspx?type=list&name=" + Microsoft.SharePoint.Utilities.SPEncode.HtmlEncode(spList.ID.ToString()));

                    }
                    else
                    {
                        if (Visible && Parent.Visible)
                        {
                            this.HttpPath = spServer.Url;
                            this.Folder = spList.Title;
                            this.ListID = spList.ID.ToString();

                            // Rebuilds ProcDS before the postback branches below, so their row
                            // indexes refer to the current contents of the configuration list.
                            this.GetWorkflows();
                        }
                        this.SetupControls();

                        #region SaveWorkFlow Event
                        // Manual postbacks are identified by the __EVENTTARGET form field,
                        // compared case-insensitively. The save action's script posts
                        // "SaveWorkflow" with currentItemID as the argument, which is read as a
                        // row index.
                        if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].ToLower() == "saveworkflow")
                        {
                            if (_hasSavePerm )
                            {
                                // The argument is the row's Index value; int.Parse throws on a
                                // non-numeric value, and that exception reaches the general catch
                                // and the error panel.
                                int index = int.Parse(Request.Form["__EVENTARGUMENT"].ToString());


                                this.SaveWorkFlow(ProcessTable.Rows[index]["Title"].ToString());
                            }
                            else
                            {
                                // The alert script refers to a client-side variable by name, so
                                // the page markup must define it.
                                this.Page.RegisterClientScriptBlock("", "<script>alert(err_SaveNotAllowed);</script>");
                            }
                        }
                        #endregion

                        #region EditWorkflow Event
                        // Unlike save and delete, the edit postback carries the workflow title
                        // itself, not a row index.
                        if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].ToLower() == "editworkflow")
                        {
                            if (_hasEditPerm)
                            {
                                string workflowTitle = Request.Form["__EVENTARGUMENT"].ToString();
                                // The hidden hDelete field must hold "Edit", which the client sets
                                // before posting; it is cleared after use so a later postback does
                                // not repeat the edit.
                                if (workflowTitle.Length > 0 && ((HtmlInputControl)this.hDelete).Value == "Edit")
                                {
                                    EditWorkflow(workflowTitle);
                                    ((HtmlInputControl)this.hDelete).Value = "";
                                }
                            }
                            else
                            {
                                this.Page.RegisterClientScriptBlock("", "<script>alert(ERR_EditNotAllowed);</script>");
                            }
                        }
                        #endregion

                        #region DeleteWorkflow Event
                        if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].ToLower() == "deleteworkflow")
                        {
                            if (_hasDeletePerm)
                            {
                                int index = int.Parse(Request.Form["__EVENTARGUMENT"].ToString());

                                string title = "";
                                // A row with a single column is the "no workflows" message row
                                // that GetWorkflows builds; process rows have six columns, so only
                                // they give a title.
                                if (ProcessTable.Rows[index].ItemArray.Length > 1)
                                    title = ProcessTable.Rows[index]["Title"].ToString();
                                // The hidden field must hold "Delete", so a delete runs only after
                                // the client has set it, for example after the ConfirmDeleteMsg
                                // prompt.
                                if (title.Length > 0 && ((HtmlInputControl)this.hDelete).Value == "Delete")
                                {
                                    DeleteWorkflow(title);
                                    ((HtmlInputControl)this.hDelete).Value = "";
                                }
                            }
                            else
                            {
                                this.Page.RegisterClientScriptBlock("", "<script>alert(ERR_DeleteNotAllowed);</script>");
                            }
                        }
                        #endregion
                    }

                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Rethrown so Response.Redirect can end the request instead of being turned
                    // into an error page.
                    throw;
                }
                catch (Exception err)
                {
                    // Any other failure replaces the page with the error panel, carrying a
                    // localized message and the exception text and stack trace.
                    ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorOpeningConfigPage", ci);
                    ucCWFData.myState["DetailedErrorMsg"] = err.Message + Environment.NewLine + Environment.NewLine + err.StackTrace;
                    ucCWFData.ucPage = "pnlErrorPage";
                    this.MoveNextPage();
                }
            }
        }

        /// <summary>
        /// Runs after the click and command handlers, so the list shown is rebuilt after any
        /// create, delete or refresh. SaveTheState is called even when the control is hidden.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && Parent.Visible)
            {
                // Checked again because OnPreRender runs even when Page_Load skipped its body; it
                // also sets the permission flags before SetupControls reads them.
                if (!this.CanAccessPage())
                {
                    Response.Redirect("/_layouts/1033/reqacc.aspx?type=list&name=" + Microsoft.SharePoint.Utilities.SPEncode.HtmlEncode(spList.ID.ToString()));
                }
                else
                {
                    this.SetupControls();
                    this.HttpPath = spServer.Url;
                    this.Folder = spList.Title;
                    this.ListID = spList.ID.ToString();

                    this.GetWorkflows();

                }

            }
            this.SaveTheState();
        }

        /// <summary>
        /// This method will setup all the workflow text and button settings 
        /// </summary>

        private void SetupControls()
        {
            // Stores the create link's client-side id form, with ':' from UniqueID replaced by
            // '_'.
            this.DefaultButton = lnkCreateNewWorkflow.UniqueID.Replace(":", "_");

            this.ProcessName = ConfigWFRM.GetString("lblProcessName", ci);
            this.Description = ConfigWFRM.GetString("lblDescription", ci);
            this.Type = ConfigWFRM.GetString("lblType", ci);
            this.Event = ConfigWFRM.GetString("lblEvent", ci);
            this.Escalation = ConfigWFRM.GetString("lblEscalation", ci);

            this.CreateNotAllowed = ConfigWFRM.GetString("ErrorCreateNotAllowed", ci);
            this.SaveNotAllowed = ConfigWFRM.GetString("ErrorSaveNotAllowed", ci);
            this.DeleteNotAllowed = ConfigWFRM.GetString("ErrorDeleteNotAllowed", ci);
            this.EditNotAllowed = ConfigWFRM.GetString("ErrorEditNotAllowed", ci);
            this.UploadNotAllowed = ConfigWFRM.GetString("ErrorUploadNotAllowed", ci);
            this.ConfirmDeleteMsg = ConfigWFRM.GetString("ConfirmRemoveItem", ci);
            EditWorkflowLabel = ConfigWFRM.GetString("lblEditWorkflow", ci);
            DeleteWorkflowLabel = ConfigWFRM.GetString("lblDeleteWorkflow", ci);
            SaveWorkflowLabel = ConfigWFRM.GetString("lblSaveWorkflow", ci);

            // Each navigation link shows its text in the browser status bar on hover, clears it on
            // click, focus or mouse-out, and blocks the context menu.
            this.lnkGoBackTo.Attributes.Add("onclick", "window.status='';");
            this.lnkGoBackTo.Attributes.Add("onMouseOver", "window.status='" + lnkGoBackTo.Text + "'; return true;");
            this.lnkGoBackTo.Attributes.Add("onMouseOut", "window.status=''; return true;");
            this.lnkGoBackTo.Attributes.Add("onFocus", "window.status=''; return true;");
            this.lnkGoBackTo.Attributes.Add("onContextMenu", "return false;");

            this.lnkRefresh.Attributes.Add("onclick", "window.status='';");
            this.lnkRefresh.Attributes.Add("onMouseOver", "window.status='" + lnkRefresh.Text + "'; return true;");
            this.lnkRefresh.Attributes.Add("onMouseOut", "window.status=''; return true;");
            this.lnkRefresh.Attributes.Add("onFocus", "window.status=''; return true;");
            this.lnkRefresh.Attributes.Add("onContextMenu", "return false;");

            // Without create permission the onclick returns the result of the client function
            // NoCreatePermission, which decides whether the link's postback goes ahead; the server
            // click handler also checks the flag.
            if (!_hasCreatePerm)
            {
                this.lnkCreateNewWorkflow.Attributes.Add("onclick", "window.status=''; return NoCreatePermission();");
            }
            else
            {
                this.lnkCreateNewWorkflow.Attributes.Add("onclick", "window.status='';");
            }

            this.lnkCreateNewWorkflow.Attributes.Add("onMouseOver", "window.status='" + lnkCreateNewWorkflow.Text + "'; return true;");
            this.lnkCreateNewWorkflow.Attributes.Add("onMouseOut", "window.status=''; return true;");
            this.lnkCreateNewWorkflow.Attributes.Add("onFocus", "window.status=''; return true;");
            this.lnkCreateNewWorkflow.Attributes.Add("onContextMenu", "return false;");

            if (!_hasUploadPerm)
            {
                this.lnkUploadWorkflow.Attributes.Add("onclick", "window.status=''; return NoUploadPermission();");
            }
            else
            {
                this.lnkUploadWorkflow.Attributes.Add("onclick", "window.status='';");
            }

            this.lnkUploadWorkflow.Attributes.Add("onMouseOver", "window.status='" + lnkUploadWorkflow.Text + "'; return true;");
            this.lnkUploadWorkflow.Attributes.Add("onMouseOut", "window.status=''; return true;");
            this.lnkUploadWorkflow.Attributes.Add("onFocus", "window.status=''; return true;");
            this.lnkUploadWorkflow.Attributes.Add("onContextMenu", "return false;");



            // DeleteAction and EditAction are set only when the permission is missing and
            // otherwise stay empty; rptProcesses_ItemCreated attaches the edit onclick only when
            // EditAction is not empty.
            if (!_hasDeletePerm)
            {
                this.DeleteAction = "alert(\"" + DeleteNotAllowed + "\");";
            }

            if (_hasSavePerm)
            {
                // currentItemID is a client-side variable; its value becomes __EVENTARGUMENT and
                // is read in Page_Load as a row index.
                this.SaveAction = "__doPostBack(\"" + "SaveWorkflow" + "\", currentItemID)";
            }
            else
            {
                this.SaveAction = "alert(\"" + SaveNotAllowed + "\");";
            }
            if (!_hasEditPerm)
            {
                this.EditAction = "alert(\"" + EditNotAllowed + "\");";
            }

        }

        /// <summary>
        /// This method will search the entire document library to see which workflow are available
        /// </summary>

        private void GetWorkflows()
        {
            // Counts the matching configurations and is passed to BuildDataSet as each row's
            // initial Index.
            int count = 0;

            // Clears both the field and ViewState, so BuildDataSet starts a fresh DataSet instead
            // of appending to the one from the last request.
            this.ProcDS = null;

            // The result is recorded in myState["ConfigListExists"] as "true" or "false" for other
            // panels.
            if (Common.DoesConfigListExist(spWeb))
            {
                ucCWFData.myState["ConfigListExists"] = "true";
                SPList spLst = spWeb.Lists[Common.ConfigListName];
                Config oConfig = null;
                foreach (SPListItem item in spWeb.Lists[Common.ConfigListName].Items)
                {
                    // Each list item stores its whole configuration in the Configuration field,
                    // parsed by Config.createObject.
                    oConfig = Config.createObject(item["Configuration"].ToString());
                    // A configuration belongs to this folder when its library ID matches the
                    // folder's containing library, ignoring case, and its library URL equals the
                    // folder URL exactly, with case.
                    if (oConfig.SourceDocumentLibrary.SPSDocumentLibraryID.ToLower() == spFolder.ContainingDocumentLibrary.ToString().ToLower() &&
                                oConfig.SourceDocumentLibrary.SPSDocumentLibrary == spFolder.Url)
                    {
                        this.BuildDataSet(oConfig, count);
                        count++;
                    }
                }
            }
            else
            {
                ucCWFData.myState["ConfigListExists"] = "false";
            }
            {
                // With no matching rows, ProcDS is replaced by a one-column "Message" table
                // holding the localized no-workflows text, bound to rptNoProcesses while
                // rptProcesses is hidden.
                if (ProcDS == null || ProcDS.Tables.Count == 0 || ProcDS.Tables[0].Rows.Count == 0)
                {
                    rptNoProcesses.Visible = true;
                    rptProcesses.Visible = false;
                    this._procDS = new DataSet();
                    this._procDS.Tables.Add("Processes");
                    DataColumn addDataColumn = new DataColumn("Message");
                    this._procDS.Tables[0].Columns.Add(addDataColumn);
                    DataRow addrow = this._procDS.Tables[0].NewRow();
                    addrow["Message"] = ConfigWFRM.GetString("LabelNoWorkflows", ci);
                    this._procDS.Tables[0].Rows.Add(addrow);
                    this.SaveDSState();
                    rptNoProcesses.DataSource = ProcDS;
                    rptNoProcesses.DataBind();
                }
                else
                {
                    this.SaveDSState();
                    // Bound through ProcessTable, so Index values are renumbered and rows are
                    // shown sorted by title.
                    rptProcesses.DataSource = ProcessTable;
                    rptProcesses.DataBind();
                }
            }
        }

        /// <summary>
        /// Adds one display row for a configuration, first creating the Processes table with its
        /// six columns if ProcDS is still empty. Any exception is written into the response and the
        /// row is skipped, but the caller still increments count; ProcessTable renumbers Index
        /// later anyway.
        /// </summary>
        private void BuildDataSet(Config config, int count)
        {
            try
            {
                //Build new dataset
                if (_procDS == null)
                {
                    this._procDS = new DataSet();
                    this._procDS.Tables.Add("Processes");
                    //	new Title	Description	Type	Event	Escalation
                    DataColumn workColumn = new DataColumn("Title");
                    this._procDS.Tables[0].Columns.Add(workColumn);
                    workColumn = new DataColumn("Description");
                    this._procDS.Tables[0].Columns.Add(workColumn);
                    workColumn = new DataColumn("Type");
                    this._procDS.Tables[0].Columns.Add(workColumn);
                    workColumn = new DataColumn("Event");
                    this._procDS.Tables[0].Columns.Add(workColumn);
                    workColumn = new DataColumn("Escalation");
                    this._procDS.Tables[0].Columns.Add(workColumn);
                    workColumn = new DataColumn("Index");
                    this._procDS.Tables[0].Columns.Add(workColumn);
                }
                DataRow newrow = _procDS.Tables[0].NewRow();
                // XmlConvert.DecodeName turns _xHHHH_ escapes back into characters, so
                // "My_x0020_Flow" is shown as "My Flow".
                newrow["Title"] = XmlConvert.DecodeName(config.Settings.Title);
                // An empty description becomes two non-breaking spaces so the cell is not blank;
                // newlines become <BR> tags for HTML display.
                newrow["Description"] = (((config.Settings.Description.Length == 0) ? "&nbsp;&nbsp;" : XmlConvert.DecodeName(config.Settings.Description)).Replace("\n", "<BR>"));
                // Only a Type of exactly "0" gets the type-0 label; any other value gets the
                // type-1 label.
                newrow["Type"] = (config.Settings.Type == "0" ? ConfigWFRM.GetString("LabelEventType0", ci) : ConfigWFRM.GetString("LabelEventType1", ci));
                // The stored event value is used as a resource key for its localized name.
                newrow["Event"] = ConfigWFRM.GetString(config.Settings.Event, ci);
                // A missing or disabled escalation shows No; in the else branch Enabled is always
                // true, so it shows Yes.
                if (config.Settings.Escalation == null || !config.Settings.Escalation.Enabled)
                {
                    newrow["Escalation"] = ConfigWFRM.GetString("LabelNo", ci);
                }
                else
                {
                    newrow["Escalation"] = (config.Settings.Escalation.Enabled ? ConfigWFRM.GetString("LabelYes", ci) : ConfigWFRM.GetString("LabelNo", ci));
                }
                newrow["Index"] = count.ToString();
                this._procDS.Tables[0].Rows.Add(newrow);


            }
            catch (Exception ex)
            {
                Response.Write("Error in BuildDataSet: " + ex.Message);
            }
        }

        private void SaveDSState()
        {
            this.ViewState["ProcDS"] = this.ProcDS;
        }

        /// <summary>
        /// Looks the workflow up by title, stores it as the shared WFConfig, and when it exists
        /// moves to the settings panel in edit mode. When no match is found WFConfig becomes null
        /// and the page stays.
        /// </summary>
        private void EditWorkflow(string title)
        {
            Config config = GetSelectedWorkflow(title);
            
            this.ucCWFData.WFConfig = config;
            // Saves the state before the myState flags are set and before the move to the next
            // panel.
            this.SaveTheState();

            if (config != null)
            {
                ucCWFData.myState["FirstLoad"] = "true";
                ucCWFData.myState["FirstWFLoad"] = "true";
                ucCWFData.myState["CreateNewWF"] = "false";
                ucCWFData.myState["EditWorkflow"] = "true";
                ucCWFData.myState["UploadWorkflow"] = "false";
                ucCWFData.myState["UniqueWFID"] = "";


                ucCWFData.WFConfig = config;
                ucCWFData.ucPage = "pnlWorkflowSettings";

                this.MoveNextPage();
            }
        }

        /// <summary>
        /// Scans the whole configuration list and returns the first configuration whose library URL
        /// matches the current folder and whose library ID and title match, all ignoring case;
        /// returns null when none match.
        /// </summary>
        private Config GetSelectedWorkflow(string workflowTitle)
        {
            Config config = null;

            int startIdx = 0;

            startIdx = spWeb.Lists[Common.ConfigListName].Items.Count;

            SPList spLst = spWeb.Lists[Common.ConfigListName];
            
            foreach (SPListItem item in spWeb.Lists[Common.ConfigListName].Items)
            {
                Config itemConfig = Config.createObject(item["Configuration"].ToString());

                if (itemConfig.SourceDocumentLibrary.SPSDocumentLibrary.ToLower() == spFolder.Url.ToLower())
                {
                    if (itemConfig.SourceDocumentLibrary.SPSDocumentLibraryID.ToUpper() == spList.ID.ToString().ToUpper() && itemConfig.Settings.Title.ToLower() == workflowTitle.ToLower())
                    {
                        config = itemConfig;
                        break;
                    }
                }

            }

            return config;
        }

        /// <summary>
        /// Sends the matching configuration as a downloadable UTF-8 XML file named after its title.
        /// Nothing is sent when no configuration matches; on failure the error panel is shown.
        /// </summary>
        public void SaveWorkFlow(string title)
        {
            if (_hasSavePerm)
            {
                try
                {

                    Config config = GetSelectedWorkflow(title);

                    if (config != null)
                    {

                        Response.Clear();
                        Response.ContentType = "application/octet-stream";
                        Response.AddHeader("Content-Disposition", "attachment; filename=\"" + config.Settings.Title + ".xml\"");
                        string xmlstream = config.getSerializedXML();
                        System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
                        byte[] contents = utf8.GetBytes(xmlstream);
                        Response.BinaryWrite(contents);
                        // Flush sends the file, and SuppressContent stops the rest of the page's
                        // output from being added to the download.
                        Response.Flush(); Response.SuppressContent = true;
                    }


                }
                catch (Exception ex)
                {
                    ucCWFData.myState["ErrorMsg"] = ex.Message;
                    ucCWFData.ucPage = "pnlErrorPage";

                    this.MoveNextPage();
                }
            }
        }

        /// <summary>
        /// Removes the workflow through Common.RemoveWorkflow, then reloads the configure page for
        /// the same list and folder, so the request ends with a redirect.
        /// </summary>
        private void DeleteWorkflow(string title)
        {
            if (_hasDeletePerm)
            {
                try
                {

                    Config config = GetSelectedWorkflow(title);

                    Common.RemoveWorkflow(config);

                    // The list ID is sent uppercase and in braces; the ThreadAbortException from
                    // this redirect is rethrown by the next catch.
                    Response.Redirect(spWeb.Url + "/_layouts/K2V3/SWS/ConfigureWorkflow.aspx?List={" + spList.ID.ToString().ToUpper() + "}&Folder=" + spFolder.Url);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ucCWFData.myState["ErrorMsg"] = ex.Message;

                    ucCWFData.ucPage = "pnlErrorPage";

                    this.MoveNextPage();

                }


            }
        }

        /// <summary>
        /// Deletes the first configuration-list item whose DocumentLibrary and DocumentLibraryID
        /// fields match the configuration, ignoring case, and whose Title matches exactly. The loop
        /// stops after the delete, so the shift of later indexes does not matter.
        /// </summary>
        private void RemoveConfigurationItem(Config config)
        {

            SPList spLst = spWeb.Lists[Common.ConfigListName];

            if (spLst != null)
            {

                for (int count = 0; count < spLst.Items.Count; count++)
                {
                    SPListItem item = spLst.Items[count];

                    if (item["DocumentLibrary"].ToString().ToUpper() == config.SourceDocumentLibrary.SPSDocumentLibrary.ToUpper()
                        && item["DocumentLibraryID"].ToString().ToUpper() == config.SourceDocumentLibrary.SPSDocumentLibraryID.ToUpper()
                        && item["Title"].ToString() == config.Settings.Title)
                    {
                        spLst.Items.Delete(count);
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Does not delete the matching integration item; it sets ShowStart to false and saves it.
        /// The item's Title holds the library URL, and ProcessName is matched to the workflow title
        /// ignoring case.
        /// </summary>
        private void RemoveIntegrationItem(Config config)
        {
            SPList spLst = spWeb.Lists[Common.IntegrationList];

            if (spLst != null)
            {

                for (int count = 0; count < spLst.Items.Count; count++)
                {
                    SPListItem item = spLst.Items[count];

                    if (item["Title"].ToString().ToUpper() == config.SourceDocumentLibrary.SPSDocumentLibrary.ToUpper()
                        && item["DocumentLibraryID"].ToString().ToUpper() == config.SourceDocumentLibrary.SPSDocumentLibraryID.ToUpper()
                        && item["ProcessName"].ToString().ToLower() == config.Settings.Title.ToLower())
                    {
                        item["ShowStart"] = false;
                        item.Update();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the first event-list item for this library URL and list ID whose ProcessName
        /// equals Common.ConfiguredProcess exactly and whose EventType matches the configuration's
        /// event, ignoring case.
        /// </summary>
        private void RemoveEventItem(Config config)
        {
            SPList spLst = spWeb.Lists[Common.EventsList];

            if (spLst != null)
            {

                for (int count = 0; count < spLst.Items.Count; count++)
                {
                    SPListItem item = spLst.Items[count];

                    if (item["Title"].ToString().ToUpper() == config.SourceDocumentLibrary.SPSDocumentLibrary.ToUpper())
                    {


                        if (item["DocumentLibraryID"].ToString().ToLower() == spList.ID.ToString().ToLower()
                               && item["ProcessName"].ToString() == Common.ConfiguredProcess
                               && item["EventType"].ToString().ToLower() == config.Settings.Event.ToLower())
                        {
                            spLst.Items.Delete(count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the current ucCWFData.WFConfig to the database web service with status
        /// "Deleted", using the current process credentials; the service proxy is disposed even if
        /// the call throws.
        /// </summary>
        private void SetWorkflowStatus(string wfTitle)
        {
            SourceCode.ProcessFlow2005.WebService.DBServices ws = new SourceCode.ProcessFlow2005.WebService.DBServices();

            try
            {
                ws.Url = Common.GetDBServicesURL;
                ws.Credentials = System.Net.CredentialCache.DefaultCredentials;
                ws.AddWorkflowDataToDB(Common.GenerateWorkflowDataXml(ucCWFData.WFConfig, "Deleted"));
            }
            finally
            {
                ws.Dispose();
            }
        }
        #endregion


        #region Xml to CS

        /// <summary>
        /// Wires the link clicks, the repeater events and Page_Load; called from OnInit before
        /// base.OnInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.lnkCreateNewWorkflow.Click += new System.EventHandler(this.lnkCreateNewWorkflow_Click);
            this.lnkUploadWorkflow.Click += new System.EventHandler(this.lnkUploadWorkflow_Click);
            this.lnkRefresh.Click += new System.EventHandler(this.lnkRefresh_Click);
            this.lnkGoBackTo.Click += new System.EventHandler(this.lnkGoBackTo_Click);
            this.rptProcesses.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rptProcesses_ItemCreated);
            this.rptProcesses.ItemCommand += new System.Web.UI.WebControls.RepeaterCommandEventHandler(this.rptProcesses_ItemCommand);
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion


        #region lnkAdmin and lnkBack events

        /// <summary>
        /// Starts a new workflow: builds an empty Config of type "0", saves state, sets the myState
        /// flags for create mode and the page title key, then moves to the settings panel.
        /// </summary>
        private void lnkCreateNewWorkflow_Click(object sender, System.EventArgs e)
        {
            if (_hasCreatePerm)
            {


                this.ucCWFData.WFConfig = new Config();

                ucCWFData.WFConfig.Settings.Type = "0";
                ucCWFData.WFConfig.Settings.Title = "";
                ucCWFData.WFConfig.Settings.Description = "";



                this.SaveTheState();

                ucCWFData.myState["CreateNewWF"] = "true";
                ucCWFData.myState["EditWorkflow"] = "false";
                ucCWFData.myState["UploadWorkflow"] = "false";
                ucCWFData.myState["FirstLoad"] = "true";
                ucCWFData.myState["FirstWFLoad"] = "true";
                ucCWFData.myState["UniqueWFID"] = "";
                ucCWFData.ucPage = "pnlWorkflowSettings";

                ucCWFData.myState["PageTitleID"] = "lblCreateNewWorkflow";

                this.MoveNextPage();
            }

        }

        /// <summary>
        /// Sets the upload-mode flags and records this panel as ucBackPage so the upload panel can
        /// return here.
        /// </summary>
        private void lnkUploadWorkflow_Click(object sender, System.EventArgs e)
        {
            if (_hasUploadPerm)
            {


                ucCWFData.myState["CreateNewWF"] = "false";
                ucCWFData.myState["EditWorkflow"] = "false";
                ucCWFData.myState["UploadWorkflow"] = "true";
                ucCWFData.myState["FirstLoad"] = "true";

                ucCWFData.ucPage = "pnlUploadWorkflow";
                ucCWFData.ucBackPage = "pnlWorkflowMain";
                this.MoveNextPage();
            }
        }

        /// <summary>
        /// GetReturnURL comes from the base class; the redirect ends the request.
        /// </summary>
        private void lnkGoBackTo_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(GetReturnURL());
        }
        #endregion

        #region Processes ItemCommand Events
        /// <summary>
        /// Handles the per-row edit link posting back as a repeater command; the command name is
        /// compared ignoring case.
        /// </summary>
        private void rptProcesses_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
        {

            switch (e.CommandName.ToLower())
            {
                case "edititem":
                    if (_hasEditPerm)
                    {
                        // The title comes from the link's CommandArgument in the clicked item and
                        // is decoded the same way BuildDataSet decodes it.
                        LinkButton btnEdit = ((LinkButton)rptProcesses.Items[e.Item.ItemIndex].FindControl("lnkEditItem"));
                        string title = XmlConvert.DecodeName(btnEdit.CommandArgument);

                        this.EditWorkflow(title);

                    }
                    break;
            }
        }

        /// <summary>
        /// Adds client script to each row's edit link as the repeater creates it. Without edit
        /// permission, EditAction holds an alert and the onclick ends with "return false", so the
        /// link never posts back.
        /// </summary>
        private void rptProcesses_ItemCreated(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.FindControl("lnkEditItem") != null)
            {
                LinkButton lb = (LinkButton)e.Item.FindControl("lnkEditItem");

                if (EditAction.Length > 0)
                {
                    lb.Attributes.Add("onclick", "window.status=''; " + EditAction + "return false;");
                }
                // The title is script-encoded because it is embedded in a quoted JavaScript
                // string.
                lb.Attributes.Add("onMouseOver", "window.status='" + Microsoft.SharePoint.Utilities.SPEncode.ScriptEncode(Convert.ToString(DataBinder.Eval(e.Item.DataItem, "Title"))) + "'; return true;");
                lb.Attributes.Add("onMouseOut", "window.status=''; return true;");
                lb.Attributes.Add("onFocus", "window.status=''; return true;");
                lb.Attributes.Add("onContextMenu", "return false;");
            }
        }



        #endregion

        #region refresh button
        private void lnkRefresh_Click(object sender, System.EventArgs e)
        {
            this.GetWorkflows();
        }
        #endregion

        /// <summary>
        /// Sets one flag per permission type found in the base class's permissionsList and allows
        /// the page when at least one is present. For example, a list holding only Save gives
        /// access, but edit, delete, create and upload are then refused.
        /// </summary>
        private bool CanAccessPage()
        {

            foreach (SecurityHelper.PermissionTypes p in permissionsList)
            {
                switch (p)
                {
                    case SecurityHelper.PermissionTypes.Create:
                        this._hasCreatePerm = true;
                        break;

                    case SecurityHelper.PermissionTypes.Edit:
                        this._hasEditPerm = true;
                        break;

                    case SecurityHelper.PermissionTypes.Delete:
                        this._hasDeletePerm = true;
                        break;
                    case SecurityHelper.PermissionTypes.Save:
                        this._hasSavePerm = true;
                        break;
                    case SecurityHelper.PermissionTypes.Upload:
                        this._hasUploadPerm = true;
                        break;

                }
            }

            if (_hasCreatePerm || _hasEditPerm || _hasDeletePerm || _hasSavePerm || _hasUploadPerm)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// InitializeComponent must run before base.OnInit so the handlers, including Page_Load,
        /// are attached before the load phase.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

    }
}
