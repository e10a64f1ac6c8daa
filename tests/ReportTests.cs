using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// The file report (WorkflowReport.aspx) and the folder report (FolderWorkflowReport.aspx) with the flow view, over
	/// the seeded "Document Approval" instances: 1 on Contract.txt (completed, so answered by the FilterService) and
	/// 2 on Budget.txt (active), and the instance a start leaves.
	/// </summary>
	public class ReportTests : IClassFixture<SiteFixture>
	{
		const string Query = "?List=" + SiteFixture.ListId + "&Folder=Shared%20Documents";
		readonly SiteFixture site;

		public ReportTests(SiteFixture site)
		{
			this.site = site;
		}

		Browser FileReport(string file)
		{
			return site.Browser(null).Get(site.Url("WorkflowReport.aspx" + Query + "&File=Shared%20Documents/" + file));
		}

		Browser Instances()
		{
			return site.Browser(null).Get(site.Url("FolderWorkflowReport.aspx" + Query)).PostBack("lnkProcessInstances", "Document Approval");
		}

		static Browser Users(Browser stages)
		{
			return stages.PostBack("lnkUsersForStage", Regex.Match(stages.Html, "lnkUsersForStage&#39;,&#39;([0-9]+)").Groups[1].Value);
		}

		[Fact]
		public void FileReportShowsTheFilesInstancesStagesAndUsers()
		{
			Browser b = FileReport("Budget.txt");
			Assert.Contains("<td>2</td><td>Document Approval</td>", b.Html);
			Assert.Contains("Active", b.Html);
			b.PostBack("FileReportsPanel1$FileProcessOverview1$lnkStagesOverview", null);
			Assert.Contains(">Review</a>", b.Html);
			Assert.Contains("John Doe", Users(b).Html);

			b = FileReport("Contract.txt");
			Assert.Contains("<td>1</td><td>Document Approval</td>", b.Html);
			Assert.Contains("Completed", b.Html);
			b.PostBack("FileReportsPanel1$FileProcessOverview1$lnkStagesOverview", null);
			Assert.Contains("Approved", b.Html);
			Assert.Contains("John Doe", Users(b).Html);
		}

		[Fact]
		public void FolderReportShowsInstancesStagesUsersActionsAndDocuments()
		{
			site.Browser("DEMO\\jdoe").Get(site.Url("ClientEvent.aspx" + Query + "&Process=Document%20Approval&File=Shared%20Documents/Proposal.txt"))
				.PostBack("ClientPanels1$SubmitItem1$NavButtons1$btnNext", null);
			XmlDocument k2 = new XmlDocument();
			k2.LoadXml(site.ReadData("k2.xml"));
			string started = k2.SelectSingleNode("//ProcessInstance[last()]/@ID").Value;

			Browser b = site.Browser(null).Get(site.Url("FolderWorkflowReport.aspx" + Query));
			Assert.Contains(">Document Approval</a>", b.Html);
			b = Instances();
			Assert.Contains("lnkViewStages&#39;,&#39;" + started + "&#39;", b.Html);
			Assert.Contains("Completed", b.Html);
			Assert.Contains("Active", b.Html);
			b.PostBack("lnkViewStages", "1");
			Assert.Contains("Approved", b.Html);
			Assert.Contains("John Doe", Users(b).Html);
			Assert.Contains("Declined actions", b.PostBack("lnkActions", "2").Html);
			Assert.Contains("Budget.txt", b.PostBack("lnkAttachedDocs", "2").Html);
		}

		[Fact]
		public void FlowViewFromTheReportsReturnsToThem()
		{
			Browser b = FileReport("Budget.txt").PostBack("FileReportsPanel1$FileProcessOverview1$lnkViewProcessFlow", null);
			Assert.Contains("John Doe", b.Html);
			Assert.Contains("Mary Smith", b.Html);
			Assert.Contains("FileProcessOverview1$lnkViewProcessFlow", b.PostBack("btnBack", null).Html);

			b = Instances().PostBack("lnkViewFlow", "2");
			Assert.Contains("Mary Smith", b.Html);
			Assert.Contains("lnkViewStages", b.PostBack("btnBack", null).Html);
		}

		[Fact]
		public void UserWithoutViewIsRefused()
		{
			XmlDocument k2 = new XmlDocument();
			k2.LoadXml(site.ReadData("k2.xml"));
			k2.SelectSingleNode("//SiteGroup[@Name='Reader']/@Permissions").Value = "6";
			k2.Save(Path.Combine(site.Data, "k2.xml"));
			Assert.Contains("reqacc.aspx", site.Browser("DEMO\\msmith").Get(site.Url("WorkflowReport.aspx" + Query + "&File=Shared%20Documents/Budget.txt")).Url);
			Assert.Contains("reqacc.aspx", site.Browser("DEMO\\msmith").Get(site.Url("FolderWorkflowReport.aspx" + Query)).Url);
		}
	}
}
