<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Actions.CopyDocument" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function CopyCtl(id) { return document.getElementById('<%= ClientID %>_' + id); }
function CheckPageInfo() {
	var s = CopyCtl('ddlSPServers'), w = CopyCtl('ddlSites'), l = CopyCtl('ddlDocumentLib');
	if (s.selectedIndex < 0 || s.value == '-1') { alert('<%= ErrorNoServerSelected %>'); return false; }
	if (w.selectedIndex < 0 || w.value == '-1') { alert('<%= ErrorNoSiteSelected %>'); return false; }
	if (l.selectedIndex < 0 || l.value == '-1') { alert('<%= ErrorNoFolderSelected %>'); return false; }
	if (l.value == CopyCtl('hFolder').value) { alert('<%= ErrorSourceFolderSelected %>'); return false; }
	return true;
}
function CheckChanged() {
	CopyCtl('lblSourceOrAll').innerHTML = '<%= SourceOrAll %>'.replace('{0}', CopyCtl('rbMove').checked ? '<%= MoveLabel %>'.toLowerCase() : '<%= CopyLabel %>'.toLowerCase());
}
</script>
<input type="hidden" id="hFolder" runat="server"/>
<table>
<tr><td><h3><asp:Label id="lblDocumentDestination" runat="server">Document destination</asp:Label></h3><asp:Label id="lblDocumentDestinationInstructions" runat="server">Select where the document goes.</asp:Label></td>
<td id="tdDescription" runat="server">
<asp:Label id="lblSPServer" runat="server">SharePoint server</asp:Label> <asp:DropDownList id="ddlSPServers" runat="server" AutoPostBack="true"/><br/>
<asp:Label id="lblSiteURL" runat="server">Site</asp:Label> <asp:DropDownList id="ddlSites" runat="server" AutoPostBack="true"/><br/>
<asp:Label id="lblDocumentLibrary" runat="server">Document library</asp:Label> <asp:DropDownList id="ddlDocumentLib" runat="server"/>
<asp:CustomValidator id="cvSPServerError" runat="server" CssClass="ms-error"/><asp:CustomValidator id="CustomValidator1" runat="server" Display="None"/></td></tr>
<tr><td><h3><asp:Label id="lblOptions" runat="server">Options</asp:Label></h3><asp:Label id="lblOptionsInstructions" runat="server">Choose whether the document is copied or moved.</asp:Label></td>
<td><asp:Label id="lblMoveOrCopy" runat="server">Copy or move</asp:Label> <asp:RadioButton id="rbCopy" runat="server" GroupName="MoveOrCopy" Text="Copy"/> <asp:RadioButton id="rbMove" runat="server" GroupName="MoveOrCopy" Text="Move"/><br/>
<span id="lblSourceOrAll" runat="server"></span> <asp:RadioButton id="rbSourceDocument" runat="server" GroupName="SourceOrAll" Text="Source document only"/> <asp:RadioButton id="rbAllDocuments" runat="server" GroupName="SourceOrAll" Text="All documents"/></td></tr>
<tr><td><h3><asp:Label id="lblAdditionalSettings" runat="server">Additional settings</asp:Label></h3><asp:Label id="lblAdditionalSettingsInstructions" runat="server">Enter a note for this action.</asp:Label></td>
<td><asp:Label id="lblNotes" runat="server">Notes</asp:Label> <asp:TextBox id="txtUserNote" runat="server" TextMode="MultiLine"/></td></tr>
</table>
<asp:Button id="btnFinish" runat="server" Visible="false"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
