<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Reports.FileProcessOverview" %>
<%@ Register TagPrefix="SWS" TagName="FilesListView" Src="FilesListView.ascx" %>
<a id="onetidGoBack1" runat="server">Up</a> <asp:LinkButton id="lnkGoBackToFolder" runat="server"/>
<asp:Panel id="pnlPageErrors" runat="server"><asp:CustomValidator id="cvPageErrors" runat="server" Display="Dynamic"/></asp:Panel>
<h3><asp:Label id="lblProcesses" runat="server">Processes</asp:Label></h3>
<asp:DataGrid id="grdWorkItems" runat="server" AutoGenerateColumns="false" Visible="false" SelectedIndex="0" SelectedItemStyle-Font-Bold="true">
	<Columns>
		<asp:BoundColumn DataField="ID" HeaderText="ID"/>
		<asp:ButtonColumn DataTextField="ProcessName" CommandName="Select"/>
		<asp:BoundColumn DataField="Folio"/>
		<asp:BoundColumn DataField="Date"/>
		<asp:BoundColumn DataField="FinishDate"/>
		<asp:BoundColumn DataField="Status"/>
		<asp:BoundColumn DataField="ErrorMessage"/>
	</Columns>
</asp:DataGrid>
<asp:DataGrid id="grdSingleWorkItem" runat="server" AutoGenerateColumns="false" Visible="false">
	<Columns>
		<asp:BoundColumn DataField="ID" HeaderText="ID"/>
		<asp:BoundColumn DataField="ProcessName"/>
		<asp:BoundColumn DataField="Folio"/>
		<asp:BoundColumn DataField="Date"/>
		<asp:BoundColumn DataField="FinishDate"/>
		<asp:BoundColumn DataField="Status"/>
		<asp:BoundColumn DataField="ErrorMessage"/>
	</Columns>
</asp:DataGrid>
<asp:LinkButton id="lnkStagesOverview" runat="server" Enabled="false">Stages overview</asp:LinkButton> |
<asp:LinkButton id="lnkViewProcessFlow" runat="server" Enabled="false">View flow</asp:LinkButton>
<h3><asp:Label id="lblDocuments" runat="server">Documents</asp:Label></h3>
<SWS:FilesListView id="FilesListView1" runat="server"/>
