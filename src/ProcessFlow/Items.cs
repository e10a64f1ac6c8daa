using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using SourceCode.ProcessFlow2005.Runtime.Collections.MemberArrayList;

namespace SourceCode.ProcessFlow2005.Runtime
{
	/// <summary>
	/// Status of a step, target or member.
	/// </summary>
	public enum Statuses { Open, Pending, Current, Passed, Expired, Success, Halted, Redirected, Waiting, Disable }

	/// <summary>
	/// What a user did with the item.
	/// </summary>
	public enum Actions { None, Approved, Declined }

	/// <summary>
	/// Kind of target.
	/// </summary>
	public enum Types { User, Group }

	/// <summary>
	/// What steps, targets and members share: name, status, action and hidden properties,
	/// and their XML form (attributes plus &lt;Property Name="..."&gt; children).
	/// </summary>
	[Serializable]
	public abstract class FlowItem
	{
		internal string guid = System.Guid.NewGuid().ToString();
		internal string name = "";
		internal string description = "";
		internal Statuses status = Statuses.Open;
		internal Actions action = Actions.None;
		internal NameValueCollection hidden = new NameValueCollection();

		public string Name { get { return name; } set { name = value; } }
		public string Description { get { return description; } set { description = value; } }
		public Statuses Status { get { return status; } set { status = value; } }
		public Actions Action { get { return action; } set { action = value; } }
		public NameValueCollection HiddenProperties { get { return hidden; } }

		internal virtual string GetProperty(string property)
		{
			switch (property)
			{
				case "Name": return name;
				case "Description": return description;
				case "Status": return status.ToString();
				case "Action": return action.ToString();
			}
			return hidden[property];
		}

		internal void Stamp(string key)
		{
			if (hidden[key] == null)
			{
				hidden[key] = ProcessFlow.Now();
			}
		}

		internal XmlElement WriteItem(XmlDocument doc, string tag)
		{
			XmlElement e = doc.CreateElement(tag);
			e.SetAttribute("Guid", guid);
			e.SetAttribute("Name", name);
			e.SetAttribute("Description", description);
			e.SetAttribute("Status", status.ToString());
			e.SetAttribute("Action", action.ToString());
			foreach (string key in hidden.AllKeys)
			{
				if (hidden[key] != null)
				{
					XmlElement p = doc.CreateElement("Property");
					p.SetAttribute("Name", key);
					p.InnerText = hidden[key];
					e.AppendChild(p);
				}
			}
			return e;
		}

		internal void ReadItem(XmlElement e)
		{
			if (e.HasAttribute("Guid")) guid = e.GetAttribute("Guid");
			name = e.GetAttribute("Name");
			description = e.GetAttribute("Description");
			if (e.HasAttribute("Status")) status = (Statuses)Enum.Parse(typeof(Statuses), e.GetAttribute("Status"));
			if (e.HasAttribute("Action")) action = (Actions)Enum.Parse(typeof(Actions), e.GetAttribute("Action"));
			foreach (XmlElement p in e.SelectNodes("Property"))
			{
				hidden[p.GetAttribute("Name")] = p.InnerText;
			}
		}
	}

	/// <summary>
	/// A stage of the running workflow with its targets.
	/// </summary>
	[Serializable]
	public class Step : FlowItem
	{
		internal ulong number;
		internal ArrayList targets = new ArrayList();

		internal Step(ulong number, string name)
		{
			this.number = number;
			this.name = name;
		}

		public ulong Number { get { return number; } }
		public ArrayList Targets { get { return targets; } }

		/// <summary>
		/// Adds to the list every member of this step (forwarded ones too) with the given status.
		/// </summary>
		public void FindMembers(Statuses status, ref MemberArrayList members)
		{
			MemberArrayList all = new MemberArrayList();
			foreach (Target target in targets)
			{
				target.CollectMembers(all);
			}
			foreach (Member member in all)
			{
				if (member.status == status)
				{
					members.Add(member);
				}
			}
		}

		/// <summary>
		/// Passes the step when a target declined or enough targets approved; otherwise
		/// makes its targets current (serial: one at a time, the later ones pending).
		/// </summary>
		internal void Recalculate()
		{
			int approved = 0;
			int open = 0;
			bool declined = false;
			foreach (Target target in targets)
			{
				target.Recalculate();
				if (target.status == Statuses.Passed)
				{
					if (target.action == Actions.Declined) declined = true;
					else approved++;
				}
				else if (target.status != Statuses.Disable)
				{
					open++;
				}
			}
			int required = Convert.ToInt32(hidden["RequiredApprovals"]);
			if (required <= 0 || required > approved + open)
			{
				required = approved + open;
			}
			if (declined || approved >= required)
			{
				status = Statuses.Passed;
				action = declined ? Actions.Declined : Actions.Approved;
				hidden["Status"] = action.ToString();
				Stamp("FinishDate");
				foreach (Target target in targets)
				{
					if (target.status != Statuses.Passed) target.Disable();
				}
				return;
			}
			bool first = true;
			foreach (Target target in targets)
			{
				if (target.status == Statuses.Passed || target.status == Statuses.Disable) continue;
				if (first || hidden["Type"] != "serial")
				{
					target.Activate();
				}
				else if (target.status == Statuses.Open)
				{
					target.status = Statuses.Pending;
				}
				first = false;
			}
		}

		internal XmlElement Write(XmlDocument doc)
		{
			XmlElement e = WriteItem(doc, "Step");
			e.SetAttribute("Number", number.ToString());
			foreach (Target target in targets)
			{
				e.AppendChild(target.Write(doc));
			}
			return e;
		}

		internal static Step Read(XmlElement e)
		{
			Step step = new Step(ulong.Parse(e.GetAttribute("Number")), "");
			step.ReadItem(e);
			foreach (XmlElement t in e.SelectNodes("Target"))
			{
				step.targets.Add(Target.Read(t));
			}
			return step;
		}
	}

	/// <summary>
	/// A user or group a step (or a forwarded item) goes to, with its members.
	/// </summary>
	[Serializable]
	public class Target : FlowItem
	{
		internal Types type;
		internal MemberArrayList members = new MemberArrayList();

		public Target(string name, string description, Types type, Actions action, Statuses status, string comments, bool flag)
		{
			this.name = name;
			this.description = description;
			this.type = type;
			this.action = action;
			this.status = status;
			if (comments.Length > 0)
			{
				hidden["Comments"] = comments;
			}
		}

		public string Guid { get { return guid; } }
		public Types Type { get { return type; } }
		public MemberArrayList Members { get { return members; } }

		public void AddMember(Member member)
		{
			member.parent = this;
			members.Add(member);
		}

		/// <summary>
		/// Finds a member of this target, or of a target forwarded from one of its members.
		/// </summary>
		public Member FindMember(string guid)
		{
			MemberArrayList all = new MemberArrayList();
			CollectMembers(all);
			foreach (Member member in all)
			{
				if (member.guid == guid) return member;
			}
			return null;
		}

		internal void CollectMembers(MemberArrayList list)
		{
			foreach (Member member in members)
			{
				list.Add(member);
				foreach (Target forwarded in member.forwarded)
				{
					forwarded.CollectMembers(list);
				}
			}
		}

		internal Target FindTarget(string guid)
		{
			if (this.guid == guid) return this;
			foreach (Member member in members)
			{
				foreach (Target forwarded in member.forwarded)
				{
					Target found = forwarded.FindTarget(guid);
					if (found != null) return found;
				}
			}
			return null;
		}

		/// <summary>
		/// A target has passed when one of its members has (for a group, the member who took the item).
		/// </summary>
		internal void Recalculate()
		{
			foreach (Member member in members)
			{
				member.Recalculate();
			}
			if (status == Statuses.Success)
			{
				status = Statuses.Passed;
			}
			foreach (Member member in members)
			{
				if (status != Statuses.Passed && member.status == Statuses.Passed)
				{
					status = Statuses.Passed;
					action = member.action;
				}
				if (status == Statuses.Halted && member.status == Statuses.Current)
				{
					status = Statuses.Current;
				}
			}
			if (status == Statuses.Passed) Stamp("FinishDate");
		}

		internal void Activate()
		{
			if (status == Statuses.Open || status == Statuses.Pending || status == Statuses.Waiting)
			{
				status = Statuses.Current;
			}
			Stamp("StartDate");
			foreach (Member member in members)
			{
				if (member.status == Statuses.Open || member.status == Statuses.Pending || member.status == Statuses.Waiting)
				{
					member.status = Statuses.Current;
				}
				if (member.status != Statuses.Disable) member.Stamp("StartDate");
			}
		}

		internal void Disable()
		{
			status = Statuses.Disable;
			foreach (Member member in members)
			{
				if (member.status != Statuses.Passed) member.status = Statuses.Disable;
			}
		}

		internal XmlElement Write(XmlDocument doc)
		{
			XmlElement e = WriteItem(doc, "Target");
			e.SetAttribute("Type", type.ToString());
			foreach (Member member in members)
			{
				e.AppendChild(member.Write(doc));
			}
			return e;
		}

		internal static Target Read(XmlElement e)
		{
			Target target = new Target("", "", (Types)Enum.Parse(typeof(Types), e.GetAttribute("Type")), Actions.None, Statuses.Open, "", false);
			target.ReadItem(e);
			foreach (XmlElement m in e.SelectNodes("Member"))
			{
				target.AddMember(Member.Read(m));
			}
			return target;
		}
	}

	/// <summary>
	/// A user (or the group itself) of a target; holds the comments and the targets the item was forwarded or redirected to.
	/// </summary>
	[Serializable]
	public class Member : FlowItem
	{
		internal string comments = "";
		internal Target parent;
		internal ArrayList forwarded = new ArrayList();

		public Member(string name, Statuses status, Actions action, string comments, string description)
		{
			this.name = name;
			this.status = status;
			this.action = action;
			this.description = description;
			if (comments.Length > 0)
			{
				Comments = comments;
			}
		}

		public string Guid { get { return guid; } }
		public Target ParentTarget { get { return parent; } }

		/// <summary>
		/// The member's comments; setting them records the time in the "commentschanged" property.
		/// </summary>
		public string Comments
		{
			get { return comments; }
			set
			{
				comments = value;
				hidden["commentschanged"] = ProcessFlow.Now();
			}
		}

		/// <summary>
		/// Records a target the item was forwarded or redirected to by this member.
		/// </summary>
		public void AddForwarded(Target target)
		{
			forwarded.Add(target);
		}

		internal override string GetProperty(string property)
		{
			if (property == "Comments") return comments;
			return base.GetProperty(property);
		}

		/// <summary>
		/// Success becomes Passed. A forwarded (Halted) or Redirected member passes with the action of
		/// the target it went to when that target passed (Halted only if it may act on behalf,
		/// otherwise the item comes back: Current).
		/// </summary>
		internal void Recalculate()
		{
			foreach (Target target in forwarded)
			{
				target.Recalculate();
			}
			if (status == Statuses.Success)
			{
				status = Statuses.Passed;
			}
			else if ((status == Statuses.Halted || status == Statuses.Redirected) && forwarded.Count > 0)
			{
				Target last = (Target)forwarded[forwarded.Count - 1];
				if (last.status != Statuses.Passed)
				{
					last.Activate();
				}
				else if (status == Statuses.Redirected || last.hidden["ActionOnBehalf"] == "true")
				{
					status = Statuses.Passed;
					action = last.action;
				}
				else
				{
					status = Statuses.Current;
				}
			}
			if (status == Statuses.Passed) Stamp("FinishDate");
		}

		internal XmlElement Write(XmlDocument doc)
		{
			XmlElement e = WriteItem(doc, "Member");
			e.SetAttribute("Comments", comments);
			foreach (Target target in forwarded)
			{
				e.AppendChild(target.Write(doc));
			}
			return e;
		}

		internal static Member Read(XmlElement e)
		{
			Member member = new Member("", Statuses.Open, Actions.None, "", "");
			member.ReadItem(e);
			member.comments = e.GetAttribute("Comments");
			foreach (XmlElement t in e.SelectNodes("Target"))
			{
				member.forwarded.Add(Target.Read(t));
			}
			return member;
		}
	}
}
