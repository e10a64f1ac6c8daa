namespace SharePointWorkflowServices.ClientEventPages
{
	using System;
	using SourceCode.SharePointWorkflowServicesWebObject;

	/// <summary>
	///		Approves or declines the work item with a comment.
	/// </summary>
	public class ActionItem : UCBase
	{
		protected System.Web.UI.WebControls.Label lblAction;
		protected System.Web.UI.WebControls.RadioButton rbApprove;
		protected System.Web.UI.WebControls.RadioButton rbDecline;
		protected System.Web.UI.WebControls.Label lblComments;
		protected System.Web.UI.WebControls.TextBox txtComments;
		protected System.Web.UI.WebControls.Button btnOK;

		#region Member Variables

		public event EventHandlerStatusButtonClicked OkButtonClicked;
		public delegate void EventHandlerStatusButtonClicked(string status, string comment);

		#endregion

		#region Event Handlers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.Parent.Visible)
			{
				lblAction.Text = ConfigWFRM.GetString("lblAction", ci);
				rbApprove.Text = ConfigWFRM.GetString("LabelStatusApproved", ci);
				rbDecline.Text = ConfigWFRM.GetString("LabelStatusDeclined", ci);
				lblComments.Text = ConfigWFRM.GetString("lblComments", ci);
				btnOK.Text = ConfigWFRM.GetString("btnOK", ci);
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (rbApprove.Checked)
			{
				OkButtonClicked("Approved", txtComments.Text);
			}
			else
			{
				OkButtonClicked("Declined", txtComments.Text);
			}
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
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
