/*
 * Report page for a document library or folder. It checks view permission, builds a menu of the
 * library reports and shows the chosen report in FolderReportsPanel. Page_Load redirects users
 * without View permission, wires the panel's SaveState and InitPageTitle events and sets the link
 * back to the library or folder. On the first load it opens the panel named in the shared state,
 * defaulting to pnlFolderProcessOverview. Each menu entry posts back with the report's panel name
 * as its argument. OnPreRender builds the menu and shows the error panel if that fails.
 */
using System;
using System.Data;
using System.Web;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;

using SourceCode.ProcessFlow2005.Runtime;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// Summary description for WorkflowReport.
	/// </summary>
	/// 
	public class WorkflowReportDocLib : PageBase
	{
		protected Microsoft.SharePoint.WebControls.CssLink Csslink1;
		protected Microsoft.SharePoint.WebControls.Theme Theme1;
		protected Microsoft.SharePoint.WebControls.CustomJSUrl Customjsurl1;
		protected System.Web.UI.HtmlControls.HtmlAnchor onetidGoBack;
		protected System.Web.UI.WebControls.Panel pnlDocuments;
		protected Microsoft.SharePoint.WebControls.Navigation Navigation1;
		protected Microsoft.SharePoint.WebControls.PortalConnection Portalconnection1;
		protected Microsoft.SharePoint.WebControls.ProjectProperty Projectproperty1;
		protected System.Web.UI.WebControls.Label lblReportViewPageTitle;
		protected Microsoft.SharePoint.WebControls.ViewSearchForm L_SearchView;
	    protected System.Web.UI.HtmlControls.HtmlTableRow trActionItem;
	    protected System.Web.UI.WebControls.Table tblNavigation;
		protected System.Web.UI.WebControls.Label lblReports;
		protected Microsoft.SharePoint.WebControls.FormDigest FormDigest1;
		protected SharePointWorkflowServices.Reports.FolderReportsPanel FolderReportsPanel1;

		protected System.Web.UI.WebControls.LinkButton lnkDummy;
	    protected System.Web.UI.WebControls.HyperLink hlLink;
	    protected System.Web.UI.WebControls.Label lblSubTitle;

		#region PropertyPageTitle
	    public string PageTitle = "";
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if(!CanAccessPage())
			{
                // Users without View permission are sent to the list's request-access page, with
                // the list ID passed as the name.
                base.Response.Redirect(@"/_layouts/1033/reqacc.aspx?type=list&name=" + SPEncode.HtmlEncode(spList.ID.ToString()));
                return;
			}
			SetupControls();
			// An empty ucPage, or pnlWorkflowMain, is replaced with pnlFolderProcessOverview
			// before the first panel is chosen.
			if(wpCWFData.ucPage == "pnlWorkflowMain" || wpCWFData.ucPage.Length == 0) 
			{
				wpCWFData.ucPage = "pnlFolderProcessOverview";
			}
			// The panel is chosen only on the first load, and the ViewState flag is then set, so
			// later postbacks don't reset it from ucPage.
			if(ViewState["IsPostBack"] == null)
			{
				FolderReportsPanel1.SetActivePanel(wpCWFData.ucPage);
				ViewState["IsPostBack"] = true;
			}
		}

		#region Persistance

		private DataSet _procDS = null;

		/// <summary>
		/// Reads the cached DataSet and falls back to ViewState["ProcDS"] when the cache is empty.
		/// The setter writes both, so the DataSet survives postbacks, and because it is serialized
		/// into ViewState, a large set makes the page larger.
		/// </summary>
		protected DataSet ProcDS
		{
			get
			{
				if (_procDS == null)
				{
					_procDS = (DataSet)ViewState["ProcDS"];
				}
				return _procDS;
			}
			set
			{
				_procDS = value;
				ViewState["ProcDS"] = value;
			}
		} 
		#endregion

		protected override void OnLoad(EventArgs e)
		{
            base.OnLoad(e);
			// base.OnLoad raises Load, so Page_Load has already run. This check comes after it,
			// and a PageBaseError overrides whatever panel Page_Load chose.
			if(wpCWFData.myState["PageBaseError"] != null && wpCWFData.myState["PageBaseError"].Length > 0)
			{
				wpCWFData.myState["ErrorMsg"] = wpCWFData.myState["PageBaseError"];
				wpCWFData.myState["BackPage"] = "WorkflowReport.aspx";
				wpCWFData.ucBackPage = "pnlFileProcessOverview";
				FolderReportsPanel1.ucCWFData = wpCWFData;
				FolderReportsPanel1.SetActivePanel("pnlErrorPage");
			}
		}

		protected override void OnPreRender(EventArgs e)
		{			
			base.OnPreRender(e);
			try
			{
				lblReportViewPageTitle.Text = ConfigWFRM.GetString("lblWorkflowReports") + ": ";
				BuildTable();
			}
			catch(Exception ex)
			{
				// A failure while building the menu shows the error panel with the localized
				// folder-report message and the exception details.
				wpCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorFolderWorkflowReport",ci);
				wpCWFData.myState["DetailedErrorMsg"] = ex.Message + System.Environment.NewLine + System.Environment.NewLine + ex.StackTrace;
				FolderReportsPanel1.SetActivePanel("pnlErrorPage");
			}
		}
		/// <summary>
		/// access check
		/// </summary>
		/// <returns></returns>
		private bool CanAccessPage()
		{
			// Only PermissionTypes.View grants access. A list holding only ViewParticipate leaves
			// isView false, so the method returns false.
			System.Array permList = PermissionList;
			bool isView = false;
			bool blnPart = false;
			foreach(SecurityHelper.PermissionTypes sPermission in permList)
			{
				switch(sPermission)
				{
					case SecurityHelper.PermissionTypes.View:
						isView =  true;
						break;
					case SecurityHelper.PermissionTypes.ViewParticipate:
						blnPart =  true;
						break;
				}
			}
			if (isView)
			{
				return true;
			}
			else if(!isView)
			{
                return false;
			}
            return false;
		}

		#region Setup Controls
		private void SetupControls()
		{
			// The handlers are attached on every request, before Page_Load calls SetActivePanel,
			// so the events raised during that switch are received.
			FolderReportsPanel1.SaveState += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerSaveState(FolderReportsPanel1_SaveState);
			FolderReportsPanel1.InitPageTitle += new SourceCode.SharePointWorkflowServicesWebObject.UCBase.EventHandlerInitPageTitle(FolderReportsPanel1_InitPageTitle);

			// A site-relative folder URL containing a slash, such as "Shared Documents/Reports",
			// shows the folder name with the URL as tooltip; otherwise the link shows the list
			// title.
			if(spFolder.Url.IndexOf("/") > -1) 
			{
				hlLink.Text = spFolder.Name;
				hlLink.ToolTip = spFolder.Url;
			}
			else
			{
				hlLink.Text = spList.Title;
			}
			hlLink.NavigateUrl = GetReturnURL();
		}
		#endregion

		#region Build Page
		/// <summary>
		/// Build the page menu
		/// </summary>
		private void BuildTable()
		{
			tblNavigation.Width = new Unit("100%");
			tblNavigation.CellPadding = 0;
			tblNavigation.CellSpacing = 0;
			tblNavigation.BorderStyle = BorderStyle.None;
			tblNavigation.BorderWidth = System.Web.UI.WebControls.Unit.Pixel(0);
            
			
			// Adds one row per report configured for "Library", in collection order. The label
			// comes from the resource "Label" + name and the postback target is "rep" + name
			// without spaces, so a report named "Process Overview" gives the key "LabelProcess
			// Overview" and the target "repProcessOverview".
			SourceCode.SharePointWorkflowServices2005.ConfigObject.ReportsCollection repOrder = Common.GetWorkflowReports("Library");
			TableRow tr = null;
			TableCell tc = null;

			foreach(SourceCode.SharePointWorkflowServices2005.ConfigObject.Report r in repOrder)
			{
				tr = new TableRow();
				tr.CssClass = "ms-unselectednav";
				tc = new TableCell();
				tc.Controls.Add(CreateLinkTable(ConfigWFRM.GetString("Label" + r.Name,ci), "rep" + r.Name.Replace(" ",""),r.Panel));
				tr.Cells.Add(tc);
				tblNavigation.Rows.Add(tr);
			}
		}

		/// <summary>
		/// Create the actual Hyper link cell
		/// </summary>
		/// <param name="title"></param>
		/// <param name="link"></param>
		/// <param name="arg"></param>
		/// <returns></returns>
		private Table CreateLinkTable(string title, string link, string arg)
		{
			// Builds a borderless one-row table: a cell with the bullet image, then a non-wrapping
			// title cell that takes the remaining width.
			Table t = new Table();
			t.CellPadding = 0;
			t.CellSpacing = 0;
			t.BorderStyle = BorderStyle.None;
			t.BorderWidth = System.Web.UI.WebControls.Unit.Pixel(0);

			TableRow tr = new TableRow();
			TableCell tcImage = new TableCell();
			tcImage.VerticalAlign = VerticalAlign.Middle;
			tcImage.Attributes.Add("style", "PADDING-TOP: 2px");
			System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
			img.ImageUrl = "/_layouts/images/rect.gif";
			img.Attributes.Add("style","MARGIN-RIGHT: 5px;");
			tcImage.Controls.Add(img);
			tr.Cells.Add(tcImage);

			TableCell tcTitle = new TableCell();
			tcTitle.Wrap = false;
			tcTitle.Width = new Unit("100%");
			tcTitle.Attributes.Add("style", "PADDING-TOP: 2px");
			tcTitle.VerticalAlign = VerticalAlign.Top;
			HtmlAnchor a = new HtmlAnchor();
			// The anchor runs client validation when present, then posts back with link as the
			// event target and arg as the argument. Both values are inserted into the script as
			// they are, so they must not contain single quotes.
			a.HRef = "javascript:{if (typeof(Page_ClientValidate) != 'function' ||  Page_ClientValidate()) __doPostBack('" + link + "','" + arg + "')}";
			a.InnerText = title;
			tcTitle.Controls.Add(a);
			tr.Cells.Add(tcTitle);
			
			t.Rows.Add(tr);
			return t;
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region event handlers
		private void FolderReportsPanel1_SaveState(SourceCode.SharePointWorkflowServicesWebObject.CWFData data)
		{
			// Replaces this page's state with the panel's data, so later steps in this request use
			// it.
			wpCWFData = data;
		}
		private void FolderReportsPanel1_InitPageTitle(string PageTitle)
		{
			// The panel's key is looked up in the resources, and the same text also becomes
			// PageTitle.
			lblSubTitle.Text = ConfigWFRM.GetString(PageTitle, ci); 
			this.PageTitle = lblSubTitle.Text;
		}
		#endregion 
	}
}
