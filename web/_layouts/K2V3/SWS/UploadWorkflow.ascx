<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.UploadWorkflow" %>
<script language="javascript">
function CheckIfEntered() {
	if (document.getElementById('<%= fuWorkflowFile.ClientID %>').value == '') { alert('<%= NoFileSelected %>'); return false; }
	return true;
}
</script>
<h3><asp:Label id="lblUploadWorkflow" runat="server">Upload workflow</asp:Label></h3>
<table><tr>
<td id="tdDescription" runat="server"><asp:Label id="_SelectAction" runat="server">Workflow file</asp:Label> <asp:Label id="SelectActionInstuction" runat="server">Select a saved workflow configuration file.</asp:Label></td>
<td><asp:Label id="lblName" runat="server">Name</asp:Label> <input type="file" id="fuWorkflowFile" runat="server"/> <asp:Label id="lblRequiredFieldNotice" runat="server"/></td>
</tr></table>
<asp:CustomValidator id="cvIncorrectFileType" runat="server" CssClass="ms-error"/>
<asp:LinkButton id="lnkSaveAndClose" runat="server">Upload</asp:LinkButton>
<asp:LinkButton id="lnkBack" runat="server">Back to</asp:LinkButton>
