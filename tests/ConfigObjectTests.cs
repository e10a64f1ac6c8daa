/*
 * Unit-tests Config and ProcessFlow on an in-memory two-stage workflow, without any site. Config
 * is round-tripped through its XML and its stage list is renumbered on removal. A ProcessFlow is
 * built from the config's ProcessUserViewXML and then serialized, rendered or driven. The driven
 * tests set member statuses and actions by hand and call RecalculateCompleted to move the current
 * step.
 */
using SourceCode.ProcessFlow2005.Runtime;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Xunit;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// The workflow configuration and the process flow built from it, without the site.
	/// </summary>
	public class ConfigObjectTests
	{
		/// <summary>
		/// Each row holds a stage title, a stage type, then its members; the name "Approvers" is
		/// typed as a group and every other name as a user. The result is Check (serial: jdoe,
		/// msmith) and Sign (parallel: admin, Approvers), plus a Copy Document approval action and
		/// a Declined-typed Delete Source Document action.
		/// </summary>
		static Config TwoStageWorkflow()
		{
			Config config = new Config();
			config.Settings.Title = "Review";
			config.Settings.Event = "Manual";
			string[][] stages = { new string[] { "Check", "serial", "jdoe", "msmith" }, new string[] { "Sign", "parallel", "admin", "Approvers" } };
			foreach(string[] s in stages)
			{
				Stage stage = new Stage();
				stage.Title = s[0];
				stage.Type = s[1];
				for(int i = 2; i < s.Length; i++)
				{
					DestObject user = new DestObject();
					user.Name = s[i];
					user.CN = s[i];
					user.Type = s[i] == "Approvers" ? "group" : "user";
					stage.DestinationObjects.Add(user);
				}
				config.Stages.Add(stage);
			}
			Action copy = new Action();
			copy.Name = "Copy Document";
			copy.SerializedXML = "<DocumentLibrary><SPSSite>/sites/demo</SPSSite></DocumentLibrary>";
			config.ApprovalActions.Add(copy);
			Action delete = new Action();
			delete.Name = "Delete Source Document";
			delete.Type = ActionType.Declined;
			config.DeclinedActions.Add(delete);
			return config;
		}

		[Fact]
		public void WorkflowSurvivesItsXml()
		{
			string xml = TwoStageWorkflow().getSerializedXML();
			Config back = Config.createObject(xml);
			// The XML read back must serialize identically. Number and Order are zero-based
			// positions, so the second stage has Number 1 and msmith, the second member of Check,
			// has Order 1.
			Assert.Equal(xml, back.getSerializedXML());
			Assert.Equal("Sign", back.Stages[1].Title);
			Assert.Equal(1, back.Stages[1].Number);
			Assert.Equal("msmith", back.Stages[0].DestinationObjects[1].Name);
			Assert.Equal(1, back.Stages[0].DestinationObjects[1].Order);
			Assert.Contains("<SPSSite>", back.ApprovalActions[0].SerializedXML);
			Assert.Equal(ActionType.Declined, back.DeclinedActions[0].Type);
		}

		[Fact]
		public void RemovingAStageRenumbersTheRest()
		{
			Config config = TwoStageWorkflow();
			// After the first stage is removed, Sign moves to index 0 and its Number is reset to
			// 0.
			config.Stages.Remove(0);
			Assert.Equal("Sign", config.Stages.Item(0).Title);
			Assert.Equal(0, config.Stages.Item(0).Number);
		}

		[Fact]
		public void FlowSurvivesItsXmlAndRendersStagesAndMembersInOrder()
		{
			ProcessFlow flow = new ProcessFlow(TwoStageWorkflow().ProcessUserViewXML, false);
			string xml = flow.GetSerializedXML();
			ProcessFlow back = ProcessFlow.CreateObject(xml);
			Assert.Equal(xml, back.GetSerializedXML());
			Assert.Equal(2, back.Steps.Count);
			string html = back.RenderProcessViewHTML();
			// Each name's position must be greater than the one before it, and the first must be
			// above 0. A missing name gives -1 and fails the check.
			int[] at = { html.IndexOf("Check"), html.IndexOf("jdoe"), html.IndexOf("msmith"), html.IndexOf("Sign"), html.IndexOf("Approvers"), html.IndexOf("Copy Document"), html.IndexOf("Delete Source Document") };
			for(int i = 0; i < at.Length; i++)
				Assert.True(at[i] > (i == 0 ? 0 : at[i - 1]), "out of order at " + i);
		}

		[Fact]
		public void SerialStageMovesOnOnlyWhenEveryUserApproved()
		{
			ProcessFlow flow = new ProcessFlow(TwoStageWorkflow().ProcessUserViewXML, true);
			// In a serial stage only the first member is Current, and the next target waits as
			// Pending.
			flow.RecalculateCompleted();
			Step check = flow.Steps[0];
			Member first = (Member)((Target)check.Targets[0]).Members[0];
			Member second = (Member)((Target)check.Targets[1]).Members[0];
			Assert.Equal(Statuses.Current, first.Status);
			Assert.Equal(Statuses.Pending, ((Target)check.Targets[1]).Status);
			first.Status = Statuses.Success;
			first.Action = SourceCode.ProcessFlow2005.Runtime.Actions.Approved;
			// One approval is not enough, so the current step stays Check and the second member
			// becomes Current.
			flow.RecalculateCompleted();
			Assert.Same(check, flow.CurrentStep);
			Assert.Equal(Statuses.Current, second.Status);
			second.Status = Statuses.Success;
			second.Action = SourceCode.ProcessFlow2005.Runtime.Actions.Approved;
			// With both members approved, the flow moves on to the Sign step.
			flow.RecalculateCompleted();
			Assert.Equal("Sign", flow.CurrentStep.Name);
		}

		[Fact]
		public void ADeclineEndsTheFlow()
		{
			ProcessFlow flow = new ProcessFlow(TwoStageWorkflow().ProcessUserViewXML, true);
			flow.RecalculateCompleted();
			Member first = (Member)((Target)flow.Steps[0].Targets[0]).Members[0];
			first.Status = Statuses.Success;
			first.Action = SourceCode.ProcessFlow2005.Runtime.Actions.Declined;
			// A single decline leaves no current step and marks the step's hidden Status as
			// Declined.
			flow.RecalculateCompleted();
			Assert.Null(flow.CurrentStep);
			Assert.Equal("Declined", flow.Steps[0].HiddenProperties["Status"]);
		}
	}
}
