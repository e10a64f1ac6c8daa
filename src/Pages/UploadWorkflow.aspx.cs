/*
 * Uploads a saved workflow configuration as an XML file, parses it into a Config object and makes
 * it the current workflow in the shared wizard state, then moves on to the workflow settings
 * panel. A wrong extension or content that will not parse stays on this page, with its message
 * shown through a custom validator. Pre-render fills in the client-facing button ids and localized
 * text, and the back link returns to whichever panel was recorded as the back page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using System.IO;
using CWF = SourceCode.SharePointWorkflowServicesWebObject;

namespace SharePointWorkflowServices.Pages
{
	/// <summary>
	/// Summary description for UploadWorkflow.
	/// </summary>
	public class UploadWorkflow : CWF.UCBase
	{
		public string DefaultButton = "";
		public string BackButton = "";
		public string NoFileSelected = "";
		protected System.Web.UI.WebControls.Label lblUploadWorkflow;
		protected System.Web.UI.WebControls.Label SelectActionInstuction;
		protected System.Web.UI.WebControls.Label _SelectAction;
		protected System.Web.UI.HtmlControls.HtmlInputFile fuWorkflowFile;
		protected System.Web.UI.WebControls.Label lblRequiredFieldNotice;
		protected System.Web.UI.WebControls.LinkButton lnkSaveAndClose;
		protected System.Web.UI.WebControls.CustomValidator cvIncorrectFileType;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.LinkButton lnkBack;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdDescription;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			SetupControls();
		}
		#region Setup Controls
		private void SetupControls()
		{
			// Colons in the control's unique id become underscores, so "a:lnkSaveAndClose" becomes
			// "a_lnkSaveAndClose".
			DefaultButton = lnkSaveAndClose.UniqueID.Replace(":","_");
			BackButton = lnkBack.UniqueID.Replace(":","_");
			lnkBack.Text = lnkBack.Text + " " + ConfigWFRM.GetString("lblWorkflowMain_PageTitle",ci);
			// The postback goes ahead only when the client-side CheckIfEntered() returns true.
			lnkSaveAndClose.Attributes.Add("onclick","return CheckIfEntered();");
			NoFileSelected = ConfigWFRM.GetString("ErrorNoFileSelected",ci);
		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Form Field Event Handlers

		/// <summary>
		/// Moves to the back page
		/// </summary>
		private void lbBack_Click(object sender, System.EventArgs e)
		{
			// This relies on the panel that navigated here having set ucBackPage.
			ucCWFData.ucPage = ucCWFData.ucBackPage;		
			MoveNextPage();	
		}	
		private void lnkSaveAndClose_Click(object sender, System.EventArgs e)
		{
			Config loadedConfig = null;
			try
			{
				FileInfo f = new FileInfo(fuWorkflowFile.PostedFile.FileName);
				// Only the file name's extension decides the type, and it is compared in lower
				// case, so "Flow.XML" is accepted.
				if(f.Extension.ToLower() == ".xml")
				{
					// The whole posted stream is read into a buffer of its length and decoded as
					// UTF-8.
					byte[] data = new byte[fuWorkflowFile.PostedFile.InputStream.Length];
					fuWorkflowFile.PostedFile.InputStream.Read(data, 0, System.Convert.ToInt32(fuWorkflowFile.PostedFile.InputStream.Length));
					string sConfig = System.Text.Encoding.UTF8.GetString(data);

					try
					{
						loadedConfig = Config.createObject(sConfig);
					}
					catch
					{
						// Any parse failure is replaced by this one message.
						throw new Exception("The file selected does not contain a saved copy of a K2.net Workflow Services configured process.");
					}

					// The state is saved after the config is replaced, so the uploaded config is
					// what persists.
					ucCWFData.WFConfig = loadedConfig;
					SaveTheState();

					ucCWFData.myState["FirstLoad"] = "true";
					ucCWFData.myState["FirstWFLoad"] = "true";
					ucCWFData.myState["CreateNewWF"] = "false"; 
					// With CreateNewWF "false" and EditWorkflow "true", the stages list shows the
					// Publish button.
					ucCWFData.myState["EditWorkflow"] = "true";
					ucCWFData.myState["UploadWorkflow"] = "true";

					ucCWFData.ucPage = "pnlWorkflowSettings";
					MoveNextPage();
				}
				else
					throw new Exception("The file selected is not an xml file. Only files of type xml can be uploaded.");
			}
			catch(Exception expt)
			{
				// Any failure above leaves the user on this page with the message shown.
				cvIncorrectFileType.ErrorMessage = expt.Message;
				cvIncorrectFileType.IsValid = false;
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
			this.lnkSaveAndClose.Click += new System.EventHandler(this.lnkSaveAndClose_Click);
			this.lnkBack.Click += new System.EventHandler(this.lbBack_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	}
}
