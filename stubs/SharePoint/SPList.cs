// Stand-in for SharePoint (WSS 2.0): lists, document libraries, list items and fields over the store.
using System;
using System.Collections;
using System.Xml;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// Only two template types are defined here; SharePoint's enumeration has many more, such as
	/// Announcements (104) and Tasks (107).
	/// </summary>
	public enum SPListTemplateType
	{
		GenericList = 100,
		DocumentLibrary = 101
	}

	/// <summary>
	/// Only two base types are defined here; SharePoint also has others, such as DiscussionBoard,
	/// Survey and Issue.
	/// </summary>
	public enum SPBaseType
	{
		GenericList = 0,
		DocumentLibrary = 1
	}

	/// <summary>
	/// A list of a web; its fields are named in the Fields attribute, its items are the Item elements.
	/// </summary>
	public class SPList
	{
		#region Fields
		internal SPWeb web;
		internal XmlElement el;
		#endregion

		internal SPList(SPWeb web, XmlElement el)
		{
			this.web = web;
			this.el = el;
		}

		#region Properties
		internal string Url
		{
			get { return el.GetAttribute("Url"); }
		}

		internal string[] FieldNames
		{
			get { return el.GetAttribute("Fields").Split(','); }
		}

		public Guid ID
		{
			get { return new Guid(el.GetAttribute("ID")); }
		}

		public string Title
		{
			get { return el.GetAttribute("Title"); }
		}

		public SPFolder RootFolder
		{
			get { return new SPFolder(this, Url); }
		}

		public SPListItemCollection Items
		{
			get { return new SPListItemCollection(this); }
		}

		public SPWeb ParentWeb
		{
			get { return web; }
		}

		public SPListTemplateType BaseTemplate
		{
			get { return (SPListTemplateType)Enum.Parse(typeof(SPListTemplateType), el.GetAttribute("Template")); }
		}

		public string DefaultViewUrl
		{
			get { return web.ServerRelativeUrl.TrimEnd('/') + "/" + Url + (this is SPDocumentLibrary ? "/Forms" : "") + "/AllItems.aspx"; }
		}
		#endregion
	}

	public class SPDocumentLibrary : SPList
	{
		internal SPDocumentLibrary(SPWeb web, XmlElement el) : base(web, el)
		{
		}
	}

	/// <summary>
	/// The lists of a web.
	/// </summary>
	public class SPListCollection : IEnumerable
	{
		private ArrayList lists = new ArrayList();
		private bool includeRootFolder;

		internal SPListCollection(SPWeb web)
		{
			foreach (XmlElement el in web.el.SelectNodes("List"))
			{
				lists.Add(el.GetAttribute("Template") == "DocumentLibrary" ? new SPDocumentLibrary(web, el) : new SPList(web, el));
			}
		}

		public bool IncludeRootFolder
		{
			get { return includeRootFolder; }
			set { includeRootFolder = value; }
		}

		public SPList this[string name]
		{
			get
			{
				foreach (SPList list in lists)
				{
					if (string.Compare(list.Title, name, true) == 0)
					{
						return list;
					}
				}
				throw new ArgumentException("List does not exist: " + name);
			}
		}

		public SPList this[Guid id]
		{
			get
			{
				foreach (SPList list in lists)
				{
					if (list.ID == id)
					{
						return list;
					}
				}
				throw new ArgumentException("List does not exist: " + id.ToString());
			}
		}

		public IEnumerator GetEnumerator()
		{
			return lists.GetEnumerator();
		}
	}

	/// <summary>
	/// A list item: field values are child elements named after the field; a document's item names its file.
	/// </summary>
	public class SPListItem
	{
		#region Fields
		internal SPList list;
		internal XmlElement el;
		#endregion

		internal SPListItem(SPList list, XmlElement el)
		{
			this.list = list;
			this.el = el;
		}

		#region Properties
		public object this[string fieldName]
		{
			// Every value comes back as the element's text string (or null when the item lacks the
			// field), where SharePoint returns values typed by field, such as int or DateTime.
			get
			{
				XmlElement field = el[fieldName];
				return field == null ? null : field.InnerText;
			}
			set
			{
				XmlElement field = el[fieldName];
				if (field == null)
				{
					field = (XmlElement)el.AppendChild(el.OwnerDocument.CreateElement(fieldName));
				}
				field.InnerText = value == null ? "" : value.ToString();
			}
		}

		public object this[int index]
		{
			get { return this[list.FieldNames[index]]; }
		}

		public int ID
		{
			get { return int.Parse(el.GetAttribute("ID")); }
		}

		public SPFile File
		{
			get { return el.HasAttribute("File") ? new SPFile(list.web, list, el, el.GetAttribute("File")) : null; }
		}

		public SPFieldCollection Fields
		{
			get { return new SPFieldCollection(list.FieldNames); }
		}
		#endregion

		/// <summary>
		/// Only writes the item back to the store; unlike SharePoint, it does not stamp Modified or
		/// Editor.
		/// </summary>
		public void Update()
		{
			SPStore.SaveItem(el);
		}
	}

	/// <summary>
	/// The items of a list.
	/// </summary>
	public class SPListItemCollection : IEnumerable
	{
		private ArrayList items = new ArrayList();

		internal SPListItemCollection(SPList list)
		{
			foreach (XmlElement el in list.el.SelectNodes("Item"))
			{
				items.Add(new SPListItem(list, el));
			}
		}

		public int Count
		{
			get { return items.Count; }
		}

		public SPListItem this[int index]
		{
			get { return (SPListItem)items[index]; }
		}

		public void Delete(int index)
		{
			SPStore.DeleteItem(this[index].el);
			items.RemoveAt(index);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class SPField
	{
		private string title;

		internal SPField(string title)
		{
			this.title = title;
		}

		public string Title
		{
			get { return title; }
		}
	}

	public class SPFieldCollection : IEnumerable
	{
		private ArrayList fields = new ArrayList();

		internal SPFieldCollection(string[] names)
		{
			foreach (string name in names)
			{
				fields.Add(new SPField(name));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return fields.GetEnumerator();
		}
	}
}
