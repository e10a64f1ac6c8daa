/*
 * Shows the web's roles as a table with a checkbox, the role name and that role's workflow
 * permissions, and later reads back which boxes were ticked. OnPreRender builds the table from an
 * XML string kept in ucCWFData.myState["SiteGroupPermissions"]. Checkboxes are named CheckBox_0,
 * CheckBox_1 and so on, in the order spWeb.Roles is enumerated. SiteGroupsList walks the same
 * roles and maps each index back to a role, so both methods must see the roles in the same order.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using SourceCode.SharePoint.Administration;
using SourceCode.SharePoint.Extensions;
using SourceCode.SharePointWorkflowServicesWebObject;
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
	///		Summary description for userControl.
	///</summary>
	public class SiteGroups : SourceCode.SharePointWorkflowServicesWebObject.UCBase
	{
		protected Table tblSiteGroups;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// When the state holds no permission XML, no table is built at all.
			if (ucCWFData.myState["SiteGroupPermissions"] != null)
				GenerateTable(ucCWFData.myState["SiteGroupPermissions"]);
		}
		
		/// <summary>
		/// Expects XML with a SiteGroups element. Its children carry a Name attribute that is
		/// compared with role names, and each holds permission children that have their own Name
		/// attribute. Any exception while loading or walking the XML is caught, leaving whatever
		/// rows were already added.
		/// </summary>
		private void GenerateTable(string dataSetXml)
		{
			try
			{
				tblSiteGroups.Width = new System.Web.UI.WebControls.Unit("100%");
				tblSiteGroups.CellPadding = 0;
				tblSiteGroups.CellSpacing = 0;

				TableRow tblHeaders = new TableRow();
				tblHeaders.Attributes["Style"] = "PADDING-TOP: 8px; PADDING-BOTTOM: 5px";

				TableHeaderCell cellHeader1 = new TableHeaderCell();
				cellHeader1.CssClass = "ms-vh2";
				cellHeader1.Width = new Unit("3%");
				tblHeaders.Cells.Add(cellHeader1);

				TableHeaderCell cellHeader2 = new TableHeaderCell();
				cellHeader2.Text = ConfigWFRM.GetString("lblSiteGroups", ci);
				cellHeader2.CssClass = "ms-vh2";
				cellHeader2.Width = new Unit("35%");
				tblHeaders.Cells.Add(cellHeader2);

				TableHeaderCell cellHeader3 = new TableHeaderCell();
				cellHeader3.Text = ConfigWFRM.GetString("lblPermissions", ci);
				cellHeader3.CssClass = "ms-vh2";
				cellHeader3.Width = new Unit("60%");
				tblHeaders.Cells.Add(cellHeader3);

				tblSiteGroups.Rows.Add(tblHeaders);

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				System.Xml.XmlNode groupPermissionsNode = null;

				int i = 0;

				doc.LoadXml(dataSetXml);

				groupPermissionsNode = doc.SelectSingleNode("//SiteGroups");

				// Every role gets a row even when no group in the XML matches it; its permissions
				// cell then keeps the localized "none" text.
				foreach (Microsoft.SharePoint.SPRole spRole in this.spWeb.Roles)
				{
					TableRow tblRow = new TableRow();
					TableCell checkBoxCell = new TableCell();
					var chkBoxControl = new CheckBox();

					chkBoxControl.Attributes["Title"] = spRole.Name;
					chkBoxControl.Attributes["Value"] = spRole.Name;
					// The ID is built from the index i, not the role name, and SiteGroupsList
					// relies on that.
					chkBoxControl.ID = "CheckBox_" + i.ToString();

					checkBoxCell.Controls.Add(chkBoxControl);
					checkBoxCell.CssClass = "ms-vb2";
					checkBoxCell.Width = new Unit("30px");
					checkBoxCell.VerticalAlign = VerticalAlign.Top;
					checkBoxCell.Attributes["Style"] = " PADDING-TOP: 0px; PADDING-BOTTOM: 0px";
					tblRow.Cells.Add(checkBoxCell);

					TableCell roleNameCell = new TableCell();
					roleNameCell.CssClass = "ms-vb2";
					roleNameCell.Width = new Unit("30%");
					roleNameCell.VerticalAlign = VerticalAlign.Top;
					roleNameCell.Attributes["Style"] = "PADDING-LEFT: 4px;";
					roleNameCell.Text = System.Web.HttpUtility.HtmlEncode(spRole.Name);
					tblRow.Cells.Add(roleNameCell);

					TableCell permissionsCell = new TableCell();
					permissionsCell.CssClass = "ms-vb2";
					permissionsCell.Width = new Unit("60%");
					permissionsCell.VerticalAlign = VerticalAlign.Top;
					permissionsCell.Attributes["Style"] = "PADDING-LEFT: 4px;";
					permissionsCell.Text = ConfigWFRM.GetString("lblNone", ci);
					tblRow.Cells.Add(permissionsCell);

					foreach (System.Xml.XmlNode groupNode in groupPermissionsNode.ChildNodes)
					{
						// Role names are compared case-sensitively with the group's Name
						// attribute.
						if (spRole.Name == groupNode.Attributes["Name"].InnerText)
						{
							roleNameCell.Text = System.Web.HttpUtility.HtmlEncode(spRole.Name);
							tblRow.Cells.Add(roleNameCell);
							string textPermissions = "";

							foreach (System.Xml.XmlNode permissionNode in groupNode.ChildNodes)
							{
								// Each permission name is prefixed with "chk" to form a resource
								// key, so Read and Write become the localized texts for chkRead
								// and chkWrite, each followed by ", ".
								textPermissions = textPermissions + ConfigWFRM.GetString("chk" + permissionNode.Attributes["Name"].InnerText, ci) + ", ";
							}

							if (textPermissions.Length > 0)
							{
								// Drops the trailing ", ", so "A, B, " becomes "A, B". A group
								// with no permission children leaves the string empty and the
								// "none" text in place.
								textPermissions = textPermissions.Substring(0, textPermissions.Length - 2);
								permissionsCell.Text = textPermissions;
							}
							tblRow.Cells.Add(permissionsCell);
						}
					}

					this.tblSiteGroups.Rows.Add(tblRow);

					i++;
				}
			}
			catch
			{ }
		}
		/// <summary>
		/// Builds one item per role, with the role ID as its value. An item is marked selected when
		/// the posted value for the matching CheckBox_ index is "on", in any letter case.
		/// </summary>
		public ListItemCollection SiteGroupsList()
		{
			ListItemCollection result = new ListItemCollection();

			int i = 0;
			foreach (SPRole spRole in this.spWeb.Roles)
			{
				string selected = Common.GetControlByValue("CheckBox_" + i);

				ListItem item = new ListItem();
				item.Text = spRole.Name;
				item.Value = spRole.ID.ToString();
				if (selected.ToLower() == "on")
					item.Selected = true;
				
				result.Add(item);
				
				i++;
			}

			return result;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		#endregion
	}
}
