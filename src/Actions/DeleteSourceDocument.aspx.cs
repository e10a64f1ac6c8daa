/*
 * Lets a user configure a workflow action that deletes either only the source document or all
 * documents, with an optional note. Page_Load calls SetupControls to hook the navigation handler.
 * OnPreRender then restores the saved choice from the action's XML, or applies defaults on a first
 * load, and finally shows the stored note. On Next, the note is validated, and the choice is saved
 * as a small DeleteAction XML fragment through AddOrUpdateAction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Xml;
using SourceCode.SharePoint.Services;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using SourceCode.Workflow.Activities.Design;
using System.Text.RegularExpressions;


using SourceCode.SharePointWorkflowServicesWebObject;
using SharePointWorkflowServices.UserControls;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;

namespace SharePointWorkflowServices.Actions
{
	/// <summary>
	/// Summary description for DeleteSourceDocument.
	/// </summary>
	public class DeleteSourceDocument : UCBase
	{
		
		protected System.Web.UI.WebControls.Label lblAdditionalSettings; 
		protected System.Web.UI.WebControls.TextBox txtUserNote; 
		protected System.Web.UI.WebControls.Label lblNotes;
		protected System.Web.UI.WebControls.RadioButton rbDeleteAll;
		protected System.Web.UI.WebControls.RadioButton rbDeleteSourceOnly;
		protected System.Web.UI.WebControls.Label lblDeleteDocument; 
		protected System.Web.UI.WebControls.Label lblDeleteDocumentInstructions; 
		protected System.Web.UI.WebControls.Label lblAdditionalSettingsInstructions; 
		protected NavButtons NavButtons1;
		
		public string DefaultButton = "";
		public string BackButton = "";
        public string ErrorSelectDeleteOption = "";

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			
			this.NavButtons1.NextLabel = ConfigWFRM.GetString("btnOK", ci);

			// The note is set after LoadData, so on a first load it replaces the empty text that
			// LoadData puts in.
			if(ucCWFData.currentAction != null)
			{
				LoadData();								
				ucCWFData.myState["ActionType"] = ucCWFData.currentAction.Type.ToString();
				txtUserNote.Text = XmlConvert.DecodeName(ucCWFData.currentAction.UserNote);				
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			SetupControls();
		}

		private void SetupControls()
		{
			DefaultButton = "";			
				
			BackButton = NavButtons1.btnCancel.UniqueID.Replace(":", "_");
			NavButtons1.btnNext.Attributes.Add("onclick", "return CheckPageInfo();");

			// Subscribed on each load, because event handlers do not persist between requests.
			NavButtons1.navButtonClicked += new SharePointWorkflowServices.UserControls.NavButtons.EventHandlerButtonClicked(NavButtons1_navButtonClicked);	
			ErrorSelectDeleteOption = ConfigWFRM.GetString("ErrorNoDeleteOptionSelected", ci);
		}

		/// <summary>
		/// The first block restores DeleteAll from the saved XML and leaves the radio buttons
		/// untouched if the node is missing. bool.Parse accepts "True" or "False" in any letter
		/// case, as written by GetActionXml. The second block is independent. The ViewState flag
		/// limits the defaults to the first render of this control.
		/// </summary>
		private void LoadData()
		{									
			if(ucCWFData.myState["NewAction"] == "false" && ucCWFData.currentAction != null && ucCWFData.currentAction.SerializedXML != "" && ucCWFData.myState["LoadData"] != "false")
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(ucCWFData.currentAction.SerializedXML);

				XmlNode deleteAll = xmlDoc.SelectSingleNode("DeleteAction/DeleteAll");
				
				if(deleteAll != null)
				{
					if(bool.Parse(deleteAll.InnerText) == true)
					{
						this.rbDeleteSourceOnly.Checked = false;
						this.rbDeleteAll.Checked = true;
					}
					else
					{
						this.rbDeleteSourceOnly.Checked = true;
						this.rbDeleteAll.Checked = false;
					}
				}
			}
				
			if(ViewState["IsPostBack"] == null && ucCWFData.myState["ActionFirstLoad"] == "true")
			{
                this.rbDeleteSourceOnly.Checked = true;
                this.rbDeleteAll.Checked = false;

				this.ViewState["IsPostBack"] = "true";
				ucCWFData.myState["ActionFirstLoad"] = "false";		
				txtUserNote.Text = "";
			}
		}


		

		private string GetActionXml()
		{
			string xmlDoc = "<DeleteAction><DeleteAll>";
			// Concatenating a bool gives "True" or "False". For example, a checked rbDeleteAll
			// produces "<DeleteAction><DeleteAll>True</DeleteAll></DeleteAction>".
			xmlDoc += this.rbDeleteAll.Checked;
			xmlDoc += "</DeleteAll></DeleteAction>";
			return xmlDoc;
		}

		private string GetUserNote(string note)
		{
			// Encoded so the note can be stored as an XML name. OnPreRender decodes it with
			// DecodeName.
			return XmlConvert.EncodeName(note);
		}

		private void DeleteAction()
		{
			if(ucCWFData.currentAction.Type == ActionType.Approval)
			{
				ucCWFData.WFConfig.ApprovalActions.Remove(ucCWFData.currentAction);
			}
			else
			{
				ucCWFData.WFConfig.DeclinedActions.Remove(ucCWFData.currentAction);
			}
		}

		/// <summary>
		/// The note is limited to 8000 characters and, when not empty, must match
		/// Common.DefaultRegEx. On failure an alert script is registered and false is returned.
		/// </summary>
		private bool CheckFields()
		{
			string message;
			if(txtUserNote.Text.Length > 8000)
			{
				message = ConfigWFRM.GetString("ErrorTextExceedingCharLimit8000", ci).Replace("{0}", this.lblNotes.Text);
				this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('"+message+"');</script>");
				return false;
			}
			Regex re = new Regex(Common.DefaultRegEx);

            if(txtUserNote.Text.Length > 0 && !(re.IsMatch(txtUserNote.Text)))
			{
				message = ConfigWFRM.GetString("ErrorInvalidCharacters", ci).Replace("{0}", this.lblNotes.Text);
				this.Page.RegisterClientScriptBlock("", "<script language='javascript'>alert('"+message+"');</script>");
				return false;
			}

			return true;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		#endregion
		
		/// <summary>
		/// Back goes to "pnlAddAction" for a new action and to BackPanel otherwise. Next saves only
		/// after CheckFields passes. Cancel returns without saving. When validation fails,
		/// navigation is skipped so the alert is shown.
		/// </summary>
		private void NavButtons1_navButtonClicked(SourceCode.SharePointWorkflowServicesWebObject.UCBase.NavButton button)
		{
			bool showError = false;
			string backPanel = "";
			switch(button)
			{
				case UCBase.NavButton.Back:
					if(ucCWFData.myState["NewAction"] == "true")
					{
						backPanel = "pnlAddAction"; 
					}
					else
					{
						backPanel = ucCWFData.myState["BackPanel"];
					}
					break;
				case UCBase.NavButton.Next:
                    if (CheckFields())
                    {
                        AddOrUpdateAction(ucCWFData.myState["ActionBase"], GetUserNote(txtUserNote.Text), GetActionXml());
                        backPanel = ucCWFData.myState["BackPanel"];
                    }
                    else
                    {
                        showError = true;
                    }
					break;
				case UCBase.NavButton.Cancel:					
					backPanel = ucCWFData.myState["BackPanel"];		
					break;
			}
            			
			if(!showError)
			{   
				SaveTheState();
				ucCWFData.ucPage = backPanel;
				MoveNextPage();
			}
		}
	}
}
