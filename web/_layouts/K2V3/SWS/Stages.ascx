<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.Stages" %>
<h3><asp:Label id="lblStages" runat="server">Stages</asp:Label></h3>
<asp:Table id="tblStages" runat="server"/>
<asp:LinkButton id="lnkSaveOrder" runat="server">Save order</asp:LinkButton>
