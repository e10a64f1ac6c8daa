/*
 * Lets a user configure a workflow action that copies or moves documents into a SharePoint
 * document library picked from three chained lists: server, then site, then library. Page_Load
 * resets a flag and hooks the navigation handler. OnPreRender runs after postback events, loads
 * localized text and, when visible, fills the lists either from the saved action's XML or with
 * defaults on a first load. Dropdown change handlers refill the lists below the one that changed.
 * On Next, CheckFields validates the note, and GetDocLibXml builds the action XML that
 * AddOrUpdateAction stores. The steps share string flags in ucCWFData.myState: NewAction,
 * LoadData, ActionFirstLoad, ActionBase and BackPanel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Xml;
using Microsoft.SharePoint;
using System.Resources;
using Microsoft.SharePoint.Utilities;
using System.Text.RegularExpressions;
using SourceCode.SharePoint.Services;

using SourceCode.Workflow.Activities.Design;
using SourceCode.SharePointWorkflowServicesWebObject;
using SharePointWorkflowServices.UserControls;
using SourceCode.SharePointWorkflowServices2005.Configuration;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;

namespace SharePointWorkflowServices.Actions
{
    /// <summary>
    /// Summary description for CopyDocument.
    /// </summary>
    public class CopyDocument : UCBase
    {
        protected System.Web.UI.WebControls.DropDownList ddlDocumentLib;
        protected System.Web.UI.WebControls.TextBox txtUserNote;
		protected System.Web.UI.WebControls.Label lblDocumentLibrary; 
		protected System.Web.UI.WebControls.Label lblDocumentDestination; 
		protected System.Web.UI.WebControls.Label lblAdditionalSettings;
		protected System.Web.UI.WebControls.Label lblDocumentDestinationInstructions;
		protected System.Web.UI.WebControls.DropDownList ddlSPServers;
		protected System.Web.UI.WebControls.DropDownList ddlSites;
		protected System.Web.UI.WebControls.Label lblSPServer;
		protected System.Web.UI.WebControls.Label lblSiteURL;
		protected System.Web.UI.WebControls.Label lblAdditionalSettingsInstructions;
		protected System.Web.UI.WebControls.Label lblNotes;
		protected System.Web.UI.WebControls.Button btnFinish;
		protected System.Web.UI.WebControls.CustomValidator CustomValidator1;
		protected System.Web.UI.WebControls.CustomValidator cvSPServerError;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdDescription;
		protected System.Web.UI.WebControls.Label lblOptions;
        protected System.Web.UI.WebControls.Label lblOptionsInstructions;
        protected System.Web.UI.WebControls.RadioButton rbCopy;
        protected System.Web.UI.WebControls.RadioButton rbMove;
        protected System.Web.UI.WebControls.Label lblMoveOrCopy; 
        protected System.Web.UI.WebControls.RadioButton rbSourceDocument;
        protected System.Web.UI.WebControls.RadioButton rbAllDocuments;
		protected NavButtons NavButtons1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblSourceOrAll;
		/// <summary>
		/// When the current folder is one of the library choices and has real subfolders,
		/// FillDocumentsList writes its URL here so it posts back with the form.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden hFolder;
				
		/// <summary>
		/// These public strings are refilled by SetupControls on every render, so they always match
		/// the current culture ci.
		/// </summary>
		public string DefaultButton = "";
		public string BackButton = "";
        public string ErrorNoServerSelected = "";
		public string ErrorNoSiteSelected = "";
        public string ErrorNoFolderSelected = "";
        public string ErrorSourceFolderSelected = "";

        /// <summary>
        /// Localized template with a {0} placeholder that LoadPageData replaces with the copy or
        /// move label.
        /// </summary>
        public string SourceOrAll = "";
        public string CopyLabel = "";
        public string MoveLabel = "";


        private void Page_Load(object sender, System.EventArgs e)
        {
            this.EnableViewState = true;       
            
            // Cleared on every load. Other steps read this flag.
            ucCWFData.myState["ActionAdded"] = "false"; // reset

            // Put user code to initialize the page here
            NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender (e);

            // Runs before LoadPageData, which needs SourceOrAll, CopyLabel and MoveLabel already
            // filled.
            SetupControls();

            if(this.Visible && this.Parent.Visible)	// Get updated page data only if current page is visible
			{
				LoadPageData(); 
			}
          
        }

        private void SetupControls()
        {
            DefaultButton = "";
            // Turns the server-side unique ID into the client form. For example,
            // "NavButtons1:btnCancel" becomes "NavButtons1_btnCancel".
            BackButton = NavButtons1.btnCancel.UniqueID.Replace(":", "_");

            NavButtons1.NextLabel = ConfigWFRM.GetString("btnOK", ci);
            // The button's onclick returns the result of CheckPageInfo(), so a false result stops
            // the form from submitting.
            NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");

            this.ErrorNoServerSelected = ConfigWFRM.GetString("ErrorNoServerSelected", ci);
            this.ErrorNoSiteSelected = ConfigWFRM.GetString("ErrorNoSiteSelected", ci);
            this.ErrorNoFolderSelected = ConfigWFRM.GetString("ErrorNoFolderSelected", ci);
            this.ErrorSourceFolderSelected = ConfigWFRM.GetString("ErrorSourceFolderSelected", ci);

            this.SourceOrAll = ConfigWFRM.GetString("LabelSourceOrAll", ci);

            this.CopyLabel = ConfigWFRM.GetString("rbCopy", ci);
            this.MoveLabel = ConfigWFRM.GetString("rbMove", ci);

            this.rbCopy.Attributes.Add("onclick", "CheckChanged();");
            this.rbMove.Attributes.Add("onclick", "CheckChanged();");
        }

        /// <summary>
        /// The first branch restores a saved action only while LoadData is not "false" and then
        /// sets it to "false". Later renders therefore keep the user's own choices. The second
        /// branch applies defaults on a new action's first display. Any exception is shown through
        /// cvSPServerError and is not rethrown.
        /// </summary>
        private void LoadPageData()
        {
            try
            {
                if(ucCWFData.myState["NewAction"] == "false" && ucCWFData.currentAction != null && ucCWFData.currentAction.SerializedXML != "" && ucCWFData.myState["LoadData"] != "false")
                {
                    FillServerList();

                    
                    DocumentLibrary docLib = new DocumentLibrary();
                    docLib = DocumentLibrary.GetDocumentLibrary(ucCWFData.currentAction.SerializedXML);

                    // The server must be selected before FillSiteList runs, because FillSiteList
                    // reads ddlSPServers.SelectedValue and not its own parameter.
                    ddlSPServers.SelectedIndex = ddlSPServers.Items.IndexOf(ddlSPServers.Items.FindByValue(docLib.SPSServer));

                    FillSiteList(ddlSPServers.SelectedItem.Value);
                    ddlSites.SelectedIndex = ddlSites.Items.IndexOf(ddlSites.Items.FindByValue(docLib.SPSSite));

                    FillDocumentsList(ddlSPServers.SelectedItem.Value, ddlSites.SelectedItem.Value);

                    ddlDocumentLib.SelectedIndex = ddlDocumentLib.Items.IndexOf(ddlDocumentLib.Items.FindByValue(docLib.SPSDocumentLibrary));

                    // The note was stored through XmlConvert.EncodeName (GetUserNote), so here it
                    // is decoded. For example, "a_x0020_b" becomes "a b".
                    txtUserNote.Text = XmlConvert.DecodeName(ucCWFData.currentAction.UserNote);


                    // An empty Option is treated as Copy. Any other unknown value leaves both
                    // radio buttons as they were.
                    if(docLib.Option == "Copy")
                    {
                        rbCopy.Checked = true;
                        // The label is lowercased before it goes into the template. For example,
                        // "Copy" is inserted as "copy".
                        lblSourceOrAll.InnerHtml = SourceOrAll.Replace("{0}", CopyLabel.ToLower());
                        this.rbMove.Checked = false;
                    }
                    else if(docLib.Option == "Move")
                    {
                        rbMove.Checked = true;
                        lblSourceOrAll.InnerHtml = SourceOrAll.Replace("{0}", MoveLabel.ToLower());
                        rbCopy.Checked = false;
                    }
                    else if(docLib.Option.Length == 0)
                    {
                        rbCopy.Checked = true;
                        lblSourceOrAll.InnerHtml = SourceOrAll.Replace("{0}", CopyLabel.ToLower());
                        rbMove.Checked = false;
                    }

                    // Every value other than "SourceOnly", including an empty one, selects all
                    // documents.
                    if(docLib.SourceOrAll == "SourceOnly")
                    {
                        this.rbSourceDocument.Checked = true;
                        rbAllDocuments.Checked = false;
                    }
                    else
                    {
                        rbSourceDocument.Checked = false;
                        rbAllDocuments.Checked = true;
                    }

                   
                    ucCWFData.myState["ActionType"] = ucCWFData.currentAction.Type.ToString();
                    ucCWFData.myState["LoadData"] = "false";
                }
                else if(ucCWFData.myState["ActionFirstLoad"] == "true")
				{
					FillServerList();
                    
                    rbCopy.Checked = true;
                    rbMove.Checked = false;
                    // Unlike the restore branch above, this inserts CopyLabel without lowercasing
                    // it.
                    lblSourceOrAll.InnerHtml = SourceOrAll.Replace("{0}", CopyLabel);

                    rbSourceDocument.Checked = true;
                    rbAllDocuments.Checked = false;

					ddlSites.Items.Clear();
					ddlDocumentLib.Items.Clear();
							
					// With exactly one server, FillServerList inserts no placeholder, so that
					// server is already selected. Sites are filled at once, and the current web
					// (spWeb) is preselected by its server-relative URL.
					if(ddlSPServers.Items.Count == 1)
					{
						FillSiteList(ddlSPServers.SelectedItem.Value);
						ddlSites.SelectedIndex = ddlSites.Items.IndexOf(ddlSites.Items.FindByValue(spWeb.ServerRelativeUrl));
						// Index 0 is the "-1" placeholder, and a web that is not found gives -1.
						// Libraries are therefore loaded only when the current web was matched.
						if(ddlSites.SelectedIndex > 0)
							FillDocumentsList(ddlSPServers.SelectedItem.Value, ddlSites.SelectedItem.Value);
					}
                    
					ucCWFData.myState["ActionFirstLoad"] = "false";	
					txtUserNote.Text = "";
				}

            }
            catch(Exception ex)
            {
                this.cvSPServerError.ErrorMessage = ex.Message;
                this.cvSPServerError.Text = ex.Message;
                this.cvSPServerError.IsValid = false;
            }
        }

        /// <summary>
        /// Edits the configuration file at Common.K2ConfigPath and saves it. If SPServers already
        /// has children, the URL is set only on the first entry whose Name matches and whose URL is
        /// empty. If there is no such entry, nothing changes. A new SPServer element is added only
        /// when SPServers has no children at all.
        /// </summary>
        private void UpdateSPSServerURL(string name, string url)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode parentServers = null;
                xmlDoc.Load(Common.K2ConfigPath);
                // Get Parent Node
                parentServers = xmlDoc.SelectSingleNode("//SPServers");
                // Add child servers to node
                if(parentServers.ChildNodes.Count > 0)
                {
                    foreach(XmlNode node in parentServers.ChildNodes)
                    {
                        if(node.Attributes["Name"].InnerText == name && node.Attributes["URL"].InnerText.Length == 0)
                        {
                            node.Attributes["URL"].InnerText = url;
                            break;
                        }                        
                    }
                }
                else // add the new server
                {
                    XmlNode newNode = xmlDoc.CreateNode(XmlNodeType.Element, "SPServer", "");

                    XmlAttribute attr = xmlDoc.CreateAttribute("","Name","");
                    attr.InnerText = name;
                    newNode.Attributes.Append(attr);

                    attr = xmlDoc.CreateAttribute("","URL","");
                    attr.InnerText = url; 
                    newNode.Attributes.Append(attr);

                    parentServers.AppendChild(newNode);
                }

                xmlDoc.Save(Common.K2ConfigPath);
            }
            catch(Exception ex)
            {
                this.cvSPServerError.ErrorMessage = ex.Message;
                this.cvSPServerError.Text = ex.Message;
                this.cvSPServerError.IsValid = false;
                // The validator is set, and then the exception is rethrown. The catch in
                // FillServerList receives it and sets the same message again.
                throw;
            }
        }

        /// <summary>
        /// Adds one item per configured server, with Name as the text and URL as the value. If the
        /// list is still empty, the current host is added as a default and also written to the
        /// configuration file.
        /// </summary>
        private void FillServerList()
        {
            try
            {
                XmlNode sharePointNode = Common.GetSharePointServers();

                if(sharePointNode != null)
                {
                    ddlSPServers.Items.Clear();

                    foreach(XmlNode serverNode in sharePointNode.ChildNodes)
                    {
                        ddlSPServers.Items.Add(new ListItem(serverNode.Attributes["Name"].InnerText, serverNode.Attributes["URL"].InnerText));
                    }

                    // Configuration for multiple servers add top selection
                    if(ddlSPServers.Items.Count > 1)
                    {
                        // The "-1" placeholder is added only when there is a real choice. The
                        // change handler treats "-1" as "no server".
                        ddlSPServers.Items.Insert(0, new ListItem(ConfigWFRM.GetString("LabelSelectItem", ci), "-1"));
                    }
                }

                // Add Current Server to cfg, if no server information is specified and set to default
				if(ddlSPServers.Items.Count == 0)
				{
                    string sName = "Portal Server 1";
                    string sURL = Page.Request.Url.Scheme + "://" + Page.Request.Url.Authority;
                    ddlSPServers.Items.Add(new ListItem(sName, sURL));              
                    UpdateSPSServerURL(sName, sURL);
				}					
            }
            catch(Exception ex)
            {
                this.cvSPServerError.ErrorMessage = ex.Message;
                this.cvSPServerError.Text = ex.Message;
                this.cvSPServerError.IsValid = false;
            }
        }

        /// <summary>
        /// Item 0 is always the "-1" placeholder, followed by the sites from Common.GetSiteList for
        /// the selected server.
        /// </summary>
        private void FillSiteList(string server)
        {
            try
            {    
                ddlSites.Items.Clear();
                ddlSites.Items.Add(new ListItem(ConfigWFRM.GetString("LabelSelectItem", ci), "-1"));
                ddlSites.Items.AddRange(Common.GetSiteList(ddlSPServers.SelectedValue));

                // Count 1 means only the placeholder is present. The added message item has the
                // same text and value, so its value is not "-1".
                if(ddlSites.Items.Count == 1) {ddlSites.Items.Add("No sites found!");}

				
            }
            catch(Exception ex)
            {
				string _error = ex.Message;
                				
				// An "access is denied" message, matched without regard to case, is replaced with
				// the localized ErrorAccessDenied text. Either way, both dependent lists are then
				// emptied.
				if(ex.Message.ToLower().IndexOf("access is denied") > -1)
				{
					ddlSites.Items[0].Text = "Access Denied - No Data Retrieved";
					_error = ConfigWFRM.GetString("ErrorAccessDenied", ci);
				}

				this.cvSPServerError.ErrorMessage = _error;
				this.cvSPServerError.Text = _error;              
                
                this.cvSPServerError.IsValid = false;                

				ddlSites.Items.Clear();
				ddlDocumentLib.Items.Clear();
            }
        }
        
        /// <summary>
        /// Fills the library list after a "-1" placeholder, then checks whether the current folder
        /// spFolder is itself one of the choices.
        /// </summary>
        private void FillDocumentsList(string server, string site)
        {
            try
            {    
                ddlDocumentLib.Items.Clear();
                ddlDocumentLib.Items.Add(new ListItem(ConfigWFRM.GetString("LabelSelectItem", ci), "-1"));
                ddlDocumentLib.Items.AddRange(Common.GetDocumentLibraryList(server, site));

                
                if(ddlDocumentLib.Items.FindByValue(spFolder.Url) != null)
                {
                    // A library with no subfolders, or whose only subfolder is "Forms" in any
                    // letter case, is removed from the choices.
                    if(spFolder.SubFolders.Count == 0 || (spFolder.SubFolders.Count == 1 && spFolder.SubFolders[0].Name.ToLower() == "forms"))
                    {
                        ddlDocumentLib.Items.Remove(ddlDocumentLib.Items.FindByValue(spFolder.Url));
                    }
                    else
                    {
                        hFolder.Value = spFolder.Url;
                    }
                    
                    
                }

                
				// Only the placeholder is left, so no library can be picked. The alert is
				// registered once per request under a fixed key, and a localized item fills the
				// empty list.
				if(ddlDocumentLib.Items.Count == 1)
				{				
					if(!this.Page.IsClientScriptBlockRegistered("NoDocLibsToDisplay"))
					{	
						this.Page.RegisterClientScriptBlock("NoDocLibsToDisplay", "<script language='javascript'>alert('"+ConfigWFRM.GetString("LabelNoDocLibsToSelectMsg", ci)+"');</script>");
					}					
								
					ddlDocumentLib.Items.Add(ConfigWFRM.GetString("LabelNoDocLibsToSelect", ci));							
				}
            }
            catch(Exception ex)
            {
				string _error = ex.Message;
                				
				if(ex.Message.ToLower().IndexOf("access is denied") > -1)
				{
					ddlDocumentLib.Items[0].Text = "Access Denied - No Data Retrieved";
					_error = ConfigWFRM.GetString("ErrorAccessDenied", ci);
				}

				this.cvSPServerError.ErrorMessage = _error;
				this.cvSPServerError.Text = _error;
                
                this.cvSPServerError.IsValid = false;

				// Next stays disabled until ddlSites_SelectedIndexChanged enables it again when a
				// real site is chosen.
				this.NavButtons1.btnNext.Enabled = false;
            }
        }


        private void DeleteAction()
        {
            if(ucCWFData.currentAction.Type == ActionType.Approval)
            {
                ucCWFData.WFConfig.ApprovalActions.Remove(ucCWFData.currentAction);
            }
            else
            {
                ucCWFData.WFConfig.DeclinedActions.Remove(ucCWFData.currentAction);
            }
        }

        /// <summary>
        /// Reads the three dropdown values and the radio buttons into a DocumentLibrary object. It
        /// then looks up the library's list ID through the SharePoint object model and returns the
        /// serialized XML. Option or SourceOrAll is not assigned if neither of its radio buttons is
        /// checked.
        /// </summary>
        private string GetDocLibXml()
        {
            SPSite mySite = null;
            SPWeb myWeb = null;

            DocumentLibrary docLib = new DocumentLibrary("DocumentLibrary");
            docLib.Type = "DocumentLibrary";
            docLib.SPSServer = ddlSPServers.SelectedItem.Value;
            docLib.SPSSite = ddlSites.SelectedItem.Value;
            docLib.SPSDocumentLibrary = ddlDocumentLib.SelectedItem.Value;

            if(rbCopy.Checked)
            {
                docLib.Option = "Copy";
            }
            else if(rbMove.Checked)
            {
                docLib.Option = "Move";
            }

            if(rbSourceDocument.Checked)
            {
                docLib.SourceOrAll = "SourceOnly";
            }
            else if(rbAllDocuments.Checked)
            {
                docLib.SourceOrAll = "AllFiles";
            } 

            docLib.Overwrite = false; //No Longer Used

            try
            {
                mySite = new SPSite(ddlSPServers.SelectedItem.Value);
				// docLib.SPSSite is a server-relative URL taken from the site list, so it is
				// opened under the server's SPSite.
				myWeb = mySite.OpenWeb(docLib.SPSSite); // this is server relative 

				// Makes the collection return each list's root folder, whose Name the loop
				// compares with the selected library value.
				myWeb.Lists.IncludeRootFolder = true;

                foreach(SPList list in myWeb.Lists)
                {
                    if(list.RootFolder.Name == docLib.SPSDocumentLibrary)
                    {
                        // The first list with a matching root folder wins. If none matches,
                        // SPSDocumentLibraryID is not set.
                        docLib.SPSDocumentLibraryID = list.ID.ToString();
                        break;
                    }
                }                
            }
            finally
            {
                // Runs even when the lookup throws. The exception still reaches the caller,
                // because there is no catch here.
                if(myWeb != null)
                    myWeb.Dispose();
                if(mySite != null)
                {
                    mySite.Close();
                    mySite.Dispose();
                }
            }

            return docLib.getXML();
        }

        private string GetUserNote(string note)
        {
            // Encodes characters that are not valid in an XML name. For example, "a b" becomes
            // "a_x0020_b". LoadPageData reverses this with DecodeName.
            return XmlConvert.EncodeName(note);
        }

        /// <summary>
        /// Rejects notes longer than 8000 characters, and non-empty notes that Common.DefaultRegEx
        /// does not match. On failure it registers an alert script that names the notes label and
        /// returns false, so the navigation handler stays on this page.
        /// </summary>
        private bool CheckFields()
        {
            string message;
            if(txtUserNote.Text.Length > 8000)
            {
                message = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000", ci).Replace("{0}", this.lblNotes.Text);
                this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('"+message+"');</script>");
                return false;
            }
            Regex re = new Regex(Common.DefaultRegEx);

            if (txtUserNote.Text.Length > 0 && !(re.IsMatch(txtUserNote.Text)))
            {
                message = ConfigWFRM.GetString("ErrorInvalidCharacters", ci).Replace("{0}", this.lblNotes.Text);
                Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('"+message+"');</script>");
                return false;
            }

            return true;
        }

        private void ddlSPServers_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A real server refills the sites and clears the libraries. The "-1" placeholder
            // clears both lists.
            if(ddlSPServers.SelectedValue != "-1")
            {
                FillSiteList(ddlSPServers.SelectedValue);
                ddlDocumentLib.Items.Clear();
            }
            else
            {
                ddlSites.Items.Clear();
                ddlDocumentLib.Items.Clear();
            }
        }

        private void ddlSites_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(ddlSites.SelectedValue != "-1")
            {
                // Enables Next again in case an earlier FillDocumentsList error disabled it.
                NavButtons1.btnNext.Enabled = true;

                FillDocumentsList(ddlSPServers.SelectedValue, ddlSites.SelectedValue);

                // Keeps LoadPageData from laying the saved action over the site the user just
                // picked.
                ucCWFData.myState["LoadData"] = "false";
            }
            else
            {
                ddlDocumentLib.Items.Clear();
            }
        }

        private void ddlDocumentLib_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            	
        }


        /// <summary>
        /// Back returns to "pnlAddAction" for a new action and to BackPanel otherwise. Cancel
        /// returns to BackPanel without saving. Next saves and then returns. When validation fails,
        /// the state is not saved and the page stays in place, so the alert script is rendered.
        /// </summary>
        private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			bool showError = false;
			string backPanel = "";

			switch(button)
			{
				case UCBase.NavButton.Back:
					if(ucCWFData.myState["NewAction"] == "true")
					{
						backPanel = "pnlAddAction"; 
					}
					else
					{
						backPanel = ucCWFData.myState["BackPanel"];
					}
					break;
				case UCBase.NavButton.Next:
                    if (CheckFields())
                    {
                        // Set back to "true" so the saved XML is loaded again the next time this
                        // action is opened.
                        ucCWFData.myState["LoadData"] = "true";
                        // C# evaluates arguments from left to right, so GetDocLibXml runs last. If
                        // it throws, AddOrUpdateAction is not called.
                        AddOrUpdateAction(ucCWFData.myState["ActionBase"], GetUserNote(txtUserNote.Text), GetDocLibXml());		
                        backPanel = ucCWFData.myState["BackPanel"];
                    }
                    else
                    {
                        showError = true;
                    }
					break;
				case UCBase.NavButton.Cancel:
					backPanel = ucCWFData.myState["BackPanel"];
					break;
			}
           
			if(!showError)
			{
				SaveTheState();
				ucCWFData.ucPage = backPanel;
				MoveNextPage();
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
			this.ddlSPServers.SelectedIndexChanged += new System.EventHandler(this.ddlSPServers_SelectedIndexChanged);
			this.ddlSites.SelectedIndexChanged += new System.EventHandler(this.ddlSites_SelectedIndexChanged);
			this.ddlDocumentLib.SelectedIndexChanged += new System.EventHandler(this.ddlDocumentLib_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		#endregion
    }
}
