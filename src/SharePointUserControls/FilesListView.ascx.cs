/*
 * Shows the files of a SharePoint document folder as a list-view table and lets the user pick,
 * upload, check in or out and detach them. ShowFiles fills RetrievedFiles with all files of the
 * folder, the files not attached, or the attached files. RenderListViewControl then builds a
 * header row plus one row per file; when FilesFromK2 is set, the rows come from AttachedFiles
 * instead. The site URL, web, list ID, folder URL, display type and two of the show flags are kept
 * in ViewState, so a postback can rebuild the same SharePoint context and retrieval. On postback,
 * Page_Load handles raw CheckOut, CheckIn and RemoveFile targets, and the link handlers upload,
 * re-list or raise SaveFiles and BackClicked. FileList matches posted checkbox values to files by
 * position, so retrieval order must equal render order.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Resources;
using SourceCode.SharePoint.HelperClasses;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;


namespace SourceCode.SharePoint.UserControls
{
	/// <summary>
	///		Summary description for FilesListView.
	/// </summary>
	public class FilesListView : ControlBase 
	{
		#region Controls

		/// <summary>
		/// ASP.NET assigns these protected fields from the controls with matching IDs when the
		/// control is built. A field with no matching control stays null, and any method that
		/// touches it throws, for example InitControls with lblErrorMsg or OnPreRender with
		/// pnlToolbar.
		/// </summary>
		protected Table tblListView;
		protected Label lblErrorMsg;
		protected LinkButton lnkBackToProcess;
		protected LinkButton lnkUploadDocument;
		protected LinkButton lnkSaveAndClose;
		protected Panel Panel1;
		protected Panel Panel2;
		protected Panel pnlFiles;
		protected LinkButton lnkBack;
		protected Label lblName;
		protected Label lblRequiredFieldNotice;
		protected Panel pnlUpload;
		protected LinkButton lnkUpload;
		/// <summary>
		/// lnkUpload_Click reads PostedFile, which is null when nothing was posted. It also reads
		/// Value, the client-side path from which GetFileName takes the part after the last
		/// backslash.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputFile fileUpload;
		protected Label lblFolderPath;
		protected Panel pnlToolbar;
		/// <summary>
		/// ShowFiles marks this validator invalid, with a message, when the list name it is given
		/// matches no list, and then returns without rendering.
		/// </summary>
		protected CustomValidator cvFileError;
		protected Microsoft.SharePoint.WebControls.FormDigest FormDigest1;
		protected Label lblOverwrite;
		protected CheckBox chkOverwrite;
		/// <summary>
		/// lnkUpload_Click puts the upload exception's message here and marks the page invalid
		/// instead of re-listing the folder.
		/// </summary>
		protected CustomValidator cvUploadErrors;
    
		#endregion

		#region Variables

		/// <summary>
		/// Only _showToolbar and _showCheckBox are mirrored into ViewState by their properties and
		/// survive postbacks. The other show flags and _filesFromK2 are plain fields, so they
		/// return to these starting values on every request unless the host or an event handler
		/// sets them again first.
		/// </summary>
		private bool _showToolbar = false;
		private bool _showCheckBox = false;
		private bool _showModified = true;
		private bool _showModifiedBy = false;
		private bool _showCheckedOutTo = true;
		private bool _showCreated = true;
		private bool _showCreatedBy = true;
		private bool _showFileSize = false;
		private bool _showContextMenu = false;
		private bool _showAllFiles = true;
		private bool _showSelectedFiles = false;
		private bool _showUnselectedFiles = false;
		private bool _filesFromK2 = false;
		/// <summary>
		/// These hold the in-memory copies of the SiteURL, WebTitle and FolderURL ViewState
		/// entries; an empty string means no value has been set or read yet.
		/// </summary>
		private string _siteURL = "";
		private string _webTitle = "";
		private string _folderURL = "";
		/// <summary>
		/// Written only by the ListID setter. AddContextInfo reads this field directly, while
		/// MySPList reads the ViewState copy, so on a postback the two can differ until ListID is
		/// assigned again in the current request.
		/// </summary>
		private Guid _listID = Guid.Empty;

		/// <summary>
		/// These are per-request caches of SharePoint objects behind the MySP properties. Only
		/// _mySPSite is truly kept once created: _mySPWeb is replaced on every MySPWeb read, and
		/// _mySPFolder is re-fetched whenever FolderURL is set.
		/// </summary>
		private SPSite _mySPSite = null;
		private SPWeb _mySPWeb = null;
		private SPList _mySPList = null;
		private SPFolder _mySPFolder = null;
		
		/// <summary>
		/// Holds the SPFile objects found by GetAllFiles, GetOtherFiles and GetSelectedFiles. A
		/// file's position here, counted from one, becomes the number in its checkbox ID, which
		/// FileList relies on when it reads the selection back.
		/// </summary>
		private ArrayList _retrievedFiles = new ArrayList();

		#endregion

		#region Properties

		/// <summary>
		/// AddContextInfo fills these public fields on each render from the current web and list,
		/// so they are only meaningful after RenderListViewControl has run in the request.
		/// </summary>
		public string ctxListID = "";
		public string HttpPath = "";
		public string HttpRoot = "";
		public string displayFormUrl = "";
		public string editFormUrl = "";
		public string AttFiles = "";
		/// <summary>
		/// OnPreRender turns ShowRemoveFiles on whenever ShowSelectedFiles is true, and
		/// LabelRemoveDocument is filled from the LabelRemoveDocument resource at the same point.
		/// </summary>
		public bool ShowRemoveFiles = false;
		public string LabelRemoveDocument = "";

		/// <summary>
		/// The getter falls back to ViewState only while the field is still empty, so a value set
		/// earlier in the same request wins. MySPSite opens the site from this URL, and OnPreRender
		/// writes the opened site's Url back for the next postback.
		/// </summary>
		public string SiteURL 
		{
			get
			{
				if (_siteURL.Length == 0 && this.ViewState["SiteURL"] != null) 
				{
					_siteURL = this.ViewState["SiteURL"].ToString();
				}

				return _siteURL;
			}
			set
			{ 
				_siteURL = value; 
				this.ViewState["SiteURL"] = value;
			}
		}
		/// <summary>
		/// Uses the same field-then-ViewState pattern as SiteURL. MySPWeb passes this value as the
		/// key into MySPSite.AllWebs, and OnPreRender fills it with the web's ServerRelativeUrl, so
		/// an empty value selects whatever web AllWebs returns for an empty key.
		/// </summary>
		public string WebTitle 
		{
			get
			{
				if (_webTitle.Length == 0 && this.ViewState["WebTitle"] != null) 
				{
					_webTitle = this.ViewState["WebTitle"].ToString();
				}

				return _webTitle;
			}
			set
			{
				_webTitle = value;
				this.ViewState["WebTitle"] = value;
			}
		}
		/// <summary>
		/// Write-only: the value goes to _listID and to ViewState. On a later request, MySPList
		/// resolves the list lazily from the ViewState Guid.
		/// </summary>
		public Guid ListID 
		{
			set 
			{
				_listID = value;
				this.ViewState["ListID"] = value;
			}
		}
		/// <summary>
		/// Unlike SiteURL, the ViewState value overrides the field whenever it exists, so the field
		/// alone is only returned before the first set. An empty string means no folder: MySPFolder
		/// then returns its cached value, and GetAllFiles skips re-resolving the folder and list.
		/// </summary>
		public string FolderURL 
		{
			get
			{
				if (this.ViewState["FolderURL"] != null) 
				{
					_folderURL = this.ViewState["FolderURL"].ToString();
				}

				return _folderURL;
			}
			set
			{
				_folderURL = value; 
				this.ViewState["FolderURL"] = value;
			}
		}

		/// <summary>
		/// The site is created once per request, either from SiteURL when one is known or from the
		/// current HTTP context. lnkSaveAndClose and lnkBackToProcess close and dispose it, so
		/// nothing should read it after those handlers run.
		/// </summary>
		public SPSite MySPSite 
		{
			get
			{
				if(_mySPSite == null) 
				{
					if (SiteURL.Length > 0) 
					{
						_mySPSite = new SPSite(SiteURL);
					}
					else 
					{
						_mySPSite = SPControl.GetContextSite(HttpContext.Current);
					}
				}

				return _mySPSite;
			}
		}
		/// <summary>
		/// Every read looks the web up again by WebTitle and sets IncludeRootFolder, so the lists
		/// it hands out carry their root folder. GetList, AddContextInfo and GetAllFiles all read
		/// that root folder. A value given to the setter is overwritten the next time the getter
		/// runs.
		/// </summary>
		public SPWeb MySPWeb 
		{
			get 
			{
				_mySPWeb = MySPSite.AllWebs[WebTitle];
				_mySPWeb.Lists.IncludeRootFolder = true;
				return _mySPWeb;
			}
			set
			{
				_mySPWeb = value;
			}
		}
		/// <summary>
		/// Resolved lazily from the ListID stored in ViewState when no list has been set. Without a
		/// stored ID or an earlier assignment it returns null, and AddContextInfo and GetAllFiles
		/// dereference it without checking.
		/// </summary>
		public SPList MySPList
		{
			get 
			{
				if (_mySPList == null && ViewState["ListID"] != null) 
				{
					_mySPList = MySPWeb.Lists[(Guid)ViewState["ListID"]];
				}
				return _mySPList;
			}
			set
			{
				_mySPList = value;
			}
		}
		/// <summary>
		/// While FolderURL is non-empty, every read re-fetches the folder from MySPWeb, so the
		/// setter only has a lasting effect when FolderURL is empty, as when GetAllFiles assigns
		/// the folder it has just looked up.
		/// </summary>
		public SPFolder MySPFolder
		{
			get 
			{
				if (FolderURL.Length > 0) 
				{
					_mySPFolder = MySPWeb.GetFolder(FolderURL);
				}
				return _mySPFolder;
			}
			set
			{
				_mySPFolder = value;
			}
		}
		
		/// <summary>
		/// The stored ViewState value is a boxed bool; its "True" or "False" string is parsed back
		/// on each read. OnPreRender applies the result to pnlToolbar.Visible.
		/// </summary>
		public bool ShowToolbar 
		{
			get
			{
				if (this.ViewState["ShowToolbar"] != null) 
				{
					_showToolbar = bool.Parse(this.ViewState["ShowToolbar"].ToString());
				}

				return _showToolbar;
			}
			set
			{
				_showToolbar = value;
				this.ViewState["ShowToolbar"] = value;
			}
		}
		/// <summary>
		/// Persisted in ViewState like ShowToolbar. HeaderRow, FileRows and K2FileRows all test it,
		/// so the checkbox column appears in both the header and the rows on every request that
		/// renders.
		/// </summary>
		public bool ShowCheckBox 
		{
			get
			{
				if (this.ViewState["ShowCheckBox"] != null) 
				{
					_showCheckBox = bool.Parse(this.ViewState["ShowCheckBox"].ToString());
				}

				return _showCheckBox;
			}
			set
			{
				_showCheckBox = value;
				this.ViewState["ShowCheckBox"] = value;
			}
		}
		/// <summary>
		/// Each column flag from here to ShowFileSize is tested by HeaderRow and by both row
		/// builders in the same order. The data cells only line up under the right headings because
		/// all three check the same flags in that order.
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
		/// Chooses how the name cell is built: a table carrying the file's details as HTML
		/// attributes with an OnItem mouse-over, or a plain anchor to the document.
		/// </summary>
		public bool ShowContextMenu 
		{
			get
			{
				return _showContextMenu;
			}
			set
			{
				_showContextMenu = value;
			}
		}
				
		/// <summary>
		/// ShowAllFiles, ShowSelectedFiles and ShowUnSelectedFiles choose the retrieval in
		/// ShowFiles and RemoveFileFromCollection. More than one can be true; they then run in the
		/// order all, other, selected, each adding to RetrievedFiles.
		/// </summary>
		public bool ShowAllFiles 
		{
			get
			{
				return _showAllFiles;
			}
			set
			{
				_showAllFiles = value;
			}
		}

		public bool ShowSelectedFiles 
		{
			get
			{
				return _showSelectedFiles;
			}
			set
			{
				_showSelectedFiles = value;
			}
		}

		public bool ShowUnSelectedFiles 
		{
			get
			{
				return _showUnselectedFiles;
			}
			set
			{
				_showUnselectedFiles = value;
			}
		}
		/// <summary>
		/// When true, RenderListViewControl builds its rows from AttachedFiles through K2FileRows,
		/// and RetrievedFiles is ignored for display.
		/// </summary>
		public bool FilesFromK2 
		{
			get
			{
				return _filesFromK2;
			}
			set
			{
				_filesFromK2 = value;
			}
		}

		/// <summary>
		/// The getter reloads from ViewState only while the in-memory list is empty; the setter
		/// writes both. The items are SPFile objects, and FileRows and FileList cast each item to
		/// SPFile.
		/// </summary>
		public ArrayList RetrievedFiles 
		{
			get
			{
				if (_retrievedFiles.Count == 0 && this.ViewState["RetrievedFiles"] != null) 
				{
					_retrievedFiles = (ArrayList)this.ViewState["RetrievedFiles"];
				}

				return _retrievedFiles;
			}
			set
			{
				_retrievedFiles = value;
				this.ViewState["RetrievedFiles"] = value;
			}
		}

		/// <summary>
		/// ShowFiles records which retrieval it last ran ("AllFiles", "OtherFiles" or
		/// "SelectedFiles") so that FileList can repeat the same one on the postback. An empty
		/// value makes FileList run no retrieval at all.
		/// </summary>
		public string DisplayType 
		{
			get
			{
				if (this.ViewState["DisplayType"] != null) 
				{
					return this.ViewState["DisplayType"].ToString();
				}
				else 
				{
					return "";
				}
			}
			set
			{
				this.ViewState["DisplayType"] = value;
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Raised by lnkSaveAndClose_Click with the newly selected files and by
		/// RemoveFileFromCollection with the remaining AttachedFiles. Both raise it directly, so
		/// the host must subscribe before either path runs.
		/// </summary>
		public delegate void SavedFiles(FileCollection files);
		public event SavedFiles SaveFiles;

		/// <summary>
		/// Raised by lnkBackToProcess_Click only after the cached web and site have been closed and
		/// disposed, so handlers must not use MySPWeb or MySPSite from this control.
		/// </summary>
		public delegate void ClickBack(EventArgs e);
		public event ClickBack BackClicked;

		public delegate void CheckInOrOutFile();
		public event CheckInOrOutFile FileCheckedInOrOut;

		#endregion

		#region Override Methods

		protected override void OnPreRender(EventArgs e)
		{
			// Prerender runs after the postback event handlers, so the toolbar visibility and the
			// persisted context below reflect any changes those handlers made in this request.
			base.OnPreRender(e);

            //General config
            LabelRemoveDocument = ResourceMngr.GetString("LabelRemoveDocument", CultInfo);

            //Tab config
            lnkUpload.Text = ResourceMngr.GetString("lnkSaveAndClose", CultInfo);

            // The stored ShowToolbar value drives the panel here, so a toolbar setting made in any
            // earlier request keeps applying until it is changed.
            pnlToolbar.Visible = ShowToolbar;

			if (ShowSelectedFiles) 
			{
				ShowRemoveFiles = true;
			}
			
			// Saves the resolved context into ViewState for the next postback: the site URL, and
			// the web's server-relative URL as WebTitle. The list ID is saved only when a list
			// resolves, and the folder URL only when both the list and the folder resolve.
			if (MySPSite != null && MySPWeb != null) 
			{
				SiteURL = MySPSite.Url;
				WebTitle = MySPWeb.ServerRelativeUrl;

				if (MySPList != null) 
				{
					ListID = MySPList.ID;
					if (MySPFolder != null) 
					{
						FolderURL = MySPFolder.Url;
					}
				}
			}
		}

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
        }

		#endregion

        #region Control Events

		private void Page_Load(object sender, EventArgs e) 
		{
			// ASP.NET posts the event target and argument in these hidden form fields. The targets
			// tested here are plain names rather than control IDs, so no control receives them and
			// this handler dispatches them itself, passing the argument as the file URL.
			if (Request.Form["__EVENTTARGET"] != null && Request.Form["__EVENTTARGET"].Length > 0) 
			{
				// The three tests are separate ifs, but a target has one value, so at most one
				// action runs per postback.
				if (Request.Form["__EVENTTARGET"] == "CheckOut") 
				{
					CheckInCheckOut("CheckOut", Request.Form["__EVENTARGUMENT"]);
				}
				if (Request.Form["__EVENTTARGET"] == "CheckIn") 
				{
					CheckInCheckOut("CheckIn", Request.Form["__EVENTARGUMENT"]);
				}
				if (Request.Form["__EVENTTARGET"] == "RemoveFile") 
				{
					RemoveFileFromCollection(Request.Form["__EVENTARGUMENT"]);
				}
			}
		}

		#endregion

		#region Private Methods

        /// <summary>
        /// Returns a formatted string
        /// </summary>
        /// <param name="count">The number to use for the formatting</param>
        /// <returns></returns>
        private string GetCountString(int count) 
		{
			// Pads the number with zeros to five digits so checkbox IDs have equal width: 7
			// becomes "00007", 42 becomes "00042" and 123 becomes "00123". Numbers with five or
			// more digits are returned unchanged. The fixed width keeps "CheckBox00001" from being
			// a substring of "CheckBox00010" when GetControlByValue matches form keys by
			// substring.
			if (count.ToString().Length == 1) 
			{
				return "0000" + count.ToString();
			}
			if (count.ToString().Length == 2) 
			{
				return "000" + count.ToString();
			}
			if (count.ToString().Length == 3) 
			{
				return "00" + count.ToString();
			}
			if (count.ToString().Length == 4) 
			{
				return "0" + count.ToString();
			}
			return count.ToString();
		}

        /// <summary>
        /// Initializes the UI table.
        /// </summary>
        private void InitTable() 
		{
			// Clearing the rows first means a second render in the same request replaces the table
			// instead of appending a second header and copy of the rows.
			tblListView.Rows.Clear();
			tblListView.Width = new Unit("100%");
			tblListView.CellPadding = 0;
			tblListView.CellSpacing = 0;
		}

        /// <summary>
        /// Creates the UI table header
        /// </summary>
        /// <returns></returns>
		private TableRow HeaderRow() 
		{
			// The cells are added in this fixed order: spacer, optional checkbox, type, name,
			// progress, then the optional date, user and size columns, then a trailing cell.
			// FileRows and K2FileRows add their data cells in the same order, so a change here
			// needs the same change in both.
			TableRow LVheader = new TableRow();

			// Add 1px first colmun
			TableCell LVcell0 = new TableCell();
			LVcell0.CssClass = "ms-vh2";
			LVcell0.Width = new Unit("1px");
			LVcell0.Wrap = false;
			LVcell0.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 3px; PADDING-LEFT: 3px; PADDING-TOP: 6px;";
			LVheader.Cells.Add(LVcell0);

			// Add checkbox column
			if (ShowCheckBox) 
			{
				TableCell LVcell = new TableCell();
				LVcell.CssClass = "ms-vh2";
				LVcell.Text = "&nbsp;&nbsp;";
				LVcell.Width = new Unit("10px");
				LVcell.Wrap = false;
				LVcell.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 12px; PADDING-TOP: 6px;";
				LVheader.Cells.Add(LVcell);
			}

			// Add Type column
			TableCell LVCell2 = new TableCell();
            // All header captions come from resource keys looked up for CultInfo, so a missing key
            // yields whatever ResourceMngr returns for an absent entry.
            LVCell2.Text = ResourceMngr.GetString("lblType", CultInfo);
			LVCell2.Wrap = false;
			LVCell2.CssClass = "ms-vh2";
			LVCell2.Width = new Unit("20px");
			LVCell2.Wrap = false;
			LVCell2.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-TOP: 6px;";
			LVheader.Cells.Add(LVCell2);

			// Add Name column
			TableCell LVCell3 = new TableCell();
            LVCell3.Text = ResourceMngr.GetString("lblName", CultInfo);
			LVCell3.CssClass = "ms-vh2";
			LVCell3.Width = new Unit("30%");
			LVCell3.Wrap = false;
			LVCell3.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-TOP: 6px;";
			LVheader.Cells.Add(LVCell3);

			// Add K2Progress column
			TableCell LVCellK2 = new TableCell();
            // The progress column has no show flag; it is always present in the header and in
            // every found-file row.
            LVCellK2.Text = ResourceMngr.GetString("lblK2Progress", CultInfo);
			LVCellK2.Wrap = false;
			LVCellK2.CssClass = "ms-vh2";
			LVCellK2.Width = new Unit("10%");
			LVCellK2.Wrap = false;
			LVCellK2.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
			LVheader.Cells.Add(LVCellK2);

			// Add Modified column
			if (ShowModified) 
			{
				TableCell LVCell4 = new TableCell();
                LVCell4.Text = ResourceMngr.GetString("lblModified", CultInfo);
				LVCell4.CssClass = "ms-vh2";
				LVCell4.Wrap = false;
				LVCell4.Width = new Unit("20%");
				LVCell4.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
				LVheader.Cells.Add(LVCell4);
			}			

			// Adds Modified By column
			if (ShowModifiedBy) 
			{
				// The Modified By heading is a small nested table, so the presence icon sits in
				// its own cell beside the caption text instead of wrapping above it.
				Table tblContact = new Table();
				tblContact.CellPadding = 0;
				tblContact.CellSpacing = 0;

				TableRow tblContactTR = new TableRow();

				TableCell ico = new TableCell();
				Image modicoImage = new Image();
				modicoImage.ImageUrl = "/_layouts/images/imnhdr.gif";
				ico.Controls.Add(modicoImage);
				ico.VerticalAlign = VerticalAlign.Bottom;
				ico.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 0px;";
				ico.Width = new Unit("10px");
				tblContactTR.Cells.Add(ico);

				TableCell LVCell5 = new TableCell();
                LVCell5.Text = ResourceMngr.GetString("lblModifiedBy", CultInfo);
				LVCell5.CssClass = "ms-vh2";
				LVCell5.Wrap = false;
				LVCell5.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
				tblContactTR.Cells.Add(LVCell5);

				tblContact.Rows.Add(tblContactTR);

				TableCell tblContactTD = new TableCell();
				tblContactTD.Controls.Add(tblContact);
				tblContactTD.Wrap = false;
				tblContactTD.Width = new Unit("20%");
				LVheader.Cells.Add(tblContactTD);
			}

			// Add Checked Out To column
			if (ShowCheckedOutTo)
			{
				TableCell LVCell6 = new TableCell();
				Image cicoImage = new Image();
				cicoImage.ImageUrl = "/_layouts/images/imnhdr.gif";
				LVCell6.Controls.Add(cicoImage);
                LVCell6.Text = ResourceMngr.GetString("lblCheckedOutTo", CultInfo);
				LVCell6.CssClass = "ms-vh2";
				LVCell6.Wrap = false;
				LVCell6.Width = new Unit("20%");
				LVCell6.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
				LVheader.Cells.Add(LVCell6);
			}
	
			// Add Created column
			if (ShowCreated)
			{
				TableCell LVCell7 = new TableCell();
                LVCell7.Text = ResourceMngr.GetString("lblCreated", CultInfo);
				LVCell7.CssClass = "ms-vh2";
				LVCell7.Wrap = false;
				LVCell7.Width = new Unit("20%");
				LVCell7.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
				LVheader.Cells.Add(LVCell7);
			}

			// Add Created By column
			if (ShowCreatedBy) 
			{
				TableCell LVCell8 = new TableCell();
                LVCell8.Text = ResourceMngr.GetString("lblCreatedBy", CultInfo);
				LVCell8.CssClass = "ms-vh2";
				LVCell8.Width = new Unit("20%");
				LVCell8.Wrap = false;
				LVCell8.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
				LVheader.Cells.Add(LVCell8);
			}						

			// Add File Size column
			if (ShowFileSize)
			{
				TableCell LVCell9 = new TableCell();
                LVCell9.Text = ResourceMngr.GetString("lblFileSize", CultInfo);
				LVCell9.CssClass = "ms-vh2";
				LVCell9.Wrap = false;
				LVCell9.Width = new Unit("20%");
				LVCell9.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
				LVheader.Cells.Add(LVCell9);
			}

			// Add Files and Remove Column
			TableCell LVCell10 = new TableCell();
			LVCell10.CssClass = "ms-vh2";
			LVCell10.Width = new Unit("1px");
			LVCell10.Wrap = false;
			LVCell10.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
			LVheader.Cells.Add(LVCell10);

			return LVheader;
		}

        /// <summary>
        /// Creates the rows to be added to the grid
        /// </summary>
        /// <returns></returns>
		private Array FileRows() 
		{
			// Records the column being built, so that the catch block can name it in its message
			// if building a row fails.
			string curCell = "";

			try 
			{
				//Build Files Table
				ArrayList dataRows = new ArrayList();
				TableRow dataRow = null;
				int count = 0;

				// Each item is cast to SPFile. Anything else in RetrievedFiles throws an
				// InvalidCastException, which the catch block wraps.
				foreach (SPFile ddvFile in RetrievedFiles) 
				{
					// The count is incremented before use, so the first file's checkbox is
					// CheckBox00001. FileList counts the same way when it reads the posted values
					// back.
					count++;

					dataRow = new TableRow();
					dataRow.Height = new Unit("18px");

					// Both strings depend only on the text after the last dot of the file name.
					// They are computed once per row and reused by the type anchor, the name link
					// and the DocIcon attribute.
					string openDocString = GetOpenDocString(ddvFile.Name);
					string openWithString = GetOpenWithString(ddvFile.Name);

					//build the first column (if the column added is the second column, everything is off)
					TableCell dataCell0 = new TableCell();
					dataCell0.CssClass = "ms-vh2";
					dataCell0.Width = new Unit("1px");
					dataCell0.Wrap = false;
					dataCell0.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-LEFT: 3px; PADDING-RIGHT: 6px; PADDING-TOP: 6px;";
					dataRow.Cells.Add(dataCell0);					

					if (ShowCheckBox)
					{
						curCell = "Checkbox";
						TableCell dataCell = new TableCell();
						CheckBox cbSelect = new CheckBox();
						cbSelect.ID = "CheckBox" + GetCountString(count);
						cbSelect.CssClass = "ms-check";					
						dataCell.Controls.Add(cbSelect);
						dataRow.Cells.Add(dataCell);
					}

					// build our type column
					curCell = "Type";
					TableCell LVTypeCell = new TableCell();
					HtmlAnchor LVTypeAnchor = new HtmlAnchor();
					// ddvFile.Url is relative to the web, so the link is the web's absolute URL, a
					// slash and that path, for example "<web>/Docs/a.doc".
					LVTypeAnchor.HRef = MySPWeb.Url + "/" + ddvFile.Url;
					LVTypeAnchor.Attributes.Add("onclick", openDocString);

					Image typeImage = new Image();
					// IconUrl is the icon name SharePoint assigns to the file; it is served from
					// the shared layouts images folder.
					typeImage.ImageUrl = "/_layouts/images/" + ddvFile.IconUrl;
					typeImage.ToolTip = "Icon";

					LVTypeAnchor.Controls.Add(typeImage);

					LVTypeCell.Controls.Add(LVTypeAnchor);
					LVTypeCell.CssClass = "ms-vb-icon";
					LVTypeCell.Attributes["Style"] = "PADDING-LEFT: 4px; PADDING-TOP: 3px;";
					LVTypeCell.Wrap = false;

					dataRow.Cells.Add(LVTypeCell);

					// build our Name column
					curCell = "Name";
					TableCell LVNameCell = new TableCell();

					LVNameCell.CssClass = "ms-vb-title";
					LVNameCell.Attributes.Add("Style","PADDING-TOP:2px; PADDING-BOTTOM:2px;");

					// if the context menu is not shown, 
					// the link is just the raw link
					if (ShowContextMenu)
					{
						// This table holds the file's details as HTML attributes (checkout user,
						// icon, folder, server URL, item ID, context name) for the page's client
						// script, which is hooked up through onMouseOver.
						Table contextTable = new Table();
						contextTable.Height = new Unit("100%");
						contextTable.Width = new Unit("100%");
						contextTable.CssClass = "ms-unselectedtitle";
						contextTable.CellPadding = 0;
						contextTable.CellSpacing = 0;
						contextTable.Attributes.Add("onMouseOver","OnItem(this)");
						contextTable.Attributes.Add("SourceUrl", "");
						
						// COUId is left empty for a file nobody has checked out; otherwise it
						// holds the user ID of the person who has it checked out.
						if (ddvFile.CheckedOutBy == null) 
						{
							contextTable.Attributes.Add("COUId", "");
						}
						else 
						{
							contextTable.Attributes.Add("COUId", ddvFile.CheckedOutBy.ID.ToString());
		
						}
							
						contextTable.Attributes.Add("FSObjType", "0");
						// The icon name is followed by the pipe-separated open-with suffix, so a
						// file that is neither .doc nor .xls gets its IconUrl followed by "||".
						contextTable.Attributes.Add("DocIcon", ddvFile.IconUrl + openWithString);
						contextTable.Attributes.Add("FileType", "");
						contextTable.Attributes.Add("HTMLType", "");
						// The parent folder is fetched again through the web to get its
						// server-relative URL for the FileDirRef attribute, whereas
						// ddvFile.ParentFolder.Url is relative to the web.
						SPFolder folder = MySPWeb.GetFolder(ddvFile.ParentFolder.Url);
						contextTable.Attributes.Add("FileDirRef", folder.ServerRelativeUrl);
						contextTable.Attributes.Add("ServerUrl", SPEncode.HtmlEncode(ddvFile.ServerRelativeUrl));
						contextTable.Attributes.Add("ItemId", ddvFile.Item.ID.ToString());
						contextTable.Attributes.Add("CTXName", "ctx1");

						TableRow contextRow = new TableRow();

						TableCell contextCell = new TableCell();

						contextCell.Attributes.Add("width","100%");
						contextCell.CssClass = "ms-vb";
						
						HtmlAnchor titleLink = new HtmlAnchor();
						titleLink.Attributes.Add("onfocus","OnLink(this)");
						titleLink.HRef = MySPWeb.Url + "/" + ddvFile.Url;
						titleLink.InnerText = ddvFile.Name; 
						titleLink.Title = ddvFile.ParentFolder.Url;
						titleLink.Attributes.Add("onClick", openDocString);
						contextCell.Controls.Add(titleLink);
						contextRow.Cells.Add(contextCell);

						// This hidden 13px blank image keeps the second cell of the title table at
						// a fixed width.
						TableCell activeCell = new TableCell();
						Image activeImage = new Image();
						activeImage.ImageUrl = "/_layouts/images/blank.gif";
						activeImage.Width = new Unit("13px");
						activeImage.Attributes["Style"] = "Visibility: hidden;";
						activeCell.Controls.Add(activeImage);
						contextRow.Cells.Add(activeCell);

						contextTable.Rows.Add(contextRow);
						LVNameCell.Controls.Add(contextTable);
					}
					else 
					{
						// Without a context menu the name is a plain link; its tooltip is the
						// parent folder's web-relative URL, and clicking it runs the same
						// open-document script as the type icon.
						HtmlAnchor LVNameAnchor = new HtmlAnchor();
						LVNameAnchor.HRef = MySPWeb.Url + "/" + ddvFile.Url;
						LVNameAnchor.Title = ddvFile.ParentFolder.Url;
						LVNameAnchor.InnerText = ddvFile.Name; 
						LVNameAnchor.Attributes.Add("onClick", openDocString);

						LVNameCell.CssClass = "ms-vb2";
						LVNameCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
						LVNameCell.Wrap = false;
						LVNameCell.Controls.Add(LVNameAnchor);
					}

					dataRow.Cells.Add(LVNameCell);

					// build our K2Progress column
					curCell = "K2Progress";
					TableCell LVK2progressCell = new TableCell();
					// fieldExists guards the indexer, so items whose list has no progress column
					// get an empty cell instead of an exception. The icon appears for any
					// non-empty value.
					if (fieldExists(ddvFile.Item, "K2Progress")) 
					{
						if (ddvFile.Item["K2Progress"] != null && ddvFile.Item["K2Progress"].ToString().Length > 0) 
						{
							Image k2progressImage = new Image();
							k2progressImage.ImageUrl = "/_layouts/1033/images/k2action.gif";
							k2progressImage.ToolTip = "";

							LVK2progressCell.Controls.Add(k2progressImage);
						}
					}
					LVK2progressCell.CssClass = "ms-vb-icon";
					LVK2progressCell.Attributes["Style"] = "PADDING-LEFT: 4px; PADDING-TOP: 3px;";
					LVK2progressCell.Wrap = false;
					dataRow.Cells.Add(LVK2progressCell);

					// build our Modified column
					if (ShowModified)
					{
						curCell = "Modified";
						TableCell LVModifiedCell = new TableCell();
						LVModifiedCell.CssClass = "ms-vb2";
						LVModifiedCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
						LVModifiedCell.Wrap = false;
						// Uses the current culture's short date and time formats, joined by a
						// non-breaking space so the two parts stay on one line.
						LVModifiedCell.Text = ddvFile.TimeLastModified.ToShortDateString() + "&nbsp;" + ddvFile.TimeLastModified.ToShortTimeString();

						dataRow.Cells.Add(LVModifiedCell);

					}
					
					// build our Modified By column
					if (ShowModifiedBy)
					{
						curCell = "Modified By";
						
						TableCell LVModifiedByCell = new TableCell();
						LVModifiedByCell.CssClass = "ms-vb-user";

						Table tblContact = new Table();
						tblContact.CellSpacing = 0;
						tblContact.CellPadding = 0;

						TableRow tblContactTR = new TableRow();

						TableCell ico = new TableCell();
						ico.Attributes.Add("Style","padding-right: 3px;");

						Image modicoImage = new Image();
						modicoImage.BorderWidth = new Unit("0px");
						modicoImage.Attributes.Add("vAlign","middle");
						modicoImage.Attributes.Add("height","12px");
						modicoImage.Attributes.Add("width","12px");
						// When the blank image loads it calls IMNRC with the editor's email
						// address. The image starts as a blank 12px placeholder.
						modicoImage.Attributes.Add("onload", "IMNRC('" + ddvFile.ModifiedBy.Email + "')");
						modicoImage.ImageUrl = "/_layouts/images/blank.gif";
						ico.Controls.Add(modicoImage);

						tblContactTR.Cells.Add(ico);

						TableCell modifiedByNameCell = new TableCell();
						modifiedByNameCell.Attributes.Add("Style","padding-top: 1px;");
						modifiedByNameCell.CssClass = "ms-vb";
			
						HtmlAnchor modifiedByLink = new HtmlAnchor();
						// The user link points at UserDisp.aspx under the root web of the site,
						// with the user's numeric ID as the query string.
						modifiedByLink.HRef = MySPSite.RootWeb.Url + "/_layouts/1033/UserDisp.aspx?ID=" + ddvFile.ModifiedBy.ID;
						modifiedByLink.InnerText = ddvFile.ModifiedBy.Name;
						modifiedByNameCell.Controls.Add(modifiedByLink);
						tblContactTR.Cells.Add(modifiedByNameCell);

						tblContact.Rows.Add(tblContactTR);

						LVModifiedByCell.Controls.Add(tblContact);

						dataRow.Cells.Add(LVModifiedByCell);
					}

					// build our Checked Out To column
					if (ShowCheckedOutTo) 
					{
						curCell = "Checked Out To";

						TableCell LVcheckOutCell = new TableCell();
						LVcheckOutCell.CssClass = "ms-vb2";

						// if a link is needed (severside logic)
						
						if (ddvFile.CheckOutStatus.ToString().ToLower() == "longterm") 
						{
						
							HtmlAnchor NameLink = new HtmlAnchor();
							NameLink.HRef = MySPSite.RootWeb.Url + "/_layouts/1033/UserDisp.aspx?ID=" + ddvFile.CheckedOutBy.ID;
							NameLink.InnerText = ddvFile.CheckedOutBy.Name;
							LVcheckOutCell.Controls.Add(NameLink);
						}
						else 
						{
							LVcheckOutCell.Text = "&nbsp;";
						}

						dataRow.Cells.Add(LVcheckOutCell);	
					}
				
					// build our Created column
					if (ShowCreated) 
					{
						curCell = "Created";
						TableCell LVCreatedCell = new TableCell();
						LVCreatedCell.CssClass = "ms-vb2";
						LVCreatedCell.Text = ddvFile.TimeCreated.ToShortDateString() + "&nbsp;" + ddvFile.TimeCreated.ToShortTimeString();

						dataRow.Cells.Add(LVCreatedCell);	
					}
				
					// build our Created By column
					if (ShowCreatedBy) 
					{
						curCell = "Created By";
						TableCell LVCreatedByCell = new TableCell();
						LVCreatedByCell.CssClass = "ms-vb-user";

						Table tblContact = new Table();
						tblContact.CellSpacing = 0;
						tblContact.CellPadding = 0;

						TableRow tblContactTR = new TableRow();

						TableCell ico = new TableCell();
						ico.Attributes.Add("Style","padding-right: 3px;");

						Image createdicoImage = new Image();
						createdicoImage.BorderWidth = new Unit("0px");
						createdicoImage.Attributes.Add("vAlign","middle");
						createdicoImage.Attributes.Add("height","12px");
						createdicoImage.Attributes.Add("width","12px");
						createdicoImage.Attributes.Add("onload", "IMNRC('" + ddvFile.Author.Email + "')");
						createdicoImage.ImageUrl = "/_layouts/images/blank.gif";
						ico.Controls.Add(createdicoImage);
						
						tblContactTR.Cells.Add(ico);

						TableCell LVNameCell1 = new TableCell();
						LVNameCell1.Attributes.Add("Style","padding-top: 1px;");
						LVNameCell1.CssClass = "ms-vb";
			
						HtmlAnchor createdByLink = new HtmlAnchor();
						createdByLink.HRef = MySPSite.RootWeb.Url + "/_layouts/1033/UserDisp.aspx?ID=" + ddvFile.Author.ID;
						createdByLink.InnerText = ddvFile.Author.Name;
						LVNameCell1.Controls.Add(createdByLink);
						tblContactTR.Cells.Add(LVNameCell1);

						tblContact.Rows.Add(tblContactTR);
						LVCreatedByCell.Controls.Add(tblContact);

						dataRow.Cells.Add(LVCreatedByCell);	
					}

					// build our File Size column
					if (ShowFileSize) 
					{
						curCell = "File Size";
						TableCell fileSizeCell = new TableCell();
						fileSizeCell.CssClass = "ms-vb2";
						// TotalLength is written as a plain number, with no unit or thousands
						// formatting.
						fileSizeCell.Text = ddvFile.TotalLength.ToString();

						dataRow.Cells.Add(fileSizeCell);
					}

					// build our column to close out the row
					TableCell dataCell5 = new TableCell();
					dataCell5.CssClass = "ms-vb2";
					dataCell5.Text = "&nbsp;";

					dataRow.Cells.Add(dataCell5);

					dataRows.Add(dataRow);
				}

				// empty view?
				if (dataRows.Count == 0) 
				{
					dataRow = new TableRow();

					TableCell firstEmptyCell = new TableCell();
					dataRow.Cells.Add(firstEmptyCell);

					TableCell noFilesCell = new TableCell();
                    noFilesCell.ID = "NoFiles";
                    noFilesCell.Text = ResourceMngr.GetString("lblNoDocumentsToList", CultInfo);
					noFilesCell.CssClass = "ms-descriptiontext";
					noFilesCell.Attributes.Add("Style","PADDING-TOP: 4px;");
					noFilesCell.ColumnSpan = 6;

					dataRow.Cells.Add(noFilesCell);
					dataRows.Add(dataRow);
				}

				// ToArray with typeof(TableRow) builds a real TableRow[], which is what allows
				// RenderListViewControl to cast the returned Array.
				return dataRows.ToArray(typeof(TableRow));
			}
			catch (Exception Ex) 
			{
				// The wrapping message names the column being built when the failure happened; for
				// example, a missing author on a file gives "Error creating rows for table
				// (Created By)", with the original exception as the inner exception.
				throw new Exception("Error creating rows for table (" + curCell + ")", Ex);
			}
		}

        /// <summary>
        /// Creates the rows to be added to the grid
        /// </summary>
        /// <returns></returns>
        private Array K2FileRows()
        {
            // Tracks the column being built, as in FileRows, so the catch block can name it.
            string curCell = "";

            try
            {
                //Build Files Table
                ArrayList dataRows = new ArrayList();
                TableRow dataRow = null;
                int count = 0;
                // foundInList is reset for each attached file. fileInSP keeps the last match, but
                // it is only read when foundInList is true for the current file.
                bool foundInList = false;
                SPFile fileInSP = null;
                SPFolder fileInFolder = null;

                // Each attached entry holds the server URL, web URL, folder and file path, file
                // name and icon name needed to find the file again or to describe it when it is
                // gone.
                foreach (SourceCode.SharePoint.HelperClasses.File file in this.AttachedFiles)
                {
                    foundInList = false;
                    // The file is looked up in its own site and web, which may differ from
                    // MySPSite and MySPWeb; all links in a found row are built from this web.
                    SPSite site = new SPSite(file.ServerUrl);
                    SPWeb web = site.OpenWeb(file.SiteUrl);
                    fileInFolder = web.GetFolder(file.Folder);
                    // Scans the stored folder for a file whose absolute URL equals the stored file
                    // path's absolute URL, ignoring case, so ".../Docs/A.doc" matches
                    // ".../docs/a.doc". The first match ends the scan.
                    foreach (SPFile spFile in fileInFolder.Files)
                    {
                        string spFileUrl = spFile.ParentFolder.ParentWeb.Site.MakeFullUrl(spFile.ServerRelativeUrl);
                        SPFile file2 = web.GetFile(file.FolderAndFileURL);
                        string file2Url = file2.ParentFolder.ParentWeb.Site.MakeFullUrl(file2.ServerRelativeUrl);
                        if (file2Url.ToLower() == spFileUrl.ToLower())
                        {
                            foundInList = true;
                            fileInSP = spFile;
                            break;
                        }
                    }

                    // The count advances for found and missing files alike, so checkbox numbers
                    // follow each file's position in AttachedFiles.
                    count++;

                    // A found file gets a full row like those in FileRows. A missing one gets a
                    // reduced row built from the stored file name and icon, with "N/A" in each
                    // optional column.
                    if (foundInList)
                    {
                        dataRow = new TableRow();
                        dataRow.Height = new Unit("18px");

                        string openDocString = GetOpenDocString(fileInSP.Name);
                        string openWithString = GetOpenWithString(fileInSP.Name);

                        //build the first column (if the column added is the second column, everything is off)
                        TableCell dataCell0 = new TableCell();
                        dataCell0.CssClass = "ms-vh2";
                        dataCell0.Width = new Unit("1px");
                        dataCell0.Wrap = false;
                        dataCell0.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 3px; PADDING-LEFT: 3px; PADDING-TOP: 6px;";
                        dataRow.Cells.Add(dataCell0);

                        if (ShowCheckBox)
                        {
                            curCell = "Checkbox";
                            TableCell dataCell = new TableCell();
                            // In this builder the checkbox cell is right-aligned and 5px wide, and
                            // the type cell gets more left padding than in FileRows.
                            dataCell.HorizontalAlign = HorizontalAlign.Right;
                            dataCell.Width = new Unit("5px");
                            CheckBox cbSelect = new CheckBox();
                            cbSelect.ID = "CheckBox" + GetCountString(count);
                            cbSelect.CssClass = "ms-check";
                            dataCell.Controls.Add(cbSelect);
                            dataRow.Cells.Add(dataCell);
                        }

                        // build our type column
                        curCell = "Type";
                        TableCell LVTypeCell = new TableCell();
                        LVTypeCell.Width = new Unit("15px");
                        HtmlAnchor LVTypeAnchor = new HtmlAnchor();
                        LVTypeAnchor.HRef = web.Url + "/" + fileInSP.Url;
                        LVTypeAnchor.Attributes.Add("onclick", openDocString);

                        Image typeImage = new Image();
                        typeImage.ImageUrl = "/_layouts/images/" + fileInSP.IconUrl;
                        typeImage.ToolTip = "Icon";

                        LVTypeAnchor.Controls.Add(typeImage);

                        LVTypeCell.Controls.Add(LVTypeAnchor);
                        LVTypeCell.CssClass = "ms-vb-icon";
                        LVTypeCell.Attributes["Style"] = "PADDING-TOP: 3px; PADDING-LEFT: 10px";
                        LVTypeCell.Wrap = false;

                        dataRow.Cells.Add(LVTypeCell);

                        // build our Name column
                        curCell = "Name";
                        TableCell LVNameCell = new TableCell();

                        LVNameCell.CssClass = "ms-vb-title";
                        LVNameCell.Attributes.Add("Style", "PADDING-TOP:2px; PADDING-BOTTOM:2px;");

                        // if the context menu is not shown, 
                        // the link is just the raw link
                        if (ShowContextMenu)
                        {
                            Table contextTable = new Table();
                            contextTable.Height = new Unit("100%");
                            contextTable.Width = new Unit("100%");
                            contextTable.CssClass = "ms-unselectedtitle";
                            contextTable.CellPadding = 0;
                            contextTable.CellSpacing = 0;
                            contextTable.Attributes.Add("onMouseOver", "OnItem(this)");
                            contextTable.Attributes.Add("SourceUrl", "");

                            if (fileInSP.CheckedOutBy == null)
                            {
                                contextTable.Attributes.Add("COUId", "");
                            }
                            else
                            {
                                contextTable.Attributes.Add("COUId", fileInSP.CheckedOutBy.ID.ToString());

                            }

                            contextTable.Attributes.Add("FSObjType", "0");
                            contextTable.Attributes.Add("DocIcon", fileInSP.IconUrl + openWithString);
                            contextTable.Attributes.Add("FileType", "");
                            contextTable.Attributes.Add("HTMLType", "");
                            SPFolder folder = web.GetFolder(fileInSP.ParentFolder.Url);
                            contextTable.Attributes.Add("FileDirRef", folder.ServerRelativeUrl);
                            contextTable.Attributes.Add("ServerUrl", SPEncode.HtmlEncode(fileInSP.ServerRelativeUrl));
                            contextTable.Attributes.Add("ItemId", fileInSP.Item.ID.ToString());
                            contextTable.Attributes.Add("CTXName", "ctx1");

                            TableRow contextRow = new TableRow();

                            TableCell contextCell = new TableCell();

                            contextCell.Attributes.Add("width", "100%");
                            contextCell.CssClass = "ms-vb";

                            HtmlAnchor titleLink = new HtmlAnchor();
                            titleLink.Attributes.Add("onfocus", "OnLink(this)");
                            titleLink.HRef = web.Url + "/" + fileInSP.Url;
                            titleLink.InnerText = fileInSP.Name;
                            titleLink.Title = fileInSP.ParentFolder.Url;
                            titleLink.Attributes.Add("onClick", openDocString);
                            contextCell.Controls.Add(titleLink);
                            // Besides the progress column, a file whose progress value is exactly
                            // "Pending" also gets a blank spacer and the progress icon next to its
                            // name. The same check is repeated in the plain-link branch below.
                            if (fieldExists(fileInSP.Item, "K2Progress"))
                            {
                                if (fileInSP.Item["K2Progress"] != null && fileInSP.Item["K2Progress"].ToString() == "Pending")
                                {

                                    HtmlImage imageBlank = new HtmlImage();
                                    imageBlank.Src = "/_layouts/images/blank.gif";
                                    contextCell.Controls.Add(imageBlank);
                                    HtmlImage k2progressImage = new HtmlImage();
                                    k2progressImage.Src = "/_layouts/1033/images/k2action.gif";
                                    contextCell.Controls.Add(k2progressImage);
                                }
                            }
                            contextRow.Cells.Add(contextCell);

                            TableCell activeCell = new TableCell();
                            Image activeImage = new Image();
                            activeImage.ImageUrl = "/_layouts/images/blank.gif";
                            activeImage.Width = new Unit("13px");
                            activeImage.Attributes["Style"] = "Visibility: hidden;";
                            activeCell.Controls.Add(activeImage);
                            contextRow.Cells.Add(activeCell);

                            contextTable.Rows.Add(contextRow);
                            LVNameCell.Controls.Add(contextTable);
                        }
                        else
                        {
                            HtmlAnchor LVNameAnchor = new HtmlAnchor();
                            LVNameAnchor.HRef = web.Url + "/" + fileInSP.Url;
                            LVNameAnchor.Title = fileInSP.ParentFolder.Url;
                            LVNameAnchor.InnerText = fileInSP.Name;
                            LVNameAnchor.Attributes.Add("onClick", openDocString);

                            LVNameCell.CssClass = "ms-vb2";
                            LVNameCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
                            LVNameCell.Wrap = false;
                            LVNameCell.Controls.Add(LVNameAnchor);
                            if (fieldExists(fileInSP.Item, "K2Progress"))
                            {
                                if (fileInSP.Item["K2Progress"] != null && fileInSP.Item["K2Progress"].ToString() == "Pending")
                                {

                                    HtmlImage imageBlank = new HtmlImage();
                                    imageBlank.Src = "/_layouts/images/blank.gif";
                                    LVNameCell.Controls.Add(imageBlank);
                                    HtmlImage k2progressImage = new HtmlImage();
                                    k2progressImage.Src = "/_layouts/1033/images/k2action.gif";
                                    LVNameCell.Controls.Add(k2progressImage);
                                }
                            }
                        }

                        dataRow.Cells.Add(LVNameCell);

                        // build our K2Progress column
                        curCell = "K2Progress";
                        TableCell LVK2progressCell = new TableCell();
                        LVTypeCell.Width = new Unit("25px");
                        if (fieldExists(fileInSP.Item, "K2Progress"))
                        {
                            // The progress column icon appears for any non-empty value, not only
                            // "Pending".
                            if (fileInSP.Item["K2Progress"] != null && fileInSP.Item["K2Progress"].ToString().Length > 0)
                            {
                                Image k2progressImage = new Image();
                                k2progressImage.ImageUrl = "/_layouts/1033/images/k2action.gif";
                                k2progressImage.ToolTip = "";

                                LVK2progressCell.Controls.Add(k2progressImage);
                            }
                        }
                        LVK2progressCell.CssClass = "ms-vb-icon";
                        LVK2progressCell.Attributes["Style"] = "PADDING-RIGHT: 12px; PADDING-TOP: 3px;";
                        LVK2progressCell.Wrap = false;
                        dataRow.Cells.Add(LVK2progressCell);

                        // build our Modified column
                        if (ShowModified)
                        {
                            curCell = "Modified";
                            TableCell LVModifiedCell = new TableCell();
                            LVModifiedCell.CssClass = "ms-vb2";
                            LVModifiedCell.Attributes["Style"] = "PADDING-TOP: 3px;";
                            LVModifiedCell.Wrap = false;
                            LVModifiedCell.Text = fileInSP.TimeLastModified.ToShortDateString() + "&nbsp;" + fileInSP.TimeLastModified.ToShortTimeString();

                            dataRow.Cells.Add(LVModifiedCell);

                        }

                        // build our Modified By column
                        if (ShowModifiedBy)
                        {
                            curCell = "Modified By";

                            TableCell LVModifiedByCell = new TableCell();
                            LVModifiedByCell.CssClass = "ms-vb-user";

                            Table tblContact = new Table();
                            tblContact.CellSpacing = 0;
                            tblContact.CellPadding = 0;

                            TableRow tblContactTR = new TableRow();

                            TableCell ico = new TableCell();
                            ico.Attributes.Add("Style", "padding-right: 3px;");

                            Image modicoImage = new Image();
                            modicoImage.BorderWidth = new Unit("0px");
                            modicoImage.Attributes.Add("vAlign", "middle");
                            modicoImage.Attributes.Add("height", "12px");
                            modicoImage.Attributes.Add("width", "12px");
                            modicoImage.Attributes.Add("onload", "IMNRC('" + fileInSP.ModifiedBy.Email + "')");
                            modicoImage.ImageUrl = "/_layouts/images/blank.gif";
                            ico.Controls.Add(modicoImage);

                            tblContactTR.Cells.Add(ico);

                            TableCell modifiedByNameCell = new TableCell();
                            modifiedByNameCell.Attributes.Add("Style", "padding-top: 1px;");
                            modifiedByNameCell.CssClass = "ms-vb";

                            HtmlAnchor modifiedByLink = new HtmlAnchor();
                            // User links here use the root web of the attached file's own site,
                            // not MySPSite.
                            modifiedByLink.HRef = site.RootWeb.Url + "/_layouts/1033/UserDisp.aspx?ID=" + fileInSP.ModifiedBy.ID;
                            modifiedByLink.InnerText = fileInSP.ModifiedBy.Name;
                            modifiedByNameCell.Controls.Add(modifiedByLink);
                            tblContactTR.Cells.Add(modifiedByNameCell);

                            tblContact.Rows.Add(tblContactTR);

                            LVModifiedByCell.Controls.Add(tblContact);

                            dataRow.Cells.Add(LVModifiedByCell);
                        }

                        // build our Checked Out To column
                        if (ShowCheckedOutTo)
                        {
                            curCell = "Checked Out To";

                            TableCell LVcheckOutCell = new TableCell();
                            LVcheckOutCell.CssClass = "ms-vb2";

                            // if a link is needed (severside logic)

                            if (fileInSP.CheckOutStatus.ToString().ToLower() == "longterm")
                            {

                                HtmlAnchor NameLink = new HtmlAnchor();
                                NameLink.HRef = site.RootWeb.Url + "/_layouts/1033/UserDisp.aspx?ID=" + fileInSP.CheckedOutBy.ID;
                                NameLink.InnerText = fileInSP.CheckedOutBy.Name;
                                LVcheckOutCell.Controls.Add(NameLink);
                            }
                            else
                            {
                                LVcheckOutCell.Text = "&nbsp;";
                            }

                            dataRow.Cells.Add(LVcheckOutCell);
                        }

                        // build our Created column
                        if (ShowCreated)
                        {
                            curCell = "Created";
                            TableCell LVCreatedCell = new TableCell();
                            LVCreatedCell.CssClass = "ms-vb2";
                            LVCreatedCell.Text = fileInSP.TimeCreated.ToShortDateString() + "&nbsp;" + fileInSP.TimeCreated.ToShortTimeString();

                            dataRow.Cells.Add(LVCreatedCell);
                        }

                        // build our Created By column
                        if (ShowCreatedBy)
                        {
                            curCell = "Created By";
                            TableCell LVCreatedByCell = new TableCell();
                            LVCreatedByCell.CssClass = "ms-vb-user";

                            Table tblContact = new Table();
                            tblContact.CellSpacing = 0;
                            tblContact.CellPadding = 0;

                            TableRow tblContactTR = new TableRow();

                            TableCell ico = new TableCell();
                            ico.Attributes.Add("Style", "padding-right: 3px;");

                            Image createdicoImage = new Image();
                            createdicoImage.BorderWidth = new Unit("0px");
                            createdicoImage.Attributes.Add("vAlign", "middle");
                            createdicoImage.Attributes.Add("height", "12px");
                            createdicoImage.Attributes.Add("width", "12px");
                            createdicoImage.Attributes.Add("onload", "IMNRC('" + fileInSP.Author.Email + "')");
                            createdicoImage.ImageUrl = "/_layouts/images/blank.gif";
                            ico.Controls.Add(createdicoImage);

                            tblContactTR.Cells.Add(ico);

                            TableCell LVNameCell1 = new TableCell();
                            LVNameCell1.Attributes.Add("Style", "padding-top: 1px;");
                            LVNameCell1.CssClass = "ms-vb";

                            HtmlAnchor createdByLink = new HtmlAnchor();
                            createdByLink.HRef = site.RootWeb.Url + "/_layouts/1033/UserDisp.aspx?ID=" + fileInSP.Author.ID;
                            createdByLink.InnerText = fileInSP.Author.Name;
                            LVNameCell1.Controls.Add(createdByLink);
                            tblContactTR.Cells.Add(LVNameCell1);

                            tblContact.Rows.Add(tblContactTR);
                            LVCreatedByCell.Controls.Add(tblContact);

                            dataRow.Cells.Add(LVCreatedByCell);
                        }

                        // build our File Size column
                        if (ShowFileSize)
                        {
                            curCell = "File Size";
                            TableCell fileSizeCell = new TableCell();
                            fileSizeCell.CssClass = "ms-vb2";
                            fileSizeCell.Text = fileInSP.TotalLength.ToString();

                            dataRow.Cells.Add(fileSizeCell);
                        }

                        // build our column to close out the row
                        TableCell dataCell5 = new TableCell();
                        dataCell5.CssClass = "ms-vb2";
                        dataCell5.Text = "&nbsp;";

                        dataRow.Cells.Add(dataCell5);

                        dataRows.Add(dataRow);
                    }
                    else
                    {
                        // A file no longer found in its stored folder still gets a row, so the
                        // user can see that an attached file has gone missing.
                        dataRow = new TableRow();
                        dataRow.Height = new Unit("18px");

                        //build the first column (if the column added is the second column, everything is off)
                        TableCell dataCell0 = new TableCell();
                        dataCell0.CssClass = "ms-vh2";
                        dataCell0.Width = new Unit("1px");
                        dataCell0.Wrap = false;
                        dataCell0.Attributes["Style"] = "PADDING-BOTTOM: 6px; PADDING-RIGHT: 3px; PADDING-LEFT: 3px; PADDING-TOP: 6px;";
                        dataRow.Cells.Add(dataCell0);

                        // build our type column
                        curCell = "Type";
                        TableCell LVTypeCell = new TableCell();
                        LVTypeCell.Width = new Unit("15px");

                        Image typeImage = new Image();
                        // file.Image is the icon name stored with the attachment, because no
                        // SPFile exists to supply IconUrl.
                        typeImage.ImageUrl = "/_layouts/images/" + file.Image;
                        typeImage.ToolTip = "Icon";

                        LVTypeCell.Controls.Add(typeImage);

                        LVTypeCell.CssClass = "ms-vb-icon";
                        LVTypeCell.Attributes["Style"] = "PADDING-TOP: 3px; PADDING-LEFT: 10px;";
                        LVTypeCell.Wrap = false;

                        dataRow.Cells.Add(LVTypeCell);

                        // build our Name column
                        curCell = "Name";
                        TableCell LVNameCell = new TableCell();

                        // The name cell spans two columns, covering Name and the progress column,
                        // because this row adds no progress cell of its own.
                        LVNameCell.ColumnSpan = 2;
                        LVNameCell.CssClass = "ms-vb-title";
                        LVNameCell.Attributes.Add("Style", "PADDING-TOP:2px; PADDING-BOTTOM:2px;");
                        LVNameCell.Text = file.FileName;
                        LVNameCell.CssClass = "ms-vb2";
                        LVNameCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
                        LVNameCell.Wrap = false;

                        dataRow.Cells.Add(LVNameCell);

                        // build our Modified column
                        if (ShowModified)
                        {
                            curCell = "Modified";
                            TableCell LVModifiedCell = new TableCell();
                            LVModifiedCell.CssClass = "ms-vb2";
                            LVModifiedCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
                            LVModifiedCell.Wrap = false;
                            // Each optional column shows "N/A", because the stored attachment
                            // carries no dates, users or size.
                            LVModifiedCell.Text = "N/A";

                            dataRow.Cells.Add(LVModifiedCell);

                        }

                        // build our Modified By column
                        if (ShowModifiedBy)
                        {
                            curCell = "Modified By";

                            TableCell LVModifiedByCell = new TableCell();
                            LVModifiedByCell.CssClass = "ms-vb-user";

                            LVModifiedByCell.Text = "N/A";

                            dataRow.Cells.Add(LVModifiedByCell);
                        }

                        // build our Checked Out To column
                        if (ShowCheckedOutTo)
                        {
                            curCell = "Checked Out To";

                            TableCell LVcheckOutCell = new TableCell();
                            LVcheckOutCell.CssClass = "ms-vb2";

                            LVcheckOutCell.Text = "N/A";


                            dataRow.Cells.Add(LVcheckOutCell);
                        }

                        // build our Created column
                        if (ShowCreated)
                        {
                            curCell = "Created";
                            TableCell LVCreatedCell = new TableCell();
                            LVCreatedCell.CssClass = "ms-vb2";
                            LVCreatedCell.Text = "N/A";

                            dataRow.Cells.Add(LVCreatedCell);
                        }

                        // build our Created By column
                        if (ShowCreatedBy)
                        {
                            curCell = "Created By";
                            TableCell LVCreatedByCell = new TableCell();
                            LVCreatedByCell.CssClass = "ms-vb-user";

                            LVCreatedByCell.Text = "N/A";

                            dataRow.Cells.Add(LVCreatedByCell);
                        }

                        // build our File Size column
                        if (ShowFileSize)
                        {
                            curCell = "File Size";
                            TableCell fileSizeCell = new TableCell();
                            fileSizeCell.CssClass = "ms-vb2";

                            fileSizeCell.Text = "N/A";

                            dataRow.Cells.Add(fileSizeCell);
                        }

                        // build our column to close out the row
                        TableCell dataCell5 = new TableCell();
                        dataCell5.CssClass = "ms-vb2";
                        dataCell5.Text = "&nbsp;";

                        dataRow.Cells.Add(dataCell5);

                        dataRows.Add(dataRow);
                    }
                }

                // Unlike FileRows, no "no documents" row is added, so an empty AttachedFiles
                // renders just the header.
                return dataRows.ToArray(typeof(TableRow));
            }
            catch (Exception Ex)
            {
                throw new Exception("Error creating rows for table (" + curCell + ")", Ex);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Renders the files in a grid.
        /// </summary>
        /// <param name="showK2Files">if set to <c>true</c> [show K2 files].</param>
		internal void RenderListViewControl(bool showK2Files) 
		{
			// The order matters: the error label is hidden and the old rows are cleared before
			// AddContextInfo runs. AddContextInfo reads MySPList.RootFolder and throws if no list
			// resolved, and that happens before any row is built.
			InitControls();
			InitTable();
			AddContextInfo();

			// add header
			tblListView.Rows.Add(HeaderRow());

			// add files
			TableRow[] tableRows = null;
			// FilesFromK2 decides the row source: AttachedFiles through K2FileRows, otherwise
			// RetrievedFiles through FileRows.
			if (FilesFromK2) 
			{
				tableRows = (TableRow[])K2FileRows();
			}
			else 
			{
				tableRows = (TableRow[])FileRows();
			}

			// Data rows always follow the single header row; K2FileRows with no attached files
			// adds nothing here.
			tblListView.Rows.AddRange(tableRows);
			
			tblListView.Visible = true;
		}

        /// <summary>
        /// This method will clear the file list
        /// </summary>
		public void ClearFiles() 
		{
			// The list is emptied in place, so this also empties a list that the getter has just
			// loaded from ViewState.
			RetrievedFiles.Clear();
		}

        /// <summary>
        /// Simply hides the error
        /// </summary>
		private void InitControls() 
		{
			lblErrorMsg.Visible = false;
		}

        /// <summary>
        /// Adds context info thet is used in the methods above.
        /// </summary>
		private void AddContextInfo() 
		{
			// Fills the public context fields from the current web and list. For a list whose root
			// folder is "Docs", displayFormUrl becomes "<web>/Docs/Forms/DispForm.aspx", with the
			// folder name URL-encoded.
			ctxListID = _listID.ToString();
			HttpPath = MySPWeb.Url + "/_vti_bin/owssvr.dll?CS=109";
			HttpRoot = MySPWeb.Url;
			displayFormUrl = MySPWeb.Url + "/" + SPEncode.UrlEncode(MySPList.RootFolder.Name) + "/Forms/DispForm.aspx";
			editFormUrl = MySPWeb.Url + "/" + SPEncode.UrlEncode(MySPList.RootFolder.Name) + "/Forms/EditForm.aspx";
		}

        /// <summary>
        /// Creates the 'open in office' string
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
		private string GetOpenDocString(string fileName) 
		{
			// Only the text after the last dot counts, compared case-sensitively. "budget.xls"
			// gets the variant that passes 'TRUE' and SharePoint.OpenDocuments.2, while
			// "BUDGET.XLS" or a name without a dot gets the plain variant.
			string[] fileNameParts = fileName.Split('.');

			string openDocString = "";

			if (fileNameParts.GetValue(fileNameParts.GetUpperBound(0)).ToString() == "doc" || fileNameParts.GetValue(fileNameParts.GetUpperBound(0)).ToString() == "xls") 
			{
				openDocString = "DispDocItemEx(this,'FALSE','FALSE','TRUE','SharePoint.OpenDocuments.2')";
			}
			else 
			{
				openDocString = "DispDocItemEx(this,'FALSE','FALSE','FALSE','')";
			}

			return openDocString;
		}

        /// <summary>
        /// Gets the open with string.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
		private string GetOpenWithString(string fileName) 
		{
			// Builds a pipe-separated suffix from the last dot-separated part: one value for
			// "doc", another for "xls", and "||" for anything else, including upper-case
			// extensions. FileRows appends it to the icon name in the DocIcon attribute.
			string[] fileNameParts = fileName.Split('.');

			string openWithString = "";

			if (fileNameParts.GetValue(fileNameParts.GetUpperBound(0)).ToString() == "doc") 
			{
				openWithString = "|Microsoft Office Word|SharePoint.OpenDocuments";
			}
			else if (fileNameParts.GetValue(fileNameParts.GetUpperBound(0)).ToString() == "xls") 
			{
				openWithString = "|Microsoft Office Excel|SharePoint.OpenDocuments";
			}
			else 
			{
				openWithString = "||";
			}

			return openWithString;
		}

        /// <summary>
        /// Gets the control by value.
        /// </summary>
        /// <param name="controlID">The control ID.</param>
        /// <returns></returns>
		private string GetControlByValue(string controlID) 
		{
			// Returns the value of the first form field whose key contains controlID anywhere, cut
			// at the first comma, or "" when no key matches. A checked checkbox posts "on", and an
			// unchecked one posts nothing, which gives "".
			for (int i = 0; i < HttpContext.Current.Request.Form.Count; i++) 
			{
				if (HttpContext.Current.Request.Form.Keys[i].IndexOf(controlID) != -1) 
				{
					return HttpContext.Current.Request.Form[i].Split(',')[0];
				} 
			}
			return "";			
		}

        /// <summary>
        /// Gets the list based on a name
        /// </summary>
        /// <param name="listName">Name of the list.</param>
        /// <returns></returns>
		private SPList GetList(string listName) 
		{
			// Returns the first list whose root folder name equals listName exactly, with case
			// counting, or null when none matches. ShowFiles treats null as "list not found".
			foreach (SPList list in MySPWeb.Lists) 
			{
				if (list.RootFolder.Name == listName) 
				{
					return list;
				}
			}

			return null;
		}

        /// <summary>
        /// Simply takes off the last folder in the folder path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
		private string GetFullFolderUrl(string path) 
		{
			string[] pathParts = path.Split('/');
			string newPath = "";

			for (int i = 0; i < pathParts.Length - 1; i++) 
			{
				newPath += pathParts.GetValue(i).ToString() + "/";
			}

			return newPath.Substring(0, newPath.Length - 1);
		}

        /// <summary>
        /// This method validates if the K2Progress column exists, because some calls
        /// are being made to tasklists with new sites created from the custom K2 
        /// template, this fix will obscure the error that occured.
        /// </summary>
        /// <param name="fileItem">The file item.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns></returns>
		private bool fieldExists(SPListItem fileItem, string fieldName) 
		{
			// Scans the item's fields for one titled "K2Progress". If reading the fields throws an
			// exception whose message contains "Value does not fall within the expected range",
			// the method returns false; any other exception is re-thrown.
			bool exists = false;

			try 
			{
				foreach (SPField field in fileItem.Fields) 
				{
					if (field.Title == "K2Progress") 
					{ 
						exists = true;
						break;
					}
				}
			}
			catch (Exception Ex) 
			{
				if (Ex.Message.IndexOf("Value does not fall within the expected range") > -1) 
				{
					exists = false;
				}
				else 
				{
					throw;
				}
			}
			
			return exists;
		}


		private void ShowFiles() 
		{
			ClearFiles();

			if (MySPFolder == null) 
			{
				throw new Exception("Please supply a SPList context.");
			}

			if (ShowAllFiles) 
			{
				GetAllFiles();
			}

			if (ShowUnSelectedFiles && AttachedFiles == null)
			{
				GetOtherFiles();
			}

			if (ShowSelectedFiles && AttachedFiles != null) 
			{
				GetSelectedFiles();
			}
			try 
			{
 				RenderListViewControl(false);
			}
			catch (Exception Ex) 
			{
				throw new Exception(Ex.Message, Ex.InnerException);
			}
		}


		#region Methods

		// ShowFiles - adds all necessary files to the list
        /// <summary>
        /// Displays the files.
        /// </summary>
        /// <param name="folderURL">The folder URL.</param>
        /// <param name="listName">Name of the list.</param>
		public void ShowFiles(string folderURL, string listName) 
		{
			ClearFiles();

            // An empty folderURL keeps the folder and list already stored, which is how a postback
            // re-lists without the arguments being supplied again.
            if (folderURL.Length > 0)
            {
                FolderURL = folderURL; 
                MySPList = GetList(listName);
                // When the list name matches no list, the error is shown through cvFileError and
                // nothing is retrieved or rendered.
                if (MySPList == null) 
                {
                    cvFileError.ErrorMessage = "Could not locate the specified SPList";
                    cvFileError.IsValid = false;
                    return;
                }
                ListID = MySPList.ID;
            }

            // Folder resolution goes through FolderURL, so when no folder URL has ever been set
            // this throws before any retrieval.
            if (MySPFolder == null) 
			{
				throw new Exception("Please supply a SPList context.");
			}

			// The modes are not exclusive; DisplayType ends up naming the last mode that ran. For
			// example, with ShowAllFiles and ShowSelectedFiles both true, all folder files are
			// loaded, attached files from elsewhere are added, and DisplayType becomes
			// "SelectedFiles".
			if (ShowAllFiles) 
			{
                DisplayType = "AllFiles";
				GetAllFiles();
			}
			
			if (ShowUnSelectedFiles && AttachedFiles != null)
			{
                DisplayType = "OtherFiles";
				GetOtherFiles();
			}

			if (ShowSelectedFiles && AttachedFiles != null) 
			{
                DisplayType = "SelectedFiles";
				GetSelectedFiles();
			}

			// A failure that has an inner exception, such as FileRows' wrapper, is rebuilt with
			// the same message and inner exception. Without one, the original exception is
			// re-thrown with its stack intact.
			try 
			{
				RenderListViewControl(false);
			}
			catch (Exception Ex) 
			{
				if (Ex.InnerException != null) 
				{
					throw new Exception(Ex.Message, Ex.InnerException);
				}
				else 
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Rebuilds the file list for the recorded DisplayType and pairs each file with the posted
		/// checkbox of the same position. A file's item is selected when its CheckBox value is
		/// "on". The checkboxes are read from the raw form, so they do not need to be recreated on
		/// the postback, but the retrieval must return the files in the order they were rendered.
		/// </summary>
		public ListItemCollection FileList() 
		{
			if (DisplayType == "AllFiles") 
			{
				GetAllFiles();
			}

			if (DisplayType == "OtherFiles") 
			{
				GetOtherFiles();
			}

			if (DisplayType == "SelectedFiles") 
			{
				GetSelectedFiles();
			}

			ListItemCollection items = new ListItemCollection();
			int count = 0;

			foreach (SPFile file in RetrievedFiles) 
			{
				count++;

				// For the third file this looks for a form key containing "CheckBox00003", the ID
				// FileRows gave that row.
				string cbSelect = GetControlByValue("CheckBox" + GetCountString(count));
				ListItem newItem = new ListItem();
				newItem.Text = file.Name;
				// The value is the file's web-relative URL, which lnkSaveAndClose_Click passes to
				// GetFileDetails.
				newItem.Value = file.Url;

				if (cbSelect.ToLower() == "on") 
				{
					newItem.Selected = true;
				}

				items.Add(newItem);
			}
	
			return items;
		}

		// UploadFile - takes a file path to upload to the current site
		public void UploadFile(string srcUrl, string destUrl, bool overwrite) 
		{
			// Uploads a file from the server's own disk: srcUrl must be a local path that exists,
			// or an ArgumentException naming srcUrl is thrown.
			if (!System.IO.File.Exists(srcUrl)) 
			{
				throw new ArgumentException(string.Format("{0} does not exist", srcUrl), "srcUrl");
			}

			// The whole file is read into one byte array and the stream is closed before the
			// upload, so the temporary file can be deleted right afterwards.
			FileStream srcFs = System.IO.File.OpenRead(srcUrl);
			byte[] content = new byte[srcFs.Length];
			srcFs.Read(content, 0, (int)srcFs.Length);
			srcFs.Close();

			// destUrl is handed to the web's file collection together with the overwrite flag, so
			// whether an existing file is replaced is left to SharePoint.
			MySPWeb.Files.Add(destUrl, content, overwrite);
		}

		// GetFileName - returns the last part of a path
		private string GetFileName(string url) 
		{
			// Splits on backslashes only, so "C:\temp\report.doc" gives "report.doc", while a
			// value with no backslash is returned whole.
			string[] pathParts = url.Split('\\');
			return pathParts.GetValue(pathParts.Length-1).ToString();
		}
		
		// GetFileDetails - takes a file URL and retrieves all its attributes for file collection
		protected SourceCode.SharePoint.HelperClasses.File GetFileDetails(string fileURL) 
		{
			try 
			{
				// Describes a file of the current web, identified by its web-relative URL, as the
				// helper File object that is stored in the saved collection. K2FileRows and
				// GetSelectedFiles later reopen the file from the server, web, folder and path
				// values set here.
				SPFile file = MySPWeb.GetFile(fileURL);
				
				SourceCode.SharePoint.HelperClasses.File fileInfo = new SourceCode.SharePoint.HelperClasses.File();
				
				fileInfo.FileName = file.Name;
				fileInfo.FolderAndFileURL = file.Url;
				fileInfo.Folder = file.ParentFolder.Url;
				fileInfo.SiteUrl = SPSHelper.GetSiteURL(MySPList.ParentWeb.ServerRelativeUrl);
				fileInfo.ServerUrl = SPSHelper.GetServerUrlOnly(MySPSite.Url);
				fileInfo.FileFullURL = MySPList.ParentWeb.Url + "/" + file.Url;
				fileInfo.ID = file.Item.ID;
				// The K2WorkflowData value is HTML-decoded into WorkflowDataXml. When the field is
				// missing, or its value is null, WorkflowDataXml is left unset.
				foreach (SPField field in file.Item.Fields) 
				{
					if (field.Title == "K2WorkflowData")
					{
						if (file.Item["K2WorkflowData"] == null) 
						{
							break;
						}
						fileInfo.WorkflowDataXml = HttpUtility.HtmlDecode(file.Item["K2WorkflowData"].ToString());
						break;
					}
				}
			
				return fileInfo;
			}
			catch (Exception) 
			{
				throw;
			}
		}

		// GetSelectedFiles - adds files that are assigned to a list item, only
		internal void GetSelectedFiles() 
		{
			// Adds to RetrievedFiles each attached file that is not already there and still exists
			// in its stored folder. An attached file that has been deleted or moved is left out.
			bool fileUndeleted;
			
			foreach (SourceCode.SharePoint.HelperClasses.File file in AttachedFiles) 
			{
				fileUndeleted = false;

				// An attached file counts as already listed when its stored full URL equals the
				// current web's URL, a slash and the listed file's path.
				foreach (SPFile spFile in RetrievedFiles) 
				{
					string fileFullUrl = MySPWeb.Url + "/" + spFile.Url;
					if (file.FileFullURL == fileFullUrl)
					{
						fileUndeleted = true;
                    }
				}
				
				SPSite site = new SPSite(file.ServerUrl);
				SPWeb web = site.OpenWeb(file.SiteUrl);

				// The lookup mirrors K2FileRows: a scan of the stored folder for a file whose
				// absolute URL equals the stored path's absolute URL, compared case-sensitively
				// here.
				if (!fileUndeleted) 
				{
					SPFolder fileInFolder = web.GetFolder(file.Folder);
                    
					foreach (SPFile spFile in fileInFolder.Files) 
					{
						string spFileUrl = spFile.ParentFolder.ParentWeb.Site.MakeFullUrl(spFile.ServerRelativeUrl);
						SPFile file2 = web.GetFile(file.FolderAndFileURL);
						string file2Url = file2.ParentFolder.ParentWeb.Site.MakeFullUrl(file2.ServerRelativeUrl);
						if (file2Url == spFileUrl) 
						{
							// file doesn't exist in list
							if (RetrievedFiles.Contains(spFile)) 
							{
								break;
                            }
							RetrievedFiles.Add(spFile);
							break;
						}
					}
				}
			}
		}

		string GetFileFullUrl(SourceCode.SharePoint.HelperClasses.File file) 
		{
			string fileUrl = file.ServerUrl;

			if (!fileUrl.EndsWith("/")) 
			{
				fileUrl += "/";
			}

			fileUrl += file.SiteUrl;

			if (!fileUrl.EndsWith("/")) 
			{
				fileUrl += "/";
			}

			fileUrl += file.FolderAndFileURL;

			return fileUrl;
		}

		// GetOtherFiles - adds all files except for those selected
		internal void GetOtherFiles() 
		{
			// Always starts from a fresh full listing of the folder and then removes each attached
			// file from it.
			RetrievedFiles.Clear();
			GetAllFiles();

			string fileFullUrl;
			string decodedUrl;
			foreach (SourceCode.SharePoint.HelperClasses.File file in AttachedFiles) 
			{
				foreach (SPFile spFile in RetrievedFiles) 
				{
					fileFullUrl = MySPWeb.Url + "/" + spFile.Url;
					// The stored URL is URL-decoded before comparison, so an encoded space in the
					// stored value matches the plain space in the web URL built just above.
					decodedUrl = SPEncode.UrlDecodeAsUrl(file.FileFullURL);

					if (decodedUrl == fileFullUrl) 
					{
						RetrievedFiles.Remove(spFile);
                        // Leaving the inner loop at once is needed: continuing to enumerate an
                        // ArrayList after Remove throws an InvalidOperationException.
                        break;
					}
				}
			}
		}
		
		// GetAllFiles - all the files including all selected
		private void GetAllFiles() 
		{
			// When a folder URL is known, the folder is re-resolved, and the list is taken from
			// the first path segment; for "Docs/Sub" the list whose root folder is named "Docs" is
			// used.
			if (MySPWeb != null) 
			{
				if (FolderURL.Length > 0) 
				{
					MySPFolder = MySPWeb.GetFolder(FolderURL);
					string[] folderInfo = FolderURL.Split('/');
					MySPList = GetList(folderInfo.GetValue(0).ToString());
				}
			}

			if (MySPFolder != null) 
			{
				// Adds the folder's files to RetrievedFiles without clearing it first; callers
				// that need a clean list clear it beforehand.
				SPFileCollection files = MySPFolder.Files;

				bool rootFolder = false;
				// When the folder is the list's root folder, only files whose parent folder has
				// the root folder's name are kept.
				if (MySPList.RootFolder.Name == MySPFolder.Name)
				{
					rootFolder = true;
				}
				foreach (SPFile file in files) 
				{
					if(rootFolder)
					{
						if(file.ParentFolder.Name == MySPList.RootFolder.Name)
						{
							RetrievedFiles.Add(file);
						}
					}
					else
					{
						RetrievedFiles.Add(file);
					}
				}
			}
		}
		
		/// <summary>
		/// Acts on a file of the current web and returns true when no exception occurs. Checking
		/// out a file already checked out long-term does nothing, and checking in a file that is
		/// not checked out long-term does nothing.
		/// </summary>
		private bool CheckInCheckOut(string type, string fileUrl) 
		{
			try 
			{
				SPFile file = MySPWeb.GetFile(fileUrl);

				if (type == "CheckOut") 
				{
					if (file.CheckOutStatus != SPFile.SPCheckOutStatus.LongTerm) 
					{
						file.CheckOut();
					}
				}
				if (type == "CheckIn") 
				{
					if (file.CheckOutStatus == SPFile.SPCheckOutStatus.LongTerm)
					{
						// The check-in comment is a localized format string, and the current
						// user's name fills its {0} placeholder.
						string checkInComments = ResourceMngr.GetString("lblCheckInComments", CultInfo);
						file.CheckIn(string.Format(checkInComments, MySPWeb.CurrentUser.Name));
					}
				}
			}
			catch (Exception Ex) 
			{
				// Only failures whose message contains the "checked out or locked for editing"
				// phrase are shown to the user, as an alert; every failure returns false. The
				// script key is "", so only one such block is registered per page.
				if (Ex.Message.IndexOf(" is checked out or locked for editing by ") > -1) 
				{
					Page.RegisterClientScriptBlock("","<script language='javascript'>alert('" + Ex.Message + "');</script>");
				}
				return false;
			}

			return true;
		}

		private bool RemoveFileFromCollection(string fileUrl) 
		{
            // Re-runs the retrieval chosen by the show flags, then finds the attached entry whose
            // decoded URL equals the file's full URL in this web. A file checked out long-term is
            // kept and a localized warning is shown. Otherwise the entry is removed and SaveFiles
            // is raised with what remains.
            SPFile file = MySPWeb.GetFile(fileUrl);
			if (ShowAllFiles) 
			{
                GetAllFiles();
			}

			if (ShowUnSelectedFiles && AttachedFiles == null)
			{
                GetOtherFiles();
			}

			if (ShowSelectedFiles && AttachedFiles != null) 
			{
                GetSelectedFiles();
			}

            if (AttachedFiles != null) 
			{
				foreach (SourceCode.SharePoint.HelperClasses.File scFile in AttachedFiles) 
				{
                    string fullFileUrl = MySPWeb.Url + "/" + file.Url;
                    string decodedFullUrl = SPEncode.UrlDecodeAsUrl(scFile.FileFullURL);
                    if(decodedFullUrl == fullFileUrl)
					{
                        if (file.CheckOutStatus == SPFile.SPCheckOutStatus.LongTerm)
                        {
                            // The warning text comes from a separate resource set in the executing
                            // assembly and the current thread's culture, not from ResourceMngr and
                            // CultInfo.
                            ResourceManager resManager = new ResourceManager("SharePointWorkflowServices.Resources.K2Configurable", Assembly.GetExecutingAssembly());
                            CultureInfo culInfo = Thread.CurrentThread.CurrentCulture;
                            string checkoutMsg = resManager.GetString("WarningCheckOutMsg", culInfo);
                            Page.RegisterClientScriptBlock("","<script language='javascript'>alert('" + checkoutMsg + "');</script>");
                        }
                        else
                        {
                            // Returning right after the removal ends the loop, so only the first
                            // matching entry is removed.
                            AttachedFiles.Remove(scFile);
                            SaveFiles(AttachedFiles);
                            return true;    
                        }
					} 
					
				}
			}
			// False means no attached entry matched, or the matching file was checked out
			// long-term.
			return false;
		}
		#endregion

		#region Keyboard Events

		// Event Methods
		private void lnkUploadDocument_Click(object sender, EventArgs e)
		{
			// Switches to the upload panel and sets the flags to the "not attached" mode. These
			// flags are not kept in ViewState, so they only affect the rest of this request.
			ShowSelectedFiles = false;
			ShowUnSelectedFiles = true;
			ShowAllFiles = false;
			this.pnlFiles.Visible = false;		
			this.pnlUpload.Visible = true;
		}

		private void lnkBack_Click(object sender, EventArgs e)
		{
			// The flags have to be set again here because they are not persisted. The folder is
			// then re-listed, using the stored folder URL and the list's root folder name.
			ShowSelectedFiles = false;
			ShowUnSelectedFiles = true;
			ShowAllFiles = false;
			this.pnlFiles.Visible = true;		
			ShowFiles(MySPFolder.Url, MySPList.RootFolder.Name);
			this.pnlUpload.Visible = false;
		}

		private void lnkUpload_Click(object sender, EventArgs e)
		{
			// Upload File from Input
			if (fileUpload.PostedFile == null) 
			{
				return;
			}

			// The destination is the folder's server-relative URL, a slash and the client file
			// name with its path removed.
			string destUrl = MySPFolder.ServerRelativeUrl + "/" + GetFileName(fileUpload.Value);
        
			try 
			{
				// Each upload is saved under a new directory named by a fresh Guid in the temp
				// path, so files with the same name from different requests cannot collide. The
				// directory and its contents are deleted after the upload.
				string srcUrl = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, GetFileName(fileUpload.Value));
				fileUpload.PostedFile.SaveAs(srcUrl);
				UploadFile(srcUrl, destUrl, chkOverwrite.Checked);
				Directory.Delete(Path.GetDirectoryName(srcUrl), true);
			}
			catch(Exception Ex) 
			{
				// The exception message goes to the validator, and the method returns without
				// re-listing, so the upload panel stays visible.
				cvUploadErrors.ErrorMessage = "Error uploading file: " + Ex.Message;
				cvUploadErrors.IsValid = false;
				return;
			}
        
			// After a successful upload the control switches back to the file panel and re-lists,
			// so the new file appears in the "not attached" view.
			ShowSelectedFiles = false;
			ShowUnSelectedFiles = true;
			ShowAllFiles = false;
			this.pnlFiles.Visible = true;		
			ShowFiles(MySPFolder.Url, MySPList.RootFolder.Name);
			this.pnlUpload.Visible = false;
		}

		private void lnkSaveAndClose_Click(object sender, EventArgs e)
		{
			// If there's an event handler, assemble an array of the selected file URLs
			FileCollection files = new FileCollection();
			// Only checked files are described, each by its web-relative URL, through
			// GetFileDetails; this has to finish before the SharePoint objects below are closed.
			foreach (ListItem li in FileList()) 
			{
				if (li.Selected) 
				{
					files.Add(GetFileDetails(li.Value));
				}
			}
			
			// The host receives only the files selected in this postback as a new FileCollection.
			SaveFiles(files);

			// The cached web and site are closed and disposed here, so nothing later in this
			// request may use MySPWeb or MySPSite.
			MySPWeb.Close();
			MySPWeb.Dispose();
			MySPSite.Close();
			MySPSite.Dispose();
		}

		private void lnkBackToProcess_Click(object sender, EventArgs e)
		{
			// The SharePoint objects are released before BackClicked is raised, so the host's
			// handler must not call back into this control's SharePoint properties.
			MySPWeb.Close();
			MySPWeb.Dispose();
			MySPSite.Close();
			MySPSite.Dispose();
			BackClicked(new EventArgs());
		}

		#endregion

		/// <summary>
		/// InitializeComponent attaches the click handlers and the Load handler before base.OnInit
		/// runs, so they are in place before the postback events fire.
		/// </summary>
		protected override void OnInit(EventArgs e)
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
			this.lnkSaveAndClose.Click += new System.EventHandler(this.lnkSaveAndClose_Click);
			this.lnkUploadDocument.Click += new System.EventHandler(this.lnkUploadDocument_Click);
			this.lnkBackToProcess.Click += new System.EventHandler(this.lnkBackToProcess_Click);
			this.lnkUpload.Click += new System.EventHandler(this.lnkUpload_Click);
			this.lnkBack.Click += new System.EventHandler(this.lnkBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
