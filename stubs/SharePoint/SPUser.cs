// Stand-in for SharePoint (WSS 2.0): users and site groups (roles) of the store, and SPException.
using System;
using System.Collections;
using System.Xml;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// Sid is always written as an empty string in this stub, whereas SharePoint fills it with the
	/// user's security identifier.
	/// </summary>
	public class SPUser
	{
		internal XmlElement el;

		internal SPUser(XmlElement el)
		{
			this.el = el;
		}

		public int ID
		{
			get { return int.Parse(el.GetAttribute("ID")); }
		}

		public string Name
		{
			get { return el.GetAttribute("Name"); }
		}

		public string LoginName
		{
			get { return el.GetAttribute("LoginName"); }
		}

		public string Email
		{
			get { return el.GetAttribute("Email"); }
		}
	}

	public class SPUserCollection : IEnumerable
	{
		private XmlDocument doc;

		internal SPUserCollection(XmlDocument doc)
		{
			this.doc = doc;
		}

		public SPUser this[string loginName]
		{
			get
			{
				XmlElement user = SPStore.FindUser(doc, loginName);
				if (user == null)
				{
					throw new SPException("User cannot be found.");
				}
				return new SPUser(user);
			}
		}

		/// <summary>
		/// The users as SharePoint returns them: &lt;Users&gt;&lt;User ID Sid Name LoginName Email Notes IsSiteAdmin IsDomainGroup /&gt;&lt;/Users&gt;.
		/// </summary>
		public string Xml
		{
			get
			{
				XmlDocument users = new XmlDocument();
				users.LoadXml("<Users/>");
				foreach (XmlElement user in doc.SelectNodes("/Store/User"))
				{
					XmlElement copy = (XmlElement)users.DocumentElement.AppendChild(users.CreateElement("User"));
					copy.SetAttribute("ID", user.GetAttribute("ID"));
					copy.SetAttribute("Sid", "");
					copy.SetAttribute("Name", user.GetAttribute("Name"));
					copy.SetAttribute("LoginName", user.GetAttribute("LoginName"));
					copy.SetAttribute("Email", user.GetAttribute("Email"));
					copy.SetAttribute("Notes", "");
					copy.SetAttribute("IsSiteAdmin", user.GetAttribute("IsSiteAdmin"));
					copy.SetAttribute("IsDomainGroup", user.GetAttribute("IsDomainGroup") == "True" ? "True" : "False");
				}
				return users.OuterXml;
			}
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList users = new ArrayList();
			foreach (XmlElement user in doc.SelectNodes("/Store/User"))
			{
				users.Add(new SPUser(user));
			}
			return users.GetEnumerator();
		}
	}

	/// <summary>
	/// A site group; Members holds logins separated by ';'.
	/// </summary>
	public class SPRole
	{
		internal XmlElement el;

		internal SPRole(XmlElement el)
		{
			this.el = el;
		}

		public int ID
		{
			get { return int.Parse(el.GetAttribute("ID")); }
		}

		public string Name
		{
			get { return el.GetAttribute("Name"); }
		}
	}

	public class SPRoleCollection : IEnumerable
	{
		private XmlDocument doc;

		internal SPRoleCollection(XmlDocument doc)
		{
			this.doc = doc;
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList roles = new ArrayList();
			foreach (XmlElement role in doc.SelectNodes("/Store/Role"))
			{
				roles.Add(new SPRole(role));
			}
			return roles.GetEnumerator();
		}
	}

	public class SPException : Exception
	{
		public SPException(string message) : base(message)
		{
		}
	}
}
