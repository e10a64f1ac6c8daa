/*
 * Wizard navigation buttons (Back, Next, Cancel, Delete, Publish and a client-side history back)
 * that report a click through one event carrying which button was pressed. Hosts set labels and
 * show/hide flags before rendering, and OnPreRender applies them to the buttons. The flags and
 * labels live only in fields, so they must be set again on each request.
 */
namespace SharePointWorkflowServices.UserControls
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SourceCode.SharePointWorkflowServicesWebObject;
	using SourceCode.SharePoint.UserControls;
	/// <summary>
	/// Summary description for NavButtons.
	/// </summary>
	public class NavButtons : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		#region Control Elements
		public System.Web.UI.WebControls.Button btnBack;
		public System.Web.UI.WebControls.Button btnNext;
		public System.Web.UI.WebControls.Button btnCancel;
		public System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.HtmlControls.HtmlInputButton inpBack;
		protected System.Web.UI.HtmlControls.HtmlGenericControl CancelSpace;
		public System.Web.UI.WebControls.Button btnPublish;
		#endregion		
		/// <summary>
		/// An empty label leaves the button text from the markup as it is.
		/// </summary>
		private string _backLabel = "";
		private string _nextLabel = "";
		private string _cancelLabel = "";

		/// <summary>
		/// By default the history back button, Delete and Publish are off, and Back, Next and
		/// Cancel are shown.
		/// </summary>
		private bool _showDelete = false;
		private bool _hideBack = false;
		private bool _hideNext = false;
		private bool _hideHistoryBack = true;
		private bool _hideCancel = false;
		private bool _showPublish = false;
		#region Public - Control Properties
		public string BackLabel
		{
			get
			{
				return _backLabel;
			}
			set
			{
				_backLabel = value;
			}
		}
		public string NextLabel
		{
			get
			{
				return _nextLabel;
			}
			set
			{
				_nextLabel = value;
			}
		}
		public string CancelLabel
		{
			get
			{
				return _cancelLabel;
			}
			set
			{
				_cancelLabel = value;
			}
		}
		public bool ShowDelete
		{
			get
			{
				return _showDelete;
			}
			set
			{
				_showDelete = value;
			}
		}
		public bool HideBack
		{
			get
			{
				return _hideBack;
			}
			set
			{
				_hideBack = value;
			}
		}
		public bool HideNext
		{
			get
			{
				return _hideNext;
			}
			set
			{
				_hideNext = value;
			}
		}
		public bool HideCancel
		{
			get
			{
				return _hideCancel;
			}
			set
			{
				_hideCancel = value;
			}
		}
		public bool HideHistoryBack
		{
			get
			{
				return _hideHistoryBack;
			}
			set
			{
				_hideHistoryBack = value;
			}
		}
		public bool ShowPublish
		{
			get
			{
				return _showPublish;
			}
			set
			{
				_showPublish = value;
			}
		}
		#endregion
		#region Control Events
		/// <summary>
		/// Every button handler raises this one event with a NavButton value, so the host switches
		/// on the value instead of subscribing to each button.
		/// </summary>
		public event EventHandlerButtonClicked navButtonClicked;	// the event declaration
		public delegate void EventHandlerButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button);
		#endregion
		#region Control Methods
		#region Control Methods - Override
		/// <summary>
		/// Applied at prerender, after postback click events, so flags set while handling a click
		/// still affect this render. Hide flags only turn buttons off and ShowDelete only turns
		/// Delete on, while Publish is set either way.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if (HideBack)
			{
				btnBack.Visible = false;
			}
			if (HideNext)
			{
				btnNext.Visible = false;
			}
			if (HideCancel)
			{
				btnCancel.Visible = false;
				// The spacer next to Cancel is hidden with it so no gap is left.
				CancelSpace.Visible = false;
			}
			if (HideHistoryBack)
			{
				inpBack.Visible = false;
			}
			if (ShowDelete)
			{
				btnDelete.Visible = true;
			}
			if (BackLabel.Length > 0)
			{
				btnBack.Text = BackLabel;
			}
			if (NextLabel.Length > 0)
			{
				btnNext.Text = NextLabel;
			}
			if (CancelLabel.Length > 0)
			{
				btnCancel.Text = CancelLabel;
			}

			//If no back link is required, then let's add the generic one.
			if (!HideHistoryBack && BackLabel.Length == 0)
				inpBack.Value = ConfigWFRM.GetString("btnBack",ci);
			if (ShowPublish)
			{
				btnPublish.Visible = true;
			}
			else
			{
				btnPublish.Visible = false;
			}
		}
		#endregion
		#region Control Events - Dispatch
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Each click handler raises navButtonClicked with its own NavButton value, so the host
		/// page must have subscribed.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Back);
		}
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Next);
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Cancel);
		}
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Delete);
		}
		private void btnPublish_Click(object sender, System.EventArgs e)
		{
			navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton.Publish);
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
		/// <summary>
		/// Connects each server button to the handler that raises navButtonClicked with its value.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
