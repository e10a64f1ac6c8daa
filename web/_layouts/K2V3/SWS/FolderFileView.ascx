<%@ Control Language="c#" AutoEventWireup="false" Inherits="SourceCode.SharePoint.UserControls.FolderFileView" %>
<%@ Register TagPrefix="SWS" TagName="FilesListView" Src="FilesListView.ascx" %>
<%@ Register TagPrefix="SWS" TagName="FolderListView" Src="FolderListView.ascx" %>
<table id="tblMain" runat="server"><tr>
<td id="tdFolderCell" runat="server" valign="top"><SWS:FolderListView id="FolderListView1" runat="server"/></td>
<td valign="top"><asp:Label id="lblFolderPath" runat="server"/><SWS:FilesListView id="FilesListView1" runat="server"/></td>
</tr></table>
