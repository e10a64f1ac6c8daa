<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.Error" %>
<h3><asp:Label id="lblError" runat="server">Error</asp:Label></h3>
<asp:Label id="lblUserMessage" runat="server"/><br/>
<asp:TextBox id="txtErrorMessage" runat="server" TextMode="MultiLine" ReadOnly="true" Rows="6" Columns="80"/>
