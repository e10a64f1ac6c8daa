// Stand-in for SharePoint (WSS 2.0): Administration (virtual server and its site collections), Utilities (SPEncode)
// and the namespaces that are only imported.
using System;
using System.Web;

namespace Microsoft.SharePoint.Administration
{
	public class SPGlobalAdmin
	{
		public SPVirtualServer OpenVirtualServer(Uri uri)
		{
			return new SPVirtualServer(uri.GetLeftPart(UriPartial.Authority));
		}
	}

	public class SPVirtualServer
	{
		private string authority;

		internal SPVirtualServer(string authority)
		{
			this.authority = authority;
		}

		/// <summary>
		/// This stub makes every Web element of the store a site collection, while SharePoint lists
		/// only the site collections of that virtual server.
		/// </summary>
		public Microsoft.SharePoint.SPSiteCollection Sites
		{
			get { return new Microsoft.SharePoint.SPSiteCollection(authority); }
		}
	}
}

namespace Microsoft.SharePoint.Utilities
{
	public class SPEncode
	{
		public static string HtmlEncode(string s)
		{
			return HttpUtility.HtmlEncode(s);
		}

		public static string UrlEncode(string s)
		{
			return Uri.EscapeDataString(s);
		}

		public static string UrlDecodeAsUrl(string s)
		{
			return Uri.UnescapeDataString(s);
		}

		public static string ScriptEncode(string s)
		{
			return HttpUtility.JavaScriptStringEncode(s);
		}
	}
}

namespace Microsoft.SharePoint.WebPartPages
{
	internal class NamespaceOnly
	{
	}
}

namespace Microsoft.SharePoint.Security
{
	internal class NamespaceOnly
	{
	}
}
