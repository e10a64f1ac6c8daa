<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.ConfirmUsers" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<h3><asp:Label id="lblAddUserStep3" runat="server"/><asp:Label id="lblEditUserStep3" runat="server"/></h3>
<asp:Label id="lblAddUserStep3Description" runat="server"/><asp:Label id="lblEditUserStep3Description" runat="server"/>
<asp:Table id="tblUsers" runat="server"/>
<asp:Panel id="pnlUsersNotFound" runat="server" Visible="false">
<asp:CustomValidator id="cvUsersNotFound" runat="server" CssClass="ms-error"/>
<asp:Table id="tblUsersNotFound" runat="server"/>
</asp:Panel>
<SWS:NavButtons id="NavButtons1" runat="server"/>
