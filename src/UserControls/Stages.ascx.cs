/*
 * Lists the stages of a StageCollection in a table. Each row has a radio button for selecting the
 * stage and a position drop-down for reordering, followed by the stage's name, description, type,
 * escalation flag and counts of user and group destinations. STC must be assigned before
 * PreRender, when the table and the save link's status-bar script are rebuilt. Stage numbers tie
 * the parts together: they form the radio IDs CheckBox{n}, which StageList reads back, and the
 * drop-down IDs FormPosition{n}, which Reorder reads back when the save link is clicked.
 * SavedClicked is raised after that.
 */
using System;
using System.Xml;
using System.Data;
using System.Web.UI.WebControls;
using SourceCode.SharePoint.Administration;
using SourceCode.SharePoint.Extensions;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using K2WorkflowService;
using Process = SourceCode.SharePoint.Administration.Process;
using ProcessCollection = SourceCode.SharePoint.Administration.ProcessCollection;
using DataField = SourceCode.SharePoint.Administration.DataField;
using DataFieldCollection = SourceCode.SharePoint.Administration.DataFieldCollection;
namespace SharePointWorkflowServices.UserControls
{
	///<summary>
	///		Summary description for Stages.
	///</summary>
	public class Stages : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected Table tblStages;
		protected Label lblStages;
		protected LinkButton lnkSaveOrder;
		
		/// <summary>
		/// Holds the stages to show and reorder. Their Number values act as zero-based positions,
		/// which both the drop-down selection and Reorder assume.
		/// </summary>
		public StageCollection STC;
		
		#region Event Handler Declaration
		public delegate void EventHandlerSaveClicked();
		/// <summary>
		/// Raised after a click on the save link has applied the new positions to STC.
		/// </summary>
		public event EventHandlerSaveClicked SavedClicked;
		#endregion
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// PreRender runs after postback events, so a reorder from lnkSaveOrder_Click is already in
		/// STC when the table is rebuilt.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			
			SetupControls();
			PopulateSection(tblStages, STC);
		}
		
		private void SetupControls()
		{
			lnkSaveOrder.Attributes.Add("onclick", "window.status=''; return true;");
			// The link text appears in the status bar on hover only when there are at least two
			// stages.
			if (STC.Count > 1)
				lnkSaveOrder.Attributes.Add("onMouseOver", "window.status='" + lnkSaveOrder.Text + "'; return true;");
			else
				lnkSaveOrder.Attributes.Add("onMouseOver", "window.status=''; return true;");

			lnkSaveOrder.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkSaveOrder.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkSaveOrder.Attributes.Add("onContextMenu", "return false;");
		}
		
		/// <summary>
		/// Returns every stage as an item with the stage number as its value. A stage is selected
		/// when its radio ID, CheckBox{n}, equals the posted value of the rbgStages group.
		/// </summary>
		public ListItemCollection StageList()
		{
			ListItemCollection result = new ListItemCollection();

			string selected = Common.GetControlByValue("rbgStages");
			
			foreach (Stage s in STC)
			{
				ListItem item = new ListItem();
				item.Text = s.Title;
				item.Value = s.Number.ToString();
				if ("CheckBox" + s.Number == selected)
					item.Selected = true;
				
				result.Add(item);
			}

			return result;
		}
		
		private void Reorder()
		{
			foreach (Stage s in STC)
			{
				// The drop-down shows one-based positions, so choosing "3" sets Number to 2. An
				// empty posted value leaves the stage unchanged.
				string newPosition = Common.GetControlByValue("FormPosition" + s.Number);

				if(newPosition != "")
					s.Number = int.Parse(newPosition) - 1;
			}

			// Numbers are changed in place while the loop runs, and the collection is asked to
			// resort only once, after every stage has been updated.
			STC.Resort();
		}
		
		private void PopulateSection(Table tbl, StageCollection STC)
		{
			tblStages.Width = new System.Web.UI.WebControls.Unit("100%");
			tblStages.CellPadding = 0;
			tblStages.CellSpacing = 0;

			TableRow tblHeaders = new TableRow();
			tblHeaders.ID = "HeaderRow";

			TableCell cellHeader1 = new TableCell();
			cellHeader1.CssClass = "ms-vh2";
			cellHeader1.Width = new Unit("2%");
			cellHeader1.Wrap = false;
			cellHeader1.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			cellHeader1.Width = new Unit("10px");
			tblHeaders.Cells.Add(cellHeader1);


			TableCell cellHeader2 = new TableCell();
			cellHeader2.Text = ConfigWFRM.GetString("lblOrder", ci);
			cellHeader2.CssClass = "ms-vh2";
			cellHeader2.Width = new Unit("5%");
			cellHeader2.Wrap = false;
			cellHeader2.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			cellHeader2.Width = new Unit("20px");
			tblHeaders.Cells.Add(cellHeader2);
		
			TableCell cellHeader3 = new TableCell();
			cellHeader3.Text = ConfigWFRM.GetString("lblName", ci);
			cellHeader3.CssClass = "ms-vh2";
			cellHeader3.Width = new Unit("20%");
			cellHeader3.Wrap = false;
			cellHeader3.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblHeaders.Cells.Add(cellHeader3);

			TableCell cellHeader4 = new TableCell();
			cellHeader4.Text = ConfigWFRM.GetString("lblDescription", ci);
			cellHeader4.CssClass = "ms-vh2";
			cellHeader4.Width = new Unit("50%");
			cellHeader4.Wrap = true;
			cellHeader4.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblHeaders.Cells.Add(cellHeader4);

			TableCell cellHeader5 = new TableCell();
			cellHeader5.Text = ConfigWFRM.GetString("lblType", ci);
			cellHeader5.CssClass = "ms-vh2";
			cellHeader5.Width = new Unit("10%");
			cellHeader5.Wrap = false;
			cellHeader5.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblHeaders.Cells.Add(cellHeader5);

			TableCell cellHeader6 = new TableCell();
			cellHeader6.Text = ConfigWFRM.GetString("lblEscalation", ci);
			cellHeader6.CssClass = "ms-vh2";
			cellHeader6.Width = new Unit("10%");
			cellHeader6.Wrap = false;
			cellHeader6.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblHeaders.Cells.Add(cellHeader6);

			TableCell cellHeader7 = new TableCell();
			cellHeader7.Text = ConfigWFRM.GetString("lblUsers", ci);
			cellHeader7.CssClass = "ms-vh2";
			cellHeader7.Width = new Unit("10%");
			cellHeader7.Wrap = false;
			cellHeader7.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblHeaders.Cells.Add(cellHeader7);

			TableCell cellHeader8 = new TableCell();
			cellHeader8.Text = ConfigWFRM.GetString("lblGroups", ci);
			cellHeader8.CssClass = "ms-vh2";
			cellHeader8.Width = new Unit("10%");
			cellHeader8.Wrap = false;
			cellHeader8.Attributes["Style"] = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblHeaders.Cells.Add(cellHeader8);

			tblStages.Rows.Add(tblHeaders);

			if (STC != null && STC.Count > 0)
			{
				foreach (Stage s in STC)
				{
					TableRow tblRow = new TableRow();
					tblRow.Height = new Unit("24px");
					TableCell checkBoxCell = new TableCell();
					// The radio buttons share the rbgStages group, so only one stage can be picked
					// in the browser.
					var chkBoxControl = new RadioButton();

					chkBoxControl.GroupName = "rbgStages";
					chkBoxControl.ID = "CheckBox" + s.Number;

					checkBoxCell.Controls.Add(chkBoxControl);
					checkBoxCell.CssClass = "ms-vb-user";
					checkBoxCell.Wrap = false;
					checkBoxCell.Attributes["Style"] = "PADDING-LEFT: 5px";
					checkBoxCell.Width = new Unit("20px");
					tblRow.Cells.Add(checkBoxCell);

					TableCell formPositionCell = new TableCell();
					var ddlControl = new DropDownList();
					PopulateDDL(ddlControl, STC);

					ddlControl.ID = "FormPosition" + s.Number;
					// The client-side Reorder script receives the drop-down itself, the stage
					// number and the stage count.
					ddlControl.Attributes.Add("onchange", "Reorder(this, " + s.Number + ", " + STC.Count + ");");
					// Number is used as a zero-based index into the items "1" to Count. With three
					// stages, stage 0 shows "1" and stage 2 shows "3".
					ddlControl.SelectedIndex = s.Number;

					if (STC.Count == 1) // to disable reordering
						ddlControl.Enabled = false;
						
					formPositionCell.Controls.Add(ddlControl);
					formPositionCell.CssClass = "ms-vb-user";
					formPositionCell.Wrap = false;
					formPositionCell.Attributes["Style"] = "PADDING-LEFT: 5px";
					formPositionCell.Width = new Unit("40px");
					tblRow.Cells.Add(formPositionCell);

					TableCell nameCell = new TableCell();

					// Titles and descriptions are decoded from XML names first, then HTML-encoded
					// before they become cell text.
					nameCell.Text = System.Web.HttpUtility.HtmlEncode(System.Xml.XmlConvert.DecodeName(s.Title));
					nameCell.CssClass = "ms-vb-user";
					nameCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
					nameCell.Wrap = false;
					tblRow.Cells.Add(nameCell);

					TableCell descriptionCell = new TableCell();

					descriptionCell.Text = System.Web.HttpUtility.HtmlEncode(System.Xml.XmlConvert.DecodeName(s.Description));
					descriptionCell.CssClass = "ms-vb-user";
					descriptionCell.Wrap = false;
					descriptionCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
					tblRow.Cells.Add(descriptionCell);

					TableCell typeCell = new TableCell();

					// The stage type with its first letter capitalized forms the resource key, so
					// "approval" looks up LabelStageApprovalType.
					typeCell.Text = ConfigWFRM.GetString("LabelStage" + FormatTitleCase(s.Type) + "Type", ci);
					typeCell.CssClass = "ms-vb-user";
					typeCell.Wrap = false;
					typeCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
					tblRow.Cells.Add(typeCell);

					TableCell escalationCell = new TableCell();

					// A missing escalation and a disabled one both show the localized "No".
					if (s.Escalation == null)
						escalationCell.Text = ConfigWFRM.GetString("LabelNo", ci);
					else
						escalationCell.Text = (s.Escalation.Enabled == true ? ConfigWFRM.GetString("LabelYes", ci) : ConfigWFRM.GetString("LabelNo", ci));

					escalationCell.CssClass = "ms-vb-user";
					escalationCell.Wrap = false;
					escalationCell.Attributes["Style"] = "PADDING-LEFT: 5px; PADDING-TOP: 3px;";
					tblRow.Cells.Add(escalationCell);

					TableCell numberOfDestUsers = new TableCell();

					int numberOfUsers = 0;

					// Destination types are matched case-insensitively. A type other than user or
					// group is counted in neither column, and a zero count shows "-".
					foreach (DestObject d in s.DestinationObjects)
					{
						if (d.Type.ToLower() == "user")
							numberOfUsers++;
					}

					numberOfDestUsers.Text = (numberOfUsers == 0 ? "-" : numberOfUsers.ToString());
					numberOfDestUsers.CssClass = "ms-vb-user";
					numberOfDestUsers.Wrap = false;
					numberOfDestUsers.Attributes["Style"] = "PADDING-LEFT: 15px; PADDING-TOP: 3px;";
					tblRow.Cells.Add(numberOfDestUsers);

					TableCell numberOfDestGroups = new TableCell();

					int numberOfGroups = 0;
					foreach (DestObject d in s.DestinationObjects)
					{
						if (d.Type.ToLower() == "group")
							numberOfGroups++;
					}

					numberOfDestGroups.Text = (numberOfGroups == 0 ? "-" : numberOfGroups.ToString());
					numberOfDestGroups.CssClass = "ms-vb-user";
					numberOfDestGroups.Wrap = false;
					numberOfDestGroups.Attributes["Style"] = "PADDING-LEFT: 20px; PADDING-TOP: 3px;";
					tblRow.Cells.Add(numberOfDestGroups);

					tblStages.Rows.Add(tblRow);
				}

				// Saving the order is enabled only with two or more stages; with a single stage,
				// its drop-down is also disabled above.
				if (STC.Count >= 2)
					lnkSaveOrder.Enabled = true;
				else
					lnkSaveOrder.Enabled = false;
			}
			else
			{
				// When there are no stages, one row with a localized message replaces the data
				// rows and saving is disabled.
				TableRow tblRow = new TableRow();
				tblRow.ID = "NoStages";

				TableCell blankCell = new TableCell();
				blankCell.CssClass = "ms-descriptiontext";
				blankCell.Text = "";
				tblRow.Cells.Add(blankCell);

				TableCell dataCell = new TableCell();
				dataCell.ColumnSpan = 6;
				dataCell.Text = ConfigWFRM.GetString("LabelNoStagesConfigured", ci);
				dataCell.CssClass = "ms-descriptiontext";
				tblRow.Cells.Add(dataCell);

				tblStages.Rows.Add(tblRow);

				lnkSaveOrder.Enabled = false;
			}
		}
	
		/// <summary>
		/// The text must be non-empty, since the first character is taken with Substring(0, 1).
		/// Only that character is upper-cased and the rest is kept as is.
		/// </summary>
		private string FormatTitleCase(string text)
		{
			var first = text.Substring(0,1);
			return first.ToUpper() + text.Substring(1, text.Length - 1);
		}
		
		/// <summary>
		/// Fills the list with the texts "1" to STC.Count, one per stage.
		/// </summary>
		private void PopulateDDL(DropDownList ddl, StageCollection STC)
		{
			for (int i = 1; i <= STC.Count; i++)
			{
				ddl.Items.Add(i.ToString());
			}
		}
		
		/// <summary>
		/// The posted positions are applied before SavedClicked is raised, so handlers see the
		/// reordered STC.
		/// </summary>
		private void lnkSaveOrder_Click(object sender, System.EventArgs e)
		{
			Reorder();
			SavedClicked();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.lnkSaveOrder.Click += new System.EventHandler(this.lnkSaveOrder_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
