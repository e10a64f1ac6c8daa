<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ConfigurableWorkflow" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="SWS" TagName="Panels" Src="Panels.ascx" %>
<html>
<head>
<title><%= PageTitle %></title>
<SharePoint:CssLink id="Csslink1" runat="server"/>
<SharePoint:Theme id="Theme1" runat="server"/>
<SharePoint:CustomJSUrl id="Customjsurl1" runat="server"/>
<script language="javascript">
function CheckPageInfo() { return true; }
function ConfirmCancel() { return confirm('<%= ConfirmCancel %>'); }
function Reorder(sel, n, count) {
	var p = sel.id.substring(0, sel.id.lastIndexOf('FormPosition') + 12);
	for (var i = 0; i < count; i++) {
		var o = document.getElementById(p + i);
		if (o != null && o != sel && o.selectedIndex == sel.selectedIndex) o.selectedIndex = n;
	}
}
</script>
</head>
<body>
<form id="frmConfigureWorkflow" runat="server">
<SharePoint:FormDigest id="FormDigest1" runat="server"/>
<SharePoint:ProjectProperty id="Projectproperty1" runat="server"/>
<SharePoint:PortalConnection id="Portalconnection1" runat="server"/>
<SharePoint:Navigation id="Navigation1" runat="server"/>
<a id="onetidListEdit0" runat="server"></a>
<input type="hidden" id="hCheckData" runat="server"/>
<h2><asp:Label id="lblHeader1" runat="server"/><asp:HyperLink id="hlLink" runat="server"/> <asp:Label id="lblHeader2" runat="server"/><asp:Label id="lblHeader3" runat="server"/></h2>
<table><tr>
<td valign="top">
<asp:Panel id="pnlEmptyNav" runat="server">&nbsp;</asp:Panel>
<asp:Panel id="pnlNavigation" runat="server">
<asp:Table id="tblNavigation" runat="server"><asp:TableRow><asp:TableCell>
<asp:LinkButton id="lnkWorkflows" runat="server">Workflows</asp:LinkButton>
<asp:LinkButton id="lnkManageWorkflows" runat="server" Visible="false"/><asp:LinkButton id="LinkButton1" runat="server" Visible="false"/>
</asp:TableCell></asp:TableRow></asp:Table>
<b><%= QuickLaunch %></b>
<asp:Table id="tblQuickLaunch" runat="server">
<asp:TableRow><asp:TableCell><asp:LinkButton id="lnkWorkflowSettings" runat="server">Workflow settings</asp:LinkButton></asp:TableCell></asp:TableRow>
<asp:TableRow><asp:TableCell><asp:LinkButton id="lnkStagesList" runat="server">Stages</asp:LinkButton>
<asp:Table id="tblStages" runat="server"><asp:TableRow><asp:TableCell>
<asp:Repeater id="rptStages" runat="server"><ItemTemplate><asp:LinkButton id="lnkStage" runat="server" CommandArgument='<%# DataBinder.Eval(Container.DataItem, "Number") %>' Text='<%# DataBinder.Eval(Container.DataItem, "Title") %>'/><br/></ItemTemplate></asp:Repeater>
</asp:TableCell></asp:TableRow></asp:Table>
</asp:TableCell></asp:TableRow>
<asp:TableRow><asp:TableCell><asp:LinkButton id="lnkApprovedActions" runat="server">Approved actions</asp:LinkButton>
<asp:Table id="tblApprovedActions" runat="server"><asp:TableRow><asp:TableCell>
<asp:Repeater id="rptApprovedActions" runat="server"><ItemTemplate><asp:LinkButton id="lnkApprovedAction" runat="server" CommandArgument='<%# Container.ItemIndex %>' Text='<%# DataBinder.Eval(Container.DataItem, "Title") %>'/><br/></ItemTemplate></asp:Repeater>
</asp:TableCell></asp:TableRow></asp:Table>
</asp:TableCell></asp:TableRow>
<asp:TableRow><asp:TableCell><asp:LinkButton id="lnkDeclinedActions" runat="server">Declined actions</asp:LinkButton>
<asp:Table id="tblDeclinedActions" runat="server"><asp:TableRow><asp:TableCell>
<asp:Repeater id="rptDeclinedActions" runat="server"><ItemTemplate><asp:LinkButton id="lnkDeclinedAction" runat="server" CommandArgument='<%# Container.ItemIndex %>' Text='<%# DataBinder.Eval(Container.DataItem, "Title") %>'/><br/></ItemTemplate></asp:Repeater>
</asp:TableCell></asp:TableRow></asp:Table>
</asp:TableCell></asp:TableRow>
<asp:TableRow><asp:TableCell><asp:LinkButton id="lnkViewFlow" runat="server">View flow</asp:LinkButton></asp:TableCell></asp:TableRow>
</asp:Table>
</asp:Panel>
</td>
<td valign="top"><SWS:Panels id="Panels1" runat="server"/></td>
</tr></table>
</form>
</body>
</html>
