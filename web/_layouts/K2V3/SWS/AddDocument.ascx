<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.ClientEventPages.AddDocument" %>
<%@ Register TagPrefix="SWS" TagName="FolderFileView" Src="FolderFileView.ascx" %>
<SWS:FolderFileView id="FolderFileView1" runat="server"/>
