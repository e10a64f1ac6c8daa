<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.Actions" %>
<asp:Table id="tblActions" runat="server"/>
<asp:LinkButton id="lnkSaveOrder" runat="server">Save order</asp:LinkButton>
