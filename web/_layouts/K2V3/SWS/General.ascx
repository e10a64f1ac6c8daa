<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.General" %>
<%@ Register TagPrefix="SWS" TagName="FilesListView" Src="FilesListView.ascx" %>
<%@ Register TagPrefix="SWS" TagName="CommentsLog" Src="CommentsLog.ascx" %>
<a id="onetidGoBack" runat="server"><asp:Label id="lblGoBackTo" runat="server">Go back to</asp:Label></a>
<a id="onetidGoBack1" runat="server"><asp:Label id="lblDocumentLibraryTitle" runat="server"/></a>
<asp:Label id="lnkBack" runat="server"/>
<asp:Label id="lblCheckedOutErrMsg" runat="server" CssClass="ms-error"/>
<h3><asp:Label id="lblInstructions" runat="server">Instructions</asp:Label></h3>
<asp:Label id="lblInstructionsDescription" runat="server">Instructions for this item.</asp:Label>
<asp:TextBox id="txtInstructions" runat="server" TextMode="MultiLine" ReadOnly="true"/>
<asp:Panel id="pnlOriginatorComments" runat="server">
<h3><asp:Label id="lblOriginatorComments" runat="server">Originator's comments</asp:Label></h3>
<asp:TextBox id="txtComments" runat="server" TextMode="MultiLine" ReadOnly="true"/>
</asp:Panel>
<h3><asp:Label id="lblDocuments" runat="server">Documents</asp:Label></h3>
<asp:Label id="lblDocumentsDescription" runat="server">Documents attached to this item.</asp:Label>
<SWS:FilesListView id="FilesListView1" runat="server"/>
<asp:LinkButton id="lnkAttachDocument" runat="server">Attach documents</asp:LinkButton>
<h3><asp:Label id="lblCommentsLog" runat="server">Comments</asp:Label></h3>
<asp:Label id="lblCommentsLogDescription" runat="server">Comments made so far.</asp:Label>
<SWS:CommentsLog id="CommentsLog1" runat="server"/>
