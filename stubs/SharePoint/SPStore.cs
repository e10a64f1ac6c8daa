// Stand-in for SharePoint (WSS 2.0): the content database, here one XML file ($SWS_DATA/sharepoint/site.xml)
// plus the file contents under $SWS_DATA/sharepoint/files/<server-relative url>.
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// Reads and writes the store; every change is applied to a fresh copy of the file under a lock.
	/// </summary>
	internal class SPStore
	{
		internal static readonly object Lock = new object();

		#region Paths
		internal static string Folder
		{
			get { return Path.Combine(Environment.GetEnvironmentVariable("SWS_DATA"), "sharepoint"); }
		}

		private static string XmlPath
		{
			get { return Path.Combine(Folder, "site.xml"); }
		}

		internal static string FilePath(string serverRelativeUrl)
		{
			return Path.Combine(Path.Combine(Folder, "files"), serverRelativeUrl.TrimStart('/'));
		}
		#endregion

		#region Load / Save
		internal static XmlDocument Load()
		{
			lock (Lock)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(XmlPath);
				return doc;
			}
		}

		/// <summary>
		/// Writes one list item (new or changed) back to the store; a new item (ID 0) gets the next ID.
		/// </summary>
		internal static void SaveItem(XmlElement item)
		{
			lock (Lock)
			{
				XmlDocument doc = Load();
				XmlElement list = FindList(doc, item);
				if (item.GetAttribute("ID") == "0")
				{
					int max = 0;
					foreach (XmlElement other in list.SelectNodes("Item"))
					{
						max = Math.Max(max, int.Parse(other.GetAttribute("ID")));
					}
					item.SetAttribute("ID", (max + 1).ToString());
				}
				XmlNode old = list.SelectSingleNode("Item[@ID='" + item.GetAttribute("ID") + "']");
				XmlNode copy = doc.ImportNode(item, true);
				if (old == null)
				{
					list.AppendChild(copy);
				}
				else
				{
					list.ReplaceChild(copy, old);
				}
				doc.Save(XmlPath);
			}
		}

		internal static void DeleteItem(XmlElement item)
		{
			lock (Lock)
			{
				XmlDocument doc = Load();
				XmlNode old = FindList(doc, item).SelectSingleNode("Item[@ID='" + item.GetAttribute("ID") + "']");
				if (old != null)
				{
					old.ParentNode.RemoveChild(old);
					doc.Save(XmlPath);
				}
				item.ParentNode.RemoveChild(item);
			}
		}

		private static XmlElement FindList(XmlDocument doc, XmlElement item)
		{
			return (XmlElement)doc.SelectSingleNode("//List[@ID='" + ((XmlElement)item.ParentNode).GetAttribute("ID") + "']");
		}
		#endregion

		#region Users
		/// <summary>
		/// The login of the signed-in user; without one, the first site administrator of the store.
		/// </summary>
		internal static string CurrentLogin(XmlDocument doc)
		{
			System.Security.Principal.IPrincipal user = HttpContext.Current != null ? HttpContext.Current.User : System.Threading.Thread.CurrentPrincipal;
			if (user != null && user.Identity.Name.Length > 0)
			{
				return user.Identity.Name;
			}
			return DefaultLogin(doc);
		}

		internal static string DefaultLogin(XmlDocument doc)
		{
			return ((XmlElement)doc.SelectSingleNode("/Store/User[@IsSiteAdmin='True']")).GetAttribute("LoginName");
		}

		internal static XmlElement FindUser(XmlDocument doc, string login)
		{
			foreach (XmlElement user in doc.SelectNodes("/Store/User"))
			{
				if (string.Compare(user.GetAttribute("LoginName"), login, true) == 0)
				{
					return user;
				}
			}
			return null;
		}
		#endregion

		#region Urls
		/// <summary>
		/// True if the server-relative url lies in (or is) the web with the server-relative url webUrl.
		/// </summary>
		internal static bool Under(string url, string webUrl)
		{
			return webUrl == "/" || string.Compare(url, webUrl, true) == 0 || url.ToLower().StartsWith(webUrl.ToLower() + "/");
		}

		/// <summary>
		/// Splits an absolute url into "scheme://host:port" and the unescaped server-relative path.
		/// </summary>
		internal static string SplitUrl(string url, out string authority)
		{
			authority = "";
			int i = url.IndexOf("://");
			if (i > -1)
			{
				int j = url.IndexOf('/', i + 3);
				authority = j < 0 ? url : url.Substring(0, j);
				url = j < 0 ? "/" : url.Substring(j);
			}
			return Uri.UnescapeDataString(url);
		}

		internal static string Parent(string url)
		{
			int i = url.LastIndexOf('/');
			return i < 0 ? "" : url.Substring(0, i);
		}

		internal static string LastPart(string url)
		{
			return url.Substring(url.LastIndexOf('/') + 1);
		}
		#endregion
	}
}
