/*
 * Renders the destination objects of the workflow stage being edited as a table and lets the user
 * reorder them. Each row has a checkbox, an optional position dropdown, the name, the type, the
 * email-notification flag and the instructions. The edited stage lives in the ASP.NET Cache under
 * ucCWFData.myState["UniqueID"]. UsersList and ReOrder reload DOC from that stage and then read
 * posted form values by control IDs that embed each item's Order. OnPreRender builds the table
 * from DOC after postback events have run, so a Save Order click shows the new order in the same
 * response.
 */
namespace SharePointWorkflowServices.UserControls
{
	using System;
	using System.Data;
	using System.Text;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using SourceCode.SharePointWorkflowServices2005.ConfigObject;
	using System.Xml;

	public class Users : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected Table tblUsers;
		protected Label lblUsers;
		protected LinkButton lnkSaveOrder;
		protected Label lblOrder;
		protected Label lblName;
		protected Label lblType;
		protected Label lblEmailNotify;
		protected Label lblInstructions;
		protected DropDownList ddlOrder;
		protected HtmlImage imgSaveOrder;
		/// <summary>
		/// Only takes effect when there is more than one destination; otherwise PopulateSection
		/// disables the save link regardless.
		/// </summary>
		public bool EnableSaveOrder = false;

		public DestObjectCollection DOC;
		public bool ShowSelectOptions;
		public bool ShowOrder;

		/// <summary>
		/// If the cache entry has been evicted, the getter returns null, and callers that read
		/// DestinationObjects through it will throw.
		/// </summary>
		private SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage EditStage
		{
			get
			{
				return (SourceCode.SharePointWorkflowServices2005.ConfigObject.Stage)Cache[ucCWFData.myState["UniqueID"]];
			}
			set
			{
				Cache[ucCWFData.myState["UniqueID"]] = value;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// SetupControls reads DOC.Count, so DOC must be assigned before prerender, even though
			// PopulateSection itself tolerates a null collection.
			SetupControls();
			PopulateSection(DOC, "user");
		}

		private void SetupControls()
		{
			lnkSaveOrder.Attributes.Add("onclick", "window.status=''; return true;");

			// The link text appears in the status bar only when reordering is possible, that is
			// with two or more destinations.
			if (DOC.Count > 1)
			{
				lnkSaveOrder.Attributes.Add("onMouseOver", "window.status='" + lnkSaveOrder.Text + "'; return true;");
			}
			else
			{
				lnkSaveOrder.Attributes.Add("onMouseOver", "window.status=''; return true;");
			}
			lnkSaveOrder.Attributes.Add("onMouseOut", "window.status=''; return true;");
			lnkSaveOrder.Attributes.Add("onFocus", "window.status=''; return true;");
			lnkSaveOrder.Attributes.Add("onContextMenu", "return false;");


		}

		/// <summary>
		/// Populate and return a listItemCollection of the destinationCollection
		/// </summary>
		public ListItemCollection UsersList()
		{
			ListItemCollection LIC = new ListItemCollection();
			DOC = EditStage.DestinationObjects;
			string userAdded;
			foreach (DestObject DO in DOC)
			{
				// The ID must match the one PopulateSection gave this item's checkbox, so it only
				// finds the right box while Order is unchanged since the page was rendered.
				userAdded = Common.GetControlByValue("CheckBox" + DO.Order + "_");
				ListItem LI = new ListItem();
				LI.Text = DO.Name;
				LI.Value = DO.ID;
				// A checked checkbox posts "on"; any other value, including empty, leaves the item
				// unselected.
				if (userAdded.ToLower() == "on")
				{
					LI.Selected = true;
				}
				LIC.Add(LI);
			}

			return LIC;
		}

		/// <summary>
		/// Sets the new order of the destinations inside the collection
		/// </summary>
		public void ReOrder()
		{
			DOC = EditStage.DestinationObjects;

			string order;

			foreach (DestObject DO in DOC)
			{
				// The dropdown posts a 1-based position. Choosing "3" for an item gives it Order
				// 2. An empty value, as when no dropdown was rendered, keeps the current Order.
				order = Common.GetControlByValue("FormPosition" + DO.Order);
				if (order != "")
				{
					DO.Order = (int.Parse(order) - 1);
				}
			}
			// All orders are changed first, and the collection is then resorted once.
			DOC.Resort();
		}

		/// <summary>
		/// This function will take the information stored in the cache (destinations or steps) and load it to the outer tables.
		/// </summary>
		private void PopulateSection(DestObjectCollection OBC, string sectionType)
		{
			tblUsers.Width = Unit.Parse("100%");
			tblUsers.CellPadding = 0;
			tblUsers.CellSpacing = 0;
			// Shared top and bottom padding for every header cell.
			const string theCommonStylePadding = "PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";

			TableRow THRow = new TableRow();
			TableCell THCheckBox = new TableCell();
			THCheckBox.CssClass = "ms-vh2";
			THCheckBox.Width = Unit.Parse("2%");
			THCheckBox.Attributes["Style"] = theCommonStylePadding;
			THRow.Cells.Add(THCheckBox);
			// Column widths total 100% with the order column (2+5+18+15+25+35) and 95% without it.
			if (ShowOrder)
			{
				TableCell THOrderBox = new TableCell();
				THOrderBox.Text = ConfigWFRM.GetString("lblOrder", ci);
				THOrderBox.CssClass = "ms-vh2";
				THOrderBox.Width = Unit.Parse("5%");
				THOrderBox.Attributes["Style"] = theCommonStylePadding;
				THRow.Cells.Add(THOrderBox);
			}
			TableCell THNameBox = new TableCell();
			THNameBox.Text = ConfigWFRM.GetString("lblName", ci);
			THNameBox.CssClass = "ms-vh2";
			THNameBox.Width = Unit.Parse("18%");
			THNameBox.Attributes["Style"] = theCommonStylePadding;
			THRow.Cells.Add(THNameBox);
			TableCell THTypeBox = new TableCell();
			THTypeBox.Text = ConfigWFRM.GetString("lblType", ci);
			THTypeBox.CssClass = "ms-vh2";
			THTypeBox.Width = Unit.Parse("15%");
			THTypeBox.Attributes["Style"] = theCommonStylePadding;
			THRow.Cells.Add(THTypeBox);
			TableCell THEmailNotify = new TableCell();
			THEmailNotify.Text = ConfigWFRM.GetString("lblNotifyByEmail", ci);
			THEmailNotify.CssClass = "ms-vh2";
			THEmailNotify.Width = Unit.Parse("25%");
			THEmailNotify.Attributes["Style"] = theCommonStylePadding;
			THRow.Cells.Add(THEmailNotify);
			TableCell THInstructionsBox = new TableCell();
			THInstructionsBox.Text = ConfigWFRM.GetString("lblInstructions", ci);
			THInstructionsBox.CssClass = "ms-vh2";
			THInstructionsBox.Width = Unit.Parse("35%");
			THInstructionsBox.Attributes["Style"] = theCommonStylePadding;
			THRow.Cells.Add(THInstructionsBox);
			tblUsers.Rows.Add(THRow);

			if (OBC != null && OBC.Count > 0)
			{
				foreach (DestObject DO in OBC)
				{
					TableRow tr = new TableRow();

					TableCell cb = new TableCell();
					CheckBox chkbox = new CheckBox();
					// The trailing underscore and the Order in the ID are what UsersList uses to
					// look up the posted checkbox value.
					chkbox.ID = "CheckBox" + DO.Order + "_";
					cb.Controls.Add(chkbox);
					cb.CssClass = "ms-vb-user";
					cb.Width = Unit.Parse("2%");
					tr.Cells.Add(cb);

					if (ShowOrder)
					{
						TableCell order = new TableCell();
						DropDownList ddl = new DropDownList();
						// Every dropdown lists the positions 1 to Count, so its item index equals
						// the 0-based Order.
						PopulateDDL(ddl, OBC);
						ddl.ID = "FormPosition" + DO.Order;
						// The client-side Reorder script receives this item's 0-based Order and
						// the total count.
						ddl.Attributes.Add("onchange", "Reorder(this, " + DO.Order + ", " + OBC.Count + ");");
						// Order must lie between 0 and Count-1; with Order 0 the dropdown shows
						// "1".
						ddl.SelectedIndex = DO.Order;
						// A lone destination has nothing to swap with, so its dropdown is
						// disabled.
						if (OBC.Count == 1)
						{
							ddl.Enabled = false;
						}
						order.Controls.Add(ddl);
						order.CssClass = "ms-vb-user";
						order.Width = Unit.Parse("5%");
						order.Attributes["Style"] = "PADDING-LEFT: 5px";
						tr.Cells.Add(order);
					}
					TableCell destinationName = new TableCell();
					destinationName.Text = HttpUtility.HtmlEncode(DO.Name);
					destinationName.CssClass = "ms-vb-user";
					destinationName.Width = Unit.Parse("18%");
					destinationName.Attributes["Style"] = "PADDING-LEFT: 5px";
					tr.Cells.Add(destinationName);

					TableCell type = new TableCell();
					// The resource key is built from the type, for example "user" becomes
					// "LabelUserType". FormatTitleCase needs a non-empty type.
					type.Text = ConfigWFRM.GetString("Label" + FormatTitleCase(DO.Type) + "Type", ci);
					type.CssClass = "ms-vb-user";
					type.Width = Unit.Parse("15%");
					type.Attributes["Style"] = "PADDING-LEFT: 5px";
					tr.Cells.Add(type);

					TableCell emailNotify = new TableCell();
					// The comparison ignores case; only "yes" shows the Yes label, and any other
					// value shows No.
					emailNotify.Text = DO.emailNotify.ToLower() == "yes" ? ConfigWFRM.GetString("LabelYes", ci) : ConfigWFRM.GetString("LabelNo", ci);
					emailNotify.CssClass = "ms-vb-user";
					emailNotify.Width = Unit.Parse("25%");
					emailNotify.Attributes["Style"] = "PADDING-LEFT: 5px";
					tr.Cells.Add(emailNotify);

					TableCell destinationInstructions = new TableCell();
					// The instruction is stored XML-name-encoded (for example _x0020_ for a
					// space). It is decoded first and then HTML-encoded for display.
					destinationInstructions.Text = HttpUtility.HtmlEncode(XmlConvert.DecodeName(DO.Instruction));
					destinationInstructions.CssClass = "ms-vb-user";
					destinationInstructions.Width = Unit.Parse("35%");
					destinationInstructions.Attributes["Style"] = "PADDING-LEFT: 5px";
					tr.Cells.Add(destinationInstructions);
					tblUsers.Rows.Add(tr);
				}
				// Saving the order needs at least two destinations and EnableSaveOrder to be set.
				if (OBC.Count > 1)
				{
					if (EnableSaveOrder)
					{
						lnkSaveOrder.Enabled = true;
					}
					else
					{
						lnkSaveOrder.Enabled = false;
					}
				}
				else
				{
					lnkSaveOrder.Enabled = false;
				}
			}
			else
			{
				TableRow tr = new TableRow();
				tr.ID = "NoUsers";
				TableCell nousertc = new TableCell();
				nousertc.CssClass = "ms-descriptiontext";
				// Spans six columns whether or not the order column is shown.
				nousertc.ColumnSpan = 6;
				nousertc.Text = ConfigWFRM.GetString("LabelNoUsersAdded", ci);
				nousertc.Attributes["Style"] = "PADDING-LEFT: 10px";
				tr.Cells.Add(nousertc);
				tblUsers.Rows.Add(tr);
				lnkSaveOrder.Enabled = false;
			}
		}

		/// <summary>
		/// Takes a ddl and creates the Position array for them
		/// </summary>
		private void PopulateDDL(DropDownList ddl, DestObjectCollection OBC)
		{
			//endpoint is one more than the DOC.count because the values need to start with one
			for (int i = 1; i < OBC.Count + 1; i++)
			{
				ddl.Items.Add(i.ToString());
			}
		}

		/// <summary>
		/// Uppercases only the first character and leaves the rest unchanged. An empty string makes
		/// Substring throw, and null throws on access.
		/// </summary>
		private string FormatTitleCase(string text)
		{
			string first = text.Substring(0, 1);
			return first.ToUpper() + text.Substring(1, text.Length - 1);
		}
	
		#region Web Form Designer generated code
		/// <summary>
		/// Wires the click and load handlers before the base initialisation runs.
		/// </summary>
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
			this.lnkSaveOrder.Click += new System.EventHandler(this.lnkSaveOrder_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// This runs during postback event handling, before OnPreRender. ReOrder also resets DOC,
		/// so the table rebuilt at prerender shows the resorted collection.
		/// </summary>
		private void lnkSaveOrder_Click(object sender, System.EventArgs e)
		{
			ReOrder();
		}
	}
}
