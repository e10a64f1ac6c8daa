<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.ViewFlowPage" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="SWS" TagName="ProcessUserView" Src="ProcessUserView.ascx" %>
<html>
<head>
<title><%= PageTitle %></title>
<SharePoint:CssLink id="Csslink1" runat="server"/>
<SharePoint:Theme id="Theme1" runat="server"/>
<SharePoint:CustomJSUrl id="Customjsurl1" runat="server"/>
</head>
<body>
<form id="frmViewFlow" runat="server">
<SharePoint:PortalConnection id="Portalconnection1" runat="server"/>
<SharePoint:Navigation id="Navigation1" runat="server"/>
<h2><%= PageTitle %></h2>
<SWS:ProcessUserView id="ProcessUserView1" runat="server"/>
<asp:Button id="btnBack" runat="server" Text="Back"/>
<asp:Button id="btnPublish" runat="server" Text="Publish"/>
<span id="CancelSpace" runat="server">&nbsp;</span>
<asp:Button id="btnCancel" runat="server" Text="Cancel"/>
</form>
</body>
</html>
