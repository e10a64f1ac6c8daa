// Stand-in: the store of the K2 server stand-in ($SWS_DATA/k2.xml, laid from stubs/K2/seed.xml), shared by the
// SourceCode.K2ROM, DBServices and FilterService stand-ins. It runs no process definitions.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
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

		#region Process logic stand-in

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

		/// <summary>
		/// What the configured workflow does when it starts: sets the fields the work item pages read, stores the
		/// process flow object for the instance and creates a worklist item for each user of the first stage.
		/// </summary>
		internal static void StartConfiguredWorkflow(XmlDocument doc, ProcessInstance pi, string user)
		{
			XmlDocument config = new XmlDocument();
			config.LoadXml(pi.XmlFields["Configuration"].Value);
			string title = ConfigValue(config.OuterXml, "Settings", "Title");
			XmlElement stage = (XmlElement)config.GetElementsByTagName("Stage")[0];
			pi.DataFields["MainProcessId"].Value = pi.ID;
			pi.DataFields["MainWorkflowName"].Value = title.Length > 0 ? title : pi.Folio;
			pi.DataFields["StageType"].Value = stage == null || stage["Type"] == null ? "" : stage["Type"].InnerText;
			pi.DataFields["ForwardFor"].Value = "";
			pi.DataFields["IAmRoot"].Value = true;

			ArrayList targets = new ArrayList();
			ArrayList members = new ArrayList();
			string flow = BuildProcessFlow(config.OuterXml, targets, members);
			if (flow != null)
			{
				XmlElement e = doc.CreateElement("ProcessFlow");
				e.SetAttribute("ID", pi.ID.ToString());
				e.SetAttribute("LockID", "");
				e.InnerText = flow;
				Section(doc, "ProcessFlows").AppendChild(e);
			}
			if (stage == null)
			{
				return;
			}
			string domain = user.IndexOf('\\') > 0 ? user.Substring(0, user.IndexOf('\\') + 1) : "";
			int n = 0;
			foreach (XmlElement dest in stage.GetElementsByTagName("DestObject"))
			{
				XmlElement item = doc.CreateElement("WorklistItem");
				item.SetAttribute("SN", pi.ID + "_" + (n + 1));
				item.SetAttribute("User", domain + (dest["CN"] == null ? "" : dest["CN"].InnerText));
				item.SetAttribute("ProcInstID", pi.ID.ToString());
				item.SetAttribute("Status", "Open");
				Hashtable fields = new Hashtable();
				fields["Target"] = n < targets.Count ? targets[n] : "";
				fields["Member"] = n < members.Count ? members[n] : "";
				fields["Forward"] = false;
				WriteFields(item, "DataField", fields);
				Section(doc, "WorklistItems").AppendChild(item);
				n++;
			}
		}

		/// <summary>
		/// Builds the runtime process flow object with the program's own ProcessFlow library (found by name, since it is
		/// compiled into the program): new ProcessFlow(Config.createObject(xml).ProcessUserViewXML, true). Fills the
		/// guids of the first step's targets and of each target's first member. Null when the library is not loaded.
		/// </summary>
		static string BuildProcessFlow(string configXml, ArrayList targets, ArrayList members)
		{
			Type configType = FindType("SourceCode.SharePointWorkflowServices2005.ConfigObject.Config");
			Type flowType = FindType("SourceCode.ProcessFlow2005.Runtime.ProcessFlow");
			if (configType == null || flowType == null)
			{
				return null;
			}
			object config = configType.GetMethod("createObject", new Type[] { typeof(string) }).Invoke(null, new object[] { configXml });
			object flow = Activator.CreateInstance(flowType, new object[] { Get(config, "ProcessUserViewXML"), true });
			IList steps = (IList)Get(flow, "Steps");
			if (steps.Count > 0)
			{
				foreach (object target in (IList)Get(steps[0], "Targets"))
				{
					IList targetMembers = (IList)Get(target, "Members");
					targets.Add(Get(target, "Guid"));
					members.Add(targetMembers.Count > 0 ? Get(targetMembers[0], "Guid") : "");
				}
			}
			return (string)flowType.GetMethod("GetSerializedXML", Type.EmptyTypes).Invoke(flow, null);
		}

		static Type FindType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// The value of a public property or field, null when there is none.
		/// </summary>
		static object Get(object o, string name)
		{
			PropertyInfo property = o.GetType().GetProperty(name);
			if (property != null)
			{
				return property.GetValue(o, null);
			}
			FieldInfo field = o.GetType().GetField(name);
			return field == null ? null : field.GetValue(o);
		}

		#endregion
	}
}
