<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.AddUsers" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function CheckPageInfo() {
	if (document.getElementById('<%= txtUsers.ClientID %>').value == '') { alert('<%= NoUsersAdded %>'); return false; }
	return true;
}
</script>
<h3><asp:Label id="lblAddUserStep1" runat="server"/></h3>
<asp:Label id="lblAddUserStep1Instructions" runat="server"/>
<div><asp:Label id="lblUsers" runat="server"/> <asp:TextBox id="txtUsers" runat="server"/></div>
<h3><asp:Label id="lblAddUserStep2" runat="server"/></h3>
<asp:Label id="lblAddUserStep2Instructions" runat="server"/>
<div><asp:Label id="lblInstructions" runat="server"/> <asp:TextBox id="txtInstructions" runat="server" TextMode="MultiLine"/></div>
<div><asp:CheckBox id="chbNotifyUserByEmail" runat="server" Text="Notify by e-mail"/></div>
<asp:Button id="btnNext" runat="server" Visible="false"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
