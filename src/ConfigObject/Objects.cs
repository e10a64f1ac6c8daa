using System;

namespace SourceCode.SharePointWorkflowServices2005.ConfigObject
{
	/// <summary>
	/// Approval or declined: the list an action belongs to.
	/// </summary>
	public enum ActionTypes
	{
		Approval,
		Declined,
		Approved = Approval
	}

	/// <summary>
	/// Approval or declined: the type stored on an action.
	/// </summary>
	public enum ActionType
	{
		Approval,
		Declined
	}

	/// <summary>
	/// A stage of the workflow and its users.
	/// </summary>
	[Serializable]
	public class Stage : ISortableObject
	{
		public string Title = "";
		public string Description = "";
		public int Number;
		public int RequiredApprovals = -1;
		public string Type = "serial";
		public DestObjectCollection DestinationObjects = new DestObjectCollection();
		public Escalation Escalation = new Escalation();

		public int getOrder() { return Number; }
		public void setOrder(int order) { Number = order; }
	}

	/// <summary>
	/// A user or group a stage (or a forwarded item) goes to.
	/// </summary>
	[Serializable]
	public class DestObject : ISortableObject
	{
		public string ID = Guid.NewGuid().ToString();
		public string Name = "";
		public string Type = "";
		public string ADName = "";
		public string CN = "";
		public string email = "";
		public string emailNotify = "No";
		public string Instruction = "";
		public string ForwardType = "";
		public bool Authorize;
		public int Order;

		public int getOrder() { return Order; }
		public void setOrder(int order) { Order = order; }
	}

	/// <summary>
	/// An action run when the workflow is approved or declined.
	/// </summary>
	[Serializable]
	public class Action : ISortableObject
	{
		public string Name = "";
		public string Description = "";
		public string Panel = "";
		public string IPCProcess = "";
		public string ActionBase = "";
		public bool AllowMultiple;
		public int Order;
		public string Status = "";
		public string SerializedXML = "";
		public string UserNote = "";
		public ActionType Type = ActionType.Approval;

		public int getOrder() { return Order; }
		public void setOrder(int order) { Order = order; }
	}

	/// <summary>
	/// The escalation rule of a workflow or a stage.
	/// </summary>
	[Serializable]
	public class Escalation
	{
		public bool Enabled;
		public int Days;
		public int Hours;
		public int Minutes;
		public bool Repeated;
		public int RepeatedTimes;
		public string EscalationName = "";
		public string EscalationMessage = "";
		public bool EmailSpecific;
		public string EmailAddressSpecific = "";
		public bool EmailCurrentUsers;
		public bool EmailOriginator;
	}

	/// <summary>
	/// A SharePoint document library: the workflow's source, or the destination of a copy/move action.
	/// </summary>
	[Serializable]
	public class DocumentLibrary
	{
		public string Type = "";
		public string SPSServer = "";
		public string SPSSite = "";
		public string SPSDocumentLibrary = "";
		public string SPSDocumentLibraryID = "";
		public string Option = "";
		public string SourceOrAll = "";
		public bool Overwrite;

		public DocumentLibrary()
		{
		}

		public DocumentLibrary(string type)
		{
			Type = type;
		}

		public static DocumentLibrary GetDocumentLibrary(string xml)
		{
			return (DocumentLibrary)Config.Deserialize(typeof(DocumentLibrary), xml);
		}

		public string getXML()
		{
			return Config.Serialize(this);
		}
	}

	/// <summary>
	/// A report from WorkflowReports.xml.
	/// </summary>
	[Serializable]
	public class Report
	{
		public string Name = "";
		public string Description = "";
		public string Panel = "";
		public string Type = "";
	}
}
