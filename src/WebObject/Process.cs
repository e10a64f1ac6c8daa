using System;
using System.Collections;
using SourceCode.SharePoint.HelperClasses;

namespace SourceCode.SharePointWorkflowServicesWebObject
{
	/// <summary>
	/// A workflow process attached to a folder ("K2.net Integration" list) or an instance of it in a report.
	/// </summary>
	[Serializable]
	public class Process
	{
		public string Name = "";
		public string K2ServerName = "";
		public bool ShowStart;
		public bool ShowInProcess;
		public string Action = "";
		public FileCollection AttachedFiles;
		public string Comments = "";
		public string HistoryXml = "";
		public string Instructions = "";
		public string ProcessDetailXml = "";
		public string SerialNr = "";
		public string SmartMenusDetailXml = "";
		public string Status = "";
	}

	/// <summary>
	/// A list of processes (XML-serialisable: WorkflowReport keeps it in its ViewState as XML).
	/// </summary>
	[Serializable]
	public class ProcessCollection : CollectionBase
	{
		public Process this[int index]
		{
			get { return (Process)List[index]; }
		}

		public int Add(Process process)
		{
			return List.Add(process);
		}
	}
}
