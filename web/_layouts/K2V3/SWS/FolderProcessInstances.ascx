<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.FolderProcessInstances" %>
<asp:LinkButton id="lnkBack" runat="server">Back to</asp:LinkButton><br/>
<asp:Label id="lblProcess" runat="server">Process</asp:Label> <asp:Label id="lblProcessNameLabel" runat="server"/>
<asp:Table id="tblProcessInstances" runat="server"/>
