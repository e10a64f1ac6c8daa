namespace SharePointWorkflowServices.UserControls
{
	using System;
	using System.Data;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SourceCode.SharePointWorkflowServicesWebObject;
	/// <summary>
	///		Summary description for PageDescription.
	/// </summary>
	public class PageDescription : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		#region Control Elements
		protected Label lblPageDescription;
		#endregion
		#region Control Properties
		public string pageDescription
		{
			get
			{
				return _pageDescription;
			}
			set
			{
				_pageDescription = value;
			}	
		}
		#endregion
		#region Control Declarations
		private string _pageDescription = "";
		#endregion
		#region Control Methods
		#region Control Methods - Override
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			try
			{
				// Key is "lbl" + parent ID without its last character + "_PageDescription"; e.g.
				// ID "Confirmation1" gives "lblConfirmation_PageDescription". The capacity is only
				// an initial size.
				StringBuilder stb = new StringBuilder((Parent.ID.Length + 16));	//parent name is the page name is the resource file name is the id for the literal
				stb.Append("lbl" + Parent.ID.Substring(0, (Parent.ID.Length - 1)));
				stb.Append("_PageDescription");
				// An explicit pageDescription wins; otherwise the page resource is tried, then the
				// resource named by state "PageDescriptionID".
				if (pageDescription.Length == 0)
				{
					lblPageDescription.Text = ConfigWFRM.GetString(stb.ToString());	//tries to find a  descrip first for the page first:  workflowitem_morepages_confirmation_PageDecsription
					if ((lblPageDescription.Text.Length == 0) && (ucCWFData.myState["PageDescriptionID"].Length > 0))
					{
						lblPageDescription.Text = ConfigWFRM.GetString(ucCWFData.myState["PageDescriptionID"]);
					}	
				}
				else
				{
					lblPageDescription.Text = pageDescription;
				}
			}
			catch(Exception ex)
			{
				// An empty parent ID makes Substring throw; any failure is traced and the label
				// shows fixed text so the page still renders.
				Trace.Write(ex.Message);
				lblPageDescription.Text = "Failed to set description";
			}
		}
		#endregion
		#region Control Events - Dispatch
		private void Page_Load(object sender, System.EventArgs e)
		{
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
