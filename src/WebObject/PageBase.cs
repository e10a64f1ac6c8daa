using System;
using System.Globalization;
using System.Resources;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using SourceCode.SharePoint.HelperClasses;

namespace SourceCode.SharePointWorkflowServicesWebObject
{
	/// <summary>
	/// Base of the pages. On load it takes the state (wpCWFData) from Context.Items after a Server.Transfer,
	/// else from its ViewState on a postback, else starts a new one; reads the request's SharePoint objects
	/// (the context web, the List={guid} and Folder=&lt;web-relative folder url&gt; parameters), the selected
	/// file (File=&lt;its url&gt;) and the user's permissions.
	/// </summary>
	public class PageBase : System.Web.UI.Page
	{
		#region Fields

		public CWFData wpCWFData;
		public ResourceManager ConfigWFRM = Common.Resources;
		public CultureInfo ci = CultureInfo.CurrentUICulture;
		public SPSite spServer;
		public SPWeb spWeb;
		public SPList spList;
		public SPFolder spFolder;
		public Array PermissionList;
		public FileCollection AttachedFiles;
		public File SelectedFile;

		private string listName;

		#endregion

		#region Properties

		/// <summary>
		/// A folder url (web-relative); setting it selects that folder and its document library.
		/// </summary>
		public string ListName
		{
			get { return listName; }
			set
			{
				listName = value;
				spFolder = spWeb.GetFolder(value);
				spList = spWeb.Lists[spFolder.ContainingDocumentLibrary];
			}
		}

		#endregion

		#region Page events

		protected override void OnLoad(EventArgs e)
		{
			if (Context.Items["wpCWFData"] != null)
			{
				wpCWFData = (CWFData)Context.Items["wpCWFData"];
			}
			else if (ViewState["wpCWFData"] != null)
			{
				wpCWFData = (CWFData)ViewState["wpCWFData"];
			}
			else
			{
				wpCWFData = new CWFData();
			}

			LoadRequestObjects();

			AttachedFiles = (FileCollection)ViewState["AttachedFiles"];
			SelectedFile = (File)ViewState["SelectedFile"];
			string fileUrl = Request.QueryString["File"];
			if (SelectedFile == null && fileUrl != null && fileUrl.Length > 0)
			{
				SelectedFile = GetFile(fileUrl);
				AttachedFiles = new FileCollection();
				AttachedFiles.Add(SelectedFile);
			}

			wpCWFData.myState.Remove("PageBaseError");
			wpCWFData.myState.Remove("PageBaseDetailedErrMsg");
			try
			{
				PermissionList = global::SharePointWorkflowServices.SecurityHelper.GetPermissions(Context, spWeb, wpCWFData, ConfigWFRM, ci);
			}
			catch (Exception ex)
			{
				Exception inner = ex.InnerException != null ? ex.InnerException : ex;
				wpCWFData.myState["PageBaseError"] = ex.Message;
				wpCWFData.myState["PageBaseDetailedErrMsg"] = inner.Message + Environment.NewLine + Environment.NewLine + inner.StackTrace;
			}

			base.OnLoad(e);
		}

		/// <summary>
		/// Posts back to the executing page beside the requested one (under the web's url), also after a
		/// Server.Transfer, for which Mono would write the site-relative /_layouts/ path.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Form != null)
			{
				Form.Action = VirtualPathUtility.GetFileName(Request.CurrentExecutionFilePath) + Request.Url.Query;
			}
		}

		/// <summary>
		/// Keeps the state and the files for the next postback.
		/// </summary>
		protected override object SaveViewState()
		{
			ViewState["wpCWFData"] = wpCWFData;
			ViewState["AttachedFiles"] = AttachedFiles;
			ViewState["SelectedFile"] = SelectedFile;
			return base.SaveViewState();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reads the context site and web, the list (List={guid}) and the folder (Context.Items["FolderURL"]
		/// after a Server.Transfer, else Folder=).
		/// </summary>
		protected void LoadRequestObjects()
		{
			spServer = SPControl.GetContextSite(Context);
			spWeb = SPControl.GetContextWeb(Context);

			string listId = Request.QueryString["List"];
			string folderUrl = (string)Context.Items["FolderURL"];
			if (folderUrl == null)
			{
				folderUrl = Request.QueryString["Folder"];
			}
			if (listId != null && listId.Length > 0)
			{
				spList = spWeb.Lists[new Guid(listId)];
			}
			if (folderUrl != null && folderUrl.Length > 0)
			{
				spFolder = spWeb.GetFolder(folderUrl);
			}
		}

		/// <summary>
		/// Hands the page's objects to a user control.
		/// </summary>
		public void PassObjects(Control ctrl)
		{
			UCBase uc = (UCBase)ctrl;
			uc.ucCWFData = wpCWFData;
			uc.spServer = spServer;
			uc.spWeb = spWeb;
			uc.spList = spList;
			uc.spFolder = spFolder;
			uc.permissionsList = PermissionList;
			uc.AttachedFiles = AttachedFiles;
			uc.SelectedFile = SelectedFile;
			uc.ConfigWFRM = ConfigWFRM;
			uc.ci = ci;
		}

		/// <summary>
		/// Puts the state and the folder into Context.Items for the page reached by Server.Transfer.
		/// </summary>
		public void AddContextItems(CWFData data)
		{
			Context.Items["wpCWFData"] = data;
			Context.Items["FolderURL"] = spFolder.Url;
		}

		/// <summary>
		/// The view of the library, opened at the folder when it is a subfolder.
		/// </summary>
		public string GetReturnURL()
		{
			return ReturnURL(spWeb, spList, spFolder);
		}

		/// <summary>
		/// The folder's path below the library's root folder ("" at the root).
		/// </summary>
		public string GetSubFoldersOnly()
		{
			return SubFoldersOnly(spList, spFolder);
		}

		internal static string ReturnURL(SPWeb web, SPList list, SPFolder folder)
		{
			string url = list.DefaultViewUrl;
			if (folder.Url != list.RootFolder.Url)
			{
				url += "?RootFolder=" + HttpUtility.UrlEncode(web.ServerRelativeUrl.TrimEnd('/') + "/" + folder.Url);
			}
			return url;
		}

		internal static string SubFoldersOnly(SPList list, SPFolder folder)
		{
			string root = list.RootFolder.Url;
			return folder.Url.Length > root.Length ? folder.Url.Substring(root.Length + 1) : "";
		}

		/// <summary>
		/// The file at the url with its library details; ID -1 when it does not exist.
		/// </summary>
		private File GetFile(string url)
		{
			SPFile spFile = spWeb.GetFile(url);
			File file = new File();
			file.FileName = spFile.Name;
			file.FolderAndFileURL = spFile.Url;
			file.Folder = spFile.ParentFolder.Url;
			file.SiteUrl = global::SharePointWorkflowServices.Common.GetSiteURL(spWeb.ServerRelativeUrl);
			file.ServerUrl = global::SharePointWorkflowServices.Common.GetServerUrlOnly(spWeb.Url);
			file.FileFullURL = spWeb.Url + "/" + spFile.Url;
			file.ID = -1;
			if (spFile.Exists)
			{
				file.ID = spFile.Item.ID;
				if (spFile.Item["K2WorkflowData"] != null)
				{
					file.WorkflowDataXml = HttpUtility.HtmlDecode(spFile.Item["K2WorkflowData"].ToString());
				}
				if (spFile.Item["K2WorkflowReport"] != null)
				{
					file.ReportDataXml = HttpUtility.HtmlDecode(spFile.Item["K2WorkflowReport"].ToString());
				}
			}
			return file;
		}

		#endregion
	}
}
