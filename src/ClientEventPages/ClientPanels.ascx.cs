/*
 * Runs the client event steps as a set of panels, each holding one step control, and shows one
 * panel at a time. Page_Load attaches handlers to the step controls' events. PassObjects gives
 * every step the shared ucCWFData and AttachedFiles and subscribes to its navigation and state
 * events. Action and forward confirmations run UpdateProcess, which opens the worklist item named
 * by the SN query value, updates the locked process-flow object and finishes the item; failures go
 * to pnlErrorPage. File changes from the steps are merged or replaced here, passed to the steps
 * again and raised through SaveFiles.
 */
namespace SharePointWorkflowServices.ClientEventPages
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePoint;
	using SourceCode.SharePoint.HelperClasses;
	using K2=SourceCode.ProcessFlow2005.Runtime;
	using System.Threading;
	using SourceCode.SharePointWorkflowServices2005.ConfigObject;
	
	/// <summary>
	///		Summary description for ClientPanels.
	/// </summary>
	public class ClientPanels : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected System.Web.UI.WebControls.Panel pnlActionItem;
		protected System.Web.UI.WebControls.Panel pnlForwardItem;
		protected System.Web.UI.WebControls.Panel pnlGeneral;
		protected System.Web.UI.WebControls.Panel pnlSubmitItem;
		protected ForwardItem ForwardItem1;
		protected System.Web.UI.WebControls.Panel pnlConfirmForwarding;
		protected ConfirmForwarding ConfirmForwarding1;
		protected ActionItem ActionItem1;
		protected SubmitItem SubmitItem1;
		protected AddDocument AddDocument1;
		protected General General1;
		protected SharePointWorkflowServices.Pages.Error Error1;
		protected System.Web.UI.WebControls.Panel pnlErrorPage;
		protected System.Web.UI.WebControls.Panel pnlAddDocument;
		
		#region Member Variables

		/// <summary>
		/// SetActivePanel copies this into myState["ErrorMsg"] whenever it is non-empty.
		/// </summary>
		internal string ErrorMsg = "";
		SavedFiles eSavedFiles;
		SWSError eSWSError;
		/// <summary>
		/// UpdateProcess sets this to null and then opens a new connection. CheckItemRedirected
		/// reads its User, so it must be open before that call.
		/// </summary>
		SourceCode.K2ROM.Connection k2Cnn = new SourceCode.K2ROM.Connection();
		/// <summary>
		/// ConfirmForwarding1_OkButtonClicked sets this before UpdateProcess("Forward") runs, and
		/// UpdateProcess reads it to build the forward target and its data fields.
		/// </summary>
		DestObject forwardDO;
		protected System.String Comments;

		public delegate void PanelChanged ( string panel );
		/// <summary>
		/// The explicit accessors store handlers in eSavedFiles. The file handlers below invoke
		/// that field directly with the current AttachedFiles.
		/// </summary>
		public event SavedFiles SaveFiles
		{
			add
			{
				this.eSavedFiles += value;
			}
			remove
			{
				this.eSavedFiles -= value;
			}
		}
		public delegate void SavedFiles ( FileCollection Files );
		public event SWSError ErrorInSWS
		{
			add
			{
				this.eSWSError += value;
			}
			remove
			{
				this.eSWSError -= value;
			}
		}
		public delegate void SWSError( string ErrorMsg );

		#endregion

		#region Event Handlers

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Handlers are attached again on every load because delegate subscriptions do not
			// survive a postback. PassObjects then connects each step's navigation events.
			this.ConfirmForwarding1.OkButtonClicked += new SharePointWorkflowServices.ClientEventPages.ConfirmForwarding.EventHandlerOkButtonClicked(this.ConfirmForwarding1_OkButtonClicked);
			this.ActionItem1.OkButtonClicked += new SharePointWorkflowServices.ClientEventPages.ActionItem.EventHandlerStatusButtonClicked(ActionItem1_OkButtonClicked);
			this.AddDocument1.SaveFiles += new AddDocument.SaveAttachedFiles(this.AddDocument1_SaveFiles);
			this.SubmitItem1.SaveFiles += new SubmitItem.SaveAttachedFiles(SubmitItem1_SaveFiles);
			this.General1.SaveFiles += new General.SaveAttachedFiles(this.General1_SaveFiles);
			this.Error1.ErrorInSWS += new SharePointWorkflowServices.Pages.Error.SWSError(this.Error1_ErrorInSWS);
			this.PassObjects(this);
			
		}

		/// <summary>
		/// Walks only the direct children of ctrl, and the type name must equal Panel exactly, so
		/// subclasses of Panel are skipped. Each panel's child at index 1 is cast to UCBase, and a
		/// panel with anything else there throws InvalidCastException.
		/// </summary>
		internal void PassObjects(System.Web.UI.Control ctrl)
		{
			foreach(System.Web.UI.Control c in ctrl.Controls)
			{
				if(c.GetType().FullName=="System.Web.UI.WebControls.Panel")
				{
					System.Web.UI.WebControls.Panel p =(System.Web.UI.WebControls.Panel)c;
					SourceCode.SharePointWorkflowServicesWebObject.UCBase ucPage = (SourceCode.SharePointWorkflowServicesWebObject.UCBase)p.Controls[1];
					ucPage.ucCWFData = this.ucCWFData;
					ucPage.AttachedFiles = this.AttachedFiles;
					// Removing the handlers before adding them keeps a single subscription per
					// step, even though this runs on Page_Load and again after every file save.
					ucPage.MoveNext -= new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerMoveNext(this.ucPage_MoveNext);
					ucPage.SaveState -= new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerSaveState(ucPage_SaveState);
					ucPage.InitPageTitle -= new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerInitPageTitle(ucPage_InitPageTitle);
					ucPage.MoveNext += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerMoveNext(this.ucPage_MoveNext);
					ucPage.SaveState += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerSaveState(ucPage_SaveState);
					ucPage.InitPageTitle += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerInitPageTitle(ucPage_InitPageTitle);
				}
			}
		}
		
		private void ucPage_SaveState(SourceCode.SharePointWorkflowServicesWebObject.CWFData data)
		{
			this.ucCWFData = data;
			this.SaveTheState();
		}

		private void ucPage_MoveNext(string Panel)
		{
			SetActivePanel(Panel);
		}

		private void ucPage_InitPageTitle(string PageTitle)
		{
		}
		
		/// <summary>
		/// Hides every direct-child Panel, shows the one whose ID matches panel, then prepares its
		/// step. For example, SetActivePanel("pnlAddDocument") hides all panels, shows
		/// pnlAddDocument and calls AddDocument1.SetupControls. An unknown ID throws, and the catch
		/// below wraps that exception again, so the final message carries both prefixes.
		/// </summary>
		public void SetActivePanel(string panel)
		{
			try
			{
				if(this.ErrorMsg.Length>0)
				{
					this.ucCWFData.myState["ErrorMsg"] = this.ErrorMsg;
				}
			
				// hide all panels on the page
				
				foreach(System.Web.UI.Control c in this.Controls)
				{
					if(c.GetType().FullName=="System.Web.UI.WebControls.Panel")
					{
						c.Visible = false;
					}
				}
				
				// now show the one we want
				{
					System.Web.UI.Control c = this.FindControl(panel);
					if(c!=null)
					{
						c.Visible = true;
						SetFilesToRetrieve(panel);
					}
					else
					{
						throw new Exception("Panel '"+ panel +"' not found!!");
					}
				}				
			}
			catch(Exception e)
			{
				throw new Exception("Error switching panels: \n"+ e.ToString());
			}
		}

		/// <summary>
		/// Only the submit and add-document steps have their controls set up when shown; any other
		/// panel ID falls through.
		/// </summary>
		private void SetFilesToRetrieve(string panel)
		{
			switch(panel)
			{
				case "pnlSubmitItem":
					SubmitItem1.SetupControls();
					break;
				case "pnlAddDocument":
					AddDocument1.SetupControls();
					break;
			}
		}

		#endregion
		#region Methods

		// This function will update the process and pass the data
		private void UpdateProcess(string action)
		{

			k2Cnn = null; // reset it to force a new login.
			SourceCode.ProcessFlow2005.WebService.DBServices db = new SourceCode.ProcessFlow2005.WebService.DBServices();
			// The SN value names the worklist item. A missing or empty SN throws before any
			// connection is opened, and that exception is not rewrapped.
			string sn = Request.QueryString["SN"];
			string lockID = "";
		
			db.Url = Common.GetDBServicesURL;
			db.Credentials = System.Net.CredentialCache.DefaultCredentials;

			if(sn==null || sn=="")
			{
				throw new Exception("No serial number");
			}

			try
			{
				k2Cnn = new SourceCode.K2ROM.Connection();
				k2Cnn.Open(Common.GetK2Server);
				
				// The process instance behind the item supplies the configuration XML and the
				// MainProcessId used for the lock and the process-flow object.
				SourceCode.K2ROM.WorklistItem wi  = k2Cnn.OpenWorklistItem(sn,"ASP");
				ucCWFData.WFConfig = SourceCode.SharePointWorkflowServices2005.ConfigObject.Config.createObject(wi.ProcessInstance.XmlFields["Configuration"].Value);

				// The lock is taken before the process-flow object is read. Its ID is kept so the
				// finally block can release it; an empty ID means no unlock is attempted.
				lockID = ClientEventHelper.LockProcessFlowObject((int)wi.ProcessInstance.DataFields["MainProcessId"].Value);
				ucCWFData.PF = SourceCode.ProcessFlow2005.Runtime.ProcessFlow.CreateObject(db.GetProcessFlowObject(((int)wi.ProcessInstance.DataFields["MainProcessId"].Value)));
				SourceCode.ProcessFlow2005.Runtime.Target target =ucCWFData.PF.FindTarget((string)wi.ProcessInstance.DataFields["Target"].Value);
				SourceCode.ProcessFlow2005.Runtime.Member member = target.FindMember((string)wi.ActivityInstanceDestination.DataFields["Member"].Value);
				// If the connected user is not the assigned member, member and target are swapped
				// for a new redirect pair. The comments, action and status set below then go to
				// that pair.
				this.CheckItemRedirected(ref member, ref target);
				
				System.Threading.Thread.Sleep(1100);
				member.Comments = Comments;
				if(member.ParentTarget!=null)
				{
				     member.ParentTarget.HiddenProperties["Comments"] = Comments;
				}
				target.HiddenProperties["Comments"] = Comments;
				
				// No forwarding
				if(action!="Forward")
				{
					// The action name is parsed into the Actions enum ignoring case, and a name
					// with no matching member throws. Member and target are both marked Success,
					// and the raw action string is written to the Action and LastAction data
					// fields.
					SourceCode.ProcessFlow2005.Runtime.Actions a = (SourceCode.ProcessFlow2005.Runtime.Actions) Enum.Parse(typeof(SourceCode.ProcessFlow2005.Runtime.Actions), action, true);
					member.Action = a;
					target.Action = a;
					member.Status = SourceCode.ProcessFlow2005.Runtime.Statuses.Success;
					target.Status = SourceCode.ProcessFlow2005.Runtime.Statuses.Success;
					wi.ProcessInstance.DataFields["Action"].Value = action;wi.ProcessInstance.DataFields["LastAction"].Value = action;
				}
				else
				{
					// A forward halts the current member and target instead of completing them.
					// The member's comment becomes the localized forwarded-to text plus
					// forwardDO.Name, replacing Comments.
					member.Status = SourceCode.ProcessFlow2005.Runtime.Statuses.Halted;
					target.Status = SourceCode.ProcessFlow2005.Runtime.Statuses.Halted;
					member.Comments = ConfigWFRM.GetString("lblItemForwardedTo",ci) +" " +forwardDO.Name;

					SourceCode.ProcessFlow2005.Runtime.Target forwardTarget =null;
					SourceCode.ProcessFlow2005.Runtime.Member forwardMember = null;

					// ForwardItem builds the new target from forwardDO. Its Guid is stored in
					// ForwardTarget, and IAmRoot is set to false.
					this.ForwardItem(forwardDO, ref forwardTarget, forwardMember);
					member.AddForwarded(forwardTarget);
					wi.ProcessInstance.DataFields["ForwardTarget"].Value = forwardTarget.Guid;
					wi.ActivityInstanceDestination.DataFields["Forward"].Value = true;
					wi.ProcessInstance.DataFields["ForwardFor"].Value = forwardDO.ForwardType;
					wi.ProcessInstance.DataFields["IAmRoot"].Value = false;
				}
	
				// The previous attachment XML is kept in OrigAttachedDocs before AttachedDocuments
				// is overwritten from AttachedFiles.
				wi.ProcessInstance.XmlFields["OrigAttachedDocs"].Value = wi.ProcessInstance.XmlFields["AttachedDocuments"].Value;
				wi.ProcessInstance.XmlFields["AttachedDocuments"].Value = Common.GetAttachedDocumentsXml(AttachedFiles);
				
				// do parallel, or forward items on the main process
				if((wi.ProcessInstance.DataFields["StageType"].Value).ToString() == "Parallel"  ||  action.ToLower()=="forward")
				{
					// For parallel stages or forwards, the same attachment XML is also copied onto
					// the main process instance. This uses a second, anonymous connection that the
					// finally block closes even when the update fails.
					SourceCode.K2ROM.Connection k2CnnAnon = new SourceCode.K2ROM.Connection();
					try
					{
						k2CnnAnon.Open(Common.GetK2Server, "[;];Anonymous=true;");
						SourceCode.K2ROM.ProcessInstance prcInst = k2CnnAnon.OpenProcessInstance(int.Parse((wi.ProcessInstance.DataFields["MainProcessId"].Value).ToString()));
						prcInst.XmlFields["AttachedDocuments"].Value = wi.ProcessInstance.XmlFields["AttachedDocuments"].Value;
						prcInst.Update();
					}
					catch
					{
						throw;
					}
					finally
					{
						k2CnnAnon.Close();
					}
				}
				
				// The item is finished before the process-flow object is written back while the
				// lock is still held.
				wi.Finish();
				db.UpdateProcessFlowObject1(lockID,ucCWFData.PF.GetSerializedXML(),false);
			}
			catch(Exception ex)
			{
				// Only the message and inner exception survive this rewrap. The event handlers
				// below rely on the message text to recognise a missing worklist item.
				throw new Exception(ex.Message, ex.InnerException);
			}
			finally
			{
				if ((lockID != null) && (lockID.Length > 0))
				{
					db.UnlockProcessFlowObject(lockID);
				}
				if(k2Cnn!=null)
				{
					k2Cnn.Close();
				}
			}
			// Reached only after a successful update. The site objects are closed and disposed, a
			// close script is written and the browser is redirected to the return URL.
			this.spWeb.Close();
			this.spWeb.Dispose();

			this.spServer.Close();
			this.spServer.Dispose();

			Response.Write("<script language='javascript'>window.close();</script>");
			Response.Redirect(GetReturnURL());
		}

		/// <summary>
		/// Compares the connected user's resolved ADName with the member's ADName property. On a
		/// mismatch, the original member is marked Redirected and gets a forwarded, waiting user
		/// target holding a member for the current user with the same description. That new pair is
		/// returned through the ref parameters.
		/// </summary>
		private void CheckItemRedirected(ref SourceCode.ProcessFlow2005.Runtime.Member member, ref SourceCode.ProcessFlow2005.Runtime.Target target)
		{
			DestObject myUser = Common.ResolveDestObject(k2Cnn.User.FQN);

			if( myUser.ADName != member.HiddenProperties["ADName"] )
			{
				member.Comments = ConfigWFRM.GetString("lblItemRedirectedTo",ci)+" "+ myUser.Name;
				SourceCode.ProcessFlow2005.Runtime.Target redirectTarget
					= new SourceCode.ProcessFlow2005.Runtime.Target("", "", SourceCode.ProcessFlow2005.Runtime.Types.User, SourceCode.ProcessFlow2005.Runtime.Actions.None, SourceCode.ProcessFlow2005.Runtime.Statuses.Waiting,"",false);
				SourceCode.ProcessFlow2005.Runtime.Member redirectMember
					= new SourceCode.ProcessFlow2005.Runtime.Member(myUser.Name, SourceCode.ProcessFlow2005.Runtime.Statuses.Waiting,SourceCode.ProcessFlow2005.Runtime.Actions.None,"", member.Description);	
	            redirectMember.HiddenProperties["ADName"] = myUser.ADName;
				redirectMember.HiddenProperties["CN"] = myUser.CN;
				redirectMember.HiddenProperties["EmailNotify"] = myUser.emailNotify;
				redirectMember.HiddenProperties["Email"] = myUser.email;

				redirectTarget.AddMember(redirectMember);
				member.AddForwarded(redirectTarget);	
				member.Status = SourceCode.ProcessFlow2005.Runtime.Statuses.Redirected;

				member = redirectMember;
				target = redirectTarget;
			}
		}

		/// <summary>
		/// A Type of "user", in any case, yields an unnamed user target with one member that
		/// carries the name, instruction and contact properties. Any other Type yields a group
		/// target that carries those properties itself. Authorize is stored as lower-case text,
		/// e.g. true becomes "true".
		/// </summary>
		private void ForwardItem(DestObject forwardDO, ref SourceCode.ProcessFlow2005.Runtime.Target fTarget, SourceCode.ProcessFlow2005.Runtime.Member fMember)
		{
			if(forwardDO.Type.ToLower() == "user")
			{
				fTarget = new SourceCode.ProcessFlow2005.Runtime.Target("", "", SourceCode.ProcessFlow2005.Runtime.Types.User, SourceCode.ProcessFlow2005.Runtime.Actions.None, SourceCode.ProcessFlow2005.Runtime.Statuses.Waiting, "", false);
				fMember = new SourceCode.ProcessFlow2005.Runtime.Member(forwardDO.Name, SourceCode.ProcessFlow2005.Runtime.Statuses.Waiting, SourceCode.ProcessFlow2005.Runtime.Actions.None, "", forwardDO.Instruction);
        fTarget.HiddenProperties["ActionOnBehalf"] = forwardDO.Authorize.ToString().ToLower();
				fMember.HiddenProperties["ADName"] = forwardDO.ADName;
				fMember.HiddenProperties["CN"] = forwardDO.CN;
				fMember.HiddenProperties["EmailNotify"] = forwardDO.emailNotify.ToString().ToLower();
				fMember.HiddenProperties["Email"] = forwardDO.email;
				fTarget.AddMember(fMember);
			}
			else
			{
				fTarget = new SourceCode.ProcessFlow2005.Runtime.Target(forwardDO.Name, forwardDO.Instruction, SourceCode.ProcessFlow2005.Runtime.Types.Group, SourceCode.ProcessFlow2005.Runtime.Actions.None, SourceCode.ProcessFlow2005.Runtime.Statuses.Waiting, "", false);
        fTarget.HiddenProperties["ActionOnBehalf"] = forwardDO.Authorize.ToString().ToLower();
				fTarget.HiddenProperties["ADName"] = forwardDO.ADName;
				fTarget.HiddenProperties["CN"] = forwardDO.CN;
				fTarget.HiddenProperties["EmailNotify"] = forwardDO.emailNotify.ToString().ToLower();
				fTarget.HiddenProperties["Email"] = forwardDO.email;
			}
		}

		#endregion
		#region Event Handlers

		/// <summary>
		/// The destination is stored in the field first because UpdateProcess reads forwardDO
		/// rather than taking it as a parameter.
		/// </summary>
		private void ConfirmForwarding1_OkButtonClicked(SourceCode.SharePointWorkflowServices2005.ConfigObject.DestObject forwardDO)
		{
			try
			{
				this.forwardDO = forwardDO;
				this.UpdateProcess("Forward");
			}
			catch(Exception f)
			{
				// A message containing "Worklist item not found" selects a dedicated localized
				// error, and every other failure gets the generic actioning error. The full
				// message and stack trace go into DetailedErrorMsg before the error panel is
				// shown.
				if(f.Message.IndexOf("Worklist item not found")>-1)
				{
					this.ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorWorklistItemNotFound",this.ci);
				}
				else
				{
					this.ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorActioningItem",this.ci);
				}
				this.ucCWFData.myState["DetailedErrorMsg"] = f.Message + System.Environment.NewLine + System.Environment.NewLine + f.StackTrace;
				this.ucCWFData.ucPage = "pnlErrorPage";
				SetActivePanel(this.ucCWFData.ucPage);
			}
		}

		/// <summary>
		/// The status string is passed to UpdateProcess as the action name. The comment is stored
		/// first so UpdateProcess can write it, and errors are handled as for forwarding.
		/// </summary>
		private void ActionItem1_OkButtonClicked(string status, string comment)
		{
			try
			{
				this.Comments = comment;
				this.UpdateProcess(status);
			}
			catch(Exception f)
			{
				if(f.Message.IndexOf("Worklist item not found")>-1)
				{
					this.ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorWorklistItemNotFound",this.ci);
				}
				else
				{
					this.ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorActioningItem",this.ci);
				}
				this.ucCWFData.myState["DetailedErrorMsg"] = f.Message + System.Environment.NewLine + System.Environment.NewLine + f.StackTrace;
				this.ucCWFData.ucPage = "pnlErrorPage";
				SetActivePanel(this.ucCWFData.ucPage);
			}
		}

		/// <summary>
		/// Added documents are appended to the existing list and passed to every step again, then
		/// the view returns to ucBackPage.
		/// </summary>
		private void AddDocument1_SaveFiles(SourceCode.SharePoint.HelperClasses.FileCollection Files)
		{
			this.MergeFiles(Files);
			this.PassObjects(this);
			this.ucCWFData.ucPage = this.ucCWFData.ucBackPage;
			SetActivePanel(this.ucCWFData.ucPage);
		}
		
		/// <summary>
		/// Unlike the add-document path, the submit and general steps replace AttachedFiles
		/// outright before raising SaveFiles.
		/// </summary>
		private void SubmitItem1_SaveFiles(SourceCode.SharePoint.HelperClasses.FileCollection Files)
		{
			this.AttachedFiles = Files;
			this.eSavedFiles(this.AttachedFiles);
			this.PassObjects(this);
		}

		private void General1_SaveFiles(SourceCode.SharePoint.HelperClasses.FileCollection Files)
		{
			this.AttachedFiles = Files;
			this.eSavedFiles(this.AttachedFiles);
			this.PassObjects(this);
		}
		private void Error1_ErrorInSWS(string ErrorMsg)
		{
			this.eSWSError(ErrorMsg);
		}

		/// <summary>
		/// Appends each file to AttachedFiles, then raises SaveFiles once with the combined list.
		/// </summary>
		private void MergeFiles(SourceCode.SharePoint.HelperClasses.FileCollection files)
		{
			foreach (File oFile in files)
			{
				this.AttachedFiles.Add(oFile);
			}
			this.eSavedFiles(this.AttachedFiles);
		}

		#endregion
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
