<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.StagesOverview" %>
<asp:LinkButton id="lnkBack" runat="server">Back to</asp:LinkButton><br/>
<asp:Label id="lblProcess" runat="server">Process</asp:Label> <asp:Label id="lblProcessNameLabel" runat="server"/><br/>
<asp:Label id="lblProcessFolio" runat="server">Folio</asp:Label> <asp:Label id="lblProcessFolioLabel" runat="server"/>
<asp:Table id="tblStages" runat="server"/>
