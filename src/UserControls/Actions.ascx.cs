/*
 * Lists the actions in ATC as rows of tblActions: a radio button, a position drop-down, the name
 * and the decoded note. The host sets ShowOrder and ATC before pre-render, and OnPreRender uses
 * them to show or hide the save link and build the table. Clicking save runs Reorder, which reads
 * each posted drop-down back into its action's order and resorts ATC. Because the click handler
 * runs before pre-render, the rebuilt table shows the new order. ActionsList returns the actions
 * as list items and marks the one whose radio button was posted.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Action = SourceCode.SharePointWorkflowServices2005.ConfigObject.Action;

namespace SharePointWorkflowServices.UserControls
{
	public class Actions : UCBase
	{
		protected System.Web.UI.WebControls.Table tblActions;
		protected System.Web.UI.WebControls.LinkButton lnkSaveOrder;

		/// <summary>
		/// ShowOrder decides whether lnkSaveOrder is visible. PopulateSection separately decides
		/// whether the link is enabled.
		/// </summary>
		public bool ShowOrder;
		public ActionsCollection ATC;
		public bool ShowSelectOptions;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnPreRender (EventArgs e)
		{
			base.OnPreRender (e);

			if(ShowOrder)
			{
				lnkSaveOrder.Visible=true;
			}
			else
			{
				lnkSaveOrder.Visible=false;
			}

			PopulateSection(tblActions, ATC);
		}

		public System.Web.UI.WebControls.ListItemCollection ActionsList()
		{
			System.Web.UI.WebControls.ListItemCollection actionsList = new ListItemCollection();
			// Each radio button's ID is "CheckBox" plus the action's order, and that is what this
			// posted value is compared against.
			string selectedIndex = Common.GetControlByValue("rbgStages");
			foreach(Action action  in ATC)
			{
				System.Web.UI.WebControls.ListItem item = new ListItem();
				item.Text = action.Name;
				item.Value = action.Order.ToString();
				if ("CheckBox"  + action.Order.ToString() == selectedIndex)
				{
					item.Selected = true;
				}
				actionsList.Add(item);
			}

			return actionsList;			
		}

		private void Reorder()
		{
			foreach(ISortableObject ic in ATC )
			{				
				// Each drop-down is found by the action's current order, read before setOrder
				// changes it. The posted value is a 1-based position, so selecting "3" sets order
				// 2.
				string tempPos = Common.GetControlByValue("FormPosition" + ic.getOrder().ToString());

				// this happens when the table isnt created, but lnksaveorder is clicked
				if(tempPos != "")
				{
					int idx = Int32.Parse(tempPos);
					ic.setOrder(idx - 1);
				}
			}
			// Resort runs once, after every order has been updated from the posted values.
			ATC.Resort();
		}

		private void PopulateSection(Table tbl, ActionsCollection STC)
		{
			tblActions.Width=Unit.Parse("100%");
			tblActions.CellPadding = 0;
			tblActions.CellSpacing = 0;
			
			TableRow tblrw = new TableRow();
									

			TableCell tc = new TableCell();
			tc.CssClass = "ms-vh2";
			tc.Width=Unit.Parse("20px");
			tc.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc);

			TableCell tc1 = new TableCell();
			tc1.Text = ConfigWFRM.GetString("lblOrder", ci);
			tc1.CssClass = "ms-vh2";
			tc1.Width=Unit.Parse("60px");
			tc1.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc1);

			TableCell tc2 = new TableCell();
			tc2.Text = ConfigWFRM.GetString("lblName", ci);
			tc2.CssClass = "ms-vh2";
			tc2.Width=Unit.Parse("30%");
			tc2.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc2);
			
			TableCell tc3 = new TableCell();
			tc3.Text = ConfigWFRM.GetString("lblNote", ci);
			tc3.CssClass = "ms-vh2";
			tc3.Width=Unit.Parse("60%");
			tc3.Attributes["Style"]="PADDING-BOTTOM: 2px; PADDING-TOP: 6px;";
			tblrw.Cells.Add(tc3);

			
			tbl.Rows.Add(tblrw);
			// A null or empty collection gets a single "no actions" row, and saving is disabled.
			if (null != STC && STC.Count > 0)
			{
				foreach(Action action in STC)
				{
					tblrw = new TableRow();
					tblrw.Height=Unit.Parse("24px");
					
					TableCell tblselectbox = new TableCell();
					
					RadioButton rdb = new RadioButton();
					rdb.GroupName = "rbgStages";
					// This ID is what ActionsList matches against the posted value of the
					// "rbgStages" group.
					rdb.ID = "CheckBox" + action.Order.ToString();
					tblselectbox.Controls.Add(rdb);
					tblselectbox.CssClass = "ms-vb-user";
					tblselectbox.Width=Unit.Parse("20px");
					
					tblrw.Cells.Add(tblselectbox);

					TableCell tblorder = new TableCell();
					DropDownList ddl = new DropDownList();
					PopulateDDL(ddl, STC);
					// The ID carries the action's order so that Reorder can find this drop-down on
					// postback. The onchange handler passes that order and the action count to the
					// client-side Reorder function.
					ddl.ID = "FormPosition" + action.Order.ToString();
					ddl.Attributes.Add("onchange", "Reorder(this, " + action.Order.ToString() + ", " + STC.Count +  ");");

					// The 0-based order selects the 1-based position. For example, order 2 shows
					// "3". This relies on every order lying between 0 and Count - 1.
					ddl.SelectedIndex = action.Order;

					// if there is only one stage disable it
					if(STC.Count == 1)
					{
						ddl.Enabled = false;
					}

					tblorder.Controls.Add(ddl);
					tblorder.CssClass = "ms-vb-user";
					tblorder.Width=Unit.Parse("60px");
					tblorder.Attributes["Style"] = "PADDING-LEFT: 4px";
					tblrw.Cells.Add(tblorder);
					
					TableCell tblname = new TableCell();
					tblname.Text = HttpUtility.HtmlEncode(action.Name);
					tblname.CssClass = "ms-vb-user";
					tblname.Width=Unit.Parse("30%");
					tblname.Attributes["Style"] = "PADDING-LEFT: 4px";
					tblrw.Cells.Add(tblname);

					TableCell tblnote = new TableCell();
					//need to decode because its encoded in the config file
					tblnote.Text = HttpUtility.HtmlEncode(System.Xml.XmlConvert.DecodeName(action.UserNote));
					tblnote.CssClass = "ms-vb-user";
					tblnote.Attributes["Style"] = "PADDING-LEFT: 4px";
					tblrw.Cells.Add(tblnote);
					
					
					tbl.Rows.Add(tblrw);
				}
				// Saving an order is only enabled when there are at least two actions to
				// rearrange.
				if(STC.Count >= 2)
				{
					lnkSaveOrder.Enabled=true;
				}
				else
				{
					lnkSaveOrder.Enabled=false;
				}
			}
			else
			{
				tblrw = new TableRow();
				tblrw.Attributes["Style"]="padding-top: 3px;padding-left: 4px;";	
				tblrw.ID = "NoActions";
				
				TableCell tblnoactions = new TableCell();
				tblnoactions.ColumnSpan = 4;
				// This is a two-step lookup: myState supplies the resource key, and GetString
				// resolves that key to text.
				tblnoactions.Text = ConfigWFRM.GetString(ucCWFData.myState["lblNoActionsConfigured"], ci);
				tblnoactions.CssClass = "ms-descriptiontext";
				tblrw.Cells.Add(tblnoactions);
				tblActions.Rows.Add(tblrw);
				lnkSaveOrder.Enabled=false;
			}
		}

		private void PopulateDDL(DropDownList ddl, ActionsCollection STC)
		{
			// Adds the positions 1 to Count as both text and value, so index i holds position i +
			// 1.
			for (int i=1; i<=STC.Count; i++)
			{
				ddl.Items.Add(i.ToString());
			}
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
		/// No rebuild is needed here, because OnPreRender repopulates the table from the resorted
		/// ATC.
		/// </summary>
		private void lnkSaveOrder_Click(object sender, System.EventArgs e)
		{
			Reorder();		
		}
	}
}
