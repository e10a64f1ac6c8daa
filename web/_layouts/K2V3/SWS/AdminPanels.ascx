<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Admin.AdminPanels" %>
<%@ Register TagPrefix="SWS" TagName="AdministrationMain" Src="AdministrationMain.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ManageRoles" Src="ManageRoles.ascx" %>
<%@ Register TagPrefix="SWS" TagName="EditRoles" Src="EditRoles.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ConfigureSettings" Src="ConfigureSettings.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Error" Src="Error.ascx" %>
<asp:Panel id="pnlAdminMain" runat="server">
	<SWS:AdministrationMain id="AdministrationMain1" runat="server"/></asp:Panel>
<asp:Panel id="pnlManageRoles" runat="server" Visible="false">
	<SWS:ManageRoles id="ManageRoles1" runat="server"/></asp:Panel>
<asp:Panel id="pnlEditRoles" runat="server" Visible="false">
	<SWS:EditRoles id="EditRoles1" runat="server"/></asp:Panel>
<asp:Panel id="pnlConfigureSettings" runat="server" Visible="false">
	<SWS:ConfigureSettings id="ConfigureSettings1" runat="server"/></asp:Panel>
<asp:Panel id="pnlErrorPage" runat="server" Visible="false">
	<SWS:Error id="Error1" runat="server"/></asp:Panel>
