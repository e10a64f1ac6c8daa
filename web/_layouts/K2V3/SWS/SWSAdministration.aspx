<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.SWSAdministration" %>
<%@ Register TagPrefix="SWS" TagName="AdminPanels" Src="AdminPanels.ascx" %>
<html>
<head><title><%= PageTitle %></title></head>
<body>
<form id="Form1" method="post" runat="server">
<h2><asp:Label id="lblSWSAdministration" runat="server">Workflow Services administration</asp:Label>: <asp:Label id="lblHeader2" runat="server"/></h2>
<SWS:AdminPanels id="AdminPanels1" runat="server"/>
</form>
</body>
</html>
