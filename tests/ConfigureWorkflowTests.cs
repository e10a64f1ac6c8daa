using System;
using Xunit;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// Configure a workflow on the library from ConfigureWorkflow.aspx: create, preview the flow, publish, edit, delete.
	/// </summary>
	public class ConfigureWorkflowTests : IClassFixture<SiteFixture>
	{
		readonly SiteFixture site;

		public ConfigureWorkflowTests(SiteFixture site)
		{
			this.site = site;
		}

		string Entry
		{
			get { return site.Url("ConfigureWorkflow.aspx?List=" + SiteFixture.ListId + "&Folder=Shared%20Documents"); }
		}

		string Configurations
		{
			get { return site.ReadData("sharepoint/site.xml"); }
		}

		[Fact]
		public void CreatePublishEditViewFlowAndDelete()
		{
			Browser b = site.Browser(null).Get(Entry);
			b.PostBack("Panels1$WorkflowMain1$lnkCreateNewWorkflow", null);
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnNext", null, "Panels1$WorkflowSettings1$txtName", "Review", "Panels1$WorkflowSettings1$txtDesc", "First draft");
			b.PostBack("Panels1$StagesList1$lnkAddStage", null);
			b.PostBack("Panels1$StageSettings1$lnkAddUsers", null, "Panels1$StageSettings1$txtName", "Approval");
			b.PostBack("Panels1$AddUsers1$NavButtons1$btnNext", null, "Panels1$AddUsers1$txtUsers", "jdoe");
			Assert.Contains("jdoe", b.Html);
			b.PostBack("Panels1$ConfirmUsers1$NavButtons1$btnNext", null);
			b.PostBack("Panels1$StageSettings1$NavButtons1$btnNext", null);
			Assert.Contains("Approval", b.Html);
			b.PostBack("Panels1$StagesList1$NavButtons1$btnNext", null);
			b.PostBack("Panels1$ApprovedActions1$lnkAddAction", null);
			b.PostBack("Panels1$AddAction1$NavButtons1$btnNext", null, "Panels1$AddAction1$ddlActions", "Deletes the source document.");
			b.PostBack("Panels1$DeleteSourceDocument1$NavButtons1$btnNext", null);
			Assert.Contains("Delete Source Document", b.Html);
			b.PostBack("Panels1$ApprovedActions1$NavButtons1$btnNext", null);
			b.PostBack("Panels1$DeclinedActions1$NavButtons1$btnNext", null);
			Assert.Contains("btnPublish", b.Html);
			Assert.Contains("Approval", b.Html);
			b.PostBack("btnPublish", null);
			Assert.Contains("lnkEditItem", b.Html);
			Assert.Contains("Review", b.Html);
			Assert.Contains("First draft", Configurations);

			b.PostBack("Panels1$WorkflowMain1$lnkCreateNewWorkflow", null);
			Assert.Contains("value=\"review|Review\"", b.Html);
			Assert.Contains("A workflow with this name already exists.", b.Html);

			b.Get(Entry).PostBack("Panels1$WorkflowMain1$rptProcesses$ctl01$lnkEditItem", null);
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnPublish", null, "Panels1$WorkflowSettings1$txtDesc", "Second draft");
			Assert.Contains("Second draft", b.Html);
			Assert.Contains("Second draft", Configurations);

			b.PostBack("Panels1$WorkflowMain1$rptProcesses$ctl01$lnkEditItem", null);
			b.PostBack("lnkViewFlow", null);
			Assert.Contains("Approval", b.Html);
			b.PostBack("btnBack", null);
			Assert.Contains("Panels1$WorkflowSettings1$txtName", b.Html);

			b.Get(Entry).PostBack("DeleteWorkflow", "0", "Panels1$WorkflowMain1$hDelete", "Delete");
			Assert.Contains("There are no workflows in this location.", b.Html);
			Assert.DoesNotContain("Second draft", Configurations);
		}

		[Fact]
		public void UserWithoutPermissionIsRefused()
		{
			Browser b = site.Browser("DEMO\\msmith").Get(Entry);
			Assert.Contains("reqacc.aspx", b.Url);
		}

		[Fact]
		public void WrongEntriesGetTheCodesMessages()
		{
			Browser b = site.Browser(null).Get(Entry);
			b.PostBack("Panels1$WorkflowMain1$lnkCreateNewWorkflow", null);
			Assert.Contains("Please enter a workflow name.", b.Html);
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnNext", null, "Panels1$WorkflowSettings1$txtName", "Bad*Name");
			Assert.Contains("contains invalid characters.", b.Html);
			Assert.Contains("Panels1$WorkflowSettings1$txtName", b.Html);
		}
	}
}
