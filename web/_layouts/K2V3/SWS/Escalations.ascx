<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.Escalations" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="PageDescription" Src="PageDescription.ascx" %>
<script language="javascript">
function EscCtl(id) { return document.getElementById('<%= ClientID %>_' + id); }
function Initialize() { document.getElementById('<%= NavButtons1.btnNext.ClientID %>').disabled = (EscCtl('txtEName').value == ''); }
function CheckPageInfo() {
	if (EscCtl('ddlDays').value == '0' && EscCtl('ddlHours').value == '0' && EscCtl('ddlMinutes').value == '0') { alert('<%= EscalationRuleNotSet %>'); return false; }
	var cur = EscCtl('chbEmailCurrent');
	if (!EscCtl('chbEmailSpecific').checked && !EscCtl('chbEmailOriginator').checked && (cur == null || !cur.checked)) { alert('<%= NoEmailOptionSelected %>'); return false; }
	if (EscCtl('chbEmailSpecific').checked && EscCtl('txtEmail').value == '') { alert('<%= NoUsersAdded %>'); return false; }
	if (EscCtl('txtEMessage').value == '') { alert('<%= NoMessageSupplied %>'); return false; }
	return true;
}
</script>
<SWS:PageDescription id="PageDescription1" runat="server"/>
<input type="hidden" id="hError" runat="server"/>
<h3><asp:Label id="lblEscalation" runat="server">Escalation</asp:Label></h3>
<asp:Label id="lblEscalationInstructions" runat="server">Enter a name and set when the escalation happens.</asp:Label>
<table>
<tr><td><asp:Label id="lblEscalationName" runat="server">Name</asp:Label></td><td><asp:TextBox id="txtEName" runat="server" onkeyup="Initialize();"/></td></tr>
<tr><td><asp:Label id="lblEscalateAfter" runat="server">Escalate after</asp:Label></td><td>
<asp:DropDownList id="ddlDays" runat="server"/> <asp:Label id="lblDays" runat="server">Days</asp:Label>
<asp:DropDownList id="ddlHours" runat="server"/> <asp:Label id="lblHours" runat="server">Hours</asp:Label>
<asp:DropDownList id="ddlMinutes" runat="server"/> <asp:Label id="lblMinutes" runat="server">Minutes</asp:Label></td></tr>
<tr><td><asp:CheckBox id="chbRepeatFor" runat="server" Text="Repeat"/></td><td><asp:DropDownList id="ddlRepeatFor" runat="server"/> <asp:Label id="lblTimes" runat="server">Times</asp:Label></td></tr>
</table>
<h3><asp:Label id="lblEscalationAction" runat="server">Escalation action</asp:Label></h3>
<asp:Label id="lblEscalationActionInstructions" runat="server">Select whom the escalation notifies.</asp:Label>
<div><asp:CheckBox id="chbEmailOriginator" runat="server" Text="E-mail the originator"/></div>
<asp:Panel id="pnlEmailCurrent" runat="server"><asp:CheckBox id="chbEmailCurrent" runat="server" Text="E-mail the current users"/></asp:Panel>
<div><asp:CheckBox id="chbEmailSpecific" runat="server" Text="E-mail these users"/> <asp:TextBox id="txtEmail" runat="server"/></div>
<div><asp:Label id="lblEscalationMessage" runat="server">Message</asp:Label><br/><asp:TextBox id="txtEMessage" runat="server" TextMode="MultiLine"/></div>
<SWS:NavButtons id="NavButtons1" runat="server"/>
