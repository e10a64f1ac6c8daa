<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.ConfirmForwarding" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<asp:Label id="lblCheckedOutErrMsg" runat="server" CssClass="ms-error"/>
<h3><asp:Label id="lblConfirmUser" runat="server">Confirm user</asp:Label></h3>
<asp:Label id="lblConfirmUserInstructions" runat="server">Check the user below and click OK to forward the item.</asp:Label>
<asp:Table id="tblUsers" runat="server"/>
<asp:Panel id="pnlUsersNotFound" runat="server"><asp:CustomValidator id="cvUserNotFound" runat="server" CssClass="ms-error"/></asp:Panel>
<asp:CustomValidator id="cvPageErrors" runat="server" CssClass="ms-error"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
