<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.ActionItem" %>
<h3><asp:Label id="lblAction" runat="server"/></h3>
<asp:RadioButton id="rbApprove" runat="server" GroupName="Action" Checked="true"/>
<asp:RadioButton id="rbDecline" runat="server" GroupName="Action"/>
<h3><asp:Label id="lblComments" runat="server"/></h3>
<asp:TextBox id="txtComments" runat="server" TextMode="MultiLine"/>
<asp:Button id="btnOK" runat="server"/>
