// Stand-in for the web service SourceCode.ProcessFlow2005.WebService.DBServices (SharePoint Workflow Services' database
// service), answered in-process from the K2 stand-in's store $SWS_DATA/k2.xml; the proxy keeps Url/Credentials, no HTTP.
using System;
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using SourceCode.K2ROM;

namespace SourceCode.ProcessFlow2005.WebService
{
	/// <summary>
	/// Site permissions, process flow objects with locks and folder reports.
	/// </summary>
	[WebServiceBinding(Name = "DBServicesSoap", Namespace = "http://tempuri.org/")]
	public class DBServices : SoapHttpClientProtocol
	{
		static readonly string[] PermissionNames = { "None", "Create", "Edit", "Delete", "Save", "Upload", "Start", "View", "ViewParticipate", "Admin" };

		#region Process flow objects

		public string GetProcessFlowObject(int mainProcessId)
		{
			lock (K2Store.Sync)
			{
				XmlElement flow = K2Store.Find(K2Store.Section(K2Store.Load(), "ProcessFlows"), "ID", mainProcessId.ToString());
				return flow == null ? "" : flow.InnerText;
			}
		}

		/// <summary>
		/// Returns a new lock id, or "" while another lock is held.
		/// </summary>
		public string LockProcessFlowObject(int mainProcessId)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				XmlElement flow = K2Store.FindOrAdd(K2Store.Section(doc, "ProcessFlows"), "ProcessFlow", "ID", mainProcessId.ToString());
				if (flow.GetAttribute("LockID").Length > 0)
				{
					return "";
				}
				string lockId = Guid.NewGuid().ToString();
				flow.SetAttribute("LockID", lockId);
				K2Store.Save(doc);
				return lockId;
			}
		}

		public void UpdateProcessFlowObject1(string lockId, string xml, bool unlock)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				XmlElement flow = lockId.Length == 0 ? null : K2Store.Find(K2Store.Section(doc, "ProcessFlows"), "LockID", lockId);
				if (flow == null)
				{
					// This stub throws a plain Exception in-process, unlike a
					// SoapHttpClientProtocol proxy, where a fault raised by the service reaches
					// the caller as a SoapException. Callers that catch only SoapException
					// therefore won't see this error here.
					throw new Exception("Process flow object not locked with '" + lockId + "'");
				}
				flow.InnerText = xml;
				if (unlock)
				{
					flow.SetAttribute("LockID", "");
				}
				K2Store.Save(doc);
			}
		}

		public void UnlockProcessFlowObject(string lockId)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				XmlElement flow = K2Store.Find(K2Store.Section(doc, "ProcessFlows"), "LockID", lockId);
				if (flow != null)
				{
					flow.SetAttribute("LockID", "");
					K2Store.Save(doc);
				}
			}
		}

		#endregion

		#region Workflow data and reports

		/// <summary>
		/// Stores a workflow data record (&lt;Data&gt;: FolderID, SubFolder, WorkflowTitle, Stages, WorkflowType, Escalation, Status).
		/// </summary>
		public void AddWorkflowDataToDB(string workflowDataXml)
		{
			XmlDocument data = new XmlDocument();
			data.LoadXml(workflowDataXml);
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				K2Store.Section(doc, "WorkflowData").AppendChild(doc.ImportNode(data.DocumentElement, true));
				K2Store.Save(doc);
			}
		}

		/// <summary>
		/// Per workflow on the folder: &lt;Process ProcessName Instances Duration/&gt; (average seconds).
		/// </summary>
		public string GetProcessOverviewXml(string folderId, string subFolder)
		{
			ArrayList names = new ArrayList();
			Hashtable counts = new Hashtable();
			Hashtable durations = new Hashtable();
			foreach (XmlElement instance in MainInstances(folderId, subFolder))
			{
				string name = WorkflowName(instance);
				if (!names.Contains(name))
				{
					names.Add(name);
					counts[name] = 0;
					durations[name] = 0;
				}
				counts[name] = (int)counts[name] + 1;
				durations[name] = (int)durations[name] + Duration(instance);
			}
			XmlDocument result = new XmlDocument();
			result.LoadXml("<Processes/>");
			foreach (string name in names)
			{
				XmlElement process = result.CreateElement("Process");
				process.SetAttribute("ProcessName", name);
				process.SetAttribute("Instances", counts[name].ToString());
				process.SetAttribute("Duration", ((int)durations[name] / (int)counts[name]).ToString());
				result.DocumentElement.AppendChild(process);
			}
			return result.OuterXml;
		}

		/// <summary>
		/// Each workflow instance on the folder: &lt;ProcessInstance ProcessName PID Folio StartDate FinishDate Originator Status Duration/&gt;.
		/// </summary>
		public string GetProcessInstancesXml(string folderId, string subFolder)
		{
			XmlDocument result = new XmlDocument();
			result.LoadXml("<ProcessInstances/>");
			foreach (XmlElement instance in MainInstances(folderId, subFolder))
			{
				string finish = instance.GetAttribute("FinishDate");
				XmlElement e = result.CreateElement("ProcessInstance");
				e.SetAttribute("ProcessName", WorkflowName(instance));
				e.SetAttribute("PID", instance.GetAttribute("ID"));
				e.SetAttribute("Folio", instance.GetAttribute("Folio"));
				e.SetAttribute("StartDate", instance.GetAttribute("StartDate"));
				e.SetAttribute("FinishDate", finish.Length > 0 ? finish : instance.GetAttribute("StartDate"));
				e.SetAttribute("Originator", instance.GetAttribute("Originator"));
				e.SetAttribute("Status", instance.GetAttribute("Status"));
				e.SetAttribute("Duration", Duration(instance).ToString());
				result.DocumentElement.AppendChild(e);
			}
			return result.OuterXml;
		}

		/// <summary>
		/// The configured workflows' main instances whose configuration's source library is that list and folder.
		/// </summary>
		static ArrayList MainInstances(string folderId, string subFolder)
		{
			ArrayList instances = new ArrayList();
			lock (K2Store.Sync)
			{
				foreach (XmlElement instance in K2Store.Section(K2Store.Load(), "ProcessInstances").ChildNodes)
				{
					string config = K2Store.Field(instance, "XmlField", "Configuration");
					string main = K2Store.Field(instance, "DataField", "MainProcessId");
					if (instance.GetAttribute("Name") != K2Store.WizardProcess && config.Length > 0 && (main.Length == 0 || main == instance.GetAttribute("ID"))
						&& string.Compare(K2Store.ConfigValue(config, "SourceDocumentLibrary", "SPSDocumentLibraryID"), folderId, true) == 0
						&& string.Compare(K2Store.ConfigValue(config, "SourceDocumentLibrary", "SPSDocumentLibrary"), subFolder, true) == 0)
					{
						instances.Add(instance);
					}
				}
			}
			return instances;
		}

		/// <summary>
		/// The configured workflow's title: MainWorkflowName, else the title in its Configuration.
		/// </summary>
		static string WorkflowName(XmlElement instance)
		{
			string name = K2Store.Field(instance, "DataField", "MainWorkflowName");
			return name.Length > 0 ? name : K2Store.ConfigValue(K2Store.Field(instance, "XmlField", "Configuration"), "Settings", "Title");
		}

		/// <summary>
		/// Seconds from start to finish (or now while active).
		/// </summary>
		static int Duration(XmlElement instance)
		{
			string finish = instance.GetAttribute("FinishDate");
			DateTime end = finish.Length > 0 ? K2Store.ParseDate(finish) : DateTime.Now;
			return (int)end.Subtract(K2Store.ParseDate(instance.GetAttribute("StartDate"))).TotalSeconds;
		}

		#endregion

		#region Site permissions

		/// <summary>
		/// Gives a site seen for the first time its default permissions: Administrator all, Contributor Start and
		/// View (6,7,8), Reader View (7).
		/// </summary>
		public void CreateDefaultPermissionsForSite(string siteGuid)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				if (K2Store.Find(K2Store.Section(doc, "SitePermissions"), "ID", siteGuid) == null)
				{
					UpdateRolesPermissions(doc, siteGuid, "Administrator", "1,2,3,4,5,6,7,8,9");
					UpdateRolesPermissions(doc, siteGuid, "Contributor", "6,7,8");
					UpdateRolesPermissions(doc, siteGuid, "Reader", "7");
					K2Store.Save(doc);
				}
			}
		}

		/// <summary>
		/// &lt;SiteGroups&gt;&lt;SiteGroup Name&gt;&lt;Permission ID Name/&gt;…&lt;/SiteGroup&gt;…&lt;/SiteGroups&gt;
		/// </summary>
		public string GetRolesAndPermissions(string siteGuid)
		{
			return Permissions(siteGuid, null);
		}

		/// <summary>
		/// As GetRolesAndPermissions, for one site group (empty when it has none).
		/// </summary>
		public string GetRolePermissions(string siteGuid, string siteGroup)
		{
			return Permissions(siteGuid, siteGroup);
		}

		/// <summary>
		/// Sets the permissions ("1,2,…,") of each of the site groups ("group1,group2").
		/// </summary>
		public void UpdateRolesPermissions(string siteGuid, string roles, string permissions)
		{
			lock (K2Store.Sync)
			{
				XmlDocument doc = K2Store.Load();
				foreach (string role in roles.Split(','))
				{
					UpdateRolesPermissions(doc, siteGuid, role, permissions.TrimEnd(','));
				}
				K2Store.Save(doc);
			}
		}

		static void UpdateRolesPermissions(XmlDocument doc, string siteGuid, string role, string permissions)
		{
			XmlElement site = K2Store.FindOrAdd(K2Store.Section(doc, "SitePermissions"), "Site", "ID", siteGuid);
			K2Store.FindOrAdd(site, "SiteGroup", "Name", role).SetAttribute("Permissions", permissions);
		}

		static string Permissions(string siteGuid, string siteGroup)
		{
			XmlDocument result = new XmlDocument();
			result.LoadXml("<SiteGroups/>");
			XmlElement site;
			lock (K2Store.Sync)
			{
				site = K2Store.Find(K2Store.Section(K2Store.Load(), "SitePermissions"), "ID", siteGuid);
			}
			foreach (XmlElement group in site == null ? new XmlDocument().ChildNodes : site.ChildNodes)
			{
				if (siteGroup == null || string.Compare(group.GetAttribute("Name"), siteGroup, true) == 0)
				{
					result.DocumentElement.AppendChild(GroupElement(result, group.GetAttribute("Name"), group.GetAttribute("Permissions")));
				}
			}
			if (siteGroup != null && result.DocumentElement.ChildNodes.Count == 0)
			{
				result.DocumentElement.AppendChild(GroupElement(result, siteGroup, ""));
			}
			return result.OuterXml;
		}

		static XmlElement GroupElement(XmlDocument result, string name, string permissions)
		{
			XmlElement group = result.CreateElement("SiteGroup");
			group.SetAttribute("Name", name);
			foreach (string id in permissions.Split(','))
			{
				if (id.Length > 0)
				{
					XmlElement permission = result.CreateElement("Permission");
					permission.SetAttribute("ID", id);
					permission.SetAttribute("Name", PermissionNames[int.Parse(id)]);
					group.AppendChild(permission);
				}
			}
			return group;
		}

		#endregion
	}
}
