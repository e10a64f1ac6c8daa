<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.DeclinedActions" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="PageDescription" Src="PageDescription.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Actions" Src="Actions.ascx" %>
<script language="javascript">
function ActionRadios() {
	var r = [], e = document.forms[0].elements;
	for (var i = 0; i < e.length; i++) if (e[i].type == 'radio' && e[i].name.indexOf('rbgStages') > -1) r.push(e[i]);
	return r;
}
function CheckActionSelected(msg) {
	var r = ActionRadios();
	if (r.length == 0) { alert('<%= NoActionToSelect %>'); return false; }
	for (var i = 0; i < r.length; i++) if (r[i].checked) return true;
	alert(msg); return false;
}
function CheckPageInfo() { return ActionRadios().length > 0 || confirm('<%= WarningNoActionsAdded %>'); }
function CheckEditActionSelected() { return CheckActionSelected('<%= NoActionSelectedToEdit %>'); }
function CheckRemoveItem() { return CheckActionSelected('<%= NoActionSelectedToRemove %>') && confirm('<%= ConfirmRemoveItem %>'); }
</script>
<SWS:PageDescription id="PageDescription1" runat="server"/>
<h3><asp:Label id="ApprovedActions" runat="server">Declined actions</asp:Label></h3>
<asp:Label id="ApprovedActionsInstuction" runat="server">These actions run when the workflow is declined.</asp:Label>
<asp:CustomValidator id="cvNeedAction" runat="server" Display="None"/>
<asp:LinkButton id="lnkAddAction" runat="server">Add action</asp:LinkButton>
<asp:Image id="Image3" runat="server"/><asp:LinkButton id="lnkEditSelectedAction" runat="server">Edit selected action</asp:LinkButton>
<asp:LinkButton id="lnkRemoveSelectedAction" runat="server">Remove selected action</asp:LinkButton>
<asp:Repeater id="rptProcesses" runat="server"/>
<SWS:Actions id="Actions1" runat="server"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
