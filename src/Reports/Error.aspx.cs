namespace SharePointWorkflowServices.Reports
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServicesWebObject;

	/// <summary>
	/// Summary description for Error.
	/// </summary>
	public class Error : ReportUCBase
	{
		protected System.Web.UI.WebControls.Label lblErrorDescription;
		protected System.Web.UI.WebControls.Label lblDetailedDescription;
		protected System.Web.UI.WebControls.TextBox txtErrorMessage;
		protected System.Web.UI.WebControls.Label lblUserMessage;
		protected System.Web.UI.WebControls.Label lblError;
 
		// Override the OnPreRender Method to be sure of setting the controls to the correct scheme
		protected override void OnPreRender(EventArgs e)
		{
			// always call the base method in OnPreRender, otherwise you wont hit the other events on the page
			base.OnPreRender(e);
			
			// A missing message is replaced by the generic localized text. So is a null-reference
			// message, which keeps raw runtime text out of the user label.
			if(ucCWFData.myState["ErrorMsg"] == null)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorOpeningPage", ci);
			}
			else if(ucCWFData.myState["ErrorMsg"].IndexOf("Object reference not set") > -1)
			{
				ucCWFData.myState["ErrorMsg"] = ConfigWFRM.GetString("ErrorOpeningPage", ci);
			}
			this.lblUserMessage.Text = ucCWFData.myState["ErrorMsg"];
			
			// The technical detail goes into the text box, apart from the user-facing message.
			this.txtErrorMessage.Text = ucCWFData.myState["DetailedErrorMsg"];

			//reset the error message to empty
			ucCWFData.myState["ErrorMsg"] = "";
			// Both messages are cleared after display so a later render does not repeat them. That
			// render then sees an empty string, not null, so the generic text is not substituted.
			ucCWFData.myState["DetailedErrorMsg"] = "";
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			
		}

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
		/// This method is required for Designer support. Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
