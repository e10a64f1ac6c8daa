// Replaces the proxy of SharePoint's web service <web>/_vti_bin/usergroup.asmx (web reference
// SharePointWorkflowServices.UserGroup); answered in process from the SharePoint stand-in's store, no HTTP.
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace SharePointWorkflowServices.UserGroup
{
	[WebServiceBinding(Name = "UserGroupSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/directory/")]
	public class UserGroup : SoapHttpClientProtocol
	{
		/// <summary>
		/// The site groups the user is a member of, as SharePoint returns them:
		/// &lt;GetRoleCollectionFromUser&gt;&lt;Roles&gt;&lt;Role ID Name Description Type /&gt;...&lt;/Roles&gt;&lt;/GetRoleCollectionFromUser&gt;.
		/// </summary>
		public XmlNode GetRoleCollectionFromUser(string userLoginName)
		{
			XmlDocument result = new XmlDocument();
			result.LoadXml("<GetRoleCollectionFromUser xmlns=\"http://schemas.microsoft.com/sharepoint/soap/directory/\"><Roles/></GetRoleCollectionFromUser>");
			XmlNode roles = result.DocumentElement.FirstChild;
			foreach (XmlElement role in Microsoft.SharePoint.SPStore.Load().SelectNodes("/Store/Role"))
			{
				foreach (string member in role.GetAttribute("Members").Split(';'))
				{
					if (member.Length > 0 && string.Compare(member, userLoginName, true) == 0)
					{
						XmlElement copy = (XmlElement)roles.AppendChild(result.CreateElement("Role", roles.NamespaceURI));
						copy.SetAttribute("ID", role.GetAttribute("ID"));
						copy.SetAttribute("Name", role.GetAttribute("Name"));
						copy.SetAttribute("Description", "");
						copy.SetAttribute("Type", role.GetAttribute("Name"));
					}
				}
			}
			return result.DocumentElement;
		}
	}
}
