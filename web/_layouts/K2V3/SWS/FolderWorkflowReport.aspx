<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.WorkflowReportDocLib" %>
<%@ Register TagPrefix="SWS" TagName="FolderReportsPanel" Src="FolderReportsPanel.ascx" %>
<html>
<head><title><%= PageTitle %></title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:HyperLink id="hlLink" runat="server"/><asp:LinkButton id="lnkDummy" runat="server"/>
<h2><asp:Label id="lblReportViewPageTitle" runat="server"/><asp:Label id="lblSubTitle" runat="server"/></h2>
<table><tr valign="top">
<td><asp:Table id="tblNavigation" runat="server"/></td>
<td><SWS:FolderReportsPanel id="FolderReportsPanel1" runat="server"/></td>
</tr></table>
</form>
</body>
</html>
