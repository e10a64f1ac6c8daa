<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.SubmitItem" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="FilesListView" Src="FilesListView.ascx" %>
<script language="javascript">
function AllowResubmit() {
	if (document.getElementById('ClientPanels1_SubmitItem1_hAlreadyInProcess').value == 'True') { return confirm('<%= ResubmitWarningMsg %>'); }
	return true;
}
</script>
<a id="onetidGoBack" runat="server"><asp:Label id="lnkBack" runat="server">Go back to</asp:Label></a>
<a id="onetidGoBack1" runat="server"><asp:Label id="lblDocumentLibraryTitle" runat="server"/></a>
<input type="hidden" id="hAlreadyInProcess" runat="server"/>
<asp:Label id="lblCheckedOutErrMsg" runat="server" CssClass="ms-error"/>
<asp:Label id="lblProcessErrorMessage" runat="server" CssClass="ms-error"/>
<asp:Panel id="pnlProcessList" runat="server">
<h3><asp:Label id="lblProcesses" runat="server">Workflows</asp:Label></h3>
<asp:Label id="lblProcessesDescription" runat="server">Select the workflow to start.</asp:Label>
<asp:Label id="lblProcessList" runat="server">Workflow</asp:Label>
<asp:ListBox id="lstProcesses" runat="server"/>
</asp:Panel>
<h3><asp:Label id="lblDocuments" runat="server">Documents</asp:Label></h3>
<asp:Label id="lblDocumentsDescription" runat="server">These documents go with the workflow.</asp:Label>
<SWS:FilesListView id="FilesListView1" runat="server"/>
<asp:LinkButton id="lnkAddDocument" runat="server">Add documents</asp:LinkButton>
<asp:Panel id="pnlInformation" runat="server">
<h3><asp:Label id="lblInformation" runat="server">Information</asp:Label></h3>
<asp:Label id="lblInformationDescription" runat="server">Enter comments for the approvers.</asp:Label>
<asp:HyperLink id="lnkClearData" runat="server"/>
<asp:Label id="lblComments" runat="server">Comments</asp:Label>
<asp:TextBox id="txtComments" runat="server" TextMode="MultiLine"/>
</asp:Panel>
<SWS:NavButtons id="NavButtons1" runat="server"/>
