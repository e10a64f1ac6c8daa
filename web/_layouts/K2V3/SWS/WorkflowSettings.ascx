<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.WorkflowSettings" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script language="javascript">
function CheckPageInfo() {
	var name = document.getElementById('<%= txtName.ClientID %>').value;
	if (name == '') { alert('<%= NoWorkflowNameEntered %>'); return false; }
	var names = document.getElementById('<%= hWorkflowNames.ClientID %>').value.split('|');
	for (var i = 0; i < names.length; i++) if (names[i] == name.toLowerCase()) { alert('<%= DuplicateNames %>'); return false; }
	return true;
}
</script>
<input type="hidden" id="hWorkflowNames" runat="server"/><input type="hidden" id="hWorkflowTypes" runat="server"/><input type="hidden" id="hSubmitOnly" runat="server"/>
<asp:Label id="lblSelectType_PageDescription" runat="server"/>
<table>
<tr><td><h3><asp:Label id="lblSelectType" runat="server">Workflow type</asp:Label></h3><asp:Label id="lblSelectTypeInstuctions" runat="server">Choose how the workflow is started.</asp:Label></td>
<td id="tdDescription" runat="server"><asp:Label id="lblWorkflowTypes" runat="server">Type</asp:Label> <asp:DropDownList id="ddlTypes" runat="server" AutoPostBack="true"/>
<asp:Label id="lblWorkflowTypesInstructions" runat="server">Select a workflow type.</asp:Label> <asp:Label id="lblWorkTypeDescription" runat="server"/></td></tr>
<tr><td><h3><asp:Label id="lblNameAndDescription" runat="server">Name and description</asp:Label></h3><asp:Label id="lblNameAndDescriptionInstructions" runat="server">Enter a name and a description for the workflow.</asp:Label></td>
<td><asp:Label id="lblName" runat="server">Name</asp:Label> <asp:TextBox id="txtName" runat="server"/><br/>
<asp:Label id="lblDescription" runat="server">Description</asp:Label> <asp:TextBox id="txtDesc" runat="server" TextMode="MultiLine"/></td></tr>
<tr><td><h3><asp:Label id="lblWorkflowOptions" runat="server">Workflow options</asp:Label></h3><asp:Label id="lblWorkflowOptionsInstructions" runat="server">Select the event that starts the workflow.</asp:Label></td>
<td><asp:Label id="lblEvent" runat="server">Event</asp:Label> <asp:DropDownList id="ddlEvents" runat="server"/></td></tr>
<tr><td><h3><asp:Label id="lblWorkflowEscalation" runat="server">Workflow escalation</asp:Label></h3><asp:Label id="lblWorkflowEscalationInstructions" runat="server">Set an escalation for the whole workflow.</asp:Label></td>
<td><asp:Label id="lblEscalationStatus" runat="server"/> <asp:LinkButton id="lnkEscalations" runat="server"/></td></tr>
</table>
<SWS:NavButtons id="NavButtons1" runat="server"/>
