/*
 * Draws a clickable tree of the document libraries and folders in one SharePoint web as nested
 * HTML tables. Each folder link posts back with a target that carries the encoded folder URL and
 * the list's root folder name, and Page_Load decodes it to raise FolderSelected. The site, web,
 * list and folder are opened lazily through properties. Their identifiers are written to view
 * state in OnPreRender, and the objects are closed in OnUnload. ShowFolders builds the table in
 * order: InitTable sizes it, HeaderRow counts folders to get the column span, and DocLibRows adds
 * one row per library plus indented rows per folder.
 */
namespace SourceCode.SharePoint.UserControls
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Microsoft.SharePoint;
	using Microsoft.SharePoint.WebControls;
	using Microsoft.SharePoint.WebPartPages;
	using System.Xml;
	using SourceCode.SharePoint.HelperClasses;
	/// <summary>
	///	Summary description for FolderListView.
	/// </summary>
	public class FolderListView : SourceCode.SharePoint.HelperClasses.ControlBase
	{
		#region Control Elements
		protected System.Web.UI.WebControls.Table tblFolders;
		protected System.Web.UI.WebControls.Label lblDocumentLibraryHeading;
		protected System.Web.UI.HtmlControls.HtmlTable tblMain;
		#endregion
		#region Control Events
		public event SelectFolder FolderSelected;
		public delegate void SelectFolder(string folderUrl, string listName);
		#endregion
		#region Control Properties
		/// <summary>
		/// SiteURL, WebTitle and FolderURL cache their value in a field and fall back to view state
		/// when the field is empty.
		/// </summary>
		public string SiteURL
		{
			get
			{
				if (_siteURL.Length == 0)
				{
					if (ViewState["SiteURL"] != null)
					{
						_siteURL = ViewState["SiteURL"].ToString();
					}
				}
				return _siteURL;
			}
			set
			{
				_siteURL = value;
				ViewState["SiteURL"] = value;
			}
		}
		public string WebTitle
		{
			get
			{
				if (_webTitle.Length == 0)
				{
					if (ViewState["WebTitle"] != null)
					{
						_webTitle = ViewState["WebTitle"].ToString();
					}
				}
				return _webTitle;
			}
			set
			{
				_webTitle = value;
				ViewState["WebTitle"] = value;
			}
		}
		/// <summary>
		/// Write-only. The value goes to the field and to view state, but the getter path of
		/// MySPList reads only the field.
		/// </summary>
		public Guid ListID
		{
			set
			{
				_listID = value;
				ViewState["ListID"] = value;
			}
		}
		public string FolderURL
		{
			get
			{
				if (_folderURL.Length == 0 && ViewState["FolderURL"] != null)
				{
					_folderURL = ViewState["FolderURL"].ToString();
				}
				return _folderURL;
			}
			set
			{
				_folderURL = value;
				ViewState["FolderURL"] = value;
			}
		}
		/// <summary>
		/// Opens the site on first use, from SiteURL when known or else from the current request's
		/// context site URL. The caller must close it, which OnUnload does.
		/// </summary>
		public SPSite MySPSite
		{
			get
			{
				if (_mySPSite == null)
				{
					if (SiteURL.Length > 0)
					{
						_mySPSite = new Microsoft.SharePoint.SPSite(SiteURL);
					}
					else
					{
						_mySPSite = new Microsoft.SharePoint.SPSite(SPControl.GetContextSite(HttpContext.Current).Url);
					}
				}
				return _mySPSite;
			}
		}
		public SPWeb MySPWeb
		{
			get
			{
				if (_mySPWeb == null)
				{
					// Indexes AllWebs with the _webTitle field, not the WebTitle property, so a
					// title held only in view state is used only after WebTitle's getter has
					// loaded it. OnPreRender stores ServerRelativeUrl there for the next request.
					_mySPWeb = MySPSite.AllWebs[_webTitle];
				}
				_mySPWeb.Lists.IncludeRootFolder = true;
				return _mySPWeb;
			}
			set
			{
				_mySPWeb = value;
			}
		}
		public SPList MySPList
		{
			get
			{
				if (_mySPList == null)
				{
					if (_listID != System.Guid.Empty)
					{
						_mySPList = MySPWeb.Lists[_listID];
					}
				}
				return _mySPList;
			}
			// Setting a list also updates _listID, so FolderTable and AddFolderRows read the
			// library that DocLibRows is currently drawing.
			set
			{
				_mySPList = value;
				_listID = _mySPList.ID;
			}
		}
		public SPFolder MySPFolder
		{
			get
			{
				return _mySPFolder;
			}
			set
			{
				_mySPFolder = value;
			}
		}
		public int Width
		{
			get
			{
				if (_width == 0)
				{
					if (ViewState["Width"] != null)
					{
						_width = int.Parse(ViewState["Width"].ToString());
					}
				}
				return _width;
			}
			set
			{
				_width = value;
				ViewState["Width"] = value;
			}
		}
		#endregion
		#region Control Declarations
		private string _firstFolderUrl = "";
		private int _count = 1;
		private int _totalCount = 0;
		private int _colWidth = 0;
		private int _width = 0;
		private string _siteURL = "";
		private string _webTitle = "";
		private System.Guid _listID = System.Guid.Empty;
		private string _folderURL = "";
		private SPSite _mySPSite = null;
		private SPWeb _mySPWeb = null;
		private SPList _mySPList = null;
		private SPFolder _mySPFolder = null;
		#endregion
		#region Control Methods
		#region Control Events - Override
		/// <summary>
		/// Closes the web before the site that owns it. Reading the properties here opens them if
		/// they were not yet used.
		/// </summary>
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload (e);
			MySPWeb.Close();
			MySPWeb.Dispose();
			MySPSite.Close();
			MySPSite.Dispose();
		}
		#endregion
		#region Control Events - Dispatch
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Decodes the postback target and looks for the segment "folderlistview1". The next
			// segment is split on '|' into the folder URL and the list root folder name. For
			// example, "...:FolderListView1:Docs/Reports|Docs" gives "Docs/Reports" and "Docs".
			if(Request.Form["__EVENTTARGET"] != null)
			{
				if(Request.Form["__EVENTTARGET"].Length > 0)
				{
					string formValue = XmlConvert.DecodeName(Request.Form["__EVENTTARGET"]);
					string [] formArray =  formValue.Split(':');
					if(formArray.Length > 1)
					{
						for(int i=0; i < formArray.Length; i++)
						{
							if(formArray.GetValue(i).ToString().ToLower() == "folderlistview1")
							{
								string[] items = formArray.GetValue(i+1).ToString().Split('|');
								SelectedFolder=items.GetValue(0).ToString();
								FolderSelected(items.GetValue(0).ToString(), items.GetValue(1).ToString());
								return;
							}
						}
					}
				}
			}
		}
		#endregion
		#region Control Methods - Override
		/// <summary>
		/// Saves the identifiers of the opened objects to view state so the next postback can
		/// reopen the same site, web and list.
		/// </summary>
		override protected void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if ((MySPSite != null) && (MySPWeb != null))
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
		#endregion
		#region Control Methods - Custom
		/// <summary>
		/// The order matters: HeaderRow sets _totalCount, which DocLibRows and AddFolderRows use as
		/// the column span.
		/// </summary>
		public void ShowFolders()
		{
			if (MySPWeb != null)
			{
				string tmpDocLibs = ResourceMngr.GetString("lblDocumentLibraryHeading", CultInfo);
				MySPWeb.Lists.IncludeRootFolder = true;
				InitTable();
				HeaderRow();
				DocLibRows();
			}
		}
		#endregion
		#region Control Methods - Generate Tables
		private void InitTable()
		{
			int imgWidth = 25;
			// A new Unit from an int is in pixels, so for Width 200 with _count 1 the column width
			// is 200 - (25 + 1) = 174.
			System.Web.UI.WebControls.Unit u = new Unit(Width);
			double dWidth = u.Value;
			double dCol = dWidth - (imgWidth + _count);
			_colWidth = (int)dCol;
			tblMain.Width = Width.ToString();
			tblFolders.CellPadding = 0;
			tblFolders.CellSpacing = 0;
			tblFolders.BorderStyle = BorderStyle.None;
			tblFolders.BorderWidth = new System.Web.UI.WebControls.Unit("0px");
		}
		private void HeaderRow()
		{
			// Sets _totalCount for the site
			SetTotalNumFoldersInDocLibForSite();
			TableRow tblRow = new TableRow();
			tblRow.Width = new Unit(_colWidth);
			TableCell tblCell = new TableCell();
			tblCell.ColumnSpan = _totalCount;
			tblCell.Width = new Unit(_colWidth);
			System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
			lbl.CssClass = "ms-smallheader";
			lbl.Text = ResourceMngr.GetString("lblDocumentLibraries", CultInfo);
			tblCell.Controls.Add(lbl);
			tblCell.CssClass = "ms-underline";
			tblCell.Wrap = false;
			tblCell.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblRow.Cells.Add(tblCell);
			tblFolders.Rows.Add(tblRow);
		}
		/// <summary>
		/// Only lists whose template name matches "DocumentLibrary" are drawn. Each one gets a
		/// full-width row with the library icon, followed by its folder rows.
		/// </summary>
		private void DocLibRows()
		{
			try
			{
				tblFolders.Attributes.Add("Style", "MARGIN-LEFT: 5px; MARGIN-RIGHT: 5px");
				TableRow tblRow = null;
				TableCell tblCell = null;
				SPFolder rootFolder;
				Table tbl;
				foreach (SPList list in MySPWeb.Lists)
				{
					if (list.BaseTemplate.ToString() == SPBaseType.DocumentLibrary.ToString())
					{
						MySPList = list;
						rootFolder = MySPWeb.GetFolder(list.RootFolder.Url);
						if (_firstFolderUrl.Length == 0)
						{
							_firstFolderUrl = rootFolder.Url;
						}
						// Resets the depth to 1 for each library, because AddFolderRows leaves it
						// lowered when it returns.
						_count = 1;
						tblRow = new TableRow();
						tblCell = new TableCell();
						tblCell.ColumnSpan = _totalCount;
						tblCell.CssClass = "ms-underlineback";
						tbl = FolderTable(rootFolder, "itdl.gif");
						tblCell.Controls.Add(tbl);
						tblRow.Cells.Add(tblCell);
						tblFolders.Rows.Add(tblRow);
						AddFolderRows(rootFolder);
					}
				}
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// _count is the current depth. Each row gets _count empty 20px indent cells, then one cell
		/// spanning the rest of _totalCount. With _totalCount 4 at depth 1, a row has 1 indent cell
		/// and a span of 3.
		/// </summary>
		private void AddFolderRows(SPFolder folder)
		{
			try
			{
				TableRow tblRow = null;
				TableCell tblCell = null;
				int neededCellsShortage = _totalCount - _count;	//used to supply through colpsan
				foreach (SPFolder newFolder in folder.SubFolders)
				{
					if (newFolder.Name.ToLower() != "forms")
					{
						tblRow = new TableRow();
						for (int i = 0; i < _count; i++)
						{
							tblCell = new TableCell();
							tblCell.Width = new Unit("20px");
							tblCell.CssClass = "ms-underlineback";
							tblRow.Cells.Add(tblCell);
						}
						TableCell foldCell = new TableCell();
						foldCell.ColumnSpan = neededCellsShortage;
						foldCell.CssClass = "ms-underlineback";
						Table folderTable = FolderTable(newFolder, "folder.gif");
						foldCell.Controls.Add(folderTable);
						tblRow.Cells.Add(foldCell);
						tblFolders.Rows.Add(tblRow);
						if (newFolder.SubFolders.Count > 0) 
						{
							// Goes one level deeper before the recursive call. The decrement at
							// the end of that call restores this level.
							_count++;	// it has subfolders and therefore is one level deeper
							AddFolderRows(newFolder);
						}
					}
				}
				_count--;
			}
			catch (Exception ex)
			{
				Response.Write(ex.Message);
			}
		}
		private Table FolderTable(SPFolder folder, string image)
		{
			Table tbl = new Table();
			tbl.CellPadding = 0;
			tbl.CellSpacing = 0;
			TableRow tblRow = new TableRow();
			TableCell leftCell = new TableCell();
			HtmlAnchor lnk = new HtmlAnchor();
			// The target path is the ID chain Page_Load expects. Client validation runs first when
			// the page defines Page_ClientValidate.
			lnk.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('ClientPanels1:AddDocument1:FolderFileView1:FolderListView1:" + XmlConvert.EncodeName(folder.Url) + "|" + MySPList.RootFolder.Name + "','')} ";
			Image img = new Image();
			img.ImageUrl ="/_layouts/images/" + image;
			lnk.Controls.Add(img);
			leftCell.Controls.Add(lnk);
			leftCell.Width = new Unit("20px");
			leftCell.CssClass = "ms-vb";
			leftCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
			leftCell.Wrap = false;
			tblRow.Cells.Add(leftCell);
			TableCell rightCell = new TableCell();
			LinkButton folderLink = new LinkButton();
			folderLink.ID = XmlConvert.EncodeName(folder.Url)+"|"+MySPList.RootFolder.Name;	//URL|LIST_NAME
			// A URL with no '/' is a library root, so the list title is shown. For "Shared
			// Documents/Reports" in a list titled "Documents", the text is "Reports" and the
			// tooltip is "Documents/Reports".
			if(folder.Url.IndexOf("/") == -1)
			{
				folderLink.Text = MySPList.Title;
			}
			else
			{
				folderLink.Text = folder.Name;
				folderLink.ToolTip = folder.Url.Replace(MySPList.RootFolder.Name,MySPList.Title);
			}
			rightCell.Controls.Add(folderLink);
			rightCell.CssClass = "ms-vb";
			rightCell.Attributes.Add("Style", "padding-top: 3px;padding-left: 3px;padding-right: 0px;padding-bottom: 4px;");
			tblRow.Cells.Add(rightCell);
			tbl.Rows.Add(tblRow);
			return tbl;
		}
		#endregion
		#region Control Methods - Get Folders Count
		/// <summary>
		/// Counts direct subfolders except one named "forms", and returns 0 for any folder whose
		/// URL contains "/forms".
		/// </summary>
		private int GetTotalSubFolders(SPFolder folder)
		{
			int numberOfSubFolders = 0;
			if (folder.Url.ToLower().IndexOf("/forms") == -1)
			{
				foreach (SPFolder subFolder in folder.SubFolders)
				{
					if (subFolder.Name.ToLower() != "forms")
					{
						numberOfSubFolders ++;
					}
				}
			}
			return numberOfSubFolders;
		}
		/// <summary>
		/// Adds one for each subfolder that has children and recurses into it. It stops descending
		/// once the shared count passes 10, so a deep tree gets a capped span.
		/// </summary>
		private void NumFoldersInDocLib(SPFolder folder, ref int count)
		{
			if (count > 10)	//resource concern
			{
				return; 
			}
			if (folder.Url.ToLower().IndexOf("/forms") == -1)
			{
				foreach(SPFolder subFolder in folder.SubFolders)
				{
					if (subFolder.SubFolders.Count > 0)
					{
						count = count + 1;
						NumFoldersInDocLib(subFolder, ref count);
					}
				}
			}
		}
		/// <summary>
		/// The total is document libraries plus nested folders counted by NumFoldersInDocLib, plus
		/// 1. Two libraries with one chain A/B/C give 2 + 1 + 1 = 4. It is assigned on each list,
		/// so with no lists _totalCount keeps its old value.
		/// </summary>
		private void SetTotalNumFoldersInDocLibForSite()
		{
			int totalNumber = 0;
			SPFolder rootFolder;
			foreach (SPList list in MySPWeb.Lists)
			{
				if (list.BaseTemplate.ToString() == SPBaseType.DocumentLibrary.ToString())
				{
					totalNumber ++; // document libs
					rootFolder = MySPWeb.GetFolder(list.RootFolder.Url); 
					foreach(SPFolder subFolder in rootFolder.SubFolders)
					{
						NumFoldersInDocLib(subFolder, ref totalNumber);
					}
				}
				_totalCount = totalNumber + 1;
			}
		}
		#endregion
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
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
