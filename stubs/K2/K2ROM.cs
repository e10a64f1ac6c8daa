// Stand-in for the K2.net 2003 server client SourceCode.K2ROM (called members only). Keeps process instances and
// worklist items in $SWS_DATA/k2.xml (see K2Store); answers only for the server named by K2_SERVER (default localhost).
using System;
using System.Collections;
using System.Xml;

namespace SourceCode.K2ROM
{
	#region Connection

	/// <summary>
	/// A connection to the K2 server stand-in.
	/// </summary>
	public class Connection
	{
		public User User
		{
			get { return new User(K2Store.CurrentUser); }
		}

		public void Open(string server)
		{
			string name = Environment.GetEnvironmentVariable("K2_SERVER");
			if (string.Compare(server, name == null || name.Length == 0 ? "localhost" : name, true) != 0)
			{
				throw new Exception("Unable to connect to server " + server);
			}
		}

		public void Open(string server, string connectionString)
		{
			Open(server);
		}

		public void Close()
		{
		}

		public ProcessInstance CreateProcessInstance(string processName)
		{
			return new ProcessInstance(processName);
		}

		public void StartProcessInstance(ProcessInstance pi)
		{
			StartProcessInstance(pi, false);
		}

		/// <summary>
		/// Stores the instance as Active. No process definition runs: worklist items come from the store's seed.
		/// </summary>
		public void StartProcessInstance(ProcessInstance pi, bool sync)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				string now = K2Store.Now;
				pi.id = K2Store.NextId(doc, "NextProcInstID");
				pi.startDate = K2Store.ParseDate(now);
				XmlElement e = doc.CreateElement("ProcessInstance");
				e.SetAttribute("ID", pi.ID.ToString());
				e.SetAttribute("Name", pi.name);
				e.SetAttribute("Status", "Active");
				e.SetAttribute("StartDate", now);
				e.SetAttribute("FinishDate", "");
				e.SetAttribute("Originator", User.FQN);
				K2Store.Section(doc, "ProcessInstances").AppendChild(e);
				pi.Write(e);
				K2Store.Save(doc);
			}
		}

		/// <summary>
		/// Opens an active instance; a completed one is gone from the server (reports then ask the FilterService).
		/// </summary>
		public ProcessInstance OpenProcessInstance(int id)
		{
			lock (K2Store.Sync)
			{
				XmlElement e = K2Store.Instance(K2Store.Load(), id);
				if (e == null || e.GetAttribute("Status") != "Active")
				{
					throw new Exception("Process instance not found");
				}
				return new ProcessInstance(e);
			}
		}

		/// <summary>
		/// Opens an open worklist item of the signed-in user.
		/// </summary>
		public WorklistItem OpenWorklistItem(string serialNumber, string platform)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				XmlElement item = K2Store.Find(K2Store.Section(doc, "WorklistItems"), "SN", serialNumber);
				if (item == null || item.GetAttribute("Status") != "Open" || string.Compare(item.GetAttribute("User"), User.FQN, true) != 0)
				{
					throw new Exception("Worklist item not found: " + serialNumber);
				}
				return new WorklistItem(item, K2Store.Instance(doc, int.Parse(item.GetAttribute("ProcInstID"))));
			}
		}
	}

	/// <summary>
	/// The connected user.
	/// </summary>
	public class User
	{
		string fqn;

		internal User(string fqn)
		{
			this.fqn = fqn;
		}

		public string FQN
		{
			get { return fqn; }
		}
	}

	#endregion

	#region ProcessInstance

	/// <summary>
	/// A process instance with its data and XML fields.
	/// </summary>
	public class ProcessInstance
	{
		internal int id;
		internal string name;
		internal DateTime startDate;
		string folio = "";
		DataFields dataFields = new DataFields();
		XmlFields xmlFields = new XmlFields();

		internal ProcessInstance(string name)
		{
			this.name = name;
		}

		internal ProcessInstance(XmlElement e)
		{
			id = int.Parse(e.GetAttribute("ID"));
			name = e.GetAttribute("Name");
			folio = e.GetAttribute("Folio");
			startDate = K2Store.ParseDate(e.GetAttribute("StartDate"));
			dataFields.items = K2Store.ReadFields(e, "DataField");
			xmlFields.items = K2Store.ReadFields(e, "XmlField");
		}

		public int ID
		{
			get { return id; }
		}

		public string Folio
		{
			get { return folio; }
			set { folio = value; }
		}

		public DateTime StartDate
		{
			get { return startDate; }
		}

		public DataFields DataFields
		{
			get { return dataFields; }
		}

		public XmlFields XmlFields
		{
			get { return xmlFields; }
		}

		/// <summary>
		/// Saves the folio and the fields.
		/// </summary>
		public void Update()
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				Write(K2Store.Instance(doc, id));
				K2Store.Save(doc);
			}
		}

		internal void Write(XmlElement e)
		{
			e.SetAttribute("Folio", folio);
			K2Store.WriteFields(e, "DataField", dataFields.items);
			K2Store.WriteFields(e, "XmlField", xmlFields.items);
		}
	}

	#endregion

	#region WorklistItem

	/// <summary>
	/// A worklist item; its own fields are those of its activity instance destination.
	/// </summary>
	public class WorklistItem
	{
		string serialNumber;
		ProcessInstance processInstance;
		ActivityInstanceDestination destination = new ActivityInstanceDestination();

		/// <summary>
		/// The item's Target field stands for the instance's, as each item's target differs.
		/// </summary>
		internal WorklistItem(XmlElement item, XmlElement instance)
		{
			serialNumber = item.GetAttribute("SN");
			processInstance = new ProcessInstance(instance);
			destination.DataFields.items = K2Store.ReadFields(item, "DataField");
			if (destination.DataFields.items.Contains("Target"))
			{
				processInstance.DataFields.items["Target"] = destination.DataFields.items["Target"];
			}
		}

		public ProcessInstance ProcessInstance
		{
			get { return processInstance; }
		}

		public ActivityInstanceDestination ActivityInstanceDestination
		{
			get { return destination; }
		}

		public void Update()
		{
			Save(false);
		}

		/// <summary>
		/// Saves, marks the item finished and completes the instance when no open item is left.
		/// </summary>
		public void Finish()
		{
			Save(true);
		}

		void Save(bool finish)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				XmlElement item = K2Store.Find(K2Store.Section(doc, "WorklistItems"), "SN", serialNumber);
				XmlElement instance = K2Store.Instance(doc, processInstance.ID);
				K2Store.WriteFields(item, "DataField", destination.DataFields.items);
				processInstance.Write(instance);
				if (finish)
				{
					item.SetAttribute("Status", "Finished");
					K2Store.CompleteIfDone(doc, instance);
				}
				K2Store.Save(doc);
			}
		}
	}

	/// <summary>
	/// The destination (user) of a worklist item's activity.
	/// </summary>
	public class ActivityInstanceDestination
	{
		DataFields dataFields = new DataFields();

		public DataFields DataFields
		{
			get { return dataFields; }
		}
	}

	#endregion

	#region Fields

	/// <summary>
	/// Data fields by name; a field not yet set reads "".
	/// </summary>
	public class DataFields
	{
		internal Hashtable items = new Hashtable();

		public DataField this[string name]
		{
			get
			{
				if (!items.Contains(name))
				{
					items[name] = "";
				}
				return new DataField(items, name);
			}
		}
	}

	public class DataField
	{
		Hashtable items;
		string name;

		internal DataField(Hashtable items, string name)
		{
			this.items = items;
			this.name = name;
		}

		public object Value
		{
			get { return items[name]; }
			set { items[name] = value; }
		}
	}

	/// <summary>
	/// XML fields by name; a field not yet set reads "".
	/// </summary>
	public class XmlFields
	{
		internal Hashtable items = new Hashtable();

		public XmlField this[string name]
		{
			get
			{
				if (!items.Contains(name))
				{
					items[name] = "";
				}
				return new XmlField(items, name);
			}
		}
	}

	public class XmlField
	{
		Hashtable items;
		string name;

		internal XmlField(Hashtable items, string name)
		{
			this.items = items;
			this.name = name;
		}

		public string Value
		{
			get { return (string)items[name]; }
			set { items[name] = value; }
		}
	}

	#endregion
}
