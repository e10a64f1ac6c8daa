using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Host control for the report panels. On each load it hands its shared state to the report
	/// control inside every panel, and it switches which panel is visible.
	/// </summary>
	public class FileReportsPanel : ReportUCBase
	{
		protected Panel pnlFileProcessOverview;
		protected Panel pnlFolderProcessOverview;
		protected Panel pnlUsersForStage;
		protected Panel pnlErrorPage;
		protected Panel pnlStagesOverview;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			foreach (System.Web.UI.Control ctrl in Controls)
			{
				// This is an exact type-name match, so only plain Panel instances count as report
				// pages. Subclasses of Panel and other controls are skipped.
				if(ctrl.GetType().FullName == "System.Web.UI.WebControls.Panel")
				{
					// Pass data to uc's
					Panel panel = (Panel)ctrl;
					// The report control must sit at index 1 of each panel. If anything else is
					// there, the cast throws.
					ReportUCBase ucPage = (ReportUCBase)panel.Controls[1];
					
					// Load runs on this control before its children. The children therefore
					// already have these values when their own Page_Load runs.
					ucPage.spServer = spServer;
					ucPage.spWeb = spWeb;
					ucPage.spList = spList;
					ucPage.spFolder = spFolder;
					ucPage.ConfigWFRM = ConfigWFRM;
					ucPage.ci = ci;
					ucPage.ucCWFData = ucCWFData;
					ucPage.permissionsList = permissionsList;
					ucPage.AttachedFiles = AttachedFiles;
					ucPage.Processes = Processes;

					// Create event trap on 'moveNext' so that we can 
					// determine which 'page' the uc wants to go to next
					ucPage.MoveNext+=new ReportUCBase.EventHandlerMoveNext(ucPage_MoveNext);
					// Event subscriptions do not survive a postback, so the handlers are attached
					// again on every request.
					ucPage.SaveState+=new ReportUCBase.EventHandlerSaveState(ucPage_SaveState);
					ucPage.InitPageTitle+=new ReportUCBase.EventHandlerInitPageTitle(ucPage_InitPageTitle);
				}
			}
		}

		// Update CWFData
		private void ucPage_SaveState(CWFData data)
		{
			// Update CWFData
			ucCWFData = data;

			// Save state
			SaveTheState();
		}


		// If next page is set, move to that page
		private void ucPage_MoveNext(string Panel)
		{
			this.setActivePanel(Panel);
		}

		private void ucPage_InitPageTitle(string PageTitle)
		{
			this.InitThePageTitle(PageTitle);
		}

		/// <summary>
		/// Hides every Panel, then shows the one whose ID is given. The ID must be findable from
		/// this control's naming container.
		/// </summary>
		public void setActivePanel(string panel)
		{
			try
			{
				foreach (System.Web.UI.Control ctrl in Controls)
				{
					if(ctrl.GetType().FullName == "System.Web.UI.WebControls.Panel")
					{
						ctrl.Visible = false;
					}
				}
			
				System.Web.UI.Control ctrl1 = FindControl(panel);

				if(ctrl1 != null)
				{
					ctrl1.Visible = true;
				}
				else
				{
					throw new Exception("Panel '" + panel + "' not found!!");
				}
			}
			catch(Exception ex)
			{
				// Any failure, including an unknown panel ID, is rethrown with the inner
				// exception's full text in the message.
				throw new Exception("Error switching panels: \n" + ex.ToString());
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
