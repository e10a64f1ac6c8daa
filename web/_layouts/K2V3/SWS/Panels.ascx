<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Panels" %>
<%@ Register TagPrefix="SWS" TagName="WorkflowMain" Src="WorkflowMain.ascx" %>
<%@ Register TagPrefix="SWS" TagName="UploadWorkflow" Src="UploadWorkflow.ascx" %>
<%@ Register TagPrefix="SWS" TagName="WorkflowSettings" Src="WorkflowSettings.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Escalations" Src="Escalations.ascx" %>
<%@ Register TagPrefix="SWS" TagName="StagesList" Src="StagesList.ascx" %>
<%@ Register TagPrefix="SWS" TagName="StageSettings" Src="StageSettings.ascx" %>
<%@ Register TagPrefix="SWS" TagName="AddUsers" Src="AddUsers.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ConfirmUsers" Src="ConfirmUsers.ascx" %>
<%@ Register TagPrefix="SWS" TagName="EditUsers" Src="EditUsers.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ApprovedActions" Src="ApprovedActions.ascx" %>
<%@ Register TagPrefix="SWS" TagName="DeclinedActions" Src="DeclinedActions.ascx" %>
<%@ Register TagPrefix="SWS" TagName="AddAction" Src="AddAction.ascx" %>
<%@ Register TagPrefix="SWS" TagName="CopyDocument" Src="CopyDocument.ascx" %>
<%@ Register TagPrefix="SWS" TagName="DeleteSourceDocument" Src="DeleteSourceDocument.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Error" Src="Error.ascx" %>
<asp:Panel id="pnlWorkflowMain" runat="server">
	<SWS:WorkflowMain id="WorkflowMain1" runat="server"/></asp:Panel>
<asp:Panel id="pnlUploadWorkflow" runat="server">
	<SWS:UploadWorkflow id="UploadWorkflow1" runat="server"/></asp:Panel>
<asp:Panel id="pnlWorkflowSettings" runat="server">
	<SWS:WorkflowSettings id="WorkflowSettings1" runat="server"/></asp:Panel>
<asp:Panel id="pnlEscalations" runat="server">
	<SWS:Escalations id="Escalations1" runat="server"/></asp:Panel>
<asp:Panel id="pnlStagesList" runat="server">
	<SWS:StagesList id="StagesList1" runat="server"/></asp:Panel>
<asp:Panel id="pnlStageSettings" runat="server">
	<SWS:StageSettings id="StageSettings1" runat="server"/></asp:Panel>
<asp:Panel id="pnlAddUsers" runat="server">
	<SWS:AddUsers id="AddUsers1" runat="server"/></asp:Panel>
<asp:Panel id="pnlConfirmUsers" runat="server">
	<SWS:ConfirmUsers id="ConfirmUsers1" runat="server"/></asp:Panel>
<asp:Panel id="pnlEditUsers" runat="server">
	<SWS:EditUsers id="EditUsers1" runat="server"/></asp:Panel>
<asp:Panel id="pnlApproved" runat="server">
	<SWS:ApprovedActions id="ApprovedActions1" runat="server"/></asp:Panel>
<asp:Panel id="pnlDeclined" runat="server">
	<SWS:DeclinedActions id="DeclinedActions1" runat="server"/></asp:Panel>
<asp:Panel id="pnlAddAction" runat="server">
	<SWS:AddAction id="AddAction1" runat="server"/></asp:Panel>
<asp:Panel id="pnlCopyDocument" runat="server">
	<SWS:CopyDocument id="CopyDocument1" runat="server"/></asp:Panel>
<asp:Panel id="pnlDeleteSourceDocument" runat="server">
	<SWS:DeleteSourceDocument id="DeleteSourceDocument1" runat="server"/></asp:Panel>
<asp:Panel id="pnlErrorPage" runat="server">
	<SWS:Error id="Error1" runat="server"/></asp:Panel>
