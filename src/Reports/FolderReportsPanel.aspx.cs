/*
 * Hosts the report panels and hands the shared SharePoint context and workflow state down to the
 * report control inside each one. It then shows one panel at a time. Page_Load wires each child's
 * MoveNext, SaveState and InitPageTitle events to handlers here. When a child asks to move on, the
 * request ends up in SetActivePanel with the target panel's ID.
 */
using System;
using System.ComponentModel;
using System.Xml.XPath;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SharePointWorkflowServices;
using SourceCode.SharePoint;
using Microsoft.SharePoint;
using K2SPUtilities;
using SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Reports
{
	/// <summary>
	/// Summary description for FolderReportsPanel.
	/// </summary>

	public class FolderReportsPanel : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected System.Web.UI.WebControls.Panel pnlFolderProcessOverview;
		protected System.Web.UI.WebControls.Panel pnlFolderProcessInstances;
		protected System.Web.UI.WebControls.Panel pnlUsersForStage;
		protected System.Web.UI.WebControls.Panel pnlStagesOverview;
		protected System.Web.UI.WebControls.Panel pnlErrorPage;
		protected System.Web.UI.WebControls.Panel pnlActionsOverview;
		protected System.Web.UI.WebControls.Panel pnlAttachedDocuments;

		private void Page_Load(object sender, System.EventArgs e)
		{

			foreach(System.Web.UI.Control cPanel in this.Controls)
			{
				
				// Matches the exact type name, so a control derived from Panel is neither wired
				// here nor hidden in SetActivePanel.
				if(cPanel.GetType().FullName == "System.Web.UI.WebControls.Panel")
				{
					Panel myPanel = (Panel)cPanel;
					// Takes the panel's second child to be the report control; any other layout
					// makes the index or the cast fail.
					ReportUCBase _currentUc = (ReportUCBase)myPanel.Controls[1];

					_currentUc.spServer = this.spServer;
					_currentUc.spWeb = this.spWeb;
					_currentUc.spList = this.spList;
					_currentUc.spFolder = this.spFolder;
					_currentUc.ConfigWFRM = this.ConfigWFRM;
					_currentUc.ucCWFData = this.ucCWFData;
					_currentUc.permissionsList = this.permissionsList;
					_currentUc.AttachedFiles = this.AttachedFiles;


					_currentUc.MoveNext += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerMoveNext(ucPage_MoveNext);
					_currentUc.SaveState += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerSaveState(ucPage_SaveState);
					_currentUc.InitPageTitle += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerInitPageTitle(ucPage_InitPageTitle);
				}
			}
		
		}

		private void ucPage_SaveState(CWFData data)
		{
			// Adopts the child's state object as this control's own before persisting it.
			ucCWFData = data;
			SaveTheState();
		}
		private void ucPage_MoveNext (string Panel)
		{
			SetActivePanel(Panel);
		}
		private void ucPage_InitPageTitle (string PageTitle)
		{
			InitThePageTitle(PageTitle);
		}

		public void SetActivePanel (string panel)
		{
			try
			{
				// Hides every direct Panel child first, so at most one is visible afterwards.
				foreach(System.Web.UI.Control cPanel in this.Controls)
				{
					if(cPanel.GetType().FullName == "System.Web.UI.WebControls.Panel")
						cPanel.Visible = false;
				}

				// An ID with no matching control throws. The catch below wraps that, and any other
				// failure, in a new exception whose message carries the original text.
				System.Web.UI.Control cActivePanel =  this.FindControl(panel);
				if(cActivePanel != null)
					cActivePanel.Visible = true;
				else
					throw new Exception("Panel '" + panel + "' not found!!");
			}
			catch (Exception exc)
			{
				throw new Exception("Error switching panels: \n" + exc.ToString());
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
