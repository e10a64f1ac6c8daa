/*
 * Drives SWSAdministration.aspx through the test browser and checks the results in three places:
 * the rendered HTML, the redirect URL and the data files the site writes (k2.xml, K2Config.xml and
 * sharepoint/site.xml). Each test opens an admin panel by posting back one of the main panel's
 * links, then posts form fields to move through the wizard panels. All tests in the class share
 * one SiteFixture. The permission save and the settings save are left in place, while the tests
 * that break or edit a data file put it back in a finally block.
 */
using System;
using System.IO;
using Xunit;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// Administer the site's workflow permissions and the K2 settings from SWSAdministration.aspx.
	/// </summary>
	public class AdminTests : IClassFixture<SiteFixture>
	{
		readonly SiteFixture site;
		/// <summary>
		/// This is the UniqueID prefix of the controls inside the admin panels control. Child ids
		/// are appended to it to form postback targets such as
		/// AdminPanels1$ManageRoles1$lnkEditSiteGroups.
		/// </summary>
		const string Panels = "AdminPanels1$";

		public AdminTests(SiteFixture site)
		{
			this.site = site;
		}

		/// <summary>
		/// Loads the admin page with a null user name, then posts back the given link of the
		/// AdministrationMain1 panel. It returns the browser showing the panel that link opens.
		/// </summary>
		Browser Open(string link)
		{
			return site.Browser(null).Get(site.Url("SWSAdministration.aspx")).PostBack(Panels + "AdministrationMain1$" + link, null);
		}

		[Fact]
		public void SavedPermissionsAreApplied()
		{
			// Before any permission is saved, jdoe is sent from the configure page to reqacc.aspx.
			string configure = site.Url("ConfigureWorkflow.aspx?List=" + SiteFixture.ListId + "&Folder=Shared%20Documents");
			Assert.Contains("reqacc.aspx", site.Browser("DEMO\\jdoe").Get(configure).Url);

			Browser b = Open("lnkManageRoles");
			Assert.Contains("Contributor", b.Html);
			// This postback selects no site group, so the page still carries the client-side check
			// and its message.
			b.PostBack(Panels + "ManageRoles1$lnkEditSiteGroups", null);
			Assert.Contains("return CheckGroupsSelected();", b.Html);
			Assert.Contains("Please select a site group.", b.Html);
			// Checking CheckBox_1 selects the first listed site group and moves on to the
			// permission checkboxes.
			b.PostBack(Panels + "ManageRoles1$lnkEditSiteGroups", null, Panels + "ManageRoles1$SiteGroups1$CheckBox_1", "on");
			Assert.Contains("name=\"" + Panels + "EditRoles1$chkViewParticipate\" checked", b.Html);
			// Edit is posted on, and Start and View are posted empty. View participating is not
			// posted, yet it appears in the result, so the save stores Permissions 2,8 for
			// Contributor and the summary reads "Edit, View participating".
			b.PostBack(Panels + "EditRoles1$NavButtons1$btnNext", null, Panels + "EditRoles1$chkEdit", "on",
				Panels + "EditRoles1$chkStart", "", Panels + "EditRoles1$chkView", "");
			Assert.Contains("SiteGroup Name=\"Contributor\" Permissions=\"2,8\"", site.ReadData("k2.xml"));
			Assert.Contains("Edit, View participating", b.Html);

			// With the saved permissions, jdoe reaches the configure page, but creating a workflow
			// is guarded by NoCreatePermission. The report for a single file opens, while the
			// folder report (FolderWorkflowReport.aspx) still redirects to reqacc.aspx.
			Browser jdoe = site.Browser("DEMO\\jdoe").Get(configure);
			Assert.Contains("return NoCreatePermission();", jdoe.Html);
			string reports = "WorkflowReport.aspx?List=" + SiteFixture.ListId + "&Folder=Shared%20Documents";
			Assert.DoesNotContain("reqacc.aspx", jdoe.Get(site.Url(reports + "&File=Shared%20Documents/Budget.txt")).Url);
			Assert.Contains("reqacc.aspx", jdoe.Get(site.Url("Folder" + reports)).Url);
		}

		[Fact]
		public void FailedSaveStaysOnThePermissions()
		{
			// Two site groups are selected, and the second postback below tries to save them.
			Browser b = Open("lnkManageRoles").PostBack(Panels + "ManageRoles1$lnkEditSiteGroups", null,
				Panels + "ManageRoles1$SiteGroups1$CheckBox_1", "on", Panels + "ManageRoles1$SiteGroups1$CheckBox_2", "on");
			string k2 = Path.Combine(site.Data, "k2.xml");
			// Moving k2.xml away makes the save fail. The finally block moves it back even if
			// PostBack throws, so the shared site stays usable for the other tests.
			File.Move(k2, k2 + ".away");
			try
			{
				b.PostBack(Panels + "EditRoles1$NavButtons1$btnNext", null, Panels + "EditRoles1$chkEdit", "on");
			}
			finally
			{
				File.Move(k2 + ".away", k2);
			}
			// The permissions panel's Next button is still rendered, so the failed save did not
			// leave that panel.
			Assert.Contains(Panels + "EditRoles1$NavButtons1$btnNext", b.Html);
		}

		[Fact]
		public void DirectoryFailureIsReported()
		{
			// DEMO\jdo is in no site group and not in the directory; its name is the start of jdoe's.
			string seed = site.ChangeData("sharepoint/site.xml", "<Role ID=\"1073741829\"",
				"<User ID=\"4\" LoginName=\"DEMO\\Approvers\" Name=\"Approvers\" Email=\"\" IsSiteAdmin=\"False\" IsDomainGroup=\"True\" /><Role ID=\"1073741829\"");
			// ChangeData returned the previous site.xml, and the finally block writes it back. The
			// added DEMO\Approvers domain-group user therefore exists only while the page loads
			// for DEMO\jdo.
			Browser b;
			try
			{
				b = site.Browser("DEMO\\jdo").Get(site.Url("SWSAdministration.aspx"));
			}
			finally
			{
				site.WriteData("sharepoint/site.xml", seed);
			}
			Assert.Contains("Failed to load the permissions.", b.Html);
		}

		[Fact]
		public void SavedSettingsAreShownAgain()
		{
			Browser b = Open("lnkConfigureSettings");
			// The seeded settings show the K2 server localhost and the SharePoint server "Portal
			// Server 1".
			Assert.Contains("value=\"localhost\"", b.Html);
			Assert.Contains("Portal Server 1", b.Html);
			// hSPServers holds the SharePoint servers as Name|URL entries, each ended by a comma.
			// Posting a single entry replaces the list, so "Portal Server 1" is gone from the
			// saved config.
			b.PostBack(Panels + "ConfigureSettings1$NavButtons1$btnNext", null, Panels + "ConfigureSettings1$txtK2ServerName", "LOCALHOST",
				Panels + "ConfigureSettings1$hSPServers", "Team|http://team.local,");
			// The settings are saved under the web folder (Resources/K2Config.xml), not under the
			// data folder.
			string config = File.ReadAllText(Path.Combine(site.Web, "Resources/K2Config.xml"));
			Assert.Contains("<K2Server>LOCALHOST</K2Server>", config);
			Assert.Contains("<SPServer Name=\"Team\" URL=\"http://team.local\" />", config);
			Assert.DoesNotContain("Portal Server 1", config);

			// Reopening the panel from the main link shows the values read back from the saved
			// file.
			b.PostBack(Panels + "AdministrationMain1$lnkConfigureSettings", null);
			Assert.Contains("value=\"LOCALHOST\"", b.Html);
			Assert.Contains("http://team.local", b.Html);
		}

		[Fact]
		public void TestConnectionReportsTheOutcome()
		{
			Browser b = Open("lnkConfigureSettings");
			Assert.Contains("return CheckK2ServerEntry();", b.Html);
			Assert.Contains("Please enter the K2 server name.", b.Html);
			// No server name is posted, and the test then succeeds against the page's server
			// value. Posting "elsewhere" instead reports failure.
			b.PostBack(Panels + "ConfigureSettings1$lnkTestK2Server", null);
			Assert.Contains("alert('The connection to the K2 server succeeded.')", b.Html);
			b.PostBack(Panels + "ConfigureSettings1$lnkTestK2Server", null, Panels + "ConfigureSettings1$txtK2ServerName", "elsewhere");
			Assert.Contains("alert('The connection to the K2 server failed.')", b.Html);
		}

		[Fact]
		public void NonAdministratorIsRefused()
		{
			// jdoe is not a site administrator, so the page redirects to the web-level access
			// request.
			Browser b = site.Browser("DEMO\\jdoe").Get(site.Url("SWSAdministration.aspx"));
			Assert.Contains("reqacc.aspx?type=web", b.Url);
		}
	}
}
