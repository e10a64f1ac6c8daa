<%@ Control Language="c#" AutoEventWireup="false" Inherits="SourceCode.SharePoint.UserControls.FolderListView" %>
<table id="tblMain" runat="server"><tr><td>
<asp:Label id="lblDocumentLibraryHeading" runat="server">Document library</asp:Label>
<asp:Table id="tblFolders" runat="server"/>
</td></tr></table>
