<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.AddAction" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="PageDescription" Src="PageDescription.ascx" %>
<script language="javascript">
function ShowDescription() {
	var d = document.getElementById('<%= ddlActions.ClientID %>');
	document.getElementById('<%= lblActionDescription.ClientID %>').innerHTML = d.options[d.selectedIndex].value;
}
</script>
<SWS:PageDescription id="PageDescription1" runat="server"/>
<table><tr>
<td><h3><asp:Label id="lblSelectAction" runat="server">Select action</asp:Label></h3><asp:Label id="lblSelectActionInstructions" runat="server">Choose the action to add.</asp:Label></td>
<td id="tdDescription" runat="server"><asp:Label id="lblSelectAnAction" runat="server">Action</asp:Label> <asp:DropDownList id="ddlActions" runat="server"/><br/>
<asp:Label id="lblActionDescription" runat="server"/></td>
</tr></table>
<SWS:NavButtons id="NavButtons1" runat="server"/>
