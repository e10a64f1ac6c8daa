/*
 * Renders a process flowchart as HTML ahead of the control's own output, but only while
 * ucCWFData.myState["ShowViewFlow"] is "true". The RunTime entry in the same state picks the mode
 * of the render. Errors reach subscribers of ThrowError as a message.
 */
using System;
using System.Web.UI;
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
using SourceCode.ProcessFlow2005.Runtime;
namespace SharePointWorkflowServices.UserControls
{
///<summary>
///		Summary description for ProcessUserView.
///</summary>
public class ProcessUserView : SourceCode.SharePointWorkflowServicesWebObject.UCBase
{
	#region Error Handling
	public delegate void ErrorThrown(string errorMsg);
	/// <summary>
	/// Raised from Render with only the exception message when building the flowchart throws.
	/// </summary>
	public event ErrorThrown ThrowError;
	#endregion
	
	private void Page_Load(object sender, System.EventArgs e)
	{
	}
	protected override void Render(System.Web.UI.HtmlTextWriter writer)
	{
		if(ucCWFData.myState["ShowViewFlow"] == "true")
		{
			string rendered4Runtime = "";
			
			try
			{
				// Set the properties
				ucCWFData.PF.DocLibName = this.spWeb.Title;
				ucCWFData.PF.WFTitle = ucCWFData.WFConfig.Settings.Title;
				// The flag is set on the ProcessFlow type itself, not on ucCWFData.PF, and it must
				// be set before RenderProcessViewHTML runs. Any RunTime value other than "true",
				// including null, sets it to false.
				if(ucCWFData.myState["RunTime"] == "true")
                {
                    SourceCode.ProcessFlow2005.Runtime.ProcessFlow.Runtime = true;
                }
                else
                {
                    SourceCode.ProcessFlow2005.Runtime.ProcessFlow.Runtime = false;
                }

				// Generate the FlowChart
				rendered4Runtime = ucCWFData.PF.RenderProcessViewHTML();
                // The flag is cleared only after a successful render, so the chart is written once
                // for each time the flag is set. If rendering throws, the flag stays "true".
                ucCWFData.myState["ShowViewFlow"] = "false";
			}
			catch(Exception ex)
			{
				this.ThrowError(ex.Message);
			}
			// This is written before base.Render so the chart comes before the child controls.
			// After an error it writes the empty string.
			writer.Write(rendered4Runtime);
		}
		base.Render (writer);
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
