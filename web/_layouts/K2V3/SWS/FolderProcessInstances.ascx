<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.FolderProcessInstances" %>
<asp:LinkButton id="lnkBack" runat="server" EnableViewState="false">Back to</asp:LinkButton><br/>
<asp:Label id="lblProcess" runat="server" EnableViewState="false">Process</asp:Label> <asp:Label id="lblProcessNameLabel" runat="server"/>
<asp:Table id="tblProcessInstances" runat="server"/>
