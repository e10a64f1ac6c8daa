<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.FolderProcessOverview" %>
<asp:LinkButton id="lnkGoBackTo" runat="server">Back to library</asp:LinkButton>
<asp:CustomValidator id="cvPageErrors" runat="server" Display="Dynamic"/>
<asp:Table id="tblReport" runat="server"/>
