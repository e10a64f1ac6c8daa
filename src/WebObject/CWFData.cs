using System;
using System.Collections.Specialized;
using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Action = SourceCode.SharePointWorkflowServices2005.ConfigObject.Action;

namespace SourceCode.SharePointWorkflowServicesWebObject
{
	/// <summary>
	/// The state of a page and its panels: kept in the page's ViewState across postbacks and handed to
	/// another page in Context.Items["wpCWFData"] on Server.Transfer.
	/// </summary>
	[Serializable]
	public class CWFData
	{
		#region Fields

		/// <summary>
		/// Named values (null for a name never set).
		/// </summary>
		public NameValueCollection myState = new NameValueCollection();
		public string ucPage = "pnlWorkflowMain";
		public string ucBackPage = "";
		public Config WFConfig = new Config();
		public ProcessFlow PF;
		public Action currentAction;
		public int currentStage;
		public Escalation currentEscalation;

		#endregion
	}
}
