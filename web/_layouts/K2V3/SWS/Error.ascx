<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.Error" %>
<h3><asp:Label id="lblError" runat="server">Error</asp:Label></h3>
<asp:Label id="lblErrorDescription" runat="server">An error occurred while processing your request.</asp:Label>
<p><asp:Label id="lblUserMessage" runat="server" CssClass="ms-error"/></p>
<asp:Label id="lblDetailedDescription" runat="server">Details</asp:Label>
<asp:TextBox id="txtErrorMessage" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="8" Columns="80"/>
