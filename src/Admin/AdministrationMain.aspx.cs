/*
 * Shows the admin landing screen with two links. Each click writes the target panel's ID into
 * ucCWFData.ucPage and calls MoveNextPage, which leaves the actual switch to the hosting control.
 */
namespace SharePointWorkflowServices.Admin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServicesWebObject;
    /// <summary>
    ///		Summary description for Administration.
    /// </summary>
    public class AdministrationMain : UCBase
    {
        protected System.Web.UI.WebControls.Label lblAdministration;
        protected System.Web.UI.WebControls.Label lblAdministrationDescription;
        protected System.Web.UI.WebControls.LinkButton lnkConfigureSettings;
        protected System.Web.UI.WebControls.LinkButton lnkManageRoles;

        #region OnPreRender
        /// <summary>
        /// Only delegates to the base class; this screen adds nothing at render time.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

        }
        #endregion

        #region Page_Load
        private void Page_Load(object sender, System.EventArgs e)
        {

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
            this.lnkManageRoles.Click += new System.EventHandler(this.lnkManageRoles_Click);
            this.lnkConfigureSettings.Click += new System.EventHandler(this.lnkConfigureSettings_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region lnkManageRoles_Click
        private void lnkManageRoles_Click(object sender, System.EventArgs e)
        {
            // The string is a panel ID as declared in AdminPanels, where panels are looked up by
            // ID. It must match exactly.
            ucCWFData.ucPage = "pnlManageRoles";
            MoveNextPage();		
        }
        #endregion 

        #region lnkConfigureSettings_Click
        private void lnkConfigureSettings_Click(object sender, System.EventArgs e)
        {
            // Same pattern for the settings screen, naming the configuration panel instead.
            ucCWFData.ucPage = "pnlConfigureSettings";
            MoveNextPage();		
        }
        #endregion

    }
}
