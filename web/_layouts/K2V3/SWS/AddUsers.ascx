<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.AddUsers" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function CheckPageInfo() {
	if (document.getElementById('<%= txtUsers.ClientID %>').value == '') { alert('<%= NoUsersAdded %>'); return false; }
	return true;
}
</script>
<h3><asp:Label id="lblAddUserStep1" runat="server">Step 1: Select users</asp:Label></h3>
<asp:Label id="lblAddUserStep1Instructions" runat="server">Enter users or groups, separated by semicolons.</asp:Label>
<div><asp:Label id="lblUsers" runat="server">Users</asp:Label> <asp:TextBox id="txtUsers" runat="server"/></div>
<h3><asp:Label id="lblAddUserStep2" runat="server">Step 2: Instructions</asp:Label></h3>
<asp:Label id="lblAddUserStep2Instructions" runat="server">Enter instructions for these users.</asp:Label>
<div><asp:Label id="lblInstructions" runat="server">Instructions</asp:Label> <asp:TextBox id="txtInstructions" runat="server" TextMode="MultiLine"/></div>
<div><asp:CheckBox id="chbNotifyUserByEmail" runat="server" Text="Notify by e-mail"/></div>
<asp:Button id="btnNext" runat="server" Visible="false"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
