// Stand-in for SharePoint (WSS 2.0): site collections and webs (SPSite, SPWeb and their collections) over the store.
using System;
using System.Collections;
using System.Xml;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// A site collection: the store's web whose url is the longest prefix of the url it is opened with.
	/// </summary>
	public class SPSite : IDisposable
	{
		#region Fields
		internal XmlDocument doc;
		internal string authority;
		internal XmlElement root;
		private bool catchAccessDenied = true;
		#endregion

		public SPSite(string url)
		{
			string path = SPStore.SplitUrl(url, out authority);
			doc = SPStore.Load();
			foreach (XmlElement web in doc.SelectNodes("/Store/Web"))
			{
				string webUrl = web.GetAttribute("Url");
				if (SPStore.Under(path, webUrl) && (root == null || webUrl.Length > root.GetAttribute("Url").Length))
				{
					root = web;
				}
			}
		}

		#region Properties
		public string Url
		{
			get { return authority + (ServerRelativeUrl == "/" ? "" : ServerRelativeUrl); }
		}

		public string ServerRelativeUrl
		{
			get { return root.GetAttribute("Url"); }
		}

		public SPWeb RootWeb
		{
			get { return new SPWeb(this, root); }
		}

		public SPWebCollection AllWebs
		{
			get { return new SPWebCollection(this, new SPWeb[] { RootWeb }); }
		}

		public bool CatchAccessDeniedException
		{
			get { return catchAccessDenied; }
			set { catchAccessDenied = value; }
		}
		#endregion

		#region Methods
		public string MakeFullUrl(string strUrl)
		{
			return authority + strUrl;
		}

		public SPWeb OpenWeb()
		{
			return RootWeb;
		}

		/// <summary>
		/// Opens a web by server-relative url ("/sites/demo"), site-relative url ("sites/demo" from the root site) or absolute url.
		/// </summary>
		public SPWeb OpenWeb(string strUrl)
		{
			string dummy;
			string url = SPStore.SplitUrl(strUrl, out dummy);
			if (!url.StartsWith("/"))
			{
				url = ServerRelativeUrl.TrimEnd('/') + "/" + url;
			}
			if (url.Length > 1)
			{
				url = url.TrimEnd('/');
			}
			foreach (XmlElement web in doc.SelectNodes("/Store/Web"))
			{
				if (string.Compare(web.GetAttribute("Url"), url, true) == 0)
				{
					return new SPWeb(this, web);
				}
			}
			throw new SPException("There is no Web named \"" + url + "\".");
		}

		public void Close()
		{
		}

		public void Dispose()
		{
		}
		#endregion
	}

	/// <summary>
	/// The site collections of a virtual server.
	/// </summary>
	public class SPSiteCollection : IEnumerable
	{
		private ArrayList sites = new ArrayList();

		internal SPSiteCollection(string authority)
		{
			foreach (XmlElement web in SPStore.Load().SelectNodes("/Store/Web"))
			{
				sites.Add(new SPSite(authority + web.GetAttribute("Url")));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return sites.GetEnumerator();
		}
	}

	/// <summary>
	/// A web (site) of the store.
	/// </summary>
	public class SPWeb : IDisposable
	{
		#region Fields
		internal SPSite site;
		internal XmlElement el;
		#endregion

		internal SPWeb(SPSite site, XmlElement el)
		{
			this.site = site;
			this.el = el;
		}

		#region Properties
		public string Url
		{
			get { return site.authority + (ServerRelativeUrl == "/" ? "" : ServerRelativeUrl); }
		}

		public string ServerRelativeUrl
		{
			get { return el.GetAttribute("Url"); }
		}

		public string Title
		{
			get { return el.GetAttribute("Title"); }
		}

		public Guid ID
		{
			get { return new Guid(el.GetAttribute("ID")); }
		}

		public SPSite Site
		{
			get { return site; }
		}

		public SPListCollection Lists
		{
			get { return new SPListCollection(this); }
		}

		public SPFileCollection Files
		{
			get { return new SPFileCollection(this, null); }
		}

		public SPUser CurrentUser
		{
			get
			{
				XmlElement user = SPStore.FindUser(site.doc, SPStore.CurrentLogin(site.doc));
				return user == null ? null : new SPUser(user);
			}
		}

		public SPUserCollection Users
		{
			get { return new SPUserCollection(site.doc); }
		}

		public SPRoleCollection Roles
		{
			get { return new SPRoleCollection(site.doc); }
		}

		/// <summary>
		/// The store holds no subwebs.
		/// </summary>
		public SPWebCollection Webs
		{
			get { return new SPWebCollection(site, new SPWeb[0]); }
		}

		public bool UserIsSiteAdmin
		{
			get
			{
				SPUser user = CurrentUser;
				return user != null && user.el.GetAttribute("IsSiteAdmin") == "True";
			}
		}

		public bool UserIsWebAdmin
		{
			get { return UserIsSiteAdmin; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Turns an absolute, server-relative or web-relative url into the web-relative form ("Shared Documents/Budget.txt").
		/// </summary>
		internal string Rel(string url)
		{
			string authority;
			url = SPStore.SplitUrl(url, out authority);
			if (url.StartsWith("/"))
			{
				url = url.Length > ServerRelativeUrl.Length ? url.Substring(ServerRelativeUrl.TrimEnd('/').Length + 1) : "";
			}
			return url.Trim('/');
		}

		/// <summary>
		/// The file at the url; Exists is false when the store has no such file.
		/// </summary>
		public SPFile GetFile(string url)
		{
			string rel = Rel(url);
			foreach (SPList list in Lists)
			{
				if (SPStore.Under("/" + rel, "/" + list.Url))
				{
					foreach (XmlElement item in list.el.SelectNodes("Item"))
					{
						if (string.Compare(item.GetAttribute("File"), rel, true) == 0)
						{
							return new SPFile(this, list, item, item.GetAttribute("File"));
						}
					}
				}
			}
			return new SPFile(this, null, null, rel);
		}

		/// <summary>
		/// The folder at the url (a list's root folder or one of its folders), or null.
		/// </summary>
		public SPFolder GetFolder(string url)
		{
			string rel = Rel(url);
			foreach (SPList list in Lists)
			{
				if (string.Compare(list.Url, rel, true) == 0)
				{
					return list.RootFolder;
				}
				foreach (XmlElement folder in list.el.SelectNodes("Folder"))
				{
					if (string.Compare(folder.GetAttribute("Url"), rel, true) == 0)
					{
						return new SPFolder(list, folder.GetAttribute("Url"));
					}
				}
			}
			return null;
		}

		public SPWebCollection GetSubwebsForCurrentUser()
		{
			return Webs;
		}

		public void Close()
		{
		}

		public void Dispose()
		{
		}
		#endregion
	}

	/// <summary>
	/// A collection of webs; the indexer opens a web by url.
	/// </summary>
	public class SPWebCollection : IEnumerable
	{
		private SPSite site;
		private SPWeb[] webs;

		internal SPWebCollection(SPSite site, SPWeb[] webs)
		{
			this.site = site;
			this.webs = webs;
		}

		public int Count
		{
			get { return webs.Length; }
		}

		public SPWeb this[string name]
		{
			get { return site.OpenWeb(name); }
		}

		public IEnumerator GetEnumerator()
		{
			return webs.GetEnumerator();
		}
	}
}
