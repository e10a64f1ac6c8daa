<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.Admin.ManageRoles" %>
<%@ Register TagPrefix="SWS" TagName="SiteGroups" Src="SiteGroups.ascx" %>
<script type="text/javascript">
function CheckGroupsSelected(){var c=document.getElementsByTagName('input');for(var i=0;i<c.length;i++)if(c[i].type=='checkbox'&&c[i].id.indexOf('CheckBox_')>-1&&c[i].checked)return true;alert('<%= ErrorNoSiteGroupSelected %>');return false;}
</script>
<asp:LinkButton id="lnkEditSiteGroups" runat="server">Edit permissions of the selected groups</asp:LinkButton> |
<asp:LinkButton id="lnkBackToAdmin" runat="server">Back to administration</asp:LinkButton>
<SWS:SiteGroups id="SiteGroups1" runat="server"/>
