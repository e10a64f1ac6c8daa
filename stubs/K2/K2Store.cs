// Stand-in: the store of the K2 server stand-in ($SWS_DATA/k2.xml, laid from stubs/K2/seed.xml), shared by the
// SourceCode.K2ROM, DBServices and FilterService stand-ins. It runs no process definitions.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Web;
using System.Xml;

namespace SourceCode.K2ROM
{
	/// <summary>
	/// Reads and writes the K2 stand-in's store; lock Sync around every read-modify-write.
	/// </summary>
	internal class K2Store
	{
		#region Store

		internal static readonly object Sync = new object();
		internal const string WizardProcess = "SharePoint Workflow Services\\Workflow Configuration Wizard";

		internal static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(Environment.GetEnvironmentVariable("SWS_DATA"), "k2.xml"));
			return doc;
		}

		internal static void Save(XmlDocument doc)
		{
			doc.Save(Path.Combine(Environment.GetEnvironmentVariable("SWS_DATA"), "k2.xml"));
		}

		/// <summary>
		/// The top-level section of the store with that name.
		/// </summary>
		internal static XmlElement Section(XmlDocument doc, string name)
		{
			return (XmlElement)doc.DocumentElement.SelectSingleNode(name);
		}

		/// <summary>
		/// Takes the next value of a counter attribute of the store's root.
		/// </summary>
		internal static int NextId(XmlDocument doc, string counter)
		{
			int id = int.Parse(doc.DocumentElement.GetAttribute(counter));
			doc.DocumentElement.SetAttribute(counter, (id + 1).ToString());
			return id;
		}

		/// <summary>
		/// The first child element of parent whose attribute has the value (case-insensitive), or null.
		/// </summary>
		internal static XmlElement Find(XmlElement parent, string attribute, string value)
		{
			foreach (XmlElement e in parent.ChildNodes)
			{
				if (string.Compare(e.GetAttribute(attribute), value, true) == 0)
				{
					return e;
				}
			}
			return null;
		}

		/// <summary>
		/// As Find; when there is none, a new child element tag with that attribute value is added.
		/// </summary>
		internal static XmlElement FindOrAdd(XmlElement parent, string tag, string attribute, string value)
		{
			XmlElement e = Find(parent, attribute, value);
			if (e == null)
			{
				e = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(tag));
				e.SetAttribute(attribute, value);
			}
			return e;
		}

		internal static XmlElement Instance(XmlDocument doc, int id)
		{
			return Find(Section(doc, "ProcessInstances"), "ID", id.ToString());
		}

		internal static string Now
		{
			get { return DateTime.Now.ToString("s", CultureInfo.InvariantCulture); }
		}

		internal static DateTime ParseDate(string date)
		{
			return DateTime.Parse(date, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The signed-in user's login.
		/// </summary>
		internal static string CurrentUser
		{
			get
			{
				HttpContext context = HttpContext.Current;
				return context == null || context.User == null ? "" : context.User.Identity.Name;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Reads the fields (elements named tag) of a store element into name/value pairs.
		/// </summary>
		internal static Hashtable ReadFields(XmlElement owner, string tag)
		{
			Hashtable values = new Hashtable();
			foreach (XmlElement e in owner.GetElementsByTagName(tag))
			{
				string type = e.GetAttribute("Type");
				values[e.GetAttribute("Name")] = type.Length == 0 ? (object)e.InnerText : Convert.ChangeType(e.InnerText, Type.GetType(type), CultureInfo.InvariantCulture);
			}
			return values;
		}

		/// <summary>
		/// Replaces the fields (elements named tag) of a store element.
		/// </summary>
		internal static void WriteFields(XmlElement owner, string tag, Hashtable values)
		{
			XmlNodeList old = owner.GetElementsByTagName(tag);
			while (old.Count > 0)
			{
				owner.RemoveChild(old[0]);
			}
			foreach (DictionaryEntry entry in values)
			{
				XmlElement e = owner.OwnerDocument.CreateElement(tag);
				e.SetAttribute("Name", (string)entry.Key);
				if (entry.Value != null && !(entry.Value is string))
				{
					e.SetAttribute("Type", entry.Value.GetType().FullName);
				}
				string text = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
				if (text.Length > 0)
				{
					e.InnerText = text;
				}
				owner.AppendChild(e);
			}
		}

		/// <summary>
		/// The text of a field of a store element, "" when it has none.
		/// </summary>
		internal static string Field(XmlElement owner, string tag, string name)
		{
			foreach (XmlElement e in owner.GetElementsByTagName(tag))
			{
				if (e.GetAttribute("Name") == name)
				{
					return e.InnerText;
				}
			}
			return "";
		}

		#endregion

		#region Configuration and completion

		/// <summary>
		/// The text of the first child named name of the first element named parent in a Configuration XML, "" if none.
		/// </summary>
		internal static string ConfigValue(string configXml, string parent, string name)
		{
			XmlDocument config = new XmlDocument();
			config.LoadXml(configXml);
			XmlElement e = (XmlElement)config.GetElementsByTagName(parent)[0];
			return e == null || e[name] == null ? "" : e[name].InnerText;
		}

		/// <summary>
		/// Completes the instance when it has no open worklist item left.
		/// </summary>
		internal static void CompleteIfDone(XmlDocument doc, XmlElement instance)
		{
			foreach (XmlElement item in Section(doc, "WorklistItems").ChildNodes)
			{
				if (item.GetAttribute("ProcInstID") == instance.GetAttribute("ID") && item.GetAttribute("Status") == "Open")
				{
					return;
				}
			}
			instance.SetAttribute("Status", "Completed");
			instance.SetAttribute("FinishDate", Now);
		}

		#endregion
	}
}
