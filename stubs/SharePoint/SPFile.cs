// Stand-in for SharePoint (WSS 2.0): documents and folders of document libraries over the store
// (file metadata on the list's Item elements, contents under files/<server-relative url>).
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// A document; Author, ModifiedBy and CheckedOutBy hold logins, Created and Modified xml dates.
	/// </summary>
	public class SPFile
	{
		/// <summary>
		/// Only None and LongTerm are defined here; the WSS 2.0 enumeration also has ShortTerm.
		/// </summary>
		public enum SPCheckOutStatus
		{
			None,
			LongTerm
		}

		#region Fields
		private SPWeb web;
		private SPList list;
		internal XmlElement el;
		private string url;
		#endregion

		internal SPFile(SPWeb web, SPList list, XmlElement el, string url)
		{
			this.web = web;
			this.list = list;
			this.el = el;
			this.url = url;
		}

		#region Properties
		public string Name
		{
			get { return SPStore.LastPart(url); }
		}

		public string Url
		{
			get { return url; }
		}

		public string ServerRelativeUrl
		{
			get { return web.ServerRelativeUrl.TrimEnd('/') + "/" + url; }
		}

		public bool Exists
		{
			get { return el != null; }
		}

		public SPListItem Item
		{
			get { return el == null ? null : new SPListItem(list, el); }
		}

		public SPCheckOutStatus CheckOutStatus
		{
			get { return el.GetAttribute("CheckedOutBy").Length > 0 ? SPCheckOutStatus.LongTerm : SPCheckOutStatus.None; }
		}

		public SPUser ModifiedBy
		{
			get { return User("ModifiedBy"); }
		}

		public SPUser CheckedOutBy
		{
			get { return User("CheckedOutBy"); }
		}

		public SPUser Author
		{
			get { return User("Author"); }
		}

		public SPFolder ParentFolder
		{
			get { return new SPFolder(list, SPStore.Parent(url)); }
		}

		public long TotalLength
		{
			get { return new FileInfo(SPStore.FilePath(ServerRelativeUrl)).Length; }
		}

		/// <summary>
		/// Builds the icon name from any extension ("ic" + extension + ".gif"), whereas SharePoint
		/// looks extensions up in its icon mapping and uses icgen.gif for those it does not know.
		/// </summary>
		public string IconUrl
		{
			get
			{
				string ext = Path.GetExtension(url).TrimStart('.').ToLower();
				return ext.Length == 0 ? "icgen.gif" : "ic" + ext + ".gif";
			}
		}

		public DateTime TimeLastModified
		{
			get { return XmlConvert.ToDateTime(el.GetAttribute("Modified"), XmlDateTimeSerializationMode.Local); }
		}

		public DateTime TimeCreated
		{
			get { return XmlConvert.ToDateTime(el.GetAttribute("Created"), XmlDateTimeSerializationMode.Local); }
		}
		#endregion

		#region Methods
		private SPUser User(string attribute)
		{
			XmlElement user = SPStore.FindUser(web.site.doc, el.GetAttribute(attribute));
			return user == null ? null : new SPUser(user);
		}

		/// <summary>
		/// This stub records the current login even when the file is already checked out to another
		/// user, where SharePoint throws an SPException.
		/// </summary>
		public void CheckOut()
		{
			el.SetAttribute("CheckedOutBy", SPStore.CurrentLogin(web.site.doc));
			SPStore.SaveItem(el);
		}

		public void CheckIn(string comment)
		{
			el.SetAttribute("CheckedOutBy", "");
			el.SetAttribute("ModifiedBy", SPStore.CurrentLogin(web.site.doc));
			el.SetAttribute("Modified", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
			el.SetAttribute("CheckInComment", comment);
			SPStore.SaveItem(el);
		}
		#endregion
	}

	/// <summary>
	/// The files of a folder (or, for the web's collection, only Add).
	/// </summary>
	public class SPFileCollection : IEnumerable
	{
		private SPWeb web;
		private SPFolder folder;

		internal SPFileCollection(SPWeb web, SPFolder folder)
		{
			this.web = web;
			this.folder = folder;
		}

		/// <summary>
		/// Writes the contents and the file's item (new: Author/Created = current user/now).
		/// </summary>
		public SPFile Add(string url, byte[] file, bool overwrite)
		{
			string rel = web.Rel(url);
			SPFolder parent = web.GetFolder(SPStore.Parent(rel));
			if (parent == null)
			{
				throw new SPException("The folder of \"" + rel + "\" does not exist.");
			}
			SPFile existing = web.GetFile(rel);
			if (existing.Exists && !overwrite)
			{
				throw new SPException("A file with the name \"" + rel + "\" already exists.");
			}
			string login = SPStore.CurrentLogin(web.site.doc);
			string now = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local);
			XmlElement item = existing.el;
			if (item == null)
			{
				item = (XmlElement)parent.list.el.AppendChild(web.site.doc.CreateElement("Item"));
				item.SetAttribute("ID", "0");
				item.SetAttribute("File", rel);
				item.SetAttribute("Author", login);
				item.SetAttribute("Created", now);
				item.SetAttribute("CheckedOutBy", "");
			}
			item.SetAttribute("ModifiedBy", login);
			item.SetAttribute("Modified", now);
			string path = SPStore.FilePath(existing.ServerRelativeUrl);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllBytes(path, file);
			SPStore.SaveItem(item);
			return web.GetFile(rel);
		}

		/// <summary>
		/// The web's collection (no folder) yields no files in this stub, whereas SharePoint's
		/// SPWeb.Files lists the files in the web's root folder.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList files = new ArrayList();
			if (folder != null)
			{
				foreach (XmlElement item in folder.list.el.SelectNodes("Item"))
				{
					if (string.Compare(SPStore.Parent(item.GetAttribute("File")), folder.Url, true) == 0)
					{
						files.Add(new SPFile(web, folder.list, item, item.GetAttribute("File")));
					}
				}
			}
			return files.GetEnumerator();
		}
	}

	/// <summary>
	/// A folder of a list; Url is web-relative ("Shared Documents/Projects").
	/// </summary>
	public class SPFolder
	{
		internal SPList list;
		private string url;

		internal SPFolder(SPList list, string url)
		{
			this.list = list;
			this.url = url;
		}

		#region Properties
		public string Url
		{
			get { return url; }
		}

		public string Name
		{
			get { return SPStore.LastPart(url); }
		}

		public string ServerRelativeUrl
		{
			get { return list.web.ServerRelativeUrl.TrimEnd('/') + "/" + url; }
		}

		public SPFileCollection Files
		{
			get { return new SPFileCollection(list.web, this); }
		}

		public SPFolderCollection SubFolders
		{
			get
			{
				ArrayList folders = new ArrayList();
				foreach (XmlElement folder in list.el.SelectNodes("Folder"))
				{
					if (string.Compare(SPStore.Parent(folder.GetAttribute("Url")), url, true) == 0)
					{
						folders.Add(new SPFolder(list, folder.GetAttribute("Url")));
					}
				}
				return new SPFolderCollection(folders);
			}
		}

		public SPWeb ParentWeb
		{
			get { return list.web; }
		}

		public Guid ContainingDocumentLibrary
		{
			get { return list.ID; }
		}
		#endregion
	}

	public class SPFolderCollection : IEnumerable
	{
		private ArrayList folders;

		internal SPFolderCollection(ArrayList folders)
		{
			this.folders = folders;
		}

		public int Count
		{
			get { return folders.Count; }
		}

		public SPFolder this[int index]
		{
			get { return (SPFolder)folders[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return folders.GetEnumerator();
		}
	}
}
