/*
 * Lists site groups and lets the user pick some for permission editing. Each render stores this
 * web's roles-and-permissions data in ucCWFData.myState["SiteGroupPermissions"]. The edit link
 * collects the selected names from the SiteGroups control, joins them with commas into
 * SelectedSiteGroups and moves to the edit panel. The back link returns to the admin main panel.
 */
namespace SharePointWorkflowServices.Admin
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServicesWebObject;

    /// <summary>
    ///		Summary description for ManageRoles.
    /// </summary>
    public class ManageRoles : UCBase
    {
        #region Controls

        protected SharePointWorkflowServices.UserControls.SiteGroups SiteGroups1;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.LinkButton lnkAddRole;
        protected System.Web.UI.WebControls.LinkButton lnkEditSiteGroups;
        protected System.Web.UI.WebControls.LinkButton lnkBackToAdmin;
        protected System.Web.UI.WebControls.Image imgEditUser;
        /// <summary>
        /// Localized text for the client check that runs before the edit link posts back; filled on
        /// every load.
        /// </summary>
        public string ErrorNoSiteGroupSelected = "";        

        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            ErrorNoSiteGroupSelected = ConfigWFRM.GetString("ErrorNoSiteGroupSelected", ci);

        }

        #region OnPreRender
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // Runs on every render, so the stored data is read again after permissions are changed
            // on the edit panel.
            GetSiteGroupPermissions();

            this.lnkEditSiteGroups.Attributes.Add("onclick", "return CheckGroupsSelected();");
        }
        #endregion

        #region GetSiteGroupPermissions
        private void GetSiteGroupPermissions()
        {
            try
            {
                this.ucCWFData.myState["SiteGroupPermissions"] = SecurityHelper.GetRolesAndPermissions(spWeb.ID.ToString());
            }
            catch (System.Exception x)
            {
                // A lookup failure is written into the response instead of being thrown, and the
                // page still renders.
                Response.Write("Error: " + x.Message);
            }            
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
            this.lnkEditSiteGroups.Click += new System.EventHandler(this.lnkEditPermissions_Click);
            this.lnkBackToAdmin.Click += new System.EventHandler(this.lnkBackToAdmin_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region Button Events
        private void lnkEditPermissions_Click(object sender, System.EventArgs e)
        {
            string siteGroups = "";
            ListItemCollection groups = SiteGroups1.SiteGroupsList();
            foreach(ListItem i in groups)
            {
                // Only the display text is collected. For selected "Readers" and "Designers", the
                // result is "Readers,Designers" once the trailing comma is cut.
                if(i.Selected)
                    siteGroups += i.Text + ",";
            }
            
            // With nothing selected, no state is written and the user stays on this panel.
            if(siteGroups.Length > 0)
            {
                siteGroups = siteGroups.Substring(0, siteGroups.Length - 1);
                ucCWFData.myState["SelectedSiteGroups"] = siteGroups;
                ucCWFData.ucPage = "pnlEditRoles";
                MoveNextPage();		
            }
        }

        private void lnkBackToAdmin_Click(object sender, System.EventArgs e)
        {
            ucCWFData.ucPage = "pnlAdminMain";
            MoveNextPage();		
        }
        
        #endregion
    }
}
