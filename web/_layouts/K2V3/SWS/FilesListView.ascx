<%@ Control Language="c#" AutoEventWireup="false" Inherits="SourceCode.SharePoint.UserControls.FilesListView" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<script language="javascript">
function DispDocItemEx(a) { return true; }
function OnItem(t) {
	if (t.menu) return;
	t.menu = document.createElement('div');
	var url = t.getAttribute('ServerUrl');
	function add(text, target) {
		var a = document.createElement('a');
		a.href = '#'; a.innerHTML = text + ' ';
		a.onclick = function () { __doPostBack(target, url); return false; };
		t.menu.appendChild(a);
	}
	if (t.getAttribute('COUId') == '') add('Check out', 'CheckOut'); else add('Check in', 'CheckIn');
	<% if (ShowRemoveFiles) { %>add('<%= LabelRemoveDocument %>', 'RemoveFile');<% } %>
	t.rows[0].cells[0].appendChild(t.menu);
}
function OnLink(a) { }
function IMNRC(e) { }
</script>
<SharePoint:FormDigest id="FormDigest1" runat="server"/>
<asp:Panel id="pnlToolbar" runat="server">
<asp:LinkButton id="lnkSaveAndClose" runat="server">Save and close</asp:LinkButton>
<asp:LinkButton id="lnkUploadDocument" runat="server">Upload document</asp:LinkButton>
<asp:LinkButton id="lnkBackToProcess" runat="server">Back</asp:LinkButton>
</asp:Panel>
<asp:Label id="lblFolderPath" runat="server"/>
<asp:Panel id="pnlFiles" runat="server">
<asp:Panel id="Panel1" runat="server"><asp:Table id="tblListView" runat="server"/></asp:Panel>
<asp:Label id="lblErrorMsg" runat="server" CssClass="ms-error"/>
<asp:CustomValidator id="cvFileError" runat="server" CssClass="ms-error"/>
</asp:Panel>
<asp:Panel id="pnlUpload" runat="server" Visible="false">
<asp:Panel id="Panel2" runat="server">
<asp:Label id="lblName" runat="server">Name</asp:Label>
<asp:Label id="lblRequiredFieldNotice" runat="server">*</asp:Label>
<input type="file" id="fileUpload" runat="server"/>
<asp:CheckBox id="chkOverwrite" runat="server"/><asp:Label id="lblOverwrite" runat="server">Overwrite existing file</asp:Label>
</asp:Panel>
<asp:LinkButton id="lnkUpload" runat="server"/>
<asp:LinkButton id="lnkBack" runat="server">Back</asp:LinkButton>
<asp:CustomValidator id="cvUploadErrors" runat="server" CssClass="ms-error"/>
</asp:Panel>
