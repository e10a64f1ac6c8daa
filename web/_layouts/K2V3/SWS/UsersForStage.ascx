<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.UsersForStage" %>
<script type="text/javascript">
function ShowDetails(id){var t=document.getElementById(id.replace(/\$/g,'_'));t.style.display=t.style.display=='none'?'':'none';}
</script>
<asp:LinkButton id="lnkBack" runat="server" EnableViewState="false">Back to</asp:LinkButton><br/>
<asp:Label id="lblProcess" runat="server" EnableViewState="false">Process</asp:Label> <asp:Label id="lblProcessNameLabel" runat="server"/><br/>
<asp:Label id="lblProcessFolio" runat="server" EnableViewState="false">Folio</asp:Label> <asp:Label id="lblProcessFolioLabel" runat="server"/><br/>
<asp:Label id="lblStage" runat="server" EnableViewState="false">Stage</asp:Label> <asp:Label id="lblStageNameLabel" runat="server"/>
<asp:Table id="tblUsers" runat="server"/>
