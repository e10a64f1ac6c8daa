<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.ViewFlow" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="../NavButtons.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ProcessUserView" Src="../ProcessUserView.ascx" %>
<html>
<head>
<SharePoint:CssLink id="Csslink1" runat="server"/>
<SharePoint:Theme id="Theme1" runat="server"/>
<SharePoint:CustomJSUrl id="Customjsurl1" runat="server"/>
</head>
<body>
<form runat="server">
<SharePoint:PortalConnection id="Portalconnection1" runat="server"/>
<SharePoint:Navigation id="Navigation1" runat="server"/>
<SWS:ProcessUserView id="ProcessUserView1" runat="server"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
</form>
</body>
</html>
