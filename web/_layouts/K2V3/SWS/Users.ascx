<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.Users" %>
<asp:Label id="lblUsers" runat="server">Users</asp:Label> <asp:Label id="lblInstructions" runat="server">Instructions</asp:Label>
<asp:Label id="lblOrder" runat="server" Visible="false">Order</asp:Label><asp:Label id="lblName" runat="server" Visible="false">Name</asp:Label><asp:Label id="lblType" runat="server" Visible="false"/><asp:Label id="lblEmailNotify" runat="server" Visible="false">Notify by e-mail</asp:Label><asp:DropDownList id="ddlOrder" runat="server" Visible="false"/>
<asp:Table id="tblUsers" runat="server"/>
<img id="imgSaveOrder" runat="server" visible="false"/><asp:LinkButton id="lnkSaveOrder" runat="server">Save order</asp:LinkButton>
