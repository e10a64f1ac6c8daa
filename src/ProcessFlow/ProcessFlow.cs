using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Xml;
using SourceCode.ProcessFlow2005.Runtime.Collections.MemberArrayList;
using SourceCode.ProcessFlow2005.Runtime.Collections.StepArrayList;

namespace SourceCode.ProcessFlow2005.Runtime
{
	/// <summary>
	/// The run-time process flow of a workflow instance: its steps (stages), their targets and members
	/// with statuses, actions and comments; its XML form and its HTML views.
	/// </summary>
	[Serializable]
	public class ProcessFlow
	{
		#region Fields

		private static bool runtime;
		private string wfTitle = "";
		private string docLibName = "";
		private StepArrayList steps = new StepArrayList();
		private Step currentStep;
		private ArrayList actions = new ArrayList();

		#endregion

		#region Construction

		internal ProcessFlow()
		{
		}

		/// <summary>
		/// Reads a flow from its XML (e.g. Config.ProcessUserViewXML); with runtime true the flow is
		/// started: its first step and targets become current.
		/// </summary>
		public ProcessFlow(string xml, bool runtime)
		{
			Load(xml);
			if (runtime)
			{
				RecalculateCompleted();
			}
		}

		/// <summary>
		/// Reads a stored flow from its XML as it is.
		/// </summary>
		public static ProcessFlow CreateObject(string xml)
		{
			ProcessFlow flow = new ProcessFlow();
			flow.Load(xml);
			return flow;
		}

		#endregion

		#region Properties

		/// <summary>
		/// True: the HTML view shows statuses and comments (a running instance); false: the design-time flow.
		/// </summary>
		public static bool Runtime { get { return runtime; } set { runtime = value; } }
		public string WFTitle { get { return wfTitle; } set { wfTitle = value; } }
		public string DocLibName { get { return docLibName; } set { docLibName = value; } }
		public Step CurrentStep { get { return currentStep; } set { currentStep = value; } }
		public StepArrayList Steps { get { return steps; } }

		internal static string Now()
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		internal void AddAction(string type, string name, string note)
		{
			actions.Add(new string[] { type, name, note });
		}

		#endregion

		#region Run time

		/// <summary>
		/// Brings the statuses up to date: acted members, targets and steps pass, and the first step
		/// not passed (unless an earlier one was declined) becomes the current step.
		/// </summary>
		public void RecalculateCompleted()
		{
			currentStep = null;
			foreach (Step step in steps)
			{
				if (step.status == Statuses.Open)
				{
					step.status = Statuses.Current;
					step.hidden["Status"] = "Active";
					step.Stamp("StartDate");
				}
				if (step.status == Statuses.Current)
				{
					step.Recalculate();
				}
				if (step.status != Statuses.Passed)
				{
					currentStep = step;
					break;
				}
				if (step.action == Actions.Declined)
				{
					break;
				}
			}
		}

		public Target FindTarget(string guid)
		{
			foreach (Step step in steps)
			{
				foreach (Target target in step.targets)
				{
					Target found = target.FindTarget(guid);
					if (found != null) return found;
				}
			}
			return null;
		}

		public Member FindMember(string guid)
		{
			foreach (Member member in AllMembers())
			{
				if (member.guid == guid) return member;
			}
			return null;
		}

		/// <summary>
		/// Every member of every step, forwarded ones too.
		/// </summary>
		private MemberArrayList AllMembers()
		{
			MemberArrayList all = new MemberArrayList();
			foreach (Step step in steps)
			{
				foreach (Target target in step.targets)
				{
					target.CollectMembers(all);
				}
			}
			return all;
		}

		#endregion

		#region XML

		/// <summary>
		/// The flow as XML: &lt;ProcessFlow&gt; &lt;Step&gt; &lt;Target&gt; &lt;Member&gt; (forwarded &lt;Target&gt;s inside the member),
		/// &lt;Property Name&gt; children for hidden properties, &lt;Action Type Name Note&gt; for the configured actions.
		/// </summary>
		public string GetSerializedXML()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("ProcessFlow");
			doc.AppendChild(root);
			root.SetAttribute("WFTitle", wfTitle);
			root.SetAttribute("DocLibName", docLibName);
			foreach (Step step in steps)
			{
				root.AppendChild(step.Write(doc));
			}
			foreach (string[] action in actions)
			{
				XmlElement e = doc.CreateElement("Action");
				e.SetAttribute("Type", action[0]);
				e.SetAttribute("Name", action[1]);
				e.SetAttribute("Note", action[2]);
				root.AppendChild(e);
			}
			return doc.OuterXml;
		}

		private void Load(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			XmlElement root = doc.DocumentElement;
			wfTitle = root.GetAttribute("WFTitle");
			docLibName = root.GetAttribute("DocLibName");
			foreach (XmlElement e in root.SelectNodes("Step"))
			{
				Step step = Step.Read(e);
				steps.Add(step);
				if (currentStep == null && step.status == Statuses.Current)
				{
					currentStep = step;
				}
			}
			foreach (XmlElement e in root.SelectNodes("Action"))
			{
				AddAction(e.GetAttribute("Type"), e.GetAttribute("Name"), e.GetAttribute("Note"));
			}
		}

		#endregion

		#region HTML

		/// <summary>
		/// The flow as an HTML table: each step, its users and groups, and (at run time) their
		/// statuses, actions and comments, including forwarded and redirected items; then the actions.
		/// </summary>
		public string RenderProcessViewHTML()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<table class=\"PF2005-View\" cellpadding=\"3\" cellspacing=\"0\" width=\"100%\">");
			sb.Append("<tr><td class=\"ms-vh2\" colspan=\"3\">" + Encode(wfTitle));
			if (docLibName.Length > 0) sb.Append(" (" + Encode(docLibName) + ")");
			sb.Append("</td></tr>");
			foreach (Step step in steps)
			{
				AppendRow(sb, 0, "<b>" + (step.number + 1) + ". " + Encode(step.name) + "</b>", step, "");
				foreach (Target target in step.targets)
				{
					AppendTarget(sb, target, 1);
				}
			}
			foreach (string[] action in actions)
			{
				AppendRow(sb, 0, Encode(action[0]) + ": " + Encode(action[1]), null, action[2]);
			}
			sb.Append("</table>");
			return sb.ToString();
		}

		private void AppendTarget(StringBuilder sb, Target target, int depth)
		{
			if (target.type == Types.Group && (target.members.Count != 1 || ((Member)target.members[0]).name != target.name))
			{
				AppendRow(sb, depth, Encode(target.name), target, "");
				depth++;
			}
			foreach (Member member in target.members)
			{
				AppendRow(sb, depth, Encode(member.name), member, member.comments);
				foreach (Target forwarded in member.forwarded)
				{
					AppendTarget(sb, forwarded, depth + 1);
				}
			}
		}

		private void AppendRow(StringBuilder sb, int depth, string html, FlowItem item, string comments)
		{
			sb.Append("<tr><td class=\"ms-vb\" style=\"padding-left:" + (depth * 20 + 4) + "px\">" + html + "</td><td class=\"ms-vb\">");
			if (runtime && item != null)
			{
				sb.Append(item.status.ToString());
				if (item.action != Actions.None) sb.Append(" (" + item.action + ")");
			}
			sb.Append("</td><td class=\"ms-vb\">" + Encode(comments) + "</td></tr>");
		}

		private static string Encode(string text)
		{
			return HttpUtility.HtmlEncode(text);
		}

		/// <summary>
		/// A table of the members that have the settings' property (e.g. Comments): one column per heading
		/// (member property or hidden property) and the property last, sorted as set. Empty when no member has it.
		/// </summary>
		public string RenderProcessViewPropertyHTMLDocument(PropertyGridSettings settings)
		{
			ArrayList rows = new ArrayList();
			foreach (Member member in AllMembers())
			{
				string value = member.GetProperty(settings.propertyName);
				if (value == null || value.Length == 0) continue;
				PropertyRow row = new PropertyRow(settings.properties.Count + 1);
				for (int i = 0; i < settings.properties.Count; i++)
				{
					row.Values[i] = member.GetProperty((string)settings.properties[i]);
				}
				row.Values[settings.properties.Count] = value;
				rows.Add(row);
			}
			if (rows.Count == 0) return "";
			if (settings.sortColumn >= 0 && settings.sortColumn < settings.properties.Count + 1)
			{
				rows.Sort(new PropertyRow.Comparer(settings.sortColumn, settings.sortBy));
			}
			StringBuilder sb = new StringBuilder();
			sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"Styles.css\"/>");
			sb.Append("<table class=\"PF2005-Properties\" summary=\"" + Encode(settings.name) + "\" cellpadding=\"3\" cellspacing=\"0\" width=\"100%\"><tr>");
			foreach (string heading in settings.headings)
			{
				sb.Append("<td class=\"PF2005-Properties.Heading-Cell\">" + Encode(heading) + "</td>");
			}
			sb.Append("<td class=\"PF2005-Properties.Heading-Cell\">" + Encode(settings.title) + "</td></tr>");
			foreach (PropertyRow row in rows)
			{
				sb.Append("<tr>");
				foreach (string value in row.Values)
				{
					sb.Append("<td class=\"ms-vb\">" + Encode(value) + "</td>");
				}
				sb.Append("</tr>");
			}
			sb.Append("</table>");
			return sb.ToString();
		}

		#endregion
	}

	/// <summary>
	/// Columns, property and sort order of RenderProcessViewPropertyHTMLDocument.
	/// </summary>
	[Serializable]
	public class PropertyGridSettings
	{
		internal string name;
		internal string title;
		internal string propertyName;
		internal ArrayList headings = new ArrayList();
		internal ArrayList properties = new ArrayList();
		internal int sortColumn = -1;
		internal PropertyRow.SortByType sortBy = PropertyRow.SortByType.ASC;

		public PropertyGridSettings(string name, string title, string propertyName)
		{
			this.name = name;
			this.title = title;
			this.propertyName = propertyName;
		}

		public void AddHeading(string heading, string propertyName)
		{
			headings.Add(heading);
			properties.Add(propertyName);
		}

		public void SetSortDetails(int column, PropertyRow.SortByType sortBy)
		{
			sortColumn = column;
			this.sortBy = sortBy;
		}
	}

	/// <summary>
	/// A row of the property table.
	/// </summary>
	[Serializable]
	public class PropertyRow
	{
		public enum SortByType { ASC, DESC }

		internal string[] Values;

		internal PropertyRow(int columns)
		{
			Values = new string[columns];
		}

		internal class Comparer : IComparer
		{
			private int column;
			private SortByType sortBy;

			internal Comparer(int column, SortByType sortBy)
			{
				this.column = column;
				this.sortBy = sortBy;
			}

			public int Compare(object x, object y)
			{
				int result = String.CompareOrdinal(((PropertyRow)x).Values[column], ((PropertyRow)y).Values[column]);
				return sortBy == SortByType.DESC ? -result : result;
			}
		}
	}
}

namespace SourceCode.ProcessFlow2005.Runtime.Collections.StepArrayList
{
	/// <summary>
	/// The steps of a process flow.
	/// </summary>
	[Serializable]
	public class StepArrayList : System.Collections.ArrayList
	{
		public new Step this[int index]
		{
			get { return (Step)base[index]; }
			set { base[index] = value; }
		}
	}
}

namespace SourceCode.ProcessFlow2005.Runtime.Collections.MemberArrayList
{
	/// <summary>
	/// A list of members.
	/// </summary>
	[Serializable]
	public class MemberArrayList : System.Collections.ArrayList
	{
	}
}
