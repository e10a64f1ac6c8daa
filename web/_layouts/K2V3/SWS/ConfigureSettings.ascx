<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Admin.ConfigureSettings" %>
<%@ Register TagPrefix="SWS" TagName="NavButtons" Src="NavButtons.ascx" %>
<script type="text/javascript">
function sv(id){return document.getElementById(id);}
function CheckK2ServerEntry(){if(sv('<%= txtK2ServerName.ClientID %>').value==''){alert('<%= NoK2ServerSupplied %>');return false;}return true;}
function CheckPageInfo(){if(!CheckK2ServerEntry())return false;
if(sv('<%= txtWSPath.ClientID %>').value==''){alert('<%= NoWebServicePathSupplied %>');return false;}
var l=sv('<%= lstSPServers.ClientID %>'),s='';for(var i=0;i<l.options.length;i++)s+=l.options[i].text+'|'+l.options[i].value+',';
sv('<%= hSPServers.ClientID %>').value=s;l.selectedIndex=-1;return true;}
function AddServer(){var n=sv('<%= txtDisplayName.ClientID %>').value,p=sv('<%= txtPath.ClientID %>').value;
if(n==''){alert('<%= NoDisplayNameSupplied %>');return;}if(p==''||p=='http://'){alert('<%= NoPathSupplied %>');return;}
if(!/^https?:\/\/\S+$/.test(p)){alert('<%= InvalidURL %>');return;}var l=sv('<%= lstSPServers.ClientID %>');l.options[l.options.length]=new Option(n,p);}
function RemoveServer(){var l=sv('<%= lstSPServers.ClientID %>');if(l.selectedIndex>-1&&confirm('<%= ConfirmRemoveItem %>'))l.remove(l.selectedIndex);}
</script>
<h3><asp:Label id="lblK2Server" runat="server">K2 server</asp:Label></h3>
<asp:Label id="lblName" runat="server">Server name</asp:Label> <asp:TextBox id="txtK2ServerName" runat="server"/>
<asp:LinkButton id="lnkTestK2Server" runat="server">Test connection</asp:LinkButton>
<h3><asp:Label id="lblWebService" runat="server">Web service</asp:Label></h3>
<asp:Label id="lblWebServicePath" runat="server">Path</asp:Label> <asp:TextBox id="txtWSPath" runat="server" Columns="80"/>
<h3><asp:Label id="lblSPServers" runat="server">SharePoint servers</asp:Label></h3>
<asp:Label id="lblDisplayName" runat="server">Display name</asp:Label> <asp:TextBox id="txtDisplayName" runat="server"/>
<asp:Label id="lblPath" runat="server">URL</asp:Label> <asp:TextBox id="txtPath" runat="server"/>
<input type="button" value="<%= ButtonAdd %>" onclick="AddServer()"/><br/>
<asp:Label id="lblCurrentSPServers" runat="server">Current servers</asp:Label><br/>
<select id="lstSPServers" runat="server" size="5"></select>
<input type="button" value="<%= ButtonDelete %>" onclick="RemoveServer()"/>
<input type="hidden" id="hSPServers" runat="server"/>
<asp:CustomValidator id="cvSPServers" runat="server" Display="Dynamic"/>
<SWS:NavButtons id="NavButtons1" runat="server"/>
