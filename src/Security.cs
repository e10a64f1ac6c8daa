/*
 * Works out which workflow permissions the current SharePoint user has on a site. Role and
 * permission XML comes from the DBServices web service and is cached in the caller's myState. Site
 * admins get the permissions of the "Administrator" site group. Other users have their SharePoint
 * roles fetched from the site's usergroup web service under the process identity, then matched to
 * site groups by name. GetLoginName resolves the user's SharePoint login, falling back to Active
 * Directory membership of domain-group entries. The matched groups' permission IDs are collected
 * without duplicates into a PermissionTypes array that HasPermission searches.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Xml;
using System.Collections;
using System.Resources;
using System.Globalization;
using Microsoft.SharePoint;
using System.Security.Principal;
using SourceCode.ProcessFlow2005.WebService;
using SourceCode.SharePointWorkflowServicesWebObject;
using SharePointWorkflowServices;
using SharePointWorkflowServices.UserGroup;
using SourceCode.K2SPUtilities;
using System.DirectoryServices;

namespace SharePointWorkflowServices
{
	#region CustomExceptions
	/// <summary>
	/// Thrown by GetUserADPath when no directory user matches the account name.
	/// </summary>
	public class ObjectNotFoundException : System.ApplicationException
	{
		public ObjectNotFoundException(){ }
		public ObjectNotFoundException( string message ) : base( message ) {}
		public ObjectNotFoundException( string message, Exception inner ) : base( message, inner ) {}
	}
	#endregion

	#region SecurityHelper

	public class SecurityHelper
	{
		/// <summary>
		/// Drops the thread's impersonation so calls run as the process identity; Undo restores the
		/// request user's identity afterwards.
		/// </summary>
		[DllImport("advapi32", EntryPoint="RevertToSelf")]
		internal static extern bool RevertToSelf();

		/// <summary>
		/// The numeric values must equal the ID attributes in the permissions XML, because
		/// AddPermissions matches on those integers. None (0) is never added.
		/// </summary>
		public enum PermissionTypes
		{
			None = 0,
			Create = 1,
			Edit = 2,
			Delete = 3,
			Save = 4,
			Upload = 5,
			Start = 6,
			View = 7,
			ViewParticipate = 8,
			Admin = 9
		}

		public SecurityHelper() {}

		public static bool IsPartOfCurrentSite(SPWeb spWeb)
		{
			try
			{
				// The indexer lookup is used only for its effect: any exception, including an
				// unknown user, yields false.
				SPUser doesUserExist = spWeb.Users[HttpContext.Current.User.Identity.Name];
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool IsSiteAdmin(SPWeb spWeb)
		{
			bool isAdmin = false;
			try
			{
				// Any exception from reading the admin flag is treated as not an admin.
				isAdmin = spWeb.UserIsSiteAdmin;
				return isAdmin;
			}
			catch
			{
				return false;
			}
		}

		public static bool IsWebAdmin(SPWeb spWeb)
		{
			bool isAdmin = false;
			try
			{
				isAdmin = spWeb.UserIsWebAdmin;
				return isAdmin;
			}
			catch
			{
				return false;
			}
		}

		internal static void CreateDefaultRolesAndPermissionsForSite(string siteGUID)
		{
			DBServices services = new DBServices();
			try
			{
				services.Url = Common.GetDBServicesURL;
				services.Credentials = System.Net.CredentialCache.DefaultCredentials;
				// The catch only rethrows, and finally always disposes the proxy, whether or not
				// the call succeeds.
				services.CreateDefaultPermissionsForSite(siteGUID);
			}
			catch
			{
				throw;
			}
			finally
			{
				services.Dispose();
			}
		}
			
		internal static string GetRolesAndPermissions(string siteGUID)
		{
			using (DBServices services = new DBServices())
			{
				try
				{
					services.Url = Common.GetDBServicesURL;
					services.Credentials = System.Net.CredentialCache.DefaultCredentials;
					return services.GetRolesAndPermissions(siteGUID);
				}
				catch
				{
					throw;
				}
			}
		}

		internal static string GetRolePermissions(string siteGUID, string siteGroup)
		{
			using (DBServices services = new DBServices())
			{
				try
				{
					services.Url = Common.GetDBServicesURL;
					services.Credentials = System.Net.CredentialCache.DefaultCredentials;
					return services.GetRolePermissions(siteGUID, siteGroup);
				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the distinct permissions for the current user on spWeb. Any failure, including
		/// an empty permissions XML, is wrapped in an exception carrying the localized
		/// ErrorFailedToLoadPermissions message, with the original error as its inner exception.
		/// </summary>
		public static System.Array GetPermissions(HttpContext context, SPWeb spWeb, CWFData wpCWFData, ResourceManager resMngr, CultureInfo ci)
		{
			DBServices services = new DBServices();
			ArrayList finalPermissions = new ArrayList();

			try
			{
				string permissionsXml = "";
				// The XML is fetched only when it is not cached. Default permissions for the site
				// are created before they are read, and the result is stored in myState for later
				// calls.
				if(wpCWFData.myState["PermissionsXml"] == null || wpCWFData.myState["PermissionsXml"].Length == 0)
				{
					services.Url = Common.GetDBServicesURL;
					services.Credentials = System.Net.CredentialCache.DefaultCredentials;
					services.CreateDefaultPermissionsForSite(spWeb.ID.ToString());
					permissionsXml = services.GetRolesAndPermissions(spWeb.ID.ToString());
					wpCWFData.myState["PermissionsXml"] = permissionsXml;
				}
				else
				{
					permissionsXml = wpCWFData.myState["PermissionsXml"];
				}
				if(permissionsXml.Length > 0)
				{
					XmlDocument permissions = new XmlDocument();
					XmlNode siteGroupsNode = null;
					
					permissions.LoadXml(permissionsXml);
					siteGroupsNode = permissions.SelectSingleNode("//SiteGroups");

					if(SecurityHelper.IsSiteAdmin(spWeb))
					{
						foreach(XmlNode role in siteGroupsNode.ChildNodes)
						{
							// For admins, only site groups named exactly "Administrator"
							// contribute permissions.
							if(role.Attributes["Name"].InnerText == "Administrator")
							{
								SharePointWorkflowServices.SecurityHelper.AddPermissions(role, ref finalPermissions);
							}
						}
					}
					else
					{							
						ArrayList sharePointRoles = new ArrayList();
						XmlNode roles = SecurityHelper.GetRoles(spWeb);
						// Reuses the same XmlDocument for the user's role XML. The role names are
						// taken from Role children of the document element's first child.
						permissions.LoadXml(roles.OuterXml);
						foreach(XmlNode childNode in permissions.DocumentElement.FirstChild.ChildNodes)
						{
							if(childNode.Name == "Role")
							{
								sharePointRoles.Add(childNode.Attributes["Name"].InnerText);
							}
						}
						foreach(XmlNode siteGroupNode in siteGroupsNode.ChildNodes)
						{
							foreach(string roleName in sharePointRoles)
							{
								// A site group contributes its permissions when its Name equals
								// one of the user's SharePoint role names.
								if(roleName == siteGroupNode.Attributes["Name"].InnerText)
								{
									AddPermissions(siteGroupNode, ref finalPermissions);
								}
							}
						}
					}
				}
				else
				{
					throw new Exception(resMngr.GetString("ErrorDetailedPermissionsError",ci));
				}
			}
			catch(Exception e)
			{
				throw new Exception(resMngr.GetString("ErrorFailedToLoadPermissions",ci), e);
			}
			finally
			{
				services.Dispose();
			}
			return finalPermissions.ToArray(typeof(PermissionTypes));
		}

		/// <summary>
		/// Reads each child's ID attribute as an integer and adds the matching PermissionTypes
		/// value once. For example, IDs 2, 7, 2 give Edit and View. IDs outside 1 to 9 are ignored,
		/// and a non-numeric ID throws from int.Parse.
		/// </summary>
		private static void AddPermissions(XmlNode role, ref ArrayList permissionList)
		{
			int iPerm;

			foreach(XmlNode permission in role.ChildNodes)
			{
				iPerm =	int.Parse(permission.Attributes["ID"].InnerText);

				//Permission one = Admin and maps to many more..we can check permissions one to one
				//that is if the user has 1 in their collection then they can administer this site,
				//otherwise they can not.
				switch(iPerm)
				{
					case (int)PermissionTypes.Create:
						if(!permissionList.Contains(PermissionTypes.Create))
						{
							permissionList.Add(PermissionTypes.Create);
						}
						break;
					case (int)PermissionTypes.Edit:
						if(!permissionList.Contains(PermissionTypes.Edit))
						{
							permissionList.Add(PermissionTypes.Edit);
						}
						break;
					case (int)PermissionTypes.Delete:
						if(!permissionList.Contains(PermissionTypes.Delete))
						{
							permissionList.Add(PermissionTypes.Delete);
						}
						break;
					case (int)PermissionTypes.Save:
						if(!permissionList.Contains(PermissionTypes.Save))
						{
							permissionList.Add(PermissionTypes.Save);
						}
						break;
					case (int)PermissionTypes.Upload:
						if(!permissionList.Contains(PermissionTypes.Upload))
						{
							permissionList.Add(PermissionTypes.Upload);
						}
						break;
					case (int)PermissionTypes.Start:
						if(!permissionList.Contains(PermissionTypes.Start))
						{
							permissionList.Add(PermissionTypes.Start);
						}
						break;
					case (int)PermissionTypes.View:
						if(!permissionList.Contains(PermissionTypes.View))
						{
							permissionList.Add(PermissionTypes.View);
						}
						break;
					case (int)PermissionTypes.ViewParticipate:
						if(!permissionList.Contains(PermissionTypes.ViewParticipate))
						{
							permissionList.Add(PermissionTypes.ViewParticipate);
						}
						break;
					case (int)PermissionTypes.Admin:
						if(!permissionList.Contains(PermissionTypes.Admin))
						{
							permissionList.Add(PermissionTypes.Admin);
						}
						break;
				}
			}
		}
									
		internal static void UpdateRolesPermissions(string siteGUID, string spRoles, string permissions)
		{
			using (DBServices services = new DBServices())
			{
				try
				{
					services.Url = Common.GetDBServicesURL;
					services.Credentials = System.Net.CredentialCache.DefaultCredentials;
					services.UpdateRolesPermissions(siteGUID, spRoles, permissions);

				}
				catch
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Calls the site's usergroup.asmx service to get the role XML for the user's login. A
		/// missing trailing slash is added to the web URL before the service path is appended. The
		/// call runs after RevertToSelf, using credentials from SPSUtilities. The finally block
		/// disposes the proxy and re-impersonates the request user even when the call throws.
		/// </summary>
		internal static XmlNode GetRoles(SPWeb spWeb)
		{
			UserGroup.UserGroup userGroupWs = new UserGroup.UserGroup();
			SPSUtilities spsUtilities = new SPSUtilities();

			try
			{
				string webUrl = spWeb.Url;
				if(!webUrl.EndsWith("/"))
				{
					webUrl += "/";
				}
				SecurityHelper.RevertToSelf();
				userGroupWs.Url = webUrl + "_vti_bin/usergroup.asmx";
				userGroupWs.Credentials = spsUtilities.GetCredentials(spWeb.Url);
				return userGroupWs.GetRoleCollectionFromUser(GetLoginName(spWeb));
			}
			finally
			{
				userGroupWs.Dispose();
				SecurityHelper.Undo();
			}
		}

		/// <summary>
		/// Returns the site login that represents the current user. A case-insensitive match among
		/// spWeb.Users comes first. Otherwise the first domain-group entry whose directory members
		/// include the user's directory path is used. When nothing matches it returns an empty
		/// string.
		/// </summary>
		private static string GetLoginName(SPWeb spWeb)
		{
			string loginUserName = "";
			try
			{
				bool found = false;
				foreach(SPUser spUser in spWeb.Users)
				{
					if(spUser.LoginName.ToLower() == HttpContext.Current.User.Identity.Name.ToLower())
					{
						found = true;
						loginUserName = spUser.LoginName;
						break;
					}
				}

				if(!found)
				{
					string xml = spWeb.Users.Xml;
					bool isDomainGroup = false;
					XmlDocument document = new XmlDocument();
					document.LoadXml(xml);

					foreach(XmlNode node in document.DocumentElement.ChildNodes)
					{
						// Each user XML entry must carry IsDomainGroup and LoginName attributes;
						// bool.Parse throws on any other value.
						isDomainGroup = bool.Parse(node.Attributes["IsDomainGroup"].InnerText);
						loginUserName = node.Attributes["LoginName"].InnerText;

						if(isDomainGroup)
						{
							foreach(string groupUser in GetGroupUsers(loginUserName))
							{
								if(groupUser == GetUserADPath(HttpContext.Current.User.Identity.Name))
								{
									found = true;
									break;
								}
							}
						}
						if(found)
						{
							break;
						}

						// Cleared so that a non-matching entry is not returned after the loop
						// ends.
						loginUserName = "";
					}
				}
			}
			catch(SPException spEx)
			{		
				// An SPException ends the search and returns whatever login was found so far;
				// other exceptions are rethrown.
				string err = spEx.Message;
			}
			catch(Exception ex)
			{
				string err = ex.Message;
				throw;
			}
			return loginUserName;
		}

		/// <summary>
		/// Keeps only the text after the last backslash, so "DOMAIN\Sales" becomes "Sales". A name
		/// without a backslash is used whole, since -1 + 1 is 0.
		/// </summary>
		private static ArrayList GetGroupUsers(string FQN)
		{
			//Allow for Group name retrieval from ~\GROUPNAME sythax or DOMAIN\GROUPNAME
			FQN = FQN.Trim();
			string strGroupName = "";
			strGroupName = FQN.Substring(FQN.LastIndexOf(@"\")+1);
			return GetADGroupUsers(strGroupName);
		}

		/// <summary>
		/// Searches the directory from the default root for the account whose samAccountName equals
		/// groupName. It returns that entry's "member" values, or an empty list when nothing is
		/// found.
		/// </summary>
		private static ArrayList GetADGroupUsers(string groupName)
		{
			//Setup the Searcher Object
			DirectorySearcher ds = new DirectorySearcher(new DirectoryEntry());

			//Match the group name on the samAccountName attribute, as this will contain the
			//(legacy windows 2000 format) account name.
			ds.Filter = "(&(samAccountName=" + EscapeLdapFilterValue(groupName) + "))";

			ds.PropertiesToLoad.Add("member");
			SearchResult result = ds.FindOne();
			// The searcher and its root entry are disposed before the results are read; the member
			// values are already held in the SearchResult.
			ds.SearchRoot.Dispose();
			ds.Dispose();

			ArrayList groupUsers = new ArrayList();

			if(result != null)
			{
				//Itterate through and get the list
				for (int counter = 0; counter < result.Properties["member"].Count; counter++) 
				{	
					string member = (string) result.Properties["member"][counter];

					groupUsers.Add(member);
				}
			}

			return groupUsers;
		}

		private static string GetUserADPath(string FQN)
		{
			//Setup the Searcher Object
			DirectorySearcher ds = new DirectorySearcher(new DirectoryEntry());

			//Allow for Group name retrieval from ~\GROUPNAME sythax or DOMAIN\GROUPNAME
			FQN = FQN.Trim();
			// Same prefix stripping as GetGroupUsers, so "DOMAIN\jdoe" searches for "jdoe" among
			// user objects only.
			string strAccountName = FQN.Substring(FQN.LastIndexOf(@"\")+1);

			//Match the group name on the sAMAccountName attribute, as this will contain the
			//(legacy windows 2000) user name.
			ds.Filter = "(&(objectClass=user)(samAccountName="+EscapeLdapFilterValue(strAccountName)+"))";

			SearchResult result = ds.FindOne();
			ds.SearchRoot.Dispose();
			ds.Dispose();
			if(result == null)
			{
				throw new ObjectNotFoundException("User/Group not found");
			}
			else
			{
				using(DirectoryEntry resultEntry = result.GetDirectoryEntry())
				{
					return resultEntry.Path.Replace("LDAP://","");
				}
			}
		}

		/// <summary>
		/// Replaces each LDAP filter special character with a backslash and its hex code, so "a*b"
		/// becomes "a\2ab" and cannot widen the search. Null becomes an empty string.
		/// </summary>
		private static string EscapeLdapFilterValue(string value)
		{
			if(value == null)
			{
				return "";
			}

			System.Text.StringBuilder escaped = new System.Text.StringBuilder();
			foreach(char c in value)
			{
				switch(c)
				{
					case '\\':
						escaped.Append(@"\5c");
						break;
					case '*':
						escaped.Append(@"\2a");
						break;
					case '(':
						escaped.Append(@"\28");
						break;
					case ')':
						escaped.Append(@"\29");
						break;
					case '\0':
						escaped.Append(@"\00");
						break;
					default:
						escaped.Append(c);
						break;
				}
			}
			return escaped.ToString();
		}

		internal static void Undo()
		{
			// Re-impersonates the request user. The cast requires the current identity to be a
			// WindowsIdentity.
			WindowsIdentity ident = (WindowsIdentity)HttpContext.Current.User.Identity;
			ident.Impersonate();
		}

		#endregion

		/// <summary>
		/// Linear scan of the array that GetPermissions returned; it is true only if the exact
		/// value is present.
		/// </summary>
		internal static bool HasPermission(Array permissionList, PermissionTypes type)
		{
			foreach(SecurityHelper.PermissionTypes permission in permissionList)
			{
				if(permission == type)
				{
					return true;
				}
			}
			return false;
		}
	}
}
