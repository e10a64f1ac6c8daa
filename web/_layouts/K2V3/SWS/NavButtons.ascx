<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.NavButtons" %>
<asp:Button id="btnBack" runat="server" Text="Back"/>
<input type="button" id="inpBack" runat="server" onclick="history.back();"/>
<asp:Button id="btnNext" runat="server" Text="Next"/>
<asp:Button id="btnPublish" runat="server" Text="Publish" Visible="false"/>
<asp:Button id="btnDelete" runat="server" Text="Delete" Visible="false"/>
<span id="CancelSpace" runat="server">&nbsp;</span>
<asp:Button id="btnCancel" runat="server" Text="Cancel"/>
