/*
 * Shows and saves workflow permissions for one or more site groups chosen on the role-management
 * screen. Their names arrive as a comma-separated string in
 * ucCWFData.myState["SelectedSiteGroups"]. On each visible render the names are listed in a table,
 * and when exactly one group is chosen, its stored permissions are read and the matching check
 * boxes ticked. Done saves the ticked permissions for all selected groups through SecurityHelper
 * and returns to the role list. Back returns there without saving, and Cancel goes to the admin
 * main panel.
 */
namespace SharePointWorkflowServices.Admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServicesWebObject;
    /// <summary>
    ///		Summary description for EditRoles.
    /// </summary>
    public class EditRoles : UCBase
    {
        #region Controls
        protected System.Web.UI.WebControls.CheckBox chkAdmin;
        protected System.Web.UI.WebControls.Label lblAdminPermissionDescription;
        protected System.Web.UI.WebControls.Table tblRoles;
        protected System.Web.UI.WebControls.Label lblEditRolesDescription;
        protected System.Web.UI.WebControls.Label lblSWSPermissionsInstruction;
        protected System.Web.UI.WebControls.Label lblSWSPermissions;
        protected System.Web.UI.WebControls.Label lblPermisions;
        protected System.Web.UI.WebControls.CheckBox chkCreate;
        protected System.Web.UI.WebControls.CheckBox chkEdit;
        protected System.Web.UI.WebControls.CheckBox chkDelete;
        protected System.Web.UI.WebControls.CheckBox chkSave;
        protected System.Web.UI.WebControls.CheckBox chkUpload;
        protected System.Web.UI.WebControls.CheckBox chkStart;
        protected System.Web.UI.WebControls.CheckBox chkView;
        protected System.Web.UI.WebControls.Label lblCreatePermissionDescription;
        protected System.Web.UI.WebControls.Label lblEditPermissionDescription;
        protected System.Web.UI.WebControls.Label lblDeletePermissionDescription;
        protected System.Web.UI.WebControls.Label lblViewPermissionDescription;
        protected System.Web.UI.WebControls.Label lblSavePermissionDescription;
        protected System.Web.UI.WebControls.Label lblUploadPermissionDescription;
        protected System.Web.UI.WebControls.Label lblStartPermissionDescription;
        protected System.Web.UI.WebControls.Table tblSiteGroups;
        protected System.Web.UI.WebControls.Label lblPermissions;
        protected System.Web.UI.WebControls.Label lblSiteGroups;
        protected System.Web.UI.WebControls.Label lblEditRoles;
        protected SharePointWorkflowServices.UserControls.NavButtons NavButtons1;
        protected System.Web.UI.WebControls.Label lblViewParticipatePermissionDescription;
        protected System.Web.UI.WebControls.CheckBox chkViewParticipate;
        #endregion

        #region Local Variables
        /// <summary>
        /// Group names split from shared state during OnPreRender, then read by GenerateTable and
        /// GetSiteGroupPermissions.
        /// </summary>
        private string[] _siteGroups;
        #endregion

        #region Page_Load
        private void Page_Load(object sender, System.EventArgs e)
        {
            NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);
        }
        #endregion

        #region OnPreRender
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        
            // Work happens at pre-render and only while this panel is visible. The table is
            // rebuilt on each such render because rows added in code are not kept in view state.
            if(this.Visible)
            {
                SetupControls();
                // For "Readers,Editors" this gives two names, and a single name yields one
                // element.
                _siteGroups = this.ucCWFData.myState["SelectedSiteGroups"].Split(',');

                GenerateTable();
                // Stored permissions are loaded only for a single group. With several groups,
                // every box starts unticked.
                if(_siteGroups.Length == 1)
                {
                    GetSiteGroupPermissions();
                }
            }
        }
        #endregion

        #region SetupControls
        private void SetupControls()
        {
            this.NavButtons1.NextLabel = ConfigWFRM.GetString("btnDone", ci);        
        }
        #endregion

        #region GenerateTable
        private void GenerateTable()
        {
            try
            {
                tblSiteGroups.Width = Unit.Parse("100%");
                tblSiteGroups.CellPadding = 0;
                tblSiteGroups.CellSpacing = 0;
                				
                // Adds one single-cell row per name. Any exception while building is swallowed by
                // the empty catch, which can leave the table partly filled.
                foreach(string groupName in _siteGroups)
                {
                    TableRow tr = new TableRow();
				    TableCell tc = new TableCell();
                    tc.CssClass = "ms-authoringcontrols";
                    tc.Width = Unit.Parse("100%");
                    tc.Attributes["Style"] = "PADDING-LEFT: 4px;";
                    tc.Text = groupName;
                    tr.Cells.Add(tc);
                    tblSiteGroups.Rows.Add(tr);
                }				    
            }
            catch
            {}
        }
        #endregion

        #region GetSiteGroupPermissions
        private void GetSiteGroupPermissions()
        {
            try
            {
                //Get the permissions for a site group
                string rolesPermissions = SecurityHelper.GetRolePermissions(spWeb.ID.ToString(),_siteGroups.GetValue(0).ToString());
                // The service returns XML. Only the first SiteGroup element is used, and each of
                // its children is read as one permission carrying a numeric ID attribute.
                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                System.Xml.XmlNode siteGroup = null;

                //Get the xml data
                xmldoc.LoadXml(rolesPermissions);

                //Get the site group
                siteGroup = xmldoc.SelectSingleNode("//SiteGroup");

                //Get the permission children
                int permissionID;
                foreach(System.Xml.XmlNode permission in siteGroup.ChildNodes)
                {
                    // int.Parse throws on a missing or non-numeric ID. The catch below rethrows,
                    // so the failure reaches the page.
                    permissionID = int.Parse(permission.Attributes["ID"].InnerText);
                    // IDs that match no case are ignored. Boxes are only ever ticked here, never
                    // cleared.
                    switch(permissionID)
                    {
                        case (int)SecurityHelper.PermissionTypes.Create:
                            chkCreate.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.Edit:
                            chkEdit.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.Delete:
                            chkDelete.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.Save:
                            chkSave.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.Upload:
                            chkUpload.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.Start:
                            chkStart.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.View:
                            chkView.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.ViewParticipate:
                            chkViewParticipate.Checked = true;
                            break;
                        case (int)SecurityHelper.PermissionTypes.Admin:
                            chkAdmin.Checked = true;
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region NavButtons Events

        #region NavButton
        private void NavButtons1_navButtonClicked(UCBase.NavButton button)
		{
			string pagePath = "";
			
			switch(button)
			{

				case UCBase.NavButton.Back:
				{
					pagePath = "pnlManageRoles";
					break;
				}
				case UCBase.NavButton.Next:
				{
					// A failed save returns early, which keeps the user on this panel with the
					// error text already written.
					if(SaveRolesPermissions() == false)
						return;
					pagePath = "pnlManageRoles";
					break;
				}
				case UCBase.NavButton.Cancel:
				{
					pagePath = "pnlAdminMain";
					break;
				}
			}
			ucCWFData.ucPage = pagePath;
			MoveNextPage();
		}

		#endregion

		#endregion

        #region SaveRolesPermissions
        private bool SaveRolesPermissions()
        {
            try
            {
                // Each ticked box appends its code and a comma, so Create plus View gives "1,7,".
                // With nothing ticked, the string stays empty and is still sent.
                string filterPermissions = "";

                if(chkCreate.Checked)
                    filterPermissions += "1,";
                if(chkEdit.Checked)
                    filterPermissions += "2,";
                if(chkDelete.Checked)
                    filterPermissions += "3,";
                if(chkSave.Checked)
                    filterPermissions += "4,";
                if(chkUpload.Checked)
                    filterPermissions += "5,";
                if(chkStart.Checked)
                    filterPermissions += "6,";
                if(chkView.Checked)
                    filterPermissions += "7,";
                if(chkViewParticipate.Checked)
                    filterPermissions += "8,";
                if(chkAdmin.Checked)
                    filterPermissions += "9,";

                // The whole comma-separated group string is passed, so every selected group
                // receives the same permission set.
                SecurityHelper.UpdateRolesPermissions(spWeb.ID.ToString(), this.ucCWFData.myState["SelectedSiteGroups"], filterPermissions);
                return true;
            }
            catch(System.Exception x)
            {
                // The error text is written straight into the response, and false is returned so
                // no navigation happens.
                Response.Write(x.Message);
            }

            return false;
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
