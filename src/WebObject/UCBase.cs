using System;
using System.Globalization;
using System.Resources;
using Microsoft.SharePoint;
using SourceCode.SharePoint.HelperClasses;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Action = SourceCode.SharePointWorkflowServices2005.ConfigObject.Action;

namespace SourceCode.SharePointWorkflowServicesWebObject
{
	/// <summary>
	/// Base of the panels and panel containers. The request's SharePoint objects, state, permissions and files
	/// are those of the hosting PageBase unless a container hands in its own; navigation, state and page title
	/// bubble up through the MoveNext, SaveState and InitPageTitle events.
	/// </summary>
	public class UCBase : System.Web.UI.UserControl
	{
		#region NavButton

		/// <summary>
		/// The buttons NavButtons raises.
		/// </summary>
		public enum NavButton
		{
			Next,
			Back,
			Cancel,
			Delete,
			Publish
		}

		#endregion

		#region Events

		public delegate void EventHandlerMoveNext(string Panel);
		public delegate void EventHandlerSaveState(CWFData data);
		public delegate void EventHandlerInitPageTitle(string PageTitle);

		public event EventHandlerMoveNext MoveNext;
		public event EventHandlerSaveState SaveState;
		public event EventHandlerInitPageTitle InitPageTitle;

		#endregion

		#region Fields

		/// <summary>
		/// The document events and the workflow types offered by WorkflowSettings (also their resource keys,
		/// without "-" and spaces; a type's description key adds "Description"). Type 1 is submit only ("Manual").
		/// </summary>
		public static readonly string[] EventType = new string[] { "Insert", "Update", "Delete", "Check-In", "Check-Out", "Un-Check-Out" };
		public static readonly string[] WorkFlowType = new string[] { "LabelEventType0", "LabelEventType1" };

		/// <summary>
		/// The culture is captured when the control is constructed, not when a string is looked up.
		/// </summary>
		public ResourceManager ConfigWFRM = Common.Resources;
		public CultureInfo ci = CultureInfo.CurrentUICulture;
		public ActionsCollection Actions;

		private CWFData _ucCWFData;
		private SPSite _spServer;
		private SPWeb _spWeb;
		private SPList _spList;
		private SPFolder _spFolder;
		private Array _permissionsList;
		private FileCollection _attachedFiles;
		private File _selectedFile;
		/// <summary>
		/// Set by InitThePageTitle, so OnPreRender asks for the default title only when no title
		/// was requested.
		/// </summary>
		private bool titleRaised = false;

		#endregion

		#region Properties

		private PageBase HostPage
		{
			get { return Page as PageBase; }
		}

		public CWFData ucCWFData
		{
			// A value that was set explicitly wins. Otherwise the PageBase host's value is used.
			// Without a PageBase host, the field, possibly null, is returned. Setting null reverts
			// to the host's value. The properties below follow the same rule.
			get { return _ucCWFData != null || HostPage == null ? _ucCWFData : HostPage.wpCWFData; }
			set { _ucCWFData = value; }
		}

		public SPSite spServer
		{
			get { return _spServer != null || HostPage == null ? _spServer : HostPage.spServer; }
			set { _spServer = value; }
		}

		public SPWeb spWeb
		{
			get { return _spWeb != null || HostPage == null ? _spWeb : HostPage.spWeb; }
			set { _spWeb = value; }
		}

		public SPList spList
		{
			get { return _spList != null || HostPage == null ? _spList : HostPage.spList; }
			set { _spList = value; }
		}

		public SPFolder spFolder
		{
			get { return _spFolder != null || HostPage == null ? _spFolder : HostPage.spFolder; }
			set { _spFolder = value; }
		}

		public Array permissionsList
		{
			get { return _permissionsList != null || HostPage == null ? _permissionsList : HostPage.PermissionList; }
			set { _permissionsList = value; }
		}

		public FileCollection AttachedFiles
		{
			get { return _attachedFiles != null || HostPage == null ? _attachedFiles : HostPage.AttachedFiles; }
			set { _attachedFiles = value; }
		}

		public File SelectedFile
		{
			get { return _selectedFile != null || HostPage == null ? _selectedFile : HostPage.SelectedFile; }
			set { _selectedFile = value; }
		}

		#endregion

		#region Navigation

		/// <summary>
		/// Asks the container to show the panel named in ucCWFData.ucPage.
		/// </summary>
		public void MoveNextPage()
		{
			// With no subscriber, the call does nothing.
			if (MoveNext != null)
			{
				MoveNext(ucCWFData.ucPage);
			}
		}

		/// <summary>
		/// Hands the state up to the container and so to the page.
		/// </summary>
		public void SaveTheState()
		{
			if (SaveState != null)
			{
				SaveState(ucCWFData);
			}
		}

		/// <summary>
		/// Asks the page to show the title with this resource key.
		/// </summary>
		public void InitThePageTitle(string pageTitleResourceId)
		{
			// The flag is set even when nobody listens, which still suppresses the default title.
			titleRaised = true;
			if (InitPageTitle != null)
			{
				InitPageTitle(pageTitleResourceId);
			}
		}

		/// <summary>
		/// A shown panel that set no title of its own asks for "lbl" + its id without the number + "_PageTitle".
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!titleRaised && Parent is System.Web.UI.WebControls.Panel && ID != null)
			{
				// Only the last character is dropped, so "Settings1" gives "lblSettings_PageTitle"
				// and "Stage12" gives "lblStage1_PageTitle".
				InitThePageTitle("lbl" + ID.Substring(0, ID.Length - 1) + "_PageTitle");
			}
		}

		public string GetReturnURL()
		{
			return PageBase.ReturnURL(spWeb, spList, spFolder);
		}

		public string GetSubFoldersOnly()
		{
			return PageBase.SubFoldersOnly(spList, spFolder);
		}

		#endregion

		#region Actions

		/// <summary>
		/// Stores the note and settings XML on the action being edited (ucCWFData.currentAction), or adds a new
		/// action made from the workflow action named actionBase to the approval or declined actions
		/// (myState["ActionType"]).
		/// </summary>
		public void AddOrUpdateAction(string actionBase, string userNote, string actionXml)
		{
			// When an action is already being edited, only its note and XML change. Its name and
			// type are kept.
			Action action = ucCWFData.currentAction;
			if (action == null)
			{
				action = new Action();
				// Actions must be non-null. The first match wins. Without a match, the new action
				// keeps its default values and is still added.
				foreach (Action workflowAction in Actions)
				{
					if (workflowAction.ActionBase == actionBase)
					{
						action.Name = workflowAction.Name;
						action.Description = workflowAction.Description;
						action.Panel = workflowAction.Panel;
						action.IPCProcess = workflowAction.IPCProcess;
						action.AllowMultiple = workflowAction.AllowMultiple;
						action.ActionBase = workflowAction.ActionBase;
						break;
					}
				}
				// Any other value of ActionType, including a missing one, makes the action an
				// approval.
				if (ucCWFData.myState["ActionType"] == ActionTypes.Declined.ToString())
				{
					action.Type = ActionType.Declined;
					ucCWFData.WFConfig.DeclinedActions.Add(action);
				}
				else
				{
					action.Type = ActionType.Approval;
					ucCWFData.WFConfig.ApprovalActions.Add(action);
				}
				// Setting currentAction makes a repeated call update this action instead of adding
				// a duplicate.
				ucCWFData.currentAction = action;
			}
			action.UserNote = userNote;
			action.SerializedXML = actionXml;
		}

		#endregion
	}

	/// <summary>
	/// Base of the report panels: the processes of the report and the hand-over to another page.
	/// </summary>
	public class ReportUCBase : UCBase
	{
		public ProcessCollection Processes;

		/// <summary>
		/// Puts the state and the folder into Context.Items for the page reached by Server.Transfer.
		/// </summary>
		public void AddContextItems(CWFData data)
		{
			Context.Items["wpCWFData"] = data;
			// spFolder must be non-null here.
			Context.Items["FolderURL"] = spFolder.Url;
		}
	}
}
