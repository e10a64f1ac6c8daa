<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.FileReportsPanel" %>
<%@ Register TagPrefix="SWS" TagName="FileProcessOverview" Src="FileProcessOverview.ascx" %>
<%@ Register TagPrefix="SWS" TagName="StagesOverview" Src="StagesOverview.ascx" %>
<%@ Register TagPrefix="SWS" TagName="UsersForStage" Src="UsersForStage.ascx" %>
<%@ Register TagPrefix="SWS" TagName="FolderProcessOverview" Src="FolderProcessOverview.ascx" %>
<%@ Register TagPrefix="SWS" TagName="Error" Src="ReportError.ascx" %>
<asp:Panel id="pnlFileProcessOverview" runat="server">
	<SWS:FileProcessOverview id="FileProcessOverview1" runat="server"/></asp:Panel>
<asp:Panel id="pnlStagesOverview" runat="server" Visible="false">
	<SWS:StagesOverview id="StagesOverview1" runat="server"/></asp:Panel>
<asp:Panel id="pnlUsersForStage" runat="server" Visible="false">
	<SWS:UsersForStage id="UsersForStage1" runat="server"/></asp:Panel>
<asp:Panel id="pnlFolderProcessOverview" runat="server" Visible="false">
	<SWS:FolderProcessOverview id="FolderProcessOverview1" runat="server"/></asp:Panel>
<asp:Panel id="pnlErrorPage" runat="server" Visible="false">
	<SWS:Error id="Error1" runat="server"/></asp:Panel>
