<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.ForwardItem" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function FwdCtl(id) { return document.getElementById('ClientPanels1_ForwardItem1_' + id); }
function CheckPage() {
	var orig = FwdCtl('chbOriginator');
	if ((orig == null || !orig.checked) && FwdCtl('txtUsers').value == '') { alert('<%= NoUsersAdded %>'); return false; }
	if (!FwdCtl('rbSendForReview').checked && !FwdCtl('rbSendForEditing').checked) { alert('<%= NoOptionSelected %>'); return false; }
	return true;
}
function CheckOriginator() { FwdCtl('txtUsers').disabled = FwdCtl('chbOriginator').checked; }
function ShowCheck() {
	var a = FwdCtl('chbAuthorizeForwardedUser'), d = FwdCtl('chbDontReturnToMe');
	if (a != null) a.disabled = !FwdCtl('rbSendForReview').checked;
	if (d != null) d.disabled = !FwdCtl('rbSendForEditing').checked;
}
</script>
<asp:Label id="lblCheckedOutErrMsg" runat="server" CssClass="ms-error"/>
<h3><asp:Label id="lblForwardStep1" runat="server">Step 1: Select user</asp:Label></h3>
<asp:Label id="lblForwardStep1Instructions" runat="server">Enter the user to forward the item to.</asp:Label>
<table><tr>
<td><asp:Label id="lblUser" runat="server">User</asp:Label></td>
<td><asp:TextBox id="txtUsers" runat="server"/></td>
<td id="tdUserSpace" runat="server">&nbsp;</td>
<td><asp:Panel id="pnlOriginator" runat="server"><asp:CheckBox id="chbOriginator" runat="server" Text="Originator"/></asp:Panel></td>
</tr></table>
<h3><asp:Label id="lblForwardStep2" runat="server">Step 2: Review or editing</asp:Label></h3>
<asp:Label id="lblForwardStep2Instructions" runat="server">Choose whether the user reviews or edits the item.</asp:Label>
<asp:RadioButton id="rbSendForReview" runat="server" GroupName="ForwardFor" Text="Review"/>
<asp:Label id="lblSendForReviewDescription" runat="server">The user reviews the item and returns it to you.</asp:Label>
<asp:Panel id="pnlAuthorize" runat="server"><asp:CheckBox id="chbAuthorizeForwardedUser" runat="server"/><asp:Label id="lblAuthorizeForwardedUser" runat="server">Authorize the user to act on my behalf</asp:Label></asp:Panel>
<asp:RadioButton id="rbSendForEditing" runat="server" GroupName="ForwardFor" Text="Editing"/>
<asp:Label id="lblSendForEditingDescription" runat="server">The user edits the item and acts on it.</asp:Label>
<asp:CheckBox id="chbDontReturnToMe" runat="server"/><asp:Label id="lblDontReturnToMe" runat="server">Do not return the item to me</asp:Label>
<h3><asp:Label id="lblForwardStep3" runat="server">Step 3: Instructions</asp:Label></h3>
<asp:Label id="lblForwardStep3Instructions" runat="server">Enter instructions for the user.</asp:Label>
<asp:Label id="lblInstructions" runat="server">Instructions</asp:Label>
<asp:TextBox id="txtInstructions" runat="server" TextMode="MultiLine"/>
<asp:CheckBox id="chbNotifyUserByEmail" runat="server" Text="Notify by e-mail"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
