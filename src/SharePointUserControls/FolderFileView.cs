/*
 * Lets a user pick a folder from a tree of document libraries and see that folder's files, then
 * passes file-save, back and folder-selection events on to the host page. Settings such as
 * WebTitle, FolderPath and Width are kept in view state and copied to two child controls:
 * FolderListView1 draws the folder tree and FilesListView1 lists the files. On the first visible
 * render with a FolderPath, the files for that path are loaded and ShowInitial is cleared. After
 * that, folder clicks raised by FolderListView1 drive the file list.
 */
namespace SourceCode.SharePoint.UserControls
{
	using System;
	using System.Resources;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePoint.HelperClasses;
	/// <summary>
	///		Summary description for FolderFileView.
	/// </summary>
	public class FolderFileView : SourceCode.SharePoint.HelperClasses.ControlBase
	{
		#region Control Elements
		protected Label lblFolderPath;
		#endregion
		#region Control Events
		/// <summary>
		/// Each event is raised from the handler that relays the matching child event, so the host
		/// page gets the child's arguments unchanged.
		/// </summary>
		public event SaveAllFiles SaveTheFiles;
		public delegate void SaveAllFiles(FileCollection files);
		public event ClickBack BackClicked;
		public delegate void ClickBack(EventArgs e);
		public event SelectFolder FolderSelected;
		public delegate void SelectFolder(string folderUrl, string listName);
		#endregion
		#region Control Properties
		/// <summary>
		/// WebTitle, ListName and FolderPath are backed by view state so they survive postbacks,
		/// and each returns an empty string when it was never set.
		/// </summary>
		public string WebTitle
		{
			get
			{
				if (ViewState["WebTitle"] != null)
				{
					return ViewState["WebTitle"].ToString();
				}
				return "";
			}
			set
			{
				ViewState["WebTitle"] = value;
			}
		}
		public string ListName
		{
			get
			{
				if (ViewState["ListName"] != null)
				{
					return ViewState["ListName"].ToString();
				}
				return "";
			}
			set
			{
				ViewState["ListName"] = value;
			}
		}
		public string FolderPath
		{
			get
			{
				if (ViewState["FolderPath"] != null)
				{
					return ViewState["FolderPath"].ToString();
				}
				return "";
			}
			set
			{
				ViewState["FolderPath"] = value;
			}
		}
		/// <summary>
		/// The Show* column flags are held only in fields, so they go back to their field defaults
		/// on every request unless the host sets them again.
		/// </summary>
		public bool ShowModified
		{
			get
			{
				return _showModified;
			}
			set
			{
				_showModified = value;
			}
		}
		public bool ShowModifiedBy
		{
			get
			{
				return _showModifiedBy;
			}
			set
			{
				_showModifiedBy = value;
			}
		}
		public bool ShowCheckedOutTo
		{
			get
			{
				return _showCheckedOutTo;
			}
			set
			{
				_showCheckedOutTo = value;
			}
		}
		public bool ShowCreated
		{
			get
			{
				return _showCreated;
			}
			set
			{
				_showCreated = value;
			}
		}
		public bool ShowCreatedBy
		{
			get
			{
				return _showCreatedBy;
			}
			set
			{
				_showCreatedBy = value;
			}
		}
		public bool ShowFileSize
		{
			get
			{
				return _showFileSize;
			}
			set
			{
				_showFileSize = value;
			}
		}
		/// <summary>
		/// A zero field means "not yet read this request", so the value comes from view state.
		/// Width must therefore have been set in this request or in an earlier one before it is
		/// read.
		/// </summary>
		public int Width
		{
			get
			{
				if (_width == 0)
				{
					_width = int.Parse(ViewState["Width"].ToString());
				}
				return _width;
			}
			set
			{
				_width = value; 
				ViewState["Width"] = value;
			}
		}
		/// <summary>
		/// Defaults to true when nothing is stored. The value is stored as "True" or "False" and
		/// parsed back, so the first file load happens once and later postbacks skip it.
		/// </summary>
		public bool ShowInitial
		{
			get
			{
				if (ViewState["ShowInitial"] == null)
				{
					return true;
				}
				else
				{
					return bool.Parse(ViewState["ShowInitial"].ToString());
				}
			}
			set
			{
				ViewState["ShowInitial"] = value.ToString();
			}
		}
		#endregion
		#region Control Declarations
		private bool _showCheckBox = true;
		private bool _showModified = true;
		private bool _showModifiedBy = true;
		private bool _showCheckedOutTo = true;
		private bool _showCreated = false;
		private bool _showCreatedBy = true;
		private bool _showFileSize = false;
		private int _width = 0;
		#endregion
		public FilesListView FilesListView1;
		protected FolderListView FolderListView1;
		protected HtmlTable tblMain;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdFolderCell;
		#region Control Methods
		#region Control Events - Override
		/// <summary>
		/// Runs only when this control and its parent are both visible, so a hidden step of the
		/// page does not open SharePoint objects or build the tree.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if (Visible && Parent.Visible)
			{
				FilesListView1.ShowToolbar = true;
				FilesListView1.ShowAllFiles = false;
				FilesListView1.ShowUnSelectedFiles = true;
				FilesListView1.ShowSelectedFiles = false;
				FilesListView1.WebTitle = WebTitle;
				FilesListView1.FolderURL = FolderPath;
				FilesListView1.AttachedFiles = AttachedFiles;
				FilesListView1.ShowContextMenu = false;
				// Rebuilds the folder tree on every render, because the tree's rows are created in
				// code and are not kept in view state.
				ShowControl();
				if (FolderPath.Length > 0)
				{
					// Loads the files for FolderPath only on the first render. After that,
					// ShowInitial is false and the file list is driven by folder clicks through
					// FolderListView1_FolderSelected.
					if (ShowInitial == true)
					{
						lblFolderPath.Text = HttpUtility.HtmlEncode(FolderPath);
						FilesListView1.WebTitle = WebTitle;
						FilesListView1.FolderURL = FolderPath;
						FilesListView1.AttachedFiles = AttachedFiles;
						FilesListView1.ShowAllFiles = false;
						FilesListView1.ShowUnSelectedFiles = true;
						FilesListView1.ShowSelectedFiles = false;
						FilesListView1.ShowContextMenu = false;
						FilesListView1.ShowFiles(FolderPath,ListName);
						ShowInitial = false;
					}
				}
			}
		}
		/// <summary>
		/// Releases the site and web opened lazily by FolderListView1's MySPSite and MySPWeb
		/// properties once the page is unloading.
		/// </summary>
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload (e);
			FolderListView1.MySPWeb.Close();
			FolderListView1.MySPSite.Close();
			FolderListView1.MySPWeb.Dispose();
			FolderListView1.MySPSite.Dispose();
		}
		#endregion
		#region Control Events - Dispatch
		/// <summary>
		/// Handlers are attached again on each request because event subscriptions are not kept
		/// across postbacks. FolderListView1 raises FolderSelected from its own Page_Load.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			FolderListView1.FolderSelected +=new FolderListView.SelectFolder(FolderListView1_FolderSelected);
			FilesListView1.SaveFiles +=new FilesListView.SavedFiles(FilesListView1_SaveFiles);
			FilesListView1.BackClicked +=new FilesListView.ClickBack(FilesListView1_BackClicked);
		}
		#endregion
		#region Control Methods - Custom
		/// <summary>
		/// Sets fixed column choices on the file list: Modified on, and the check box and Checked
		/// Out To taken from this control. It then passes the width to the folder cell and the tree
		/// before ShowFolders draws it.
		/// </summary>
		public void ShowControl()
		{
			FilesListView1.ShowCheckBox = _showCheckBox;
			FilesListView1.ShowCheckedOutTo = ShowCheckedOutTo;
			FilesListView1.ShowContextMenu = false;
			FilesListView1.ShowCreated = false;
			FilesListView1.ShowCreatedBy = false;
			FilesListView1.ShowFileSize = false;
			FilesListView1.ShowModified = true;
			FilesListView1.ShowModifiedBy = false;
			FilesListView1.WebTitle = WebTitle;
			FolderListView1.WebTitle = WebTitle;
			tdFolderCell.Width = Width.ToString();
			FolderListView1.Width = Width;
			FolderListView1.ShowFolders();
		}
		public ListItemCollection FileList()
		{
			return FilesListView1.FileList();
		}
		/// <summary>
		/// Called when FolderListView1 decodes a folder click from the postback target. It shows
		/// the HTML-encoded URL, clears ShowInitial so OnPreRender does not reload FolderPath,
		/// loads that folder's files, and then raises FolderSelected to the host.
		/// </summary>
		private void FolderListView1_FolderSelected(string folderUrl,string listName)
		{
			Microsoft.SharePoint.SPSite site = Microsoft.SharePoint.WebControls.SPControl.GetContextSite(Context);
			site.OpenWeb(WebTitle).Dispose();
			lblFolderPath.Text = HttpUtility.HtmlEncode(folderUrl);
			ShowInitial = false;
			FilesListView1.ShowContextMenu = false;
			FilesListView1.ShowCreated = false;
			FilesListView1.ShowCreatedBy = false;
			FilesListView1.ShowFileSize = false;
			FilesListView1.ShowModified = true;
			FilesListView1.ShowModifiedBy = false;
			FilesListView1.WebTitle = WebTitle;
			FilesListView1.FolderURL = folderUrl;
			FilesListView1.ShowUnSelectedFiles = true;
			FilesListView1.ShowFiles(folderUrl,listName);
			FolderSelected(folderUrl,listName);
		}
		private void FilesListView1_SaveFiles(FileCollection files)
		{
			// Raising the event with no subscriber would throw, so the host page must attach
			// SaveTheFiles.
			SaveTheFiles(files); // allows page to get selected files
		}
		private void FilesListView1_BackClicked(EventArgs e)
		{
			BackClicked(e);
		}
		#endregion
		#endregion
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so that Page_Load is attached before the
		/// Load phase fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
