<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.EditUsers" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function CheckPageInfo() {
	if (document.getElementById('<%= txtInstructions.ClientID %>').value == '') { alert('<%= NoInstructionsAdded %>'); return false; }
	return true;
}
</script>
<h3><asp:Label id="lblEditUsers" runat="server">Edit users</asp:Label></h3>
<asp:Label id="lblEditUsersDescription" runat="server">These users will be changed.</asp:Label>
<div><asp:Label id="lblUsers" runat="server">Users</asp:Label></div>
<asp:Table id="tblUsers" runat="server"/>
<h3><asp:Label id="lblEditUsersProperties" runat="server">User properties</asp:Label></h3>
<asp:Label id="lblEditUsersPropertiesInstructions" runat="server">Change the instructions and e-mail notification of these users.</asp:Label>
<div><asp:Label id="lblEditUsersNote" runat="server">Note</asp:Label></div>
<div><asp:Label id="lblInstructions" runat="server">Instructions</asp:Label> <asp:TextBox id="txtInstructions" runat="server" TextMode="MultiLine"/></div>
<div><asp:CheckBox id="chbNotifyUserByEmail" runat="server" Text="Notify by e-mail"/></div>
<SWS:NavButtons id="NavButtons1" runat="server"/>
