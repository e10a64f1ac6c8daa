/*
 * xUnit tests that drive the file report and folder report pages through a Browser against the one
 * SiteFixture site that xUnit shares across this class, and assert on the returned HTML. Each
 * PostBack works from the page the Browser last loaded, so each test is a chain of page states.
 * Some tests rewrite k2.xml or sharepoint/site.xml in the fixture's data folder, and those saved
 * edits stay in place for the tests that run after them.
 */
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
		/// <summary>
		/// Every report URL starts with this query. FileReport adds &amp;File=..., so Budget.txt
		/// ends as &amp;File=Shared%20Documents/Budget.txt.
		/// </summary>
		const string Query = "?List=" + SiteFixture.ListId + "&Folder=Shared%20Documents";
		readonly SiteFixture site;

		public ReportTests(SiteFixture site)
		{
			this.site = site;
		}

		Browser FileReport(string file)
		{
			// A null user sends no Authorization header, so the page is requested anonymously.
			return site.Browser(null).Get(site.Url("WorkflowReport.aspx" + Query + "&File=Shared%20Documents/" + file));
		}

		Browser Instances()
		{
			// Opens the instance list for the process; later lnkViewStages and lnkViewFlow
			// postbacks start from this page.
			return site.Browser(null).Get(site.Url("FolderWorkflowReport.aspx" + Query)).PostBack("lnkProcessInstances", "Document Approval");
		}

		static Browser Users(Browser stages)
		{
			// Takes the first numeric argument in an HTML-encoded __doPostBack call for
			// lnkUsersForStage (&#39; is the encoded quote) and posts it back.
			return stages.PostBack("lnkUsersForStage", Regex.Match(stages.Html, "lnkUsersForStage&#39;,&#39;([0-9]+)").Groups[1].Value);
		}

		[Fact]
		public void FileReportShowsTheFilesInstancesStagesAndUsers()
		{
			Browser b = FileReport("Budget.txt");
			Assert.Contains("<td>2</td><td>Document Approval</td>", b.Html);
			Assert.Contains("Active", b.Html);
			// PostBack changes b itself and returns it, so b.Html is now the stages page and
			// Users(b) continues from there.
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
			// A signed-in user presses Next on the start form for Proposal.txt, which leaves a new
			// instance in k2.xml.
			site.Browser("DEMO\\jdoe").Get(site.Url("ClientEvent.aspx" + Query + "&Process=Document%20Approval&File=Shared%20Documents/Proposal.txt"))
				.PostBack("ClientPanels1$SubmitItem1$NavButtons1$btnNext", null);
			XmlDocument k2 = new XmlDocument();
			k2.LoadXml(site.ReadData("k2.xml"));
			// Uses the last ProcessInstance in document order as the one the start just created.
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
			// Both postbacks run on the same b, so lnkAttachedDocs is posted from the actions
			// page, and the next check reads the documents page.
			Assert.Contains("Declined actions", b.PostBack("lnkActions", "2").Html);
			Assert.Contains("Budget.txt", b.PostBack("lnkAttachedDocs", "2").Html);
			Assert.Contains(">Back to Process instances</a>", b.Html);
		}

		[Fact]
		public void StageUsersEscapeTheGroupNameInTheirScript()
		{
			XmlDocument k2 = new XmlDocument();
			k2.LoadXml(site.ReadData("k2.xml"));
			XmlNode flow = k2.SelectSingleNode("//ProcessFlow[@ID='2']");
			// The flow data is stored as escaped XML text, so it is edited as a string: a
			// GroupName property with apostrophes is inserted before the CN property of jdoe.
			flow.InnerText = flow.InnerText.Replace("<Property Name=\"CN\">jdoe", "<Property Name=\"GroupName\">O'Brien's group</Property><Property Name=\"CN\">jdoe");
			k2.Save(Path.Combine(site.Data, "k2.xml"));
			Browser b = FileReport("Budget.txt").PostBack("FileReportsPanel1$FileProcessOverview1$lnkStagesOverview", null);
			Assert.Contains("UsersForStage1_O\\u0027Brien\\u0027s group&#39;)", Users(b).Html);
		}

		/// <summary>
		/// Copies seeded instance of as id, on Proposal.txt and without its field named without.
		/// </summary>
		void Clone(string of, string id, string without)
		{
			XmlDocument k2 = new XmlDocument();
			k2.LoadXml(site.ReadData("k2.xml"));
			XmlElement e = (XmlElement)k2.SelectSingleNode("//ProcessInstance[@ID='" + of + "']").CloneNode(true);
			e.SetAttribute("ID", id);
			// Removes the first child element whose Name attribute equals without.
			e.RemoveChild(e.SelectSingleNode("*[@Name='" + without + "']"));
			// Changes every file reference in the copy, so the clone belongs to Proposal.txt and
			// not to Budget.txt.
			e.InnerXml = e.InnerXml.Replace("Budget.txt", "Proposal.txt");
			k2.SelectSingleNode("//ProcessInstances").AppendChild(e);
			k2.Save(Path.Combine(site.Data, "k2.xml"));
		}

		/// <summary>
		/// The file report of Proposal.txt, its report data listing the instances ids ("1 2").
		/// </summary>
		Browser ProposalReport(string ids)
		{
			string path = Path.Combine(site.Data, "sharepoint/site.xml");
			XmlDocument sp = new XmlDocument();
			sp.Load(path);
			XmlElement item = (XmlElement)sp.SelectSingleNode("//Item[@File='Shared Documents/Proposal.txt']");
			// The element is created on the first call, and later calls overwrite its text.
			if(item["K2WorkflowReport"] == null)
				item.AppendChild(sp.CreateElement("K2WorkflowReport"));
			// For "92 1" the text becomes <ProcInst>92</ProcInst><ProcInst>1</ProcInst>, stored as
			// escaped text through InnerText.
			item["K2WorkflowReport"].InnerText = "<Procs><Proc Name=\"Document Approval\" FilterServiceURL=\"\"><ProcInst>" + ids.Replace(" ", "</ProcInst><ProcInst>") + "</ProcInst></Proc></Procs>";
			sp.Save(path);
			return FileReport("Proposal.txt");
		}

		[Fact]
		public void FileReportShowsWhatFailsAndKeepsTheOtherInstances()
		{
			// Clones 91 and 92 come from active instance 2 and 93 from completed instance 1, each
			// missing a different field.
			Clone("2", "91", "Configuration");
			Clone("2", "92", "MainProcessId");
			Clone("1", "93", "MainProcessId");
			Assert.Contains("There is an error in XML document", ProposalReport("91").Html);
			Assert.Contains("Input string was not in a correct format", ProposalReport("92 1").Html);
			// Instance 1 must still be listed next to clone 93.
			Assert.Contains("<td>1</td><td>Document Approval</td>", ProposalReport("93 1").Html);
		}

		[Fact]
		public void FlowViewFromTheReportsReturnsToThem()
		{
			Browser b = FileReport("Budget.txt").PostBack("FileReportsPanel1$FileProcessOverview1$lnkViewProcessFlow", null);
			Assert.Contains("John Doe", b.Html);
			Assert.Contains("Mary Smith", b.Html);
			// btnBack leads back to the file report, which is recognised by its view-flow link.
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
			// Changes the Reader group's permission value, after which both report pages must send
			// that user to reqacc.aspx.
			k2.SelectSingleNode("//SiteGroup[@Name='Reader']/@Permissions").Value = "6";
			k2.Save(Path.Combine(site.Data, "k2.xml"));
			Assert.Contains("reqacc.aspx", site.Browser("DEMO\\msmith").Get(site.Url("WorkflowReport.aspx" + Query + "&File=Shared%20Documents/Budget.txt")).Url);
			Assert.Contains("reqacc.aspx", site.Browser("DEMO\\msmith").Get(site.Url("FolderWorkflowReport.aspx" + Query)).Url);
		}
	}
}
