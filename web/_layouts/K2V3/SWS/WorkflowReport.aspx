<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.WorkflowReport" %>
<%@ Register TagPrefix="SWS" TagName="FileReportsPanel" Src="FileReportsPanel.ascx" %>
<html>
<head><title><%= PageTitle %></title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:HyperLink id="hlLink" runat="server"/><asp:HyperLink id="hlSubFolders" runat="server"/>
<h2><asp:Label id="lblReportViewPageTitle" runat="server"/></h2>
<SWS:FileReportsPanel id="FileReportsPanel1" runat="server"/>
</form>
</body>
</html>
