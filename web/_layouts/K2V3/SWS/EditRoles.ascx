<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Admin.EditRoles" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<h3><asp:Label id="lblSiteGroups" runat="server">Site groups</asp:Label></h3>
<asp:Table id="tblSiteGroups" runat="server"/>
<h3><asp:Label id="lblPermissions" runat="server">Permissions</asp:Label></h3>
<asp:CheckBox id="chkCreate" runat="server" Text="Create"/><br/>
<asp:CheckBox id="chkEdit" runat="server" Text="Edit"/><br/>
<asp:CheckBox id="chkDelete" runat="server" Text="Delete"/><br/>
<asp:CheckBox id="chkSave" runat="server" Text="Save"/><br/>
<asp:CheckBox id="chkUpload" runat="server" Text="Upload"/><br/>
<asp:CheckBox id="chkStart" runat="server" Text="Start"/><br/>
<asp:CheckBox id="chkView" runat="server" Text="View"/><br/>
<asp:CheckBox id="chkViewParticipate" runat="server" Text="View and participate"/><br/>
<asp:CheckBox id="chkAdmin" runat="server" Text="Admin"/><br/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
