/*
 * Drives ConfigureWorkflow.aspx through the test browser: create, edit, preview, save and upload,
 * publish, delete and validation. Publishing and removing are checked on the last "Workflow
 * Configuration Wizard" instance in k2.xml, because each publish or remove adds one more.
 * SingleActionsSiteFixture sets AllowMultiple to false for all actions, and its own test class
 * gets a separate site. ConfigureWorkflowTests shares one SiteFixture; tests that edit site.xml or
 * k2.xml restore the returned text in finally, while published instances stay.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using Xunit;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// A site whose workflow actions may each be added once.
	/// </summary>
	public class SingleActionsSiteFixture : SiteFixture
	{
		/// <summary>
		/// The base SiteFixture constructor runs first, so the web folder already holds
		/// WorkflowActions.xml when every AllowMultiple="true" is turned off.
		/// </summary>
		public SingleActionsSiteFixture()
		{
			string actions = Path.Combine(Web, "Resources/WorkflowActions.xml");
			File.WriteAllText(actions, File.ReadAllText(actions).Replace("AllowMultiple=\"true\"", "AllowMultiple=\"false\""));
		}
	}

	/// <summary>
	/// Configure a workflow where no action may be added twice.
	/// </summary>
	public class ConfigureWorkflowSingleActionsTests : IClassFixture<SingleActionsSiteFixture>
	{
		readonly SiteFixture site;

		public ConfigureWorkflowSingleActionsTests(SingleActionsSiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void AddActionWhenAllAreAdded()
		{
			Browser b = site.Browser(null).Get(site.Url("ConfigureWorkflow.aspx?List=" + SiteFixture.ListId + "&Folder=Shared%20Documents"));
			// rptProcesses$ctl01 is the repeater row of the seeded Document Approval workflow.
			b.PostBack("Panels1$WorkflowMain1$rptProcesses$ctl01$lnkEditItem", null).PostBack("lnkApprovedActions", null);
			b.PostBack("Panels1$ApprovedActions1$lnkAddAction", null);
			// The action list's values are the action descriptions, not their names.
			b.PostBack("Panels1$AddAction1$NavButtons1$btnNext", null, "Panels1$AddAction1$ddlActions", "Copies or moves the document to another document library.");
			b.PostBack("Panels1$CopyDocument1$NavButtons1$btnNext", null, "Panels1$CopyDocument1$ddlDocumentLib", "Shared Documents/Projects");
			b.PostBack("Panels1$ApprovedActions1$lnkAddAction", null);
			b.PostBack("Panels1$AddAction1$NavButtons1$btnNext", null, "Panels1$AddAction1$ddlActions", "Deletes the source document.");
			b.PostBack("Panels1$DeleteSourceDocument1$NavButtons1$btnNext", null, "Panels1$DeleteSourceDocument1$DeleteOption", "rbDeleteSourceOnly");
			// With Copy Document and Delete Source Document already added and no repeats allowed,
			// asking to add again must still answer 200 and show the Add Action panel with its
			// Cancel button.
			b.PostBack("Panels1$ApprovedActions1$lnkAddAction", null);
			Assert.Equal(200, b.Status);
			Assert.Contains("Panels1$AddAction1$NavButtons1$btnCancel", b.Html);
		}
	}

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

		/// <summary>
		/// The last instance of the configuration wizard on the K2 stand-in, holding what was published or removed.
		/// </summary>
		XmlNode LastWizardInstance()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(site.ReadData("k2.xml"));
			XmlNodeList list = doc.SelectNodes("//ProcessInstance[@Name='SharePoint Workflow Services\\Workflow Configuration Wizard']");
			return list[list.Count - 1];
		}

		/// <summary>
		/// kind is the element name, DataField or XmlField. A missing field gives null, and
		/// InnerText then throws.
		/// </summary>
		static string Field(XmlNode instance, string kind, string name)
		{
			return instance.SelectSingleNode(kind + "[@Name='" + name + "']").InnerText;
		}

		Browser EditSeededWorkflow()
		{
			return site.Browser(null).Get(Entry).PostBack("Panels1$WorkflowMain1$rptProcesses$ctl01$lnkEditItem", null);
		}

		[Fact]
		public void CreateAndPublish()
		{
			Browser b = site.Browser(null).Get(Entry);
			Assert.Contains("Document Approval", b.Html);
			b.PostBack("Panels1$WorkflowMain1$lnkCreateNewWorkflow", null);
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnNext", null, "Panels1$WorkflowSettings1$txtName", "Review", "Panels1$WorkflowSettings1$txtDesc", "Draft");
			b.PostBack("Panels1$StagesList1$lnkAddStage", null);
			b.PostBack("Panels1$StageSettings1$lnkAddUsers", null, "Panels1$StageSettings1$txtName", "Approval");
			// The users are separated by "; ". jdoe resolves to John Doe, the group Approvers is
			// kept, and the unknown "nobody" is still listed as typed.
			b.PostBack("Panels1$AddUsers1$NavButtons1$btnNext", null, "Panels1$AddUsers1$txtUsers", "jdoe; Approvers; nobody");
			Assert.Contains("John Doe", b.Html);
			Assert.Contains("Approvers", b.Html);
			Assert.Contains("nobody", b.Html);
			b.PostBack("Panels1$ConfirmUsers1$NavButtons1$btnNext", null);
			b.PostBack("Panels1$StageSettings1$NavButtons1$btnNext", null);
			Assert.Contains("Approval", b.Html);
			b.PostBack("Panels1$StagesList1$NavButtons1$btnNext", null);
			b.PostBack("Panels1$ApprovedActions1$lnkAddAction", null);
			b.PostBack("Panels1$AddAction1$NavButtons1$btnNext", null, "Panels1$AddAction1$ddlActions", "Deletes the source document.");
			b.PostBack("Panels1$DeleteSourceDocument1$NavButtons1$btnNext", null, "Panels1$DeleteSourceDocument1$DeleteOption", "rbDeleteSourceOnly");
			Assert.Contains("Delete Source Document", b.Html);
			b.PostBack("Panels1$ApprovedActions1$NavButtons1$btnNext", null);
			b.PostBack("Panels1$DeclinedActions1$NavButtons1$btnNext", null);
			Assert.Contains("John Doe", b.Html);
			// Publishing sends the workflow name as Folio and the whole configuration as XML, then
			// returns to the main panel.
			b.PostBack("btnPublish", null);
			XmlNode published = LastWizardInstance();
			Assert.Equal("Review", published.Attributes["Folio"].Value);
			Assert.Equal("Publish", Field(published, "DataField", "Action"));
			string config = Field(published, "XmlField", "Configuration");
			Assert.Contains("<Name>John Doe</Name>", config);
			Assert.Contains("<Name>Approvers</Name>", config);
			Assert.Contains("<Name>Delete Source Document</Name>", config);
			Assert.Contains("lnkCreateNewWorkflow", b.Html);
		}

		[Fact]
		public void EditAndPublishAgain()
		{
			Browser b = EditSeededWorkflow();
			Assert.Contains("value=\"Document Approval\"", b.Html);
			// Publish is posted straight from the settings panel, so only the description changes
			// while the stages (Sign-off) and the type stay.
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnPublish", null, "Panels1$WorkflowSettings1$txtDesc", "Revised");
			XmlNode published = LastWizardInstance();
			Assert.Equal("Document Approval", published.Attributes["Folio"].Value);
			Assert.Contains("<Description>Revised</Description>", Field(published, "XmlField", "Configuration"));
			Assert.Contains("<Title>Sign-off</Title>", Field(published, "XmlField", "Configuration"));
			Assert.Contains("<Type>1</Type>", Field(published, "XmlField", "Configuration"));
		}

		[Fact]
		public void PreviewTheFlow()
		{
			// Next on the declined actions panel opens the flow preview, where the Review stage
			// user John Doe comes before Mary Smith.
			Browser b = EditSeededWorkflow().PostBack("lnkDeclinedActions", null).PostBack("Panels1$DeclinedActions1$NavButtons1$btnNext", null);
			Assert.True(b.Html.IndexOf("John Doe") < b.Html.IndexOf("Mary Smith") && b.Html.IndexOf("Review") > 0, "stages in order");
			// btnBack returns to the declined actions panel the preview was opened from.
			b.PostBack("btnBack", null);
			Assert.Contains("Panels1$DeclinedActions1$NavButtons1$btnNext", b.Html);
		}

		[Fact]
		public void SaveAndUpload()
		{
			// The SaveWorkflow event with argument "0" answers with the first workflow's
			// configuration XML as the response body.
			Browser b = site.Browser(null).Get(Entry).PostBack("SaveWorkflow", "0");
			Assert.StartsWith("<Config><Settings><Title>Document Approval</Title>", b.Html);
			string saved = b.Html.Replace("<Title>Document Approval</Title>", "<Title>Uploaded</Title>");
			b.Get(Entry).PostBack("Panels1$WorkflowMain1$lnkUploadWorkflow", null);
			// Uploading the edited XML opens it in the editor under the new title, and publishing
			// sends that title.
			b.PostFile("Panels1$UploadWorkflow1$lnkSaveAndClose", null, "Panels1$UploadWorkflow1$fuWorkflowFile", saved);
			Assert.Contains("value=\"Uploaded\"", b.Html);
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnPublish", null);
			Assert.Contains("<Title>Uploaded</Title>", Field(LastWizardInstance(), "XmlField", "Configuration"));
		}

		[Fact]
		public void Delete()
		{
			// hDelete set to "Delete" confirms the removal, which is published with the Action
			// "Remove" and a "Remove process:" Folio.
			site.Browser(null).Get(Entry).PostBack("DeleteWorkflow", "0", "Panels1$WorkflowMain1$hDelete", "Delete");
			XmlNode removed = LastWizardInstance();
			Assert.Equal("Remove", Field(removed, "DataField", "Action"));
			Assert.Equal("Remove process: Document Approval", removed.Attributes["Folio"].Value);
		}

		[Fact]
		public void EscalationNameBoxRunsTheCheck()
		{
			Browser b = EditSeededWorkflow().PostBack("Panels1$WorkflowSettings1$lnkEscalations", null);
			// The escalation name box must call Initialize() when it changes.
			Assert.Matches("<input[^>]*txtEName[^>]*onchange=\"Initialize\\(\\);\"", b.Html);
		}

		[Fact]
		public void CopyDocumentShowsWhyNoSiteIsListed()
		{
			// Adding 2 (the value AdminTests saves for Edit) to Contributor lets jdoe edit. The
			// finally block restores k2.xml.
			string was = site.ChangeData("k2.xml", "SiteGroup Name=\"Contributor\" Permissions=\"6,7,8\"", "SiteGroup Name=\"Contributor\" Permissions=\"2,6,7,8\"");
			try
			{
				Browser b = site.Browser("DEMO\\jdoe").Get(Entry).PostBack("Panels1$WorkflowMain1$rptProcesses$ctl01$lnkEditItem", null);
				b.PostBack("lnkApprovedActions", null).PostBack("Panels1$ApprovedActions1$lnkAddAction", null);
				b.PostBack("Panels1$AddAction1$NavButtons1$btnNext", null, "Panels1$AddAction1$ddlActions", "Copies or moves the document to another document library.");
				// The Copy Document panel must explain the empty site list in the cvSPServerError
				// validator, rather than failing with a null reference.
				Assert.Matches("cvSPServerError[^>]*>[^<]+</span>", b.Html);
				Assert.DoesNotContain("Object reference", b.Html);
			}
			finally
			{
				site.WriteData("k2.xml", was);
			}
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
			// A name with '*' is refused, and the settings panel with txtName is shown again.
			b.PostBack("Panels1$WorkflowSettings1$NavButtons1$btnNext", null, "Panels1$WorkflowSettings1$txtName", "Bad*Name");
			Assert.Contains("Name contains invalid characters.", b.Html);
			Assert.Contains("Panels1$WorkflowSettings1$txtName", b.Html);
		}

		[Fact]
		public void QuickLaunchShowsStageTitleWithApostrophe()
		{
			Browser b = site.Browser(null).Get(Entry).PostBack("SaveWorkflow", "0");
			string saved = b.Html.Replace("<Title>Review</Title>", "<Title>O'Brien's review</Title>");
			b.Get(Entry).PostBack("Panels1$WorkflowMain1$lnkUploadWorkflow", null);
			b.PostFile("Panels1$UploadWorkflow1$lnkSaveAndClose", null, "Panels1$UploadWorkflow1$fuWorkflowFile", saved);
			// The quick launch link shows the stage title with its apostrophes. After HTML
			// decoding, no quote-delimited 'O'Brien text appears.
			Assert.Contains(">O'Brien's review</a>", b.Html);
			Assert.DoesNotContain("'O'Brien", HttpUtility.HtmlDecode(b.Html));
		}

		[Fact]
		public void SaveKeepsAccentedCharacters()
		{
			// The stored description gets an accented letter, and the saved XML must keep it
			// unchanged.
			string was = site.ChangeData("sharepoint/site.xml", "Review_x0020_and", "R\u00e9vision_x0020_and");
			try
			{
				Browser b = site.Browser(null).Get(Entry).PostBack("SaveWorkflow", "0");
				Assert.Contains("<Description>R\u00e9vision_x0020_and", b.Html);
			}
			finally
			{
				site.WriteData("sharepoint/site.xml", was);
			}
		}

		[Fact]
		public void EventUsedInTheLibraryIsNotOffered()
		{
			// With the library's event type set to Update, the event list on the settings panel
			// offers "Document added" but not "Document changed".
			string was = site.ChangeData("sharepoint/site.xml", "<EventType>Manual</EventType>", "<EventType>Update</EventType>");
			try
			{
				Browser b = EditSeededWorkflow();
				b.PostBack("Panels1$WorkflowSettings1$ddlTypes", null, "Panels1$WorkflowSettings1$ddlTypes", "The workflow starts when the selected event happens to a document.");
				Assert.Contains(">Document added</option>", b.Html);
				Assert.DoesNotContain(">Document changed</option>", b.Html);
				// The saved configuration is switched from type 1 with event Manual to type 0 with
				// event Insert. The event list must still leave out "Document changed".
				string saved = b.Get(Entry).PostBack("SaveWorkflow", "0").Html.Replace("<Type>1</Type>", "<Type>0</Type>").Replace("<Event>Manual</Event>", "<Event>Insert</Event>");
				b.Get(Entry).PostBack("Panels1$WorkflowMain1$lnkUploadWorkflow", null);
				b.PostFile("Panels1$UploadWorkflow1$lnkSaveAndClose", null, "Panels1$UploadWorkflow1$fuWorkflowFile", saved);
				Assert.Contains(">Document added</option>", b.Html);
				Assert.DoesNotContain(">Document changed</option>", b.Html);
			}
			finally
			{
				site.WriteData("sharepoint/site.xml", was);
			}
		}
	}
}
