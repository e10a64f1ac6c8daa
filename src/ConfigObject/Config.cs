/*
 * Holds a configured workflow and turns it into XML in two ways. createObject and getSerializedXML
 * round-trip the whole object through the XmlSerializer via Serialize and Deserialize, which
 * DocumentLibrary reuses. ProcessUserViewXML builds an unstarted ProcessFlow from the stages,
 * their users and groups, and both action lists, decoding XML-encoded titles and notes on the way,
 * then returns that flow's own XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SourceCode.ProcessFlow2005.Runtime;

namespace SourceCode.SharePointWorkflowServices2005.ConfigObject
{
	/// <summary>
	/// A configured workflow: settings, stages with their users, approval and declined actions
	/// and the source document library. Serialised to XML with the XmlSerializer.
	/// </summary>
	[Serializable]
	public class Config
	{
		#region Settings class

		/// <summary>
		/// General settings of the workflow.
		/// </summary>
		[Serializable]
		public class cSetting
		{
			public string Title = "";
			public string Description = "";
			public string Type = "0";
			public string Event = "";
			public int Stages;
			public Escalation Escalation = new Escalation();
		}

		#endregion

		#region Fields

		public cSetting Settings = new cSetting();
		/// <summary>
		/// The source library is created with its Type already set to "Source".
		/// </summary>
		public DocumentLibrary SourceDocumentLibrary = new DocumentLibrary("Source");
		public StageCollection Stages = new StageCollection();
		public ActionsCollection ApprovalActions = new ActionsCollection();
		public ActionsCollection DeclinedActions = new ActionsCollection();

		#endregion

		#region Serialisation

		/// <summary>
		/// Reads a workflow configuration from its XML.
		/// </summary>
		public static Config createObject(string xml)
		{
			return (Config)Deserialize(typeof(Config), xml);
		}

		/// <summary>
		/// Returns the workflow configuration as XML.
		/// </summary>
		public string getSerializedXML()
		{
			return Serialize(this);
		}

		internal static string Serialize(object obj)
		{
			StringWriter sw = new StringWriter();
			XmlWriterSettings settings = new XmlWriterSettings();
			// Leaving out the declaration makes the result start at the root element.
			settings.OmitXmlDeclaration = true;
			XmlWriter writer = XmlWriter.Create(sw, settings);
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// An empty prefix mapped to the empty namespace stops the serializer from adding the
			// xsi and xsd namespace declarations to the root.
			ns.Add("", "");
			new XmlSerializer(obj.GetType()).Serialize(writer, obj, ns);
			// Closing flushes the writer into the StringWriter; read before that, the string could
			// be incomplete.
			writer.Close();
			return sw.ToString();
		}

		internal static object Deserialize(Type type, string xml)
		{
			return new XmlSerializer(type).Deserialize(new StringReader(xml));
		}

		#endregion

		#region Process flow

		/// <summary>
		/// The design-time process flow (the XML read by new ProcessFlow(xml, runtime)):
		/// one step per stage, one target per stage user or group, and the actions.
		/// </summary>
		[XmlIgnore]
		public string ProcessUserViewXML
		{
			get
			{
				ProcessFlow flow = new ProcessFlow();
				// DecodeName undoes XmlConvert.EncodeName, so "My_x0020_Flow" becomes "My Flow".
				flow.WFTitle = XmlConvert.DecodeName(Settings.Title);
				flow.DocLibName = SourceDocumentLibrary.SPSDocumentLibrary;
				foreach (Stage stage in Stages)
				{
					// Number has been renumbered from 0 by the collection, so the first stage
					// becomes step 0, which the HTML view shows as "1.".
					Step step = new Step((ulong)stage.Number, XmlConvert.DecodeName(stage.Title));
					// Lowercased because Step.Recalculate compares the type with "serial".
					step.HiddenProperties["Type"] = stage.Type.ToLower();
					// The default of -1 reaches Step.Recalculate, which treats any value of 0 or
					// less as requiring every open target to approve.
					step.HiddenProperties["RequiredApprovals"] = stage.RequiredApprovals.ToString();
					step.HiddenProperties["Description"] = XmlConvert.DecodeName(stage.Description);
					foreach (DestObject dest in stage.DestinationObjects)
					{
						string note = XmlConvert.DecodeName(dest.Instruction);
						Member member = new Member(dest.Name, Statuses.Open, Actions.None, "", note);
						Target target;
						// Group targets carry the group's name, while user targets stay unnamed
						// and the user appears only as their member.
						if (dest.Type.ToLower() == "group")
						{
							target = new Target(dest.Name, note, Types.Group, Actions.None, Statuses.Open, "", false);
							member.HiddenProperties["GroupName"] = dest.Name;
						}
						else
						{
							target = new Target("", note, Types.User, Actions.None, Statuses.Open, "", false);
						}
						target.HiddenProperties["ActionOnBehalf"] = "false";
						member.HiddenProperties["ADName"] = dest.ADName;
						member.HiddenProperties["CN"] = dest.CN;
						// The notify flag is lowercased, so "No" is stored as "no".
						member.HiddenProperties["EmailNotify"] = dest.emailNotify.ToLower();
						member.HiddenProperties["Email"] = dest.email;
						target.AddMember(member);
						step.Targets.Add(target);
					}
					flow.Steps.Add(step);
				}
				foreach (Action action in ApprovalActions)
				{
					flow.AddAction(ActionType.Approval.ToString(), action.Name, XmlConvert.DecodeName(action.UserNote));
				}
				foreach (Action action in DeclinedActions)
				{
					flow.AddAction(ActionType.Declined.ToString(), action.Name, XmlConvert.DecodeName(action.UserNote));
				}
				return flow.GetSerializedXML();
			}
		}

		#endregion
	}
}
