<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.SiteGroups" %>
<asp:Table id="tblSiteGroups" runat="server"/>
