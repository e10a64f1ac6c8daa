<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.CommentsLog" %>
<asp:Panel id="pnlNoComments" runat="server"><asp:Label id="lblNoPreviousComments" runat="server">No previous comments.</asp:Label></asp:Panel>
