// Stand-in for the K2 reporting web service SharePointWorkflowServices.FilterService (web reference proxy), answered
// in-process from the K2 stand-in's store $SWS_DATA/k2.xml (which keeps completed instances); no HTTP.
using System;
using System.Collections;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using SourceCode.K2ROM;

namespace SharePointWorkflowServices.FilterService
{
	/// <summary>
	/// Reports on process instances (ReportID 1, "ProcessInstance") and their data fields (ReportID 2, "ProcessData").
	/// </summary>
	[WebServiceBinding(Name = "FilterServiceSoap", Namespace = "http://tempuri.org/")]
	public class FilterService : SoapHttpClientProtocol
	{
		#region Templates

		/// <summary>
		/// Creates the user's report template if the user has none.
		/// </summary>
		public void NewUserTemplate(string userName)
		{
			Template(userName);
		}

		/// <summary>
		/// Table 0, one row: ReportID, TemplID (the user's template).
		/// </summary>
		public DataSet GetID(string reportType, string filter, string userName)
		{
			DataSet ds = new DataSet();
			AddReportTable(ds, reportType == "ProcessData" ? 2 : 1, Template(userName));
			return ds;
		}

		static int Template(string userName)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				XmlElement template = K2Store.FindOrAdd(K2Store.Section(doc, "Templates"), "Template", "User", userName);
				if (!template.HasAttribute("ID"))
				{
					template.SetAttribute("ID", K2Store.NextId(doc, "NextTemplID").ToString());
					K2Store.Save(doc);
				}
				return int.Parse(template.GetAttribute("ID"));
			}
		}

		static void AddReportTable(DataSet ds, int reportId, int templateId)
		{
			DataTable table = ds.Tables.Add("Report");
			table.Columns.Add("ReportID", typeof(int));
			table.Columns.Add("TemplID", typeof(int));
			table.Rows.Add(new object[] { reportId, templateId });
		}

		#endregion

		#region Reports

		/// <summary>
		/// Table 0 as GetID; table 1 the report's rows for the filter ("Key:Value|…", keys ProcessInstanceID or ProcInstID):
		/// report 1 ProcessInstanceID, ProcessID, ProcessName, Folio, Process_Folio, Originator, Status, Start_Date,
		/// Finish_Date (1/1/1900 while active); report 2 ProcInstID, ProcessID, Data_Name, Data_Value.
		/// </summary>
		public DataSet GetData(int reportId, int templateId, string filter, string userName)
		{
			Hashtable keys = new Hashtable();
			foreach (string part in filter.Split('|'))
			{
				keys[part.Substring(0, part.IndexOf(':'))] = part.Substring(part.IndexOf(':') + 1);
			}
			DataSet ds = new DataSet();
			AddReportTable(ds, reportId, templateId);
			DataTable table = ds.Tables.Add("Data");
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				if (reportId == 2)
				{
					table.Columns.Add("ProcInstID", typeof(int));
					table.Columns.Add("ProcessID", typeof(int));
					table.Columns.Add("Data_Name");
					table.Columns.Add("Data_Value");
					XmlElement instance = K2Store.Instance(doc, int.Parse((string)keys["ProcInstID"]));
					foreach (XmlElement field in instance.GetElementsByTagName("DataField"))
					{
						table.Rows.Add(new object[] { int.Parse(instance.GetAttribute("ID")), ProcessID(doc, instance), field.GetAttribute("Name"), field.InnerText });
					}
				}
				else
				{
					table.Columns.Add("ProcessInstanceID", typeof(int));
					table.Columns.Add("ProcessID", typeof(int));
					table.Columns.Add("ProcessName");
					table.Columns.Add("Folio");
					table.Columns.Add("Process_Folio");
					table.Columns.Add("Originator");
					table.Columns.Add("Status");
					table.Columns.Add("Start_Date", typeof(DateTime));
					table.Columns.Add("Finish_Date", typeof(DateTime));
					foreach (XmlElement instance in K2Store.Section(doc, "ProcessInstances").ChildNodes)
					{
						if (!keys.Contains("ProcessInstanceID") || (string)keys["ProcessInstanceID"] == instance.GetAttribute("ID"))
						{
							string finish = instance.GetAttribute("FinishDate");
							table.Rows.Add(new object[] { int.Parse(instance.GetAttribute("ID")), ProcessID(doc, instance), instance.GetAttribute("Name"),
								instance.GetAttribute("Folio"), instance.GetAttribute("Folio"), instance.GetAttribute("Originator"), instance.GetAttribute("Status"),
								K2Store.ParseDate(instance.GetAttribute("StartDate")), finish.Length > 0 ? K2Store.ParseDate(finish) : new DateTime(1900, 1, 1) });
						}
					}
				}
			}
			return ds;
		}

		/// <summary>
		/// Table 0, one row: Name, Value of the instance's XML field.
		/// </summary>
		public DataSet GetProcxmlData(int procId, int procInstId, string fieldName)
		{
			DataSet ds = new DataSet();
			DataTable table = ds.Tables.Add("ProcXml");
			table.Columns.Add("Name");
			table.Columns.Add("Value");
			lock (K2Store.Sync)
			{
				table.Rows.Add(new object[] { fieldName, K2Store.Field(K2Store.Instance(K2Store.Load(), procInstId), "XmlField", fieldName) });
			}
			return ds;
		}

		/// <summary>
		/// Table 0: ProcessID, ProcessSetID, ProcessName (full name) of each deployed process and each process with instances.
		/// </summary>
		public DataSet UserProcessList(string userName)
		{
			DataSet ds = new DataSet();
			DataTable table = ds.Tables.Add("Processes");
			table.Columns.Add("ProcessID", typeof(int));
			table.Columns.Add("ProcessSetID", typeof(int));
			table.Columns.Add("ProcessName");
			lock (K2Store.Sync)
			{
				ArrayList names = ProcessNames(K2Store.Load());
				for (int i = 0; i < names.Count; i++)
				{
					table.Rows.Add(new object[] { i + 1, i + 1, names[i] });
				}
			}
			return ds;
		}

		/// <summary>
		/// The deployed processes of the store, then the names of other instances; a process's ID is its position + 1.
		/// </summary>
		static ArrayList ProcessNames(XmlDocument doc)
		{
			ArrayList names = new ArrayList();
			foreach (XmlElement process in K2Store.Section(doc, "Processes").ChildNodes)
			{
				names.Add(process.GetAttribute("Name"));
			}
			foreach (XmlElement instance in K2Store.Section(doc, "ProcessInstances").ChildNodes)
			{
				if (!names.Contains(instance.GetAttribute("Name")))
				{
					names.Add(instance.GetAttribute("Name"));
				}
			}
			return names;
		}

		static int ProcessID(XmlDocument doc, XmlElement instance)
		{
			return ProcessNames(doc).IndexOf(instance.GetAttribute("Name")) + 1;
		}

		#endregion
	}
}
