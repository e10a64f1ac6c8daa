<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.StagesList" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Stages" Src="Stages.ascx" %>
<script language="javascript">
function StageRadios() {
	var r = [], e = document.forms[0].elements;
	for (var i = 0; i < e.length; i++) if (e[i].type == 'radio' && e[i].name.indexOf('rbgStages') > -1) r.push(e[i]);
	return r;
}
function CheckStageAdded() { if (StageRadios().length == 0) { alert('<%= NoStagesAdded %>'); return false; } return true; }
function CheckPageInfo() { return CheckStageAdded(); }
function CheckStageSelected() {
	var r = StageRadios();
	if (r.length == 0) { alert('<%= NoStagesToSelect %>'); return false; }
	for (var i = 0; i < r.length; i++) if (r[i].checked) return true;
	alert('<%= NoStagesSelected %>'); return false;
}
function CheckRemoveItem() { return CheckStageSelected() && confirm('<%= ConfirmRemoveItem %>'); }
</script>
<asp:ValidationSummary id="vsGeneralSettings" runat="server"/>
<asp:CustomValidator id="cvPageErrors" runat="server" Display="None"/>
<asp:Image id="Image1" runat="server"/><asp:LinkButton id="lnkAddStage" runat="server">Add stage</asp:LinkButton>
<asp:Image id="Image3" runat="server"/><asp:LinkButton id="lnkEditSelectedStage" runat="server">Edit selected stage</asp:LinkButton>
<asp:Image id="Image2" runat="server"/><asp:LinkButton id="lnkRemoveSelectedStage" runat="server">Remove selected stage</asp:LinkButton>
<SWS:Stages id="Stages1" runat="server"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
