<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Actions.DeleteSourceDocument" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function CheckPageInfo() {
	if (!document.getElementById('<%= rbDeleteAll.ClientID %>').checked && !document.getElementById('<%= rbDeleteSourceOnly.ClientID %>').checked) { alert('<%= ErrorSelectDeleteOption %>'); return false; }
	return true;
}
</script>
<table>
<tr><td><h3><asp:Label id="lblDeleteDocument" runat="server">Delete document</asp:Label></h3><asp:Label id="lblDeleteDocumentInstructions" runat="server">Choose what is deleted.</asp:Label></td>
<td><asp:RadioButton id="rbDeleteSourceOnly" runat="server" GroupName="DeleteOption" Text="Delete the source document only"/><br/>
<asp:RadioButton id="rbDeleteAll" runat="server" GroupName="DeleteOption" Text="Delete all documents"/></td></tr>
<tr><td><h3><asp:Label id="lblAdditionalSettings" runat="server">Additional settings</asp:Label></h3><asp:Label id="lblAdditionalSettingsInstructions" runat="server">Enter a note for this action.</asp:Label></td>
<td><asp:Label id="lblNotes" runat="server">Notes</asp:Label> <asp:TextBox id="txtUserNote" runat="server" TextMode="MultiLine"/></td></tr>
</table>
<SWS:NavButtons id="NavButtons1" runat="server"/>
