<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.Users" %>
<asp:Label id="lblUsers" runat="server"/> <asp:Label id="lblInstructions" runat="server"/>
<asp:Label id="lblOrder" runat="server" Visible="false"/><asp:Label id="lblName" runat="server" Visible="false"/><asp:Label id="lblType" runat="server" Visible="false"/><asp:Label id="lblEmailNotify" runat="server" Visible="false"/><asp:DropDownList id="ddlOrder" runat="server" Visible="false"/>
<asp:Table id="tblUsers" runat="server"/>
<img id="imgSaveOrder" runat="server" visible="false"/><asp:LinkButton id="lnkSaveOrder" runat="server">Save order</asp:LinkButton>
