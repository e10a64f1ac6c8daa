/*
 * Hosts a set of Panel children, each wrapping one step control, and shows one panel at a time.
 * Page_Load gives the UCBase inside each direct Panel child the workflow action list and
 * subscribes to its MoveNext, SaveState and InitPageTitle events. A MoveNext from any step calls
 * SetActivePanel, which hides every panel, shows the named one and raises PanelHasChanged.
 * SaveState and InitPageTitle go to UCBase helpers, and errors from Error1 are raised again as
 * ErrorInSWS.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using SourceCode.SharePointWorkflowServicesWebObject;

using SharePointWorkflowServices.Pages;
using Microsoft.SharePoint.Utilities;

namespace SharePointWorkflowServices
{
	/// <summary>
	///		Summary description for Panels.
	/// </summary>
	public class Panels : UCBase
	{
		/// <summary>
		/// False while pnlWorkflowMain or pnlUploadWorkflow is the visible panel and true for any
		/// other; SetActivePanel recomputes it on each switch.
		/// </summary>
		public bool ShowNavigation = false;

		protected System.Web.UI.WebControls.Panel pnlWorkflowMain;
		protected System.Web.UI.WebControls.Panel pnlApproved;
		protected System.Web.UI.WebControls.Panel pnlAddAction;
		protected System.Web.UI.WebControls.Panel pnlEditAction;
        protected System.Web.UI.WebControls.Panel pnlCopyDocument;
	    protected System.Web.UI.WebControls.Panel pnlDeleteSourceDocument;
		protected System.Web.UI.WebControls.Panel pnlUploadWorkflow;
		protected System.Web.UI.WebControls.Panel pnlEscalations;
		protected System.Web.UI.WebControls.Panel pnlConfirmUsers;
		protected System.Web.UI.WebControls.Panel pnlAddUsers;
		protected System.Web.UI.WebControls.Panel pnlEditUsers;
		protected System.Web.UI.WebControls.Panel pnlDeclined;
		protected System.Web.UI.WebControls.Panel pnlWorkflowSettings;
		protected System.Web.UI.WebControls.Panel pnlStageSettings;
		protected System.Web.UI.WebControls.Panel pnlStagesList;
		protected System.Web.UI.WebControls.Panel pnlErrorPage;
		protected Error Error1;
		protected System.Web.UI.WebControls.Panel pnlSendEmail;

		#region Events
		public delegate void PanelChanged(string panel);
		/// <summary>
		/// SetActivePanel raises this event directly, so a handler must be attached before any
		/// switch; with none, the call throws and is rewrapped as an "Error switching panels"
		/// exception.
		/// </summary>
		public event PanelChanged PanelHasChanged;

		public delegate void SWSError(string ErrorMsg);
		/// <summary>
		/// Error1_ErrorInSWS invokes this event directly, so it needs a handler before Error1
		/// reports an error.
		/// </summary>
		public event SWSError ErrorInSWS;
		#endregion

		#region Page Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			foreach(System.Web.UI.Control c in this.Controls)
			{
				// Compares the exact type name, so subclasses of Panel are skipped, and only
				// direct children are searched, not nested controls.
				if(c.GetType().FullName == "System.Web.UI.WebControls.Panel")
				{
					System.Web.UI.WebControls.Panel p = (System.Web.UI.WebControls.Panel)c;
					// Takes the step control at index 1 of each panel's Controls and casts it to
					// UCBase; a panel with fewer than two children, or with something other than a
					// UCBase there, throws here.
					UCBase ucPage = (UCBase)p.Controls[1];	
                    // Every step receives the same localized action list built from ConfigWFRM and
                    // ci.
                    ucPage.Actions = Common.GetWorkflowActions(ConfigWFRM, ci);
					ucPage.MoveNext += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerMoveNext(ucPage_MoveNext);
					ucPage.SaveState += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerSaveState(ucPage_SaveState);
					ucPage.InitPageTitle += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerInitPageTitle(ucPage_InitPageTitle);
				}
			}
			Error1.ErrorInSWS += new Error.SWSError(Error1_ErrorInSWS);
		}
		#endregion

		#region Event Handlers
		private void ucPage_SaveState(CWFData data)
		{
			// Stores the step's data as ucCWFData before SaveTheState runs, so the save uses this
			// latest state.
			ucCWFData = data;
			SaveTheState();
		}
		/// <summary>
		/// move to the next panel
		/// </summary>
		/// <param name="Panel"></param>
		private void ucPage_MoveNext(String Panel)
		{
			// Names are compared after ToLower, so "pnlWorkflowMain" and "PNLWORKFLOWMAIN" both
			// hide navigation; SetActivePanel then sets the same flag again from panel visibility.
			if(Panel.ToLower() == "pnlworkflowmain" || Panel.ToLower() == "pnluploadworkflow")
			{
				ShowNavigation = false;
			}
			else
			{
				ShowNavigation = true;
			}
			SetActivePanel(Panel);
		}

		private void ucPage_InitPageTitle(string PageTitle)
		{
			InitThePageTitle(PageTitle);
		}

		/// <summary>
		/// Deal with an Error
		/// </summary>
		/// <param name="ErrorMsg"></param>
		private void Error1_ErrorInSWS(string ErrorMsg)
		{
			ErrorInSWS(ErrorMsg);
		}
		#endregion Event Handlers

		#region Methods
		/// <summary>
		/// Hides all panels and shows the requested one.
		/// </summary>
		public void SetActivePanel(String panel)
		{
			try
			{
				// Hides every direct Panel child first, so among the panels only the requested one
				// ends up visible.
				foreach(System.Web.UI.Control c in this.Controls)
				{
					if(c.GetType().FullName == "System.Web.UI.WebControls.Panel")
					{
						c.Visible = false;
					}
				}
				// The name must be a control ID in this control's naming container, such as
				// "pnlStagesList"; an unknown ID throws.
				System.Web.UI.Control _panel = this.FindControl(panel);
				if(_panel != null)
				{
					_panel.Visible = true;
					PanelHasChanged(panel);
				}
				else
				{
					throw new Exception("Panel '" + panel + "' not found!!");
				}
			}
			catch (Exception ex)
			{
				// Every failure, including one thrown by a PanelHasChanged handler, is rewrapped
				// with the full inner exception text in the message.
				throw new Exception("Error switching panels: \n" + ex.ToString());
			}
			// Reached only after a successful switch; switching to pnlAddUsers, for example,
			// leaves both checked panels hidden, so ShowNavigation becomes true.
			if(pnlWorkflowMain.Visible || pnlUploadWorkflow.Visible)
			{
				ShowNavigation = false;
			}
			else
			{
				ShowNavigation = true;
			}
		}
		#endregion Methods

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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion       
	}
}
