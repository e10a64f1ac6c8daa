/*
 * Shows the comments log of the workflow process in ucCWFData.PF, and writes nothing when PF is
 * null. Render builds grid settings with four localized headings, gets an HTML document from the
 * process object, shows the no-comments panel only when that document is empty, then rewrites the
 * document before writing it ahead of the control's own output.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using SourceCode.Workflow.Management;
using SourceCode.Workflow.Client;
using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.SharePoint;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;


namespace SharePointWorkflowServices.UserControls {
	public class CommentsLog : UCBase {

		protected System.Web.UI.WebControls.Label lblNoPreviousComments;
		protected System.Web.UI.WebControls.Panel pnlNoComments;
		private void Page_Load(object sender, EventArgs e) {
		}

		protected override void Render(HtmlTextWriter writer) {
			if (ucCWFData.PF != null) {
				string doc;
				try {
					PropertyGridSettings settings = new PropertyGridSettings("Comments Log", ConfigWFRM.GetString("lblComments", ci), "Comments");

					settings.AddHeading(ConfigWFRM.GetString("lblName", ci), "Name");
					settings.AddHeading(ConfigWFRM.GetString("lblStatus", ci), "Status");
					settings.AddHeading(ConfigWFRM.GetString("lblAction", ci), "Action");
					settings.AddHeading(ConfigWFRM.GetString("lblDateTime", ci), "commentschanged");
					// Index 3 with DESC sorts on the fourth heading added, the date-time one.
					settings.SetSortDetails(3, PropertyRow.SortByType.DESC);

					doc = ucCWFData.PF.RenderProcessViewPropertyHTMLDocument(settings);
				}
				catch (Exception ex) {
					// The error is logged and rethrown, so doc is always assigned past this block.
					Common.WriteErrorToEventLog(ex.ToString(), Common.FailedToRenderProcessUserFlow);
					throw;
				}
				if (doc == "") {
					pnlNoComments.Visible = true;
				}
				else {
					pnlNoComments.Visible = false;
				}

				// Replace changes every occurrence, pointing the document at Comments.css.
				doc = doc.Replace("Styles.css", "Comments.css");
				doc = doc.Replace(" class=\"PF2005-Properties.Heading-Cell\"", "");

				writer.Write(doc);
				// Base output, including pnlNoComments, is written after the document.
				base.Render(writer);
			}
		}

		override protected void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
