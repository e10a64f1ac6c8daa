/*
 * Hosts the admin screens as panels and shows one at a time. On each load it finds every direct
 * child Panel, takes the UCBase control placed second in it, and subscribes to that control's
 * three events. A move request switches the visible panel through SetActivePanel. A save request
 * stores the passed CWFData and saves it, and a title request sets the page title. The screens
 * therefore navigate by naming a panel ID rather than by touching one another.
 */
namespace SharePointWorkflowServices.Admin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServicesWebObject;
    /// <summary>
    ///		Summary description for AdminPanels.
    /// </summary>
    public class AdminPanels : UCBase
    {
        protected System.Web.UI.WebControls.Panel pnlAdminMain;
        protected System.Web.UI.WebControls.Panel pnlEditRoles;
        protected System.Web.UI.WebControls.Panel pnlConfigureSettings;
        protected System.Web.UI.WebControls.Panel pnlErrorPage;
        protected System.Web.UI.WebControls.Panel pnlManageRoles;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Move Through Panels
            foreach (System.Web.UI.Control objControl in this.Controls)
            {
                // The test compares the exact full type name, so only plain Panel controls match
                // and a class derived from Panel is skipped.
                if (objControl.GetType().FullName == "System.Web.UI.WebControls.Panel")
                {
                    Panel pnlPage = (System.Web.UI.WebControls.Panel)objControl;
                    
                    UCBase uc_page;

                    // Index 1 is the panel's second child. The cast throws if that child is not a
                    // UCBase, so each top-level panel must hold its screen control in that
                    // position.
                    uc_page = (UCBase)pnlPage.Controls[1];

                    // Handlers are added on every load because delegates are not kept between
                    // requests.
                    uc_page.MoveNext +=new UCBase.EventHandlerMoveNext(ucPage_MoveNext);
                    uc_page.SaveState +=new UCBase.EventHandlerSaveState(ucPage_SaveState);
                    uc_page.InitPageTitle +=new UCBase.EventHandlerInitPageTitle(ucPage_InitPageTitle);

                }
            }

        }

        #region ucPage_SaveState
        private void ucPage_SaveState(CWFData data)
        {

            // The data passed by the child replaces the shared ucCWFData before SaveTheState runs.
            ucCWFData = data;
            SaveTheState();

        }
        #endregion

        #region ucPage_MoveNext
        private void ucPage_MoveNext(string Panel)
        {

            SetActivePanel(Panel);


        }
        #endregion

        #region ucPage_InitPageTitle
        private void ucPage_InitPageTitle(string PageTitle)
        {

            InitThePageTitle(PageTitle);
        }
        #endregion

        #region SetActivePanel
        public void SetActivePanel(string panel)
        {
            try
            {
                foreach (System.Web.UI.Control objControl in this.Controls)
                {
                    if (objControl.GetType().FullName == "System.Web.UI.WebControls.Panel")
                    {
                        // Every panel is hidden first so that only the requested one ends up
                        // visible. For "pnlEditRoles", all panels go hidden and then just that one
                        // is shown.
                        objControl.Visible = false;
                    }
                }
                System.Web.UI.Control objPanel = this.FindControl(panel);
                if (objPanel != null)
                {
                    objPanel.Visible = true;
                }
                else
                {				
                    // An unknown ID ends up here. The catch below wraps this exception, so the
                    // caller sees "Error switching panels" followed by the inner exception's full
                    // text.
                    throw(new Exception("Panel '" + panel + "' not found!!"));
                }
            }
            catch(Exception x)
            {
                throw(new Exception("Error switching panels: \n" + x.ToString()));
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
