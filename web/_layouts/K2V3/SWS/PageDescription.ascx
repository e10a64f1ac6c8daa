<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.PageDescription" %>
<asp:Label id="lblPageDescription" runat="server" CssClass="ms-descriptiontext"/>
