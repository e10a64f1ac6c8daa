<%@ Page language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEvent" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="SWS" TagName="ClientPanels" Src="ClientPanels.ascx" %>
<html>
<head>
<title><%= PageTitle %></title>
<SharePoint:CssLink id="Csslink1" runat="server"/>
<SharePoint:Theme id="Theme1" runat="server"/>
<SharePoint:CustomJSUrl id="Customjsurl1" runat="server"/>
<SharePoint:CustomJSUrl id="Customjsurl2" runat="server"/>
</head>
<body>
<form runat="server">
<SharePoint:FormDigest id="FormDigest1" runat="server"/>
<SharePoint:FormDigest id="FormDigest2" runat="server"/>
<SharePoint:ProjectProperty id="Projectproperty1" runat="server"/>
<SharePoint:PortalConnection id="Portalconnection1" runat="server"/>
<SharePoint:Navigation id="Navigation1" runat="server"/>
<input type="hidden" id="hSelectedFile" runat="server"/>
<h2><asp:HyperLink id="hlMainListName" runat="server"/> <asp:HyperLink id="hlSubFolders" runat="server"/><asp:Label id="lblType" runat="server"/></h2>
<a id="onetidListEdit0" runat="server"></a>
<table><tr>
<td valign="top">
<asp:Panel id="pnlNavigation" runat="server">
<asp:Label id="Actions" runat="server"/>
<asp:LinkButton id="lbForward" runat="server" Visible="false"/>
<asp:LinkButton id="lbViewProcessFlow" runat="server" Visible="false"/>
<asp:LinkButton id="lblApproveReject" runat="server" Visible="false"/>
<table>
<tr id="Tr1" runat="server"><td id="Td2" runat="server"><asp:Label id="lblNavigation" runat="server">Navigation</asp:Label></td></tr>
<tr id="trGeneralItem" runat="server" visible="false"><td id="Td1" runat="server"><asp:LinkButton id="lnkGeneral" runat="server">General</asp:LinkButton></td></tr>
<tr id="trActionItem" runat="server" visible="false"><td id="tdActionItem" runat="server"><asp:LinkButton id="lnkActionItem" runat="server">Approve or decline</asp:LinkButton></td></tr>
<tr id="trForward" runat="server" visible="false"><td id="tdForward" runat="server"><asp:LinkButton id="lnkForward" runat="server">Forward</asp:LinkButton></td></tr>
<tr id="trViewProcessFlow" runat="server"><td id="tdViewProcessFlow" runat="server"><asp:LinkButton id="lnkViewProcessFlow" runat="server">View flow</asp:LinkButton></td></tr>
</table>
</asp:Panel>
<asp:Panel id="pnlDummy" runat="server" Visible="false"/>
</td>
<td valign="top"><SWS:ClientPanels id="ClientPanels1" runat="server"/></td>
</tr></table>
</form>
</body>
</html>
