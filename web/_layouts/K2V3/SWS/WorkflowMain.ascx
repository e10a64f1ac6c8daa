<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.WorkflowMain" %>
<script language="javascript">
var err_SaveNotAllowed = '<%= SaveNotAllowed %>';
var ERR_EditNotAllowed = '<%= EditNotAllowed %>';
var ERR_DeleteNotAllowed = '<%= DeleteNotAllowed %>';
var currentItemID = -1;
function NoCreatePermission() { alert('<%= CreateNotAllowed %>'); return false; }
function NoUploadPermission() { alert('<%= UploadNotAllowed %>'); return false; }
function SaveItem(id) { currentItemID = id; <%= SaveAction %>; }
function DeleteItem(id) {
	currentItemID = id;
	if ('<%= DeleteAction.Length %>' != '0') { <%= DeleteAction %> return; }
	if (confirm('<%= ConfirmDeleteMsg %>')) { document.getElementById('<%= hDelete.ClientID %>').value = 'Delete'; __doPostBack('DeleteWorkflow', id); }
}
</script>
<input type="hidden" id="hDelete" runat="server"/>
<table><tr>
<td id="s" runat="server"><asp:Label id="ID_Actions" runat="server"/></td>
<td><asp:LinkButton id="lnkCreateNewWorkflow" runat="server">Create new workflow</asp:LinkButton></td>
<td><asp:LinkButton id="lnkUploadWorkflow" runat="server">Upload workflow</asp:LinkButton></td>
<td><asp:LinkButton id="lnkRefresh" runat="server">Refresh</asp:LinkButton></td>
<td><a id="onetidGoBack1" runat="server"></a><asp:LinkButton id="lnkGoBackTo" runat="server">Go back</asp:LinkButton></td>
</tr></table>
<asp:Panel id="pnlAdminLink" runat="server" Visible="false"><asp:LinkButton id="lnkAdmin" runat="server"/></asp:Panel>
<asp:LinkButton id="lnkBack" runat="server" Visible="false"/>
<table>
<asp:Repeater id="rptProcesses" runat="server" EnableViewState="false">
<HeaderTemplate><tr><th><%# ProcessName %></th><th><%# Description %></th><th><%# Type %></th><th><%# Event %></th><th><%# Escalation %></th><th></th></tr></HeaderTemplate>
<ItemTemplate><tr>
<td><asp:LinkButton id="lnkEditItem" runat="server" CommandName="EditItem" CommandArgument='<%# System.Xml.XmlConvert.EncodeName(DataBinder.Eval(Container.DataItem, "Title").ToString()) %>' Text='<%# DataBinder.Eval(Container.DataItem, "Title") %>'/></td>
<td><%# DataBinder.Eval(Container.DataItem, "Description") %></td>
<td><%# DataBinder.Eval(Container.DataItem, "Type") %></td>
<td><%# DataBinder.Eval(Container.DataItem, "Event") %></td>
<td><%# DataBinder.Eval(Container.DataItem, "Escalation") %></td>
<td><a href="javascript:SaveItem(<%# DataBinder.Eval(Container.DataItem, "Index") %>)"><%# SaveWorkflowLabel %></a>
<a href="javascript:DeleteItem(<%# DataBinder.Eval(Container.DataItem, "Index") %>)"><%# DeleteWorkflowLabel %></a></td>
</tr></ItemTemplate>
</asp:Repeater>
<asp:Repeater id="rptNoProcesses" runat="server" EnableViewState="false"><ItemTemplate><tr><td><%# DataBinder.Eval(Container.DataItem, "Message") %></td></tr></ItemTemplate></asp:Repeater>
</table>
