<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.StageSettings" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="PageDescription" Src="PageDescription.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Users" Src="Users.ascx" %>
<script language="javascript">
function UserBoxes() {
	var r = [], e = document.forms[0].elements;
	for (var i = 0; i < e.length; i++) if (e[i].type == 'checkbox' && e[i].name.indexOf('Users1$CheckBox') > -1) r.push(e[i]);
	return r;
}
function CheckPage() {
	var name = document.getElementById('<%= txtName.ClientID %>').value;
	if (name == '') { alert('<%= NoStageNameEntered %>'); return false; }
	var names = document.getElementById('<%= hStageNames.ClientID %>').value.split('|');
	for (var i = 0; i < names.length; i++) if (names[i] == name.toLowerCase()) { alert('<%= DuplicateNames %>'); return false; }
	return true;
}
function CheckPageInfo() {
	if (!CheckPage()) return false;
	if (UserBoxes().length == 0) { alert('<%= NoUsersAdded %>'); return false; }
	return true;
}
function CheckUserSelected(msg) {
	var r = UserBoxes();
	if (r.length == 0) { alert('<%= NoUsersToSelect %>'); return false; }
	for (var i = 0; i < r.length; i++) if (r[i].checked) return true;
	alert(msg); return false;
}
function CheckEditUserSelected() { return CheckUserSelected('<%= NoUsersSelectedToEdit %>'); }
function ConfirmUserRemoval() { return CheckUserSelected('<%= NoUsersSelectedToRemove %>') && confirm('<%= ConfirmRemoveUsers %>'); }
</script>
<SWS:PageDescription id="PageDescription1" runat="server"/>
<input type="hidden" id="hStageNames" runat="server"/>
<asp:ValidationSummary id="ValidationSummary1" runat="server"/>
<table>
<tr><td><h3><asp:Label id="lblStageSettings" runat="server">Stage settings</asp:Label></h3><asp:Label id="lblStageSettingsInstructions" runat="server">Enter a name and a description for the stage.</asp:Label></td>
<td><asp:Label id="lblName" runat="server">Name</asp:Label> <asp:TextBox id="txtName" runat="server"/><br/>
<asp:Label id="lblDescription" runat="server">Description</asp:Label> <asp:TextBox id="txtStageDesc" runat="server" TextMode="MultiLine"/></td></tr>
<tr><td><h3><asp:Label id="lblStageType" runat="server">Stage type</asp:Label></h3><asp:Label id="lblStageTypeInstructions" runat="server">Serial stages go to one user after another, parallel stages to all users at once.</asp:Label></td>
<td><asp:RadioButton id="chbSerialStageType" runat="server" GroupName="StageType" Text="Serial"/> <asp:RadioButton id="chbParallelStageType" runat="server" GroupName="StageType" Text="Parallel"/></td></tr>
<tr><td><h3><asp:Label id="lblStageEscalation" runat="server">Stage escalation</asp:Label></h3><asp:Label id="lblStageEscalationInstructions" runat="server">Set an escalation for this stage.</asp:Label></td>
<td><asp:Label id="lblEscalationStatus" runat="server"/> <asp:LinkButton id="lnkStageEscalation" runat="server"/></td></tr>
<tr><td><h3><asp:Label id="lblStageBusinessRules" runat="server">Business rules</asp:Label></h3><asp:Label id="lblStageBusinessRulesInstructions" runat="server">Select how many approvals the stage needs.</asp:Label></td>
<td><asp:Label id="lblApprovals" runat="server">Approvals</asp:Label> <asp:DropDownList id="ddlApprovals" runat="server"/></td></tr>
</table>
<h3><asp:Label id="lblStageUsers" runat="server">Stage users</asp:Label></h3>
<asp:Label id="lblStageUsersInstructions" runat="server">Add the users who approve this stage.</asp:Label>
<div>
<asp:Image id="imgAddusers" runat="server"/><asp:LinkButton id="lnkAddUsers" runat="server">Add users</asp:LinkButton>
<asp:Image id="imgEditUser" runat="server"/><asp:LinkButton id="lnkEditSelectedUsers" runat="server">Edit selected users</asp:LinkButton>
<asp:Image id="imgRemoveUser" runat="server"/><asp:LinkButton id="lnkRemoveSelectedUsers" runat="server">Remove selected users</asp:LinkButton>
</div>
<SWS:Users id="Users1" runat="server"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
