<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.ClientPanels" %>
<%@ Register TagPrefix="SWS" TagName="General" Src="General.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ActionItem" Src="ActionItem.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ForwardItem" Src="ForwardItem.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ConfirmForwarding" Src="ConfirmForwarding.ascx" %>
<%@ Register TagPrefix="SWS" TagName="SubmitItem" Src="SubmitItem.ascx" %>
<%@ Register TagPrefix="SWS" TagName="AddDocument" Src="AddDocument.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Error" Src="Error.ascx" %>
<asp:Panel id="pnlGeneral" runat="server">
	<SWS:General id="General1" runat="server"/></asp:Panel>
<asp:Panel id="pnlActionItem" runat="server">
	<SWS:ActionItem id="ActionItem1" runat="server"/></asp:Panel>
<asp:Panel id="pnlForwardItem" runat="server">
	<SWS:ForwardItem id="ForwardItem1" runat="server"/></asp:Panel>
<asp:Panel id="pnlConfirmForwarding" runat="server">
	<SWS:ConfirmForwarding id="ConfirmForwarding1" runat="server"/></asp:Panel>
<asp:Panel id="pnlSubmitItem" runat="server">
	<SWS:SubmitItem id="SubmitItem1" runat="server"/></asp:Panel>
<asp:Panel id="pnlAddDocument" runat="server">
	<SWS:AddDocument id="AddDocument1" runat="server"/></asp:Panel>
<asp:Panel id="pnlErrorPage" runat="server">
	<SWS:Error id="Error1" runat="server"/></asp:Panel>
