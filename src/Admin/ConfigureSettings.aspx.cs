/*
 * Edits the shared configuration XML: the K2Server name, the DBServicesURL path and the list of
 * SPServer entries. The XML is read into view state through the ConfigXML property. LoadData fills
 * the text boxes and the list from it on the first visible render, and the browser side keeps the
 * edited server list in the hidden field hSPServers. On Finish, SaveData rewrites both elements,
 * replaces the SPServers children with ones built from that hidden field, writes the file and
 * clears the cached copies. Cancel returns to the main admin panel without saving, and a separate
 * link test-opens a connection to the named server.
 */
namespace SharePointWorkflowServices.Admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServicesWebObject;
    using System.Xml;
    using SourceCode.K2ROM;

    /// <summary>
    ///		Summary description for ConfigureSettings.
    /// </summary>
    public class ConfigureSettings : UCBase
    {
        protected System.Web.UI.WebControls.Label lblK2Server;
        protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.WebControls.Label lblK2ServerInstructions;
        protected System.Web.UI.WebControls.Label lblWebService;
        protected System.Web.UI.WebControls.Label lblWebServiceInstructions;
        protected System.Web.UI.WebControls.TextBox txtWSPath;
        protected System.Web.UI.WebControls.Label lblWebServicePath;
        protected System.Web.UI.WebControls.Label lblSPServers;
        protected System.Web.UI.WebControls.Label lblSPServersInstructions;
        protected System.Web.UI.WebControls.Label lblDisplayName;
        protected System.Web.UI.WebControls.Label lblPath;
        protected System.Web.UI.WebControls.Label lblCurrentSPServers;
        protected System.Web.UI.WebControls.TextBox txtK2ServerName;
        protected System.Web.UI.WebControls.TextBox txtDisplayName;
        protected System.Web.UI.WebControls.TextBox txtPath;

        #region Controls
        protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
        protected System.Web.UI.WebControls.CustomValidator cvSPServers;
        protected System.Web.UI.HtmlControls.HtmlSelect lstSPServers;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hSPServers;
        protected System.Web.UI.WebControls.LinkButton lnkTestK2Server;
        #endregion

        #region Scripting

        /// <summary>
        /// Localized texts for client-side alerts and list buttons. They start empty and are filled
        /// by SetupControls on every load.
        /// </summary>
        public string TestLinkLabel = "";
        public string NoK2ServerSupplied = "";
        public string NoDisplayNameSupplied = "";
        public string NoPathSupplied = "";
        public string NoWebServicePathSupplied = "";
        public string InvalidURL = "";
        public string NoURLSpecified = "";
        public string ConfirmRemoveItem = "";
        public string ButtonAdd = "";
        public string ButtonDelete = "";
        public string ButtonClear = "";
        public string ButtonUpdate = "";

        #endregion

        #region ConfigXML
        private string ConfigXML
        {
            get
            {
                // A missing or empty view-state value triggers a fresh read, so assigning "" (as
                // SaveData does) forces the next access to reload the configuration.
                if(this.ViewState["ConfigXML"] == null || this.ViewState["ConfigXML"].ToString().Length == 0)
                    this.ViewState["ConfigXML"] = Common.GetK2ConfigXML();

                // Later requests use the copy held in view state, so changes made to the file
                // elsewhere are not seen until this value is cleared.
                return this.ViewState["ConfigXML"].ToString();
            }
            set{this.ViewState["ConfigXML"] = value;}
        }
        #endregion

        #region OnPreRender
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The view-state flag lets LoadData run only on the first render where both this
            // control and its panel are visible. Later postbacks keep what the user typed instead
            // of reloading the file over it.
            if(this.Visible && this.Parent.Visible && this.ViewState["IsPostBack"] == null)
            {
                LoadData();
                this.ViewState["IsPostBack"] = "true";
            }

        }
        #endregion

        #region Page_Load
        private void Page_Load(object sender, System.EventArgs e)
        {
			// Subscribed on every load because the delegate is not kept between requests.
			// SetupControls also reruns so the localized strings and onclick attributes exist on
			// each postback.
			NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
           SetupControls();
        }
        #endregion

        #region LoadData
        private void LoadData()
        {
            try
            {
                // LoadXml throws on malformed XML. SelectSingleNode returns null for a missing
                // K2Server or DBServicesURL element, so reading InnerText then throws. Both cases
                // land in the catch that shows the error panel.
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                System.Xml.XmlNodeList servers = null;

                //Get the xml data
                xmldoc.LoadXml(this.ConfigXML);

                //Get the SPServers
                servers = xmldoc.SelectNodes("//SPServer");

                //Load the config data
                txtK2ServerName.Text = xmldoc.SelectSingleNode("//K2Server").InnerText;
                txtWSPath.Text = xmldoc.SelectSingleNode("//DBServicesURL").InnerText;
                
                //Setup the default for the Add SharePoint Server Panel
                txtPath.Text = "http://";

                // Fills the list from every SPServer element found anywhere in the document.
                ListSharePointServers(servers);
            }                
            catch(Exception x)
            {
                //Navigate to error window
                ucCWFData.myState["ErrorMsg"] = x.Message;
                // The message is put into shared state under ErrorMsg, and the error panel is
                // requested in place of this one.
                ucCWFData.ucPage = "pnlErrorPage";
                MoveNextPage();
            }
        }
        #endregion

        #region SetupControls
        private void SetupControls()
        {
            this.NavButtons1.HideBack = true;
            this.NavButtons1.NextLabel = ConfigWFRM.GetString("btnFinish", ci);
            // Both handlers return the result of a client-side check, so a false result stops the
            // postback before any server code runs.
            this.NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");
            this.lnkTestK2Server.Attributes.Add("onclick", "return CheckK2ServerEntry();");
            
            //Set the client alert text
            TestLinkLabel = ConfigWFRM.GetString("LabelTestLink", ci);
            NoK2ServerSupplied = ConfigWFRM.GetString("ErrorNoK2ServerSupplied", ci);
            NoDisplayNameSupplied = ConfigWFRM.GetString("ErrorNoDisplayNameSupplied", ci);
            NoPathSupplied = ConfigWFRM.GetString("ErrorNoPathSupplied", ci);
            NoWebServicePathSupplied = ConfigWFRM.GetString("ErrorNoWebServicePathSupplied", ci);
            InvalidURL = ConfigWFRM.GetString("ErrorInvalidURLEntered", ci);
            NoURLSpecified = ConfigWFRM.GetString("ErrorNoURLSpecified", ci);
            ConfirmRemoveItem = ConfigWFRM.GetString("ConfirmRemoveItem", ci);
            ButtonAdd = ConfigWFRM.GetString("ButtonAdd", ci);
            ButtonDelete = ConfigWFRM.GetString("ButtonDelete", ci);
            ButtonClear = ConfigWFRM.GetString("ButtonClear", ci);
            ButtonUpdate = ConfigWFRM.GetString("ButtonUpdate", ci);
        
        }
        #endregion

        #region TableOfServers
        private void ListSharePointServers(System.Xml.XmlNodeList servers)
        {
            if(this.lstSPServers.Items.Count == 1)
                this.lstSPServers.Items.Remove("");
            
            this.lstSPServers.Items.Clear();

            foreach(System.Xml.XmlNode s in servers)
            {
                // Display name becomes the item text and URL the value. A missing Name or URL
                // attribute gives null and throws, which LoadData turns into the error panel.
                this.lstSPServers.Items.Add(new ListItem(s.Attributes["Name"].InnerText, s.Attributes["URL"].InnerText));
            }
            
            // With exactly one server, that entry is selected.
            if(this.lstSPServers.Items.Count == 1)
            {
                lstSPServers.SelectedIndex = 0;
            }
        }
        #endregion

        #region SaveData
        private bool SaveData()
        {
            try
            {
                XmlDocument xmldoc = new System.Xml.XmlDocument();
                XmlNode spserversnode = null;

                //Get the xml data
                xmldoc.LoadXml(this.ConfigXML);

                //Get the SPServers
                spserversnode = xmldoc.SelectSingleNode("//SPServers");

                //Update the K2 server and Web Service Path
                xmldoc.SelectSingleNode("//K2Server").InnerText = txtK2ServerName.Text;
                xmldoc.SelectSingleNode("//DBServicesURL").InnerText = txtWSPath.Text;

                //Update the SPServers
                string xmlSPServers = AddServers(xmldoc).InnerXml;
                // An empty result means the hidden field held no servers. In that case the
                // existing SPServers children are left as they were rather than emptied.
                if(xmlSPServers.Length > 0)
                {
                    spserversnode.InnerXml = "";
                    spserversnode.InnerXml = xmlSPServers;
                }

                //Save the xml data
                xmldoc.Save(Common.K2ConfigPath);
                // Clearing the view-state copy and the K2ConfigXML context cache entry makes the
                // next ConfigXML access read the saved file.
                this.ConfigXML = "";

                //Clear the cache so this value is re-read
                Common.ClearContextCache("K2ConfigXML");

                return true;
            }
            catch
            {
                // Any failure while reading, editing or writing the XML is shown through the
                // validator, and returning false keeps the user on this screen.
                this.cvSPServers.ErrorMessage = ConfigWFRM.GetString("ErrorFailedToSaveConfig", ci);
                this.cvSPServers.IsValid = false;
            }

            return false;
        }

        private XmlNode AddServers(System.Xml.XmlDocument doc)
        {
            XmlNode spservers = doc.CreateNode(System.Xml.XmlNodeType.Element, "SPServers", "");

            string servers = hSPServers.Value;

            if(servers.Length > 0)
            {
                servers = servers.Substring(0, (hSPServers.Value.Length - 1));

                string[] serverEntries = servers.Split(',');
                foreach(string serverEntry in serverEntries)
                {
                    string[] nameAndURL = serverEntry.Split('|');
                    
                    string strName = nameAndURL.GetValue(0).ToString();
                    // An entry without a '|' has no second part, so GetValue(1) throws. SaveData
                    // catches that and reports the save as failed.
                    string strURL = nameAndURL.GetValue(1).ToString();

                    //Add the server node
                    XmlNode spserver = doc.CreateNode(System.Xml.XmlNodeType.Element, "SPServer", "");
                    
                    //Add the Name attribute
                    XmlAttribute attribute = doc.CreateAttribute("", "Name", "");
                    attribute.InnerText = strName;
                    spserver.Attributes.Append(attribute);
                
                    //Add the URL attribute
                    attribute = doc.CreateAttribute("", "URL", "");
                    attribute.InnerText = strURL;
                    spserver.Attributes.Append(attribute);

                    //Append the new server node to spServers node
                    spservers.AppendChild(spserver);
                }
            }

            // The new SPServers element is created but never attached to doc; SaveData only copies
            // its InnerXml.
            return spservers;
        }

        #endregion

        #region CheckK2Server
        private bool CheckK2Server(bool showMsg)
        {
            bool isValid = false;
            // Close runs in the finally block whether or not Open succeeded.
            Connection k2connection = new Connection();
            string messageToUser = "";

            try
            {
                k2connection.Open(txtK2ServerName.Text);
                if(showMsg)
                    messageToUser = ConfigWFRM.GetString("LabelConnectionToK2Success", ci);

                isValid = true;
            }                                    
            catch
            {
                // A failed connection is always reported, while success is reported only when
                // showMsg is true.
                messageToUser = ConfigWFRM.GetString("ErrorConnectionToK2Failed", ci);
            }
            finally
            {
                k2connection.Close();
            }

            // The message reaches the user as a browser alert registered as a client script block
            // on this response.
            if(messageToUser.Length > 0)
                this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('" + messageToUser + "');</script>");

            return isValid;
        }
        #endregion

        #region NavButtons Events

		#region NavButton
		private void NavButtons1_navButtonClicked(UCBase.NavButton button)
		{
			string pagePath = "";
			
			switch(button)
			{
				case UCBase.NavButton.Next:
				{
					// A failed save returns early, so no navigation happens and the validator
					// message set by SaveData is displayed.
					if(SaveData() == false)
						return;
					
					pagePath = "pnlAdminMain";
					break;
				}
				case UCBase.NavButton.Cancel:
				{
					// Leaves without calling SaveData, so the edits on this screen are discarded.
					pagePath = "pnlAdminMain";
					break;
				}											
			}
			ucCWFData.ucPage = pagePath;
			MoveNextPage();
		}

		#endregion
		#endregion

        #region Button Events
        private void lnkTestK2Server_Click(object sender, System.EventArgs e)
        {
            // The returned flag is not used here; only the alert shown to the user matters.
            CheckK2Server(true);
        }
        #endregion

        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();

            base.OnInit(e);
        }

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.lnkTestK2Server.Click += new System.EventHandler(this.lnkTestK2Server_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
