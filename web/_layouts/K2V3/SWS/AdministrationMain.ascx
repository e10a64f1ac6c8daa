<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Admin.AdministrationMain" %>
<h3><asp:Label id="lblAdministration" runat="server">Administration</asp:Label></h3>
<asp:Label id="lblAdministrationDescription" runat="server">Manage the workflow permissions of the site groups and the K2 settings.</asp:Label>
<ul>
<li><asp:LinkButton id="lnkManageRoles" runat="server">Manage site group permissions</asp:LinkButton></li>
<li><asp:LinkButton id="lnkConfigureSettings" runat="server">Configure settings</asp:LinkButton></li>
</ul>
