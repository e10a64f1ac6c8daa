/*
 * Displays the pending error message just before rendering. It prefers the page-base error pair
 * over the ordinary pair, raises ErrorInSWS with the ordinary message, and then clears only the
 * ordinary pair.
 */
using System;
using SourceCode.SharePoint;
using System.Resources;

using SourceCode.SharePointWorkflowServicesWebObject;
using static SourceCode.SharePointWorkflowServices2005.ConfigObject.Config;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;

namespace SharePointWorkflowServices.Pages
{
	public class Error : UCBase
	{
		protected System.Web.UI.WebControls.Label lblErrorDescription;
		protected System.Web.UI.WebControls.Label lblDetailedDescription;
		protected System.Web.UI.WebControls.TextBox txtErrorMessage;
		protected System.Web.UI.WebControls.Label lblUserMessage;
		protected System.Web.UI.WebControls.Label lblError;

		public delegate void SWSError(string ErrorMsg);
		/// <summary>
		/// Raised from OnPreRender with the ordinary ErrorMsg, and only when that message is
		/// non-empty and a handler is attached.
		/// </summary>
		public event SWSError ErrorInSWS;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);

			// The null check comes before Length, so a missing or empty PageBaseError falls back
			// to the ErrorMsg and DetailedErrorMsg pair.
			if (ucCWFData.myState["PageBaseError"] != null && ucCWFData.myState["PageBaseError"].Length > 0)
			{
				lblUserMessage.Text = ucCWFData.myState["PageBaseError"];
				txtErrorMessage.Text = ucCWFData.myState["PageBaseDetailedErrMsg"];
			}
			else
			{
				lblUserMessage.Text = ucCWFData.myState["ErrorMsg"];
				txtErrorMessage.Text = ucCWFData.myState["DetailedErrorMsg"] ;
			}

			// reset the Error Message
			if (ucCWFData.myState["ErrorMsg"].Length > 0 && ErrorInSWS != null)
				ErrorInSWS(ucCWFData.myState["ErrorMsg"]);

			// Clearing happens after the event so handlers still receive the message.
			// PageBaseError is left as it is here.
			ucCWFData.myState["ErrorMsg"] = "";
			ucCWFData.myState["DetailedErrorMsg"] ="";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			// Attaches the Page_Load handler before base.OnInit runs.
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
	}
}
