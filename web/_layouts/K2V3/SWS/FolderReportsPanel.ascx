<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.FolderReportsPanel" %>
<%@ Register TagPrefix="SWS" TagName="FolderProcessOverview" Src="FolderProcessOverview.ascx" %>
<%@ Register TagPrefix="SWS" TagName="FolderProcessInstances" Src="FolderProcessInstances.ascx" %>
<%@ Register TagPrefix="SWS" TagName="StagesOverview" Src="StagesOverview.ascx" %>
<%@ Register TagPrefix="SWS" TagName="UsersForStage" Src="UsersForStage.ascx" %>
<%@ Register TagPrefix="SWS" TagName="ActionsOverview" Src="ActionsOverview.ascx" %>
<%@ Register TagPrefix="SWS" TagName="AttachedDocuments" Src="AttachedDocuments.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Error" Src="ReportError.ascx" %>
<asp:Panel id="pnlFolderProcessOverview" runat="server">
	<SWS:FolderProcessOverview id="FolderProcessOverview1" runat="server"/></asp:Panel>
<asp:Panel id="pnlFolderProcessInstances" runat="server" Visible="false">
	<SWS:FolderProcessInstances id="FolderProcessInstances1" runat="server"/></asp:Panel>
<asp:Panel id="pnlStagesOverview" runat="server" Visible="false">
	<SWS:StagesOverview id="StagesOverview1" runat="server"/></asp:Panel>
<asp:Panel id="pnlUsersForStage" runat="server" Visible="false">
	<SWS:UsersForStage id="UsersForStage1" runat="server"/></asp:Panel>
<asp:Panel id="pnlActionsOverview" runat="server" Visible="false">
	<SWS:ActionsOverview id="ActionsOverview1" runat="server"/></asp:Panel>
<asp:Panel id="pnlAttachedDocuments" runat="server" Visible="false">
	<SWS:AttachedDocuments id="AttachedDocuments1" runat="server"/></asp:Panel>
<asp:Panel id="pnlErrorPage" runat="server" Visible="false">
	<SWS:Error id="Error1" runat="server"/></asp:Panel>
