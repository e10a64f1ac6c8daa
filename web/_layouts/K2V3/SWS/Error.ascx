<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.Error" %>
<h3><asp:Label id="lblError" runat="server"/></h3>
<asp:Label id="lblErrorDescription" runat="server"/>
<p><asp:Label id="lblUserMessage" runat="server" CssClass="ms-error"/></p>
<asp:Label id="lblDetailedDescription" runat="server"/>
<asp:TextBox id="txtErrorMessage" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="8" Columns="80"/>
