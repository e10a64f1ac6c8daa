/*
 * Exercises ClientEvent.aspx as DEMO\jdoe and reads k2.xml afresh after each step to see what the
 * postbacks wrote. It covers starting a workflow from the start form, and acting on work item 2_1,
 * which is opened by its serial number: approve, decline, forward and attach. It also covers
 * checking documents out and in, removing and uploading documents, and the warnings and refusals.
 * Tests that action the item build their own SiteFixture inside a using block, because actioning
 * finishes the item and a shared site would then answer "not found". The other tests use the class
 * fixture and leave their changes (a check-out, an uploaded file, a new instance) in it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// Start a workflow on a document and act on its work item from ClientEvent.aspx. The library holds the seeded manual
	/// workflow "Document Approval" (stages Review: DEMO\jdoe, Sign-off: DEMO\msmith); the K2 seed holds its running
	/// instance 2 on Budget.txt with the work item 2_1 of DEMO\jdoe. Each test that acts on the item runs its own site.
	/// </summary>
	public class ClientEventTests : IClassFixture<SiteFixture>
	{
		/// <summary>
		/// This is the UniqueID prefix of the action panel's controls (the radio group, comments
		/// and OK button).
		/// </summary>
		const string Item = "ClientPanels1$ActionItem1$";
		const string SN = "2_1";
		readonly SiteFixture shared;

		public ClientEventTests(SiteFixture site)
		{
			shared = site;
		}

		/// <summary>
		/// Opens the start form for the "Document Approval" process on one file of Shared
		/// Documents, with the library's ID and folder in the query.
		/// </summary>
		static Browser StartPage(SiteFixture site, string file)
		{
			return site.Browser("DEMO\\jdoe").Get(site.Url("ClientEvent.aspx?Process=Document%20Approval&List=" + SiteFixture.ListId + "&Folder=Shared%20Documents&File=Shared%20Documents/" + file));
		}

		/// <summary>
		/// Reloads k2.xml on every call, so each assertion sees the state written by the latest
		/// postback.
		/// </summary>
		static XmlDocument K2(SiteFixture site)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(site.ReadData("k2.xml"));
			return doc;
		}

		static Browser WorkItem(SiteFixture site)
		{
			return site.Browser("DEMO\\jdoe").Get(site.Url("ClientEvent.aspx?SN=" + SN));
		}

		static XmlNode Instance(SiteFixture site)
		{
			return K2(site).SelectSingleNode("//ProcessInstance[@ID='2']");
		}

		static string Flow(SiteFixture site)
		{
			// InnerText turns the stored flow XML into a string, so the tests can look for
			// attribute text with Contains.
			return K2(site).SelectSingleNode("//ProcessFlow[@ID='2']").InnerText;
		}

		static string ItemStatus(SiteFixture site)
		{
			// Reads the Status attribute of work item 2_1. If the item is gone, SelectSingleNode
			// gives null and this throws.
			return K2(site).SelectSingleNode("//WorklistItem[@SN='" + SN + "']/@Status").Value;
		}

		[Fact]
		public void StartOnAFile()
		{
			// Proposal.txt has no running workflow, so the start form offers Document Approval
			// with that file attached.
			Browser b = StartPage(shared, "Proposal.txt");
			Assert.Contains("<option selected=\"selected\" value=\"Document Approval\">Document Approval</option>", b.Html);
			Assert.Contains("Proposal.txt", b.Html);
			b.PostBack("ClientPanels1$SubmitItem1$NavButtons1$btnNext", null, "ClientPanels1$SubmitItem1$txtComments", "Please review");
			// The started instance is expected under ID 3. Its Folio joins the workflow name and
			// the first stage title, for example "Document Approval: Review".
			XmlNode pi = K2(shared).SelectSingleNode("//ProcessInstance[@ID='3']");
			Assert.Equal("SharePoint Workflow Services\\Configured Workflow", pi.Attributes["Name"].Value);
			Assert.Equal("Document Approval: Review", pi.Attributes["Folio"].Value);
			Assert.Equal("DEMO\\jdoe", pi.SelectSingleNode("DataField[@Name='K2Originator']").InnerText);
			Assert.Equal("Please review", pi.SelectSingleNode("DataField[@Name='K2Comments']").InnerText);
			Assert.Contains("<docname>Proposal.txt</docname>", pi.SelectSingleNode("XmlField[@Name='AttachedDocuments']").InnerText);
			Assert.Contains("<EventType>Manual</EventType>", pi.SelectSingleNode("XmlField[@Name='EventDetail']").InnerText);
			Assert.Contains("<Title>Sign-off</Title>", pi.SelectSingleNode("XmlField[@Name='Configuration']").InnerText);
		}

		[Fact]
		public void Approve()
		{
			using(SiteFixture site = new SiteFixture())
			{
				Browser b = WorkItem(site);
				Assert.Contains("Please review the budget", b.Html);
				// The process flow view lists the next stage, Sign-off, and its user shown by
				// display name.
				b.PostBack("lnkViewProcessFlow", null);
				Assert.Contains("Sign-off", b.Html);
				Assert.Contains("Mary Smith", b.Html);
				// A fresh page is used for the action. No Action radio is posted, and the result
				// is Approved, with the comment stored in the flow.
				WorkItem(site).PostBack("lnkActionItem", null).PostBack(Item + "btnOK", null, Item + "txtComments", "Looks good");
				Assert.Equal("Finished", ItemStatus(site));
				Assert.Equal("Approved", Instance(site).SelectSingleNode("DataField[@Name='LastAction']").InnerText);
				Assert.Contains("Action=\"Approved\" Comments=\"Looks good\"", Flow(site));
				// Once the item is Finished, opening the same serial number gives the not-found
				// message.
				Assert.Contains("The work item was not found or has already been actioned.", WorkItem(site).Html);
			}
		}

		[Fact]
		public void Decline()
		{
			using(SiteFixture site = new SiteFixture())
			{
				// Posting rbDecline for the Action radio group records Declined in both LastAction
				// and the flow.
				WorkItem(site).PostBack("lnkActionItem", null).PostBack(Item + "btnOK", null, Item + "Action", "rbDecline", Item + "txtComments", "Not now");
				Assert.Equal("Declined", Instance(site).SelectSingleNode("DataField[@Name='LastAction']").InnerText);
				Assert.Contains("Action=\"Declined\" Comments=\"Not now\"", Flow(site));
			}
		}

		[Fact]
		public void Forward()
		{
			using(SiteFixture site = new SiteFixture())
			{
				Browser b = WorkItem(site).PostBack("lnkForward", null);
				// The user is typed as msmith without a domain, and the confirm page shows it
				// resolved to Mary Smith. ForwardFor rbSendForReview is stored as "Review".
				b.PostBack("ClientPanels1$ForwardItem1$NavButtons1$btnNext", null, "ClientPanels1$ForwardItem1$txtUsers", "msmith",
					"ClientPanels1$ForwardItem1$ForwardFor", "rbSendForReview", "ClientPanels1$ForwardItem1$txtInstructions", "Check the figures");
				Assert.Contains("Mary Smith", b.Html);
				b.PostBack("ClientPanels1$ConfirmForwarding1$NavButtons1$btnNext", null);
				XmlNode pi = Instance(site);
				Assert.Equal("Review", pi.SelectSingleNode("DataField[@Name='ForwardFor']").InnerText);
				// Only a non-empty target is checked, because the exact stored form of the forward
				// target is not fixed by this test.
				Assert.NotEqual("", pi.SelectSingleNode("DataField[@Name='ForwardTarget']").InnerText);
				Assert.Equal("Finished", ItemStatus(site));
				Assert.Contains("Name=\"Mary Smith\" Description=\"Check the figures\"", Flow(site));
			}
		}

		[Fact]
		public void AttachADocument()
		{
			using(SiteFixture site = new SiteFixture())
			{
				Browser b = WorkItem(site).PostBack("ClientPanels1$General1$lnkAttachDocument", null);
				Assert.Contains("Proposal.txt", b.Html);
				// The postback target names the Projects subfolder, using ':' separators and
				// XML-encoded names (_x0020_ is a space). CheckBox00001 then selects the first
				// file listed there, Plan.txt.
				b.PostBack("ClientPanels1:AddDocument1:FolderFileView1:FolderListView1:Shared_x0020_Documents_x002F_Projects|Shared Documents", null);
				b.PostBack("ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$lnkSaveAndClose", null, "ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$CheckBox00001", "on");
				Assert.Contains("Plan.txt", b.Html);
				// The attachment becomes part of the instance only when the item is actioned with
				// OK.
				b.PostBack("lnkActionItem", null).PostBack(Item + "btnOK", null);
				Assert.Contains("<docname>Plan.txt</docname>", Instance(site).SelectSingleNode("XmlField[@Name='AttachedDocuments']").InnerText);
			}
		}

		static string ServerUrl(Browser b, string file)
		{
			// Takes the ServerUrl attribute value that ends in "/" plus the file name from the
			// page. It returns an empty string when nothing matches.
			return Regex.Match(b.Html, "ServerUrl=\"([^\"]*/" + file + ")\"").Groups[1].Value;
		}

		[Fact]
		public void CheckOutAndInFromTheItemMenu()
		{
			Browser b = WorkItem(shared);
			string url = ServerUrl(b, "Budget.txt");
			// The item menu's CheckOut and CheckIn events take the document's server URL as the
			// postback argument.
			b.PostBack("CheckOut", url);
			Assert.Contains("Checked out to", b.Html);
			// User ID 2 is John Doe, so the link to UserDisp.aspx?ID=2 marks the file as checked
			// out to him.
			Assert.Contains("UserDisp.aspx?ID=2\">John Doe</a>", b.Html);
			b.PostBack("CheckIn", url);
			Assert.DoesNotContain("UserDisp.aspx?ID=2\">John Doe</a>", b.Html);
		}

		[Fact]
		public void RemoveAnAddedDocumentBeforeStarting()
		{
			using(SiteFixture site = new SiteFixture())
			{
				Browser b = StartPage(site, "Proposal.txt").PostBack("ClientPanels1$SubmitItem1$lnkAddDocument", null);
				// CheckBox00001 selects the first file of Shared Documents, Budget.txt, which is
				// then removed before the start.
				b.PostBack("ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$lnkSaveAndClose", null, "ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$CheckBox00001", "on");
				Assert.Contains("Budget.txt", b.Html);
				b.PostBack("RemoveFile", ServerUrl(b, "Budget.txt"));
				Assert.DoesNotContain("Budget.txt", b.Html);
				b.PostBack("ClientPanels1$SubmitItem1$NavButtons1$btnNext", null);
				string attached = K2(site).SelectSingleNode("//ProcessInstance[@ID='3']/XmlField[@Name='AttachedDocuments']").InnerText;
				Assert.Contains("<docname>Proposal.txt</docname>", attached);
				Assert.DoesNotContain("Budget.txt", attached);
			}
		}

		[Fact]
		public void UploadADocument()
		{
			Browser b = WorkItem(shared).PostBack("ClientPanels1$General1$lnkAttachDocument", null);
			b.PostBack("ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$lnkUploadDocument", null);
			// The posted file content is "<Memo/>". It is saved as upload.xml under the data
			// folder's copy of the site's Shared Documents.
			b.PostFile("ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$lnkUpload", null, "ClientPanels1$AddDocument1$FolderFileView1$FilesListView1$fileUpload", "<Memo/>");
			Assert.Contains("upload.xml", b.Html);
			Assert.Equal("<Memo/>", File.ReadAllText(Path.Combine(shared.Data, "sharepoint/files/sites/demo/Shared Documents/upload.xml")));
		}

		[Fact]
		public void CheckedOutOrRunningFileIsWarned()
		{
			// Checking out Contract.txt on the start form shows the warning and disables Next. The
			// file stays checked out in the shared site.
			Browser b = StartPage(shared, "Contract.txt").PostBack("CheckOut", "Shared Documents/Contract.txt");
			Assert.Contains("One or more documents are checked out.", b.Html);
			Assert.Contains("disabled=\"disabled\" id=\"ClientPanels1_SubmitItem1_NavButtons1_btnNext\"", b.Html);
			// Budget.txt already has running instance 2, so the hidden hAlreadyInProcess field is
			// True.
			b = StartPage(shared, "Budget.txt");
			Assert.Contains("id=\"ClientPanels1_SubmitItem1_hAlreadyInProcess\" type=\"hidden\" value=\"True\"", b.Html);
			Assert.Contains("A workflow has already been started for this document.", b.Html);
		}

		[Fact]
		public void AnotherUsersItemIsRefused()
		{
			// msmith opening jdoe's item gets the not-found message, and the item's status stays
			// Open.
			Browser b = shared.Browser("DEMO\\msmith").Get(shared.Url("ClientEvent.aspx?SN=" + SN));
			Assert.Contains("The work item was not found or has already been actioned.", b.Html);
			Assert.Equal("Open", ItemStatus(shared));
		}
	}
}
