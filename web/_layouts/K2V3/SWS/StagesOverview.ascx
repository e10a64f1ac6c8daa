<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.StagesOverview" %>
<asp:LinkButton id="lnkBack" runat="server" EnableViewState="false">Back to</asp:LinkButton><br/>
<asp:Label id="lblProcess" runat="server" EnableViewState="false">Process</asp:Label> <asp:Label id="lblProcessNameLabel" runat="server"/><br/>
<asp:Label id="lblProcessFolio" runat="server" EnableViewState="false">Folio</asp:Label> <asp:Label id="lblProcessFolioLabel" runat="server"/>
<asp:Table id="tblStages" runat="server"/>
