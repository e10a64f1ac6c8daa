<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Pages.ConfirmUsers" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<h3><asp:Label id="lblAddUserStep3" runat="server">Step 3: Confirm users</asp:Label><asp:Label id="lblEditUserStep3" runat="server" Visible="false">Step 3: Confirm changes</asp:Label></h3>
<asp:Label id="lblAddUserStep3Description" runat="server">Check the users below and click OK to add them.</asp:Label><asp:Label id="lblEditUserStep3Description" runat="server" Visible="false">Check the changes below and click OK to save them.</asp:Label>
<asp:Table id="tblUsers" runat="server"/>
<asp:Panel id="pnlUsersNotFound" runat="server" Visible="false">
<asp:CustomValidator id="cvUsersNotFound" runat="server" CssClass="ms-error"/>
<asp:Table id="tblUsersNotFound" runat="server"/>
</asp:Panel>
<SWS:NavButtons id="NavButtons1" runat="server"/>
