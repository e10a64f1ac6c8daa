/*
 * Static helpers for a SharePoint workflow web application. They write to the Windows Application
 * event log and read three XML files from the Resources folder under the application base
 * directory, caching the text in the ASP.NET cache for 24 hours. They also look up Active
 * Directory users and groups, and turn SharePoint sites, document libraries and folders into
 * indented ListItem arrays for the UI. Other helpers build and parse the document XML exchanged
 * with workflow processes, serialize configuration objects, and start a configuration process
 * instance to publish or remove a workflow. Most members read HttpContext.Current, either for its
 * cache or for the current request, so they work only inside a web request.
 */
using System;
using System.Globalization;
using System.IO;
using System.DirectoryServices;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Resources;
using System.Text;
using SourceCode.SharePointWorkflowServices2005.ConfigObject;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using SourceCode.K2ROM;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using SourceCode.SharePointWorkflowServicesWebObject;
using SourceCode.SharePoint.HelperClasses;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// Summary description for Common.
	/// </summary>
	public class Common
	{
		#region constructor(s)

		/// <summary>
		/// Constructor
		/// </summary>
		public Common()
		{
		}

		#endregion constructor(s)

		#region variable(s)

		// Get file location K2Config.xml

		public static readonly string K2ConfigPath = AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\K2Config.xml";

		// Configuration Options

		public static readonly string ConfigListName = "WorkflowConfiguration";
		/// <summary>
		/// Name of the XML field on the new process instance that PublishWorkflow and
		/// RemoveWorkflow fill with the serialized configuration.
		/// </summary>
		public static readonly string ConfigurationWorkflowXmlField = "Configuration";
		/// <summary>
		/// Process path handed to CreateProcessInstance by both PublishWorkflow and RemoveWorkflow;
		/// the Action data field set on each instance tells the two uses apart.
		/// </summary>
		public static readonly string ConfigProcess = "SharePoint Workflow Services\\Workflow Configuration Wizard";
		public static readonly string ConfiguredProcess = "SharePoint Workflow Services\\Configured Workflow";

		public static readonly string IntegrationList = "K2.net Integration";
		public static readonly string EventsList = "K2.net Events";

		/// <summary>
		/// Passed unchanged as the connection-string argument of Connection.Open by PublishWorkflow
		/// and RemoveWorkflow, next to the server name that GetK2Server returns.
		/// </summary>
		public static readonly string ConnString = "[;];Authentication=Windows;Anonymous=True";
		/// <summary>
		/// Matches a non-empty string made only of letters, digits, whitespace and the listed
		/// punctuation; the leading alphanumeric class may match nothing, so a string such as "-x"
		/// still passes.
		/// </summary>
		public static readonly string DefaultRegEx = "^[a-zA-Z0-9]*[a-zA-Z0-9\\s`~!@#$%^&*\\(\\)\\-_=+\\[{\\]};:'\",<.>\\/?\\\\|]+$";
        /// <summary>
        /// Static, so a single value is shared by every request and user in the application domain
        /// rather than kept per session.
        /// </summary>
        public static bool IsNewStage = false;
        public static string ReturnURL = "";
		public delegate void EventHandlerButtonClicked();

		/// <summary>
		/// Minutes, used as the absolute expiry of the three cached XML files: 1440 minutes is 24
		/// hours after the entry is inserted.
		/// </summary>
		public const int DefaultCacheTime = 1440;

		#endregion variable(s)

        #region EventIDs

        // WEBAPP EVENT IDs
		private const string eventLogSource = "K2.net Workflow Services - SharePoint";

        /// <summary>
        /// Event IDs passed as the eventID argument of the event-log writers. GetActionsXML,
        /// GetReportsXML and GetK2ConfigXML all log their load failures under
        /// FailedToLoadActionsXML (2).
        /// </summary>
        public const int FailedToGetDocumentLibrarysFromSite = 1;

        public const int FailedToLoadActionsXML = 2;

		public const int FailedToStartProcess = 3;

		public const int FailedToRenderProcessUserFlow = 4;

		public const int FailedToOpenClientEvent = 5;

		public const int WorkflowPublished = 6;
		#endregion eventIDs

		#region Error Events

		#region public void WriteWarningToEventLog(string warning, int eventID)

		/// <summary>
		/// Writes entry to Windows Event Log using error type - Warning
		/// </summary>
		/// <param name="warning"></param>
		/// <param name="eventID"></param>
		public static void WriteWarningToEventLog(string warning, int eventID)
		{
			// Uses an EventLog instance with Source and Log set explicitly, unlike the static
			// WriteEntry overload used by the info and error writers; both forms write under
			// eventLogSource.
			EventLog eventLog = new EventLog();

			eventLog.Source = eventLogSource;
			eventLog.Log = "Application";
			eventLog.WriteEntry(warning, EventLogEntryType.Warning, eventID);
		}
		#endregion WriteWarningToEventLog(string warning, int eventID)

		#region public void WriteInfoToEventLog(string information, int eventID)

		/// <summary>
		/// Writes entry to Windows Event Log using error type - Information
		/// </summary>
		/// <param name="information"></param>
		/// <param name="eventID"></param>
		public static void WriteInfoToEventLog(string information, int eventID)
		{
			// The static overload takes the source name directly. If that source is not yet
			// registered, EventLog tries to register it, which needs rights the web process may
			// lack, and the write then throws.
			EventLog.WriteEntry(eventLogSource, information, EventLogEntryType.Information, eventID);
		}
		#endregion WriteWarningToEventLog(string warning, int eventID)

		#region public static void WriteErrorToEventLog(string error, int eventID)

		/// <summary>
		/// Writes entry to Windows Event Log using error type - Error
		/// </summary>
		/// <param name="error"></param>
		/// <param name="eventID"></param>
		public static void WriteErrorToEventLog(string error, int eventID)
		{
			EventLog.WriteEntry(eventLogSource, error, EventLogEntryType.Error, eventID);
		}
		#endregion WriteErrorToEventLog(string warning, string eventID)

		#endregion Error Events

		#region public static string GenerateWorkflowDataXml(Config config)

		/// <summary>
		/// Generates XML to be used for workflow data field when workflow is initiated.
		/// </summary>
		/// <param name="config"></param>
		/// <returns>string</returns>
		public static string GenerateWorkflowDataXml(Config config, string status)
		{
			// Builds <Data> with seven child elements in a fixed order: FolderID, SubFolder,
			// WorkflowTitle, Stages, WorkflowType, Escalation and Status.
			// config.SourceDocumentLibrary, config.Settings and Settings.Escalation must all be
			// non-null, or the property reads below throw NullReferenceException.
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode newElem = null;

			xmlDoc.LoadXml("<Data></Data>");

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "FolderID", null);
			newElem.InnerText = config.SourceDocumentLibrary.SPSDocumentLibraryID;
			xmlDoc.DocumentElement.AppendChild(newElem);

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "SubFolder", null);
			newElem.InnerText = config.SourceDocumentLibrary.SPSDocumentLibrary;
			xmlDoc.DocumentElement.AppendChild(newElem);

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "WorkflowTitle", null);
			newElem.InnerText = config.Settings.Title;
			xmlDoc.DocumentElement.AppendChild(newElem);

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "Stages", null);
			newElem.InnerText = config.Settings.Stages.ToString();
			xmlDoc.DocumentElement.AppendChild(newElem);

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "WorkflowType", null);
			newElem.InnerText = config.Settings.Type;
			xmlDoc.DocumentElement.AppendChild(newElem);

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "Escalation", null);
			// bool.ToString gives "True" or "False", so the element reads, for example,
			// <Escalation>True</Escalation>.
			newElem.InnerText = config.Settings.Escalation.Enabled.ToString();
			xmlDoc.DocumentElement.AppendChild(newElem);

			newElem = xmlDoc.CreateNode(XmlNodeType.Element, "Status", null);
			newElem.InnerText = status;
			xmlDoc.DocumentElement.AppendChild(newElem);

			return xmlDoc.OuterXml;
		}
		#endregion GenerateWorkflowDataXml(string folderId, string subFolder, string wfTitle, string stages)

		#region GetControlByValue(string controlID)

		/// <summary>
		/// Finds the first posted form field whose key contains controlID anywhere. ASP.NET keys
		/// carry naming-container prefixes, so a key such as "ctl00$Panel$ddlUser" matches
		/// "ddlUser", and so would a key like "ddlUserOld". The value is cut at the first comma,
		/// because repeated keys are joined with commas: a posted "a,b" returns "a". Returns ""
		/// when no key matches. A short controlID can match the wrong field.
		/// </summary>
		public static string GetControlByValue(string controlID)
		{
			int reqFormCount;

			string[] fragments;
			string formfragment, formvalue;

			reqFormCount = HttpContext.Current.Request.Form.Count;

			for (int i = 0; i < reqFormCount; i++)
			{
				if (HttpContext.Current.Request.Form.Keys[i].IndexOf(controlID) != -1)
				{
					formvalue = HttpContext.Current.Request.Form[i];
					fragments = formvalue.Split(Convert.ToChar(","));
					formfragment = fragments[0];
					return formfragment;
				}
			}
			return "";

		}

		#endregion GetControlByValue(string controlID)

		#region Get AD Users/Roles

		/// <summary>
		/// Replaces the characters that carry meaning inside an LDAP filter value with a backslash
		/// followed by their two-digit hex code, so input cannot change the structure of the
		/// filter. Example: "a*(b" becomes "a\2a\28b". Every other character passes through
		/// unchanged.
		/// </summary>
		private static string EscapeLdapFilterValue(string value)
		{
			StringBuilder escaped = new StringBuilder();

			foreach (char c in value)
			{
				switch (c)
				{
					case '\\':
						escaped.Append("\\5c");
						break;
					case '*':
						escaped.Append("\\2a");
						break;
					case '(':
						escaped.Append("\\28");
						break;
					case ')':
						escaped.Append("\\29");
						break;
					case '\0':
						escaped.Append("\\00");
						break;
					default:
						escaped.Append(c);
						break;
				}
			}
			return escaped.ToString();
		}

		/// <summary>
		/// Looks up a user or group and fills a DestObject with its path, account name, display
		/// name, schema class and mail address. Input of the form "DOMAIN\name" searches on the
		/// part after the last backslash, input containing "@" searches on mail, and anything else
		/// is taken as an account name. Throws ObjectNotFoundException when nothing matches, and
		/// rethrows any other error.
		/// </summary>
		public static DestObject ResolveDestObject(string FQN)
		{
			try
			{
				// SecurityHelper.RevertToSelf is paired with SecurityHelper.Undo on both exits:
				// the return path and the catch block.
				SecurityHelper.RevertToSelf();

				// A DirectoryEntry with no path binds to the default naming context of the current
				// domain, so the search covers that domain only.
				DirectorySearcher ds = new DirectorySearcher(new DirectoryEntry());
				DestObject d = new DestObject();

				FQN = FQN.Trim();
				if (FQN.IndexOf(@"\") != -1)
				{
					ds.Filter = "(&(samAccountName=" + EscapeLdapFilterValue(FQN.Substring(FQN.LastIndexOf(@"\") + 1)) + "))";
				}
				else
				{
					if (FQN.IndexOf("@") != -1)
					{
						ds.Filter = "(&(mail=" + EscapeLdapFilterValue(FQN) + "))";
					}
					else
					{
						ds.Filter = "(&(samAccountName=" + EscapeLdapFilterValue(FQN) + "))";
					}
				}

				SearchResult objADSearchResult;
				// FindOne returns only the first match, or null when nothing matches. If several
				// entries share a mail address, which one comes first is not controlled here.
				objADSearchResult = ds.FindOne();

				if (objADSearchResult == null)
				{
					throw new ObjectNotFoundException("User/Group not found");
				}
				else
				{
					DirectoryEntry empEntry = objADSearchResult.GetDirectoryEntry();
					d.ADName = empEntry.Path;
					// sAMAccountName is read without a null check, so a matched entry lacking it
					// throws and ends in the catch block.
					d.CN = empEntry.Properties["sAMAccountName"].Value.ToString();
					// If displayName is missing, the account name is used as Name, so Name is
					// never left unset on success.
					if (empEntry.Properties["displayName"].Value != null)
					{
						d.Name = empEntry.Properties["displayName"].Value.ToString();
					}
					else
					{
						d.Name = empEntry.Properties["sAMAccountName"].Value.ToString();
					}
					d.Type = empEntry.SchemaClassName;

					if (empEntry.Properties["mail"].Value != null)
					{
						d.email = empEntry.Properties["mail"].Value.ToString();
					}

					// Undo runs before returning, because the catch block below runs only on
					// failure.
					SecurityHelper.Undo();

					return d;
				}
			}
			catch
			{
				// Undo is also called on failure, so the identity change never outlives the call,
				// and the original exception is rethrown unchanged.
				SecurityHelper.Undo();
				throw;
			}
		}

		/// <summary>
		/// Variant that reports failure through its return value instead of throwing. It returns
		/// true and replaces destObj with a new DestObject on success, and returns false on any
		/// error. Unlike the other overload, it checks the domain part of "DOMAIN\name" against the
		/// search root.
		/// </summary>
		public static bool ResolveDestObject(string FQN, ref DestObject destObj)
		{
			bool success;

			try
			{
				SecurityHelper.RevertToSelf();

				DirectorySearcher ds = new DirectorySearcher(new DirectoryEntry());

				FQN = FQN.Trim();
				string searchTemp = "";

				if (FQN.IndexOf(@"\") != -1)
				{
					string[] temp = FQN.Split('\\');
					// More than one backslash fails at once. For example "A\B\C" splits into three
					// parts, which the catch turns into false.
					if (temp.Length > 2)
					{
						throw new Exception("User not found");
					}
					else
					{

						searchTemp = ds.SearchRoot.Name.Split('=').GetValue(1).ToString();

						if (searchTemp.ToUpper() == temp.GetValue(0).ToString().ToUpper())
						{
							ds.Filter = "(&(samAccountName=" + EscapeLdapFilterValue(FQN.Substring(FQN.LastIndexOf(@"\") + 1)) + "))";
						}
						else
						{
							throw new Exception("User not found");
						}
					}
				}
				else
				{
					if (FQN.IndexOf("@") != -1)
					{
						ds.Filter = "(&(mail=" + EscapeLdapFilterValue(FQN) + "))";
					}
					else
					{
						ds.Filter = "(&(samAccountName=" + EscapeLdapFilterValue(FQN) + "))";
					}
				}

				SearchResult objADSearchResult;

				objADSearchResult = ds.FindOne();
				// A null result from FindOne makes this line throw, and the catch block turns that
				// into a false return.
				DirectoryEntry empEntry = objADSearchResult.GetDirectoryEntry();

				// destObj is replaced only from this point on. A failure before this line leaves
				// the caller's object untouched.
				destObj = new DestObject();
				destObj.ADName = empEntry.Path;
				destObj.CN = empEntry.Properties["sAMAccountName"].Value.ToString();
				if (empEntry.Properties["displayName"].Value != null)
				{
					destObj.Name = empEntry.Properties["displayName"].Value.ToString();
				}
				else
				{
					destObj.Name = empEntry.Properties["sAMAccountName"].Value.ToString();
				}
				destObj.Type = empEntry.SchemaClassName;

				if (empEntry.Properties["mail"].Value != null)
				{
					destObj.email = empEntry.Properties["mail"].Value.ToString();
				}

				success = true;

			}
			catch
			{
				success = false;
			}
			finally
			{
				// The finally block runs Undo exactly once on every path, including the false
				// path.
				SecurityHelper.Undo();
			}

			return success;
		}

		/// <summary>
		/// Resolves each entry of a one-dimensional array into a new collection. Entries that fail
		/// to resolve stay in the collection with Type set to "NotFound", so the caller can show
		/// them. GetUpperBound(0) is inclusive, and an empty array has an upper bound of -1, which
		/// gives an empty collection.
		/// </summary>
		public static void ResolveDestObjects(Array Name, out DestObjectCollection doc)
		{
			doc = new DestObjectCollection();

			for (int loop = 0; loop <= Name.GetUpperBound(0); loop++)
			{
				DestObject temp = new DestObject();

				// Items are converted with ToString, so a null entry throws here rather than
				// counting as not found.
				if (ResolveDestObject(Name.GetValue(loop).ToString(), ref temp) == false)
				{
					temp.Type = "NotFound";
				}

				// An entry is added only when doesObjectExist reports it absent, so two inputs
				// naming the same account can produce a single entry.
				if (doc.doesObjectExist(temp) == false)
				{
					doc.Add(temp);
				}
			}
		}

		#endregion

		#region GetSharePointServers()

		/// <summary>
		/// Reads through GetK2ConfigXML's cached copy, so a change saved by UpdateSPServerEntry
		/// shows here only after the K2ConfigXML cache entry expires or ClearContextCache removes
		/// it. Returns null when there is no SPServers element.
		/// </summary>
		public static XmlNode GetSharePointServers()
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();

				xmlDoc.LoadXml(GetK2ConfigXML());

				return xmlDoc.SelectSingleNode("//SPServers");

			}
			catch
			{
				throw;
			}
		}

		#endregion GetSharePointServers()
			
		#region UpdateSPServerEntry(string name, string url)

		/// <summary>
		/// Loads K2Config.xml straight from disk, not from the cache. It sets URL on every
		/// SPServers child whose Name attribute equals name exactly, then saves the file. Each
		/// child must have Name and URL attributes, and a missing SPServers element throws
		/// NullReferenceException. A name that matches nothing still rewrites the file unchanged.
		/// </summary>
		public static void UpdateSPServerEntry(string name, string url)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				XmlNode spServers = null;

				xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\K2Config.xml");

				spServers = xmlDoc.SelectSingleNode("//SPServers");
				foreach (XmlNode spServerNode in spServers.ChildNodes)
				{
					if (spServerNode.Attributes["Name"].InnerText == name)
					{
						spServerNode.Attributes["URL"].InnerText = url;
					}
				}

				xmlDoc.Save(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\K2Config.xml");
			}
			catch
			{
				throw;
			}
		}

		#endregion UpdateSPServerEntry(string name, string url)
			
		#region GetSiteList(string server)

		/// <summary>
		/// Queries the SPS website to return a list of the sites.
		/// </summary>
		public static ListItem[] GetSiteList(string server)
		{
			// Returns a flat, indented list of sites, where each ListItem pairs a title with a
			// server-relative URL. A site administrator gets every site collection on the virtual
			// server. Anyone else gets the entries of the "sites" list in the SiteDirectory web,
			// each followed by the subwebs they can see.
			try
			{

				ListItemCollection lc = new ListItemCollection();
				int siteCount = 0;

				SPSite spSite = new SPSite(server);
				SPWeb spWeb = spSite.OpenWeb();

				if (spWeb.UserIsSiteAdmin)
				{
					SPGlobalAdmin ga = new SPGlobalAdmin();
					Uri uri = new Uri(spSite.Url);
					SPVirtualServer virtualServer = ga.OpenVirtualServer(uri);

					SPSiteCollection sitecoll = virtualServer.Sites;
					// Each site collection on the virtual server is added, except the one whose
					// root URL equals the URL the caller passed in.
					foreach (SPSite site in sitecoll)
					{
						SPWeb web = spSite.OpenWeb(site.ServerRelativeUrl);

						if (site.RootWeb.Url != spSite.Url)
						{
							lc.Add(new ListItem(web.Title, web.ServerRelativeUrl));

							if (web.Webs.Count > 0)
							{
								lc.AddRange(GetSubSiteList(web, 1));
								// GetSubSiteList is called a second time only to learn its length.
								// The count has to grow by exactly what AddRange added, because
								// siteCount sizes the array that lc is copied into.
								siteCount = siteCount + GetSubSiteList(web, 1).GetLength(0);
							}

							siteCount++;
						}

					}

				}
				else
				{

					// Display text comes from field index 24 of each directory item, and the value
					// comes from the item's URL field with the server part removed.
					SPList spList = spSite.OpenWeb("SiteDirectory").Lists["sites"];
					// Turning this off lets access-denied errors reach the catch blocks below
					// instead of being handled by SharePoint, so one unreadable web is skipped
					// rather than ending the loop.
					spSite.CatchAccessDeniedException = false;

					foreach (SPListItem item in spList.Items)
					{

						string sitesRootURL = item["URL"].ToString().Replace(Common.GetServerUrlOnly(item["URL"].ToString()), "");
						lc.Add(new ListItem(item[24].ToString(), sitesRootURL));

						try
						{

							SPWeb web = spSite.OpenWeb(sitesRootURL);

							if (web.GetSubwebsForCurrentUser().Count > 0)
							{
								lc.AddRange(GetSubSiteList(web, 1));
								siteCount = siteCount + GetSubSiteList(web, 1).GetLength(0);
							}

						}
						catch
						{
							// read access denied to this web, get the next item
						}

						// Counted even when OpenWeb fails, which matches the item already added
						// before the inner try.
						siteCount++;

					}

					// Restored only when the loop finishes. An exception thrown earlier leaves the
					// flag off on this SPSite.
					spSite.CatchAccessDeniedException = true;
				}


				// CopyTo throws if siteCount is smaller than lc.Count, so every Add and AddRange
				// above has to be matched by the counter.
				ListItem[] l = new ListItem[siteCount];
				lc.CopyTo(l, 0);

				return l;
			}

			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Recursively lists the subwebs the current user can see. Each level is marked by " &gt;"
		/// repeated depth times, then a space and the title. Errors whose message contains "access
		/// is denied" are rethrown; any other exception ends the walk quietly and returns the items
		/// gathered so far.
		/// </summary>
		private static ListItem[] GetSubSiteList(SPWeb spWeb, int depth)
		{
			ListItemCollection lc = new ListItemCollection();
			int siteCount = 0;
			string prefix = "";

			// depth 2 gives the prefix " > >", so a web titled "HR" shows as " > > HR".
			for (int i = 0; i < depth; i++)
			{
				prefix = prefix + " >";
			}

			try
			{
				foreach (SPWeb web in spWeb.GetSubwebsForCurrentUser())
				{

					lc.Add(new ListItem(prefix + " " + web.Title, web.ServerRelativeUrl));
					siteCount++;

					web.GetSubwebsForCurrentUser();

					if (web.GetSubwebsForCurrentUser().Count > 0)
					{
						// depth is raised for the child call and lowered after it, so the next
						// sibling keeps the same indentation.
						depth++;
						lc.AddRange(GetSubSiteList(web, depth));
						siteCount = siteCount + GetSubSiteList(web, depth).GetLength(0);
						depth--;
					}
				}
			}
			catch (Exception ex)
			{
				// The rethrow keeps the message and the inner exception, but the exception type
				// and stack trace of the original are lost.
				if (ex.Message.ToLower().IndexOf("access is denied") > -1)
				{
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			ListItem[] l = new ListItem[siteCount];
			lc.CopyTo(l, 0);

			return l;
		}

		#endregion GetSiteList(string server)
			
		#region GetDocumentLibraryList(string server, string site)

		/// <summary>
		/// Queries the SPS website to return a list of the document libraries.
		/// </summary>
		public static ListItem[] GetDocumentLibraryList(string server, string site)
		{
			// Lists every document library in the given web, each followed by its nested folders.
			// Values are root folder names, and folder URLs for subfolders. The handling of
			// access-denied errors and the count-then-copy pattern match GetSiteList and
			// GetSubSiteList.
			try
			{
				int libCount = 0;

				ListItemCollection lc = new ListItemCollection();

				SPSite spSite = new SPSite(server);
				// Lets access-denied errors surface as exceptions for the inner catch block, which
				// rethrows only those.
				spSite.CatchAccessDeniedException = false;
				SPWeb spWeb = spSite.OpenWeb(site);
				SPListCollection spListColl = spWeb.Lists;

				spListColl.IncludeRootFolder = true;

				try
				{
					foreach (SPList spList in spListColl)
					{
						// Library type is checked by comparing enum names as strings, so only
						// lists based on the DocumentLibrary template are included.
						if (spList.BaseTemplate.ToString() == SPListTemplateType.DocumentLibrary.ToString())
						{
							SPDocumentLibrary spDL = (SPDocumentLibrary)spList;
							// The value is RootFolder.Name, the library's folder name, which can
							// differ from the Title shown as text.
							lc.Add(new ListItem(spDL.Title, spDL.RootFolder.Name));
							libCount++;

							// The threshold is more than one subfolder, not more than zero, so a
							// library with a single subfolder gets no folder entries.
							if (spDL.RootFolder.SubFolders.Count > 1)
							{
								lc.AddRange(GetSubFoldersList(spDL.RootFolder, 1));
								libCount = libCount + GetSubFoldersList(spDL.RootFolder, 1).GetLength(0);
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (ex.Message.ToLower().IndexOf("access is denied") > -1)
					{
						throw new Exception(ex.Message, ex.InnerException);
					}
				}

				// Restored only when no exception escapes the inner catch block.
				spSite.CatchAccessDeniedException = true;

				ListItem[] l = new ListItem[libCount];
				lc.CopyTo(l, 0);

				return l;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Recursive folder walk with the same " &gt;" indentation and depth handling as
		/// GetSubSiteList. Any folder whose URL contains "Forms" is skipped along with everything
		/// under it. The test is a case-sensitive substring match, so "Docs/OldForms" is skipped
		/// too. There is no catch block here, so errors reach the caller.
		/// </summary>
		private static ListItem[] GetSubFoldersList(SPFolder folder, int depth)
		{
			ListItemCollection lc = new ListItemCollection();
			int libCount = 0;
			string prefix = "";

			for (int i = 0; i < depth; i++)
			{
				prefix = prefix + " >";
			}

			foreach (SPFolder subFolder in folder.SubFolders)
			{
				if (subFolder.Url.IndexOf("Forms") == -1)
				{
					lc.Add(new ListItem(prefix + " " + subFolder.Name, subFolder.Url));
					libCount++;

					if (subFolder.SubFolders.Count > 0)
					{
						depth++;
						lc.AddRange(GetSubFoldersList(subFolder, depth));
						libCount = libCount + GetSubFoldersList(subFolder, depth).GetLength(0);
						depth--;
					}

				}

			}

			ListItem[] l = new ListItem[libCount];
			lc.CopyTo(l, 0);

			return l;
		}
		#endregion GetDocumentLibraryList(string server, string site)
			
		#region StripSpecialChars(string text)

		/// <summary>
		/// Strips special chars from string, using specified text
		/// </summary>
		/// <param name="text"></param>
		/// <returns>string</returns>
		public static string StripSpecialChars(string text)
		{
			// Removes each of the thirteen listed characters wherever it appears. "A&B-1(x)"
			// becomes "AB1x". Characters not listed, such as spaces, "_" or "/", are kept. A null
			// text throws.
			text = text.Replace("!", "");
			text = text.Replace("@", "");
			text = text.Replace("#", "");
			text = text.Replace("$", "");
			text = text.Replace("%", "");
			text = text.Replace("^", "");
			text = text.Replace("&", "");
			text = text.Replace("*", "");
			text = text.Replace("(", "");
			text = text.Replace(")", "");
			text = text.Replace("-", "");
			text = text.Replace("=", "");
			text = text.Replace("+", "");

			return text;
		}
		#endregion StripSpecialChars(string text)

		#region CheckFieldExist Routine
		/// <summary>
		/// Matches on the field's display Title, case-sensitively, not on its internal name.
		/// </summary>
		internal static bool CheckFieldExist(SPListItem listItem, string fieldName)
		{
			foreach (SPField field in listItem.Fields)
			{
				if (field.Title == fieldName)
				{
					return true;
				}
			}
			return false;
		}

		#endregion Check Field

        // Returns the server url

		#region ExtractServerFromURL

		public static string ExtractServerFromURL(string URL)
        {
            string ServerName = URL;
            ServerName = ServerName.Substring(0, ServerName.IndexOf("/", 8));
            return ServerName;
        }
        #endregion

        #region GetActionsXML()

        /// <summary>
        /// Gets workflow actions xml.
        /// </summary>
        /// <returns>string</returns>
        public static string GetActionsXML()
        {
            // Returns WorkflowActions.xml as text, read from disk once and then served from the
            // ASP.NET cache under "getActionsXML". A read failure is logged with event ID 2 and
            // rethrown wrapped, and nothing is cached then, so the next call tries the file again.
            string actionsXML = "";
            StreamReader workflowActions = null;
            HttpContext current = HttpContext.Current;

            if (current.Cache["getActionsXML"] == null)
            {
                try
                {
                    workflowActions = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\WorkflowActions.xml");
                    actionsXML = workflowActions.ReadToEnd();
                }
                catch (Exception e)
                {
                    WriteErrorToEventLog("Failed to load WorkflowActions.xml", FailedToLoadActionsXML);
                    throw new Exception("Failed to load WorkflowActions.xml", e);
                }
                finally
                {
                    if (workflowActions != null) 
					{
                        workflowActions.Close();
                    
					}
                }
                // Absolute expiry 24 hours from now. The zero TimeSpan is the
                // no-sliding-expiration value, so reading the entry does not extend it.
                current.Cache.Insert("getActionsXML", actionsXML, null, DateTime.Now.AddMinutes(Common.DefaultCacheTime), new TimeSpan(0));
            }
            else
            {
                actionsXML = (string)current.Cache["getActionsXML"];
            }
            return actionsXML;
        }
		#endregion GetActionsXML()

		#region GetReportsXML()

		/// <summary>
		/// Same read-and-cache pattern as GetActionsXML for WorkflowReports.xml. The cache key is
		/// the literal "GeReportsXML", and ClearContextCache must be given exactly that string to
		/// drop it.
		/// </summary>
		public static string GetReportsXML()
		{
			string reportsXML = "";
			StreamReader workflowReports = null;
			HttpContext current = HttpContext.Current;

			if (current.Cache["GeReportsXML"] == null)
			{

				try
				{
					workflowReports = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\WorkflowReports.xml");
					reportsXML = workflowReports.ReadToEnd();
				}
				catch (Exception e)
				{
					WriteErrorToEventLog("Failed to load WorkflowReports.xml", FailedToLoadActionsXML);
					throw new Exception("Failed to load WorkflowReports.xml", e);
				}
				finally
				{
					if (workflowReports != null)
					{
						workflowReports.Close();
					}
				}
				current.Cache.Insert("GeReportsXML", reportsXML, null, System.DateTime.Now.AddMinutes(Common.DefaultCacheTime), new TimeSpan(0));
			}
			else
			{
				reportsXML = (string)current.Cache["GeReportsXML"];
			}
			return reportsXML;
		}
		#endregion

		#region GetK2ConfigXML()

		/// <summary>
		/// Gets K2Config xml.
		/// </summary>
		/// <returns>string</returns>
		public static string GetK2ConfigXML()
		{
			// Same read-and-cache pattern for K2Config.xml under the key "K2ConfigXML".
			// GetSharePointServers, GetK2Server, GetDBServicesURL, GetFilterServicesURL and
			// GetConfigProcessName all read through this copy.
			string k2ConfigXML = "";
			StreamReader k2Config = null;
			HttpContext current = HttpContext.Current;

			if (current.Cache["K2ConfigXML"] == null)
			{
				try
				{
					k2Config = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\K2Config.xml");
					k2ConfigXML = k2Config.ReadToEnd();
				}
				catch (Exception e)
				{
					WriteErrorToEventLog("Failed to load K2Config.xml", FailedToLoadActionsXML);
					throw new Exception("Failed to load K2Config.xml", e);
				}
				finally
				{
                    if (k2Config != null)
                    {
						k2Config.Close();
                    }
				}

				current.Cache.Insert("K2ConfigXML", k2ConfigXML, null, System.DateTime.Now.AddMinutes(Common.DefaultCacheTime), new TimeSpan(0));
			}
			else
			{
				k2ConfigXML = (string)current.Cache["K2ConfigXML"];
			}
			return k2ConfigXML;
		}
		#endregion GetK2ConfigXML()

		#region Get Workflow Actions

		/// <summary>
		/// Gets Action details from WorkflowActions XML file.
		/// </summary>
		/// <returns>string</returns>
		public static ActionsCollection GetWorkflowActions(ResourceManager rm, CultureInfo ci)
		{
			// Builds one Action per Action element found anywhere in WorkflowActions.xml. Name and
			// Description are localized: the element text is used as a key into rm for culture ci.
			// Panel and IPCProcess are taken as written.
			ActionsCollection actions = new ActionsCollection();

			XmlDocument resources = new XmlDocument();

			resources.LoadXml(GetActionsXML());

			XmlNodeList xmlNodeList = resources.DocumentElement.SelectNodes("//Action");

			foreach (XmlNode node in xmlNodeList)
			{
				SourceCode.SharePointWorkflowServices2005.ConfigObject.Action action = new SourceCode.SharePointWorkflowServices2005.ConfigObject.Action();

				// ResourceManager.GetString returns null for a missing key, so an untranslated
				// name gives a null Name rather than an error.
				action.Name = rm.GetString(node.SelectSingleNode("Name").InnerText, ci);
				action.IPCProcess = node.SelectSingleNode("IPCProcess").InnerText;
				action.Panel = node.SelectSingleNode("Panel").InnerText;
				action.Description = rm.GetString(node.SelectSingleNode("Description").InnerText, ci);
				// AllowMultiple is a required attribute. bool.Parse accepts "true" or "false" in
				// any case and throws FormatException for anything else, including an empty value.
				action.AllowMultiple = bool.Parse(node.Attributes["AllowMultiple"].InnerText);
				// ActionBase keeps the unlocalized key, so it stays stable whatever the culture.
				action.ActionBase = node.SelectSingleNode("Name").InnerText;

				actions.Add(action);
			}
			return actions;
		}
		#endregion GetWorkflowActions(panelName) 

		#region Get Workflow Reports

		/// <summary>
		/// Reads every Report element and keeps only those whose Type equals type, compared
		/// case-sensitively. Every Report must have Name, Description, Panel and Type children, or
		/// SelectSingleNode returns null and the read throws, even for reports that would be
		/// filtered out.
		/// </summary>
		public static ReportsCollection GetWorkflowReports(string type)
		{
			ReportsCollection reports = new ReportsCollection();

			XmlDocument resources = new XmlDocument();
			resources.LoadXml(Common.GetReportsXML());

			XmlNodeList xmlNodeList = resources.SelectNodes("//Report");

			foreach (XmlNode node in xmlNodeList)
			{
				Report report = new Report();

				report.Name = node.SelectSingleNode("Name").InnerText;
				report.Description = node.SelectSingleNode("Description").InnerText;
				report.Panel = node.SelectSingleNode("Panel").InnerText;
				report.Type = node.SelectSingleNode("Type").InnerText;

				if (report.Type == type)
				{
					reports.Add(report);
				}
			}
			return reports;
		}

		#endregion

		#region GetK2Server
		/// <summary>
		/// Returns the K2 Server name.
		/// </summary>
		public static string GetK2Server
		{
			get
			{
				// Parses the whole cached configuration on each access. A missing
				// /Settings/K2Server element throws NullReferenceException.
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(GetK2ConfigXML());
				return xmlDoc.SelectSingleNode("/Settings/K2Server").InnerText;
			}
		}
		#endregion GetK2Server

		#region GetDBServicesURL
		/// <summary>
		/// Returns the Datbase URL name.
		/// </summary>
		public static string GetDBServicesURL
		{
			get
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(GetK2ConfigXML());
				return xmlDoc.SelectSingleNode("/Settings/DBServicesURL").InnerText;
			}
		}
		#endregion GetDBServicesURL

		#region GetFilterServicesURL
		/// <summary>
		/// Same pattern, reading /Settings/FilterServiceURL. Note the element name is singular
		/// "Service" while the property name is plural.
		/// </summary>
		public static string GetFilterServicesURL
		{
			get
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(GetK2ConfigXML());
				return xmlDoc.SelectSingleNode("/Settings/FilterServiceURL").InnerText;
			}
		}
		#endregion GetFilterServicesURL

		#region GetConfigProcessName
		/// <summary>
		/// Streams through the cached configuration and returns the text of the first element named
		/// ConfigProcName at any depth, or "" if there is none. ReadString returns only the
		/// element's text content.
		/// </summary>
		internal static string GetConfigProcessName()
		{
			string strXML = GetK2ConfigXML();
			StringReader sr = new StringReader(strXML);
			XmlTextReader xtr = new XmlTextReader(sr);

			while (xtr.Read())
			{
				if (xtr.Name == "ConfigProcName")
				{
					return xtr.ReadString();
				}
			}
			return "";
		}
		#endregion GetConfigProcessName

		#region Document Management

		#region GetFileDetailsFromK2
		/// <summary>
		/// Parses document XML in the form GetAttachedDocumentsXml produces and returns one File
		/// per document element. For each file that exists in spWeb, it copies the K2WorkflowData
		/// and K2WorkflowReport columns of the file's item, HTML-decoded. Files that do not exist
		/// are still returned, with ID set to -1.
		/// </summary>
		internal static FileCollection GetFileDetailsFromK2(string xml, SPWeb spWeb)
		{ 
			try
			{
				// Create new XML document load the data XML
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(xml);

				// Select all documents in data XML
				XmlNodeList xmlDocList = xmlDoc.SelectNodes("//document");
				FileCollection FilesCollection = new FileCollection();

				// Loop through all the documents and populate the files collection
				foreach (XmlNode docNode in xmlDocList)
				{
					SourceCode.SharePoint.HelperClasses.File file = new SourceCode.SharePoint.HelperClasses.File();

					foreach (XmlNode node in docNode.ChildNodes)
					{
						// Child names are matched ignoring case, and unknown children such as
						// workspace are ignored.
						switch (node.Name.ToLower())
						{
							case "server":
								file.ServerUrl = node.InnerText;
								break;
							case "site":
								file.SiteUrl = node.InnerText;
								break;
							case "folder":
								file.Folder = node.InnerText;
								break;
							case "docname":
								file.FileName = node.InnerText;
								break;                 
							case "filefullurl":
								file.FileFullURL = node.InnerText;
								break;    
						}
					}

					// Folder "Shared Documents" and docname "a.doc" give "Shared Documents/a.doc",
					// resolved relative to spWeb.
					file.FolderAndFileURL = file.Folder + "/" + file.FileName;
					
					if (spWeb.GetFile(file.FolderAndFileURL).Exists)
					{
						SPFolder theFolder = spWeb.GetFolder(file.Folder);
						foreach (SPFile listFile in theFolder.Files)
						{
							if (listFile.Name == file.FileName)
							{
								// Columns are found by display Title. A column that is present but
								// empty leaves the matching property unset.
								foreach (SPField field in listFile.Item.Fields)
								{
									if (field.Title == "K2WorkflowData")
									{
										if(listFile.Item["K2WorkflowData"] != null) 
											file.WorkflowDataXml = HttpUtility.HtmlDecode(listFile.Item["K2WorkflowData"].ToString());
									}
									else if (field.Title == "K2WorkflowReport")
									{
										if(listFile.Item["K2WorkflowReport"] != null) 
											file.ReportDataXml = HttpUtility.HtmlDecode(listFile.Item["K2WorkflowReport"].ToString());
									}
								}
								// Stops at the first file with a matching name, because names are
								// unique within a folder.
								break;
							}
						}
					}
					else
					{
						file.ID = -1;
					}

					FilesCollection.Add(file);
				}

				return FilesCollection;
			}
			catch
			{
				throw;
			}
		}
		#endregion GetFileDetailsFromK2
		
		#region GetFilesFromList
		/// <summary>
		/// Turns every item in spList that has a file into a File. Folder is always the list's root
		/// folder URL, even for files in subfolders, and ID is the item ID. The data column depends
		/// on the current page: K2ReportData on WorkflowReport.aspx, K2WorkflowData everywhere
		/// else. Either way it is stored HTML-decoded in WorkflowDataXml.
		/// </summary>
		internal static FileCollection GetFilesFromList(SPWeb spWeb, SPList spList)
		{
			try
			{

				FileCollection FilesCollection = new FileCollection();

				SPFile spFile = null;
				foreach (SPListItem item in spList.Items)
				{
					if (item.File != null)
					{
						spFile = item.File;

						SourceCode.SharePoint.HelperClasses.File file = new SourceCode.SharePoint.HelperClasses.File();
						file.FileName = spFile.Name;

						file.FolderAndFileURL = spFile.Url;

						file.Folder = spList.RootFolder.Url;
						// GetSiteURL drops the leading slash, so "/sites/a" is stored as
						// "sites/a", which is the form GetEventDetailXml joins with "/".
						file.SiteUrl = GetSiteURL(spList.ParentWeb.ServerRelativeUrl);
						file.ServerUrl = GetServerUrlOnly(spList.ParentWeb.Url);
						file.FileFullURL = spList.ParentWeb.Url + "/" + spFile.Url;
						file.ID = spFile.Item.ID;

						string WorkflowDataOrReport = "";

						// Depends on HttpContext.Current, so it works only inside a web request.
						// The test is a plain substring search on the full request URL.
						if ( System.Web.HttpContext.Current.Request.Url.ToString().IndexOf("WorkflowReport.aspx") > 0) 
						{
							WorkflowDataOrReport = "K2ReportData"; 

						} else 
						{
							WorkflowDataOrReport = "K2WorkflowData"; 
						}

						if(item[WorkflowDataOrReport] != null) 
							file.WorkflowDataXml = HttpUtility.HtmlDecode(item[WorkflowDataOrReport].ToString());

						FilesCollection.Add(file);
					}
				}

				return FilesCollection;
			}
			catch
			{
				throw;
			}
		}
		#endregion GetFilesFromList

		#region ClearContextCache
		/// <summary>
		/// Removes one entry from the ASP.NET cache. The keys used in this class are
		/// "getActionsXML", "GeReportsXML" and "K2ConfigXML", and removing one forces a fresh read
		/// from disk on the next call.
		/// </summary>
		internal static void ClearContextCache(string key)
		{
			System.Web.HttpContext.Current.Cache.Remove(key);
		}
		#endregion ClearContextCache

		#region CreateValidators
		/// <summary>
		/// Adds a CustomValidator that is already invalid to Page.Validators, so a validation
		/// summary on the page can list errorMessage. The validator is not added to the control
		/// tree, so its "*" text is not rendered anywhere by this call.
		/// </summary>
		public static void CreateValidators(string errorMessage, Page Page)
		{
			CustomValidator validator = new CustomValidator();
			
			validator.ErrorMessage = errorMessage;
			validator.Text = "*";
			validator.IsValid = false;
			Page.Validators.Add(validator);
		}
		#endregion Create Validators

		#region DoesListExist
		/// <summary>
		/// Matches list Title exactly and case-sensitively, stopping at the first match.
		/// </summary>
		internal static bool DoesListExist(SPWeb spWeb, string listName)
		{
			foreach (SPList spList in spWeb.Lists)
			{
				if (spList.Title == listName)
				{
					return true;
				}
			}
			return false;
		}
		#endregion DoesListExist

		#region GetAttachedDocumentsXML
		/// <summary>
		/// Builds &lt;spsdocuments&gt;&lt;documents&gt; with one numbered document element per
		/// file, followed by empty procinstid and documentid elements. GetFileDetailsFromK2 reads
		/// this format back. The input File objects are changed in place: a trailing "/" is removed
		/// from ServerUrl and a leading "/" is added to SiteUrl.
		/// </summary>
		internal static string GetAttachedDocumentsXml(SourceCode.SharePoint.HelperClasses.FileCollection files)
		{
			try
			{
				// Create the XML containing all the meta data for each file that is attached to the workflow.
				XmlDocument xmlDoc = new XmlDocument();
				XmlNode documentsNode = null;
				XmlNode childNode = null;
				int id = 0;

				xmlDoc.LoadXml("<spsdocuments></spsdocuments>");

				documentsNode = xmlDoc.CreateNode(XmlNodeType.Element, "documents", null);
				xmlDoc.DocumentElement.AppendChild(documentsNode);

				foreach (SourceCode.SharePoint.HelperClasses.File file in files)
				{
					// ids start at 1 and follow the collection's enumeration order.
					id++;

					childNode = xmlDoc.CreateNode(XmlNodeType.Element, "document", null);
					childNode.Attributes.Append((XmlAttribute)xmlDoc.CreateNode(XmlNodeType.Attribute, "id", null));
					childNode.Attributes.GetNamedItem("id").Value = id.ToString();
					documentsNode.AppendChild(childNode);

					XmlNode newElem = xmlDoc.CreateNode(XmlNodeType.Element, "server", null);
					if (file.ServerUrl.EndsWith("/"))
					{
						file.ServerUrl = file.ServerUrl.Substring(0, file.ServerUrl.Length - 1);
					}
					newElem.InnerText = file.ServerUrl;
					childNode.AppendChild(newElem);

					newElem = xmlDoc.CreateNode(XmlNodeType.Element, "site", null);
					if (!file.SiteUrl.StartsWith("/"))
					{
						file.SiteUrl = "/" + file.SiteUrl;
					}
					newElem.InnerText = file.SiteUrl;
					childNode.AppendChild(newElem);

					// workspace is always written empty, and GetFileDetailsFromK2 ignores it.
					newElem = xmlDoc.CreateNode(XmlNodeType.Element, "workspace", null);
					childNode.AppendChild(newElem);

					newElem = xmlDoc.CreateNode(XmlNodeType.Element, "folder", null);
					newElem.InnerText = file.Folder;
					childNode.AppendChild(newElem);

					newElem = xmlDoc.CreateNode(XmlNodeType.Element, "docname", null);
					newElem.InnerText = file.FileName;
					childNode.AppendChild(newElem);

					newElem = xmlDoc.CreateNode(XmlNodeType.Element, "filefullurl", null);
					newElem.InnerText = file.ServerUrl + file.SiteUrl + "/" + file.Folder + "/" + file.FileName;
					childNode.AppendChild(newElem);
				}

				// Add empty elements for the process instance id and the document id
				childNode = xmlDoc.CreateNode(XmlNodeType.Element, "procinstid", null);
				xmlDoc.DocumentElement.AppendChild(childNode);

				childNode = xmlDoc.CreateNode(XmlNodeType.Element, "documentid", null);
				xmlDoc.DocumentElement.AppendChild(childNode);

				return xmlDoc.OuterXml;
			}
			catch
			{
				throw;
			}
		}
		#endregion GetAttachedDocumentsXML

		#region GetEventDetailXML
		internal static string GetEventDetailXml(SourceCode.SharePoint.HelperClasses.File file)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();

				string sSiteFullURL = file.ServerUrl + "/" + file.SiteUrl;
				string sDocLibRelURL = file.SiteUrl + "/" + file.Folder;
				string sDocLibFullURL = file.ServerUrl + "/" + file.SiteUrl + "/" + file.Folder;
				string sFileRelativeURL = file.SiteUrl + "/" + file.FolderAndFileURL;
				string sFileFullURL = file.ServerUrl + "/" + file.SiteUrl + "/" + file.FolderAndFileURL;

				xmlDoc.LoadXml("<EventData></EventData>");

				// Event Type (Manual (Set as Data Field) or Automatic (Per Event)
				XmlNode tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "EventType", null);
				tempNode.InnerText = "Manual";
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "ServerUrl", null);
				tempNode.InnerText = file.ServerUrl;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "SiteFullUrl", null);
				tempNode.InnerText = sSiteFullURL;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "SiteRelativeUrl", null);
				tempNode.InnerText = "/" + file.SiteUrl;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "DocumentLibrary", null);
				tempNode.InnerText = file.Folder;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "DocumentLibraryRelativeUrl", null);
				tempNode.InnerText = sDocLibRelURL;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "DocumentLibraryFullUrl", null);
				// HtmlEncode runs before InnerText, which escapes again. A URL containing "a&b"
				// therefore appears as "a&amp;amp;b" in OuterXml and must be decoded twice by the
				// reader. The same applies to FileFullUrl.
				tempNode.InnerText = HttpUtility.HtmlEncode(sDocLibFullURL);
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "FileName", null);
				tempNode.InnerText = file.FileName;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "FileRelativeUrl", null);
				tempNode.InnerText = sFileRelativeURL;
				xmlDoc.DocumentElement.AppendChild(tempNode);

				tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "FileFullUrl", null);
				tempNode.InnerText = HttpUtility.HtmlEncode(sFileFullURL);
				xmlDoc.DocumentElement.AppendChild(tempNode);

				return xmlDoc.OuterXml;
			}
			catch
			{
				throw;
			}
		}
		#endregion GetEventDetailXML

		#region GetSiteURL
		/// <summary>
		/// Drops the first character: "/sites/a" gives "sites/a", and "/" gives "". An empty string
		/// throws ArgumentOutOfRangeException, which is rethrown.
		/// </summary>
		internal static string GetSiteURL(string siteURL)
		{
			try
			{
				// Returns the server relative url for the site
				return siteURL.Substring(1, siteURL.Length - 1).ToString();
			}
			catch
			{
				throw;
			}
		}
		#endregion GetSiteURL

		#region GetServerUrlOnly
		internal static string GetServerUrlOnly(string fullSiteUrl)
		{
			string[] urlParts;

			string sUrlOnly;

			try
			{
				urlParts = fullSiteUrl.Split('/');
				sUrlOnly = HttpUtility.UrlDecode("http://" + urlParts.GetValue(2).ToString());

			}
			catch (Exception e)
			{
				throw new Exception("Method: GetServerUrlOnly; Error: " + e.Message);
			}

			return sUrlOnly;
		}
		#endregion GetServerUrlOnly

		#region HasFilesCheckedOut
		/// <summary>
		/// Returns true at the first file whose CheckOutStatus is not None, and false for an empty
		/// collection. Each FolderAndFileURL is resolved relative to spWeb.
		/// </summary>
		public static bool HasFilesCheckedOut(SPWeb spWeb, FileCollection files)
		{
			try
			{
				foreach (SourceCode.SharePoint.HelperClasses.File refFile in files)
				{
					SPFile spFile = spWeb.GetFile(refFile.FolderAndFileURL);

					if (spFile.CheckOutStatus != SPFile.SPCheckOutStatus.None)
					{
						return true;
					}

				}

				return false;
			}
			catch
			{
				throw;
			}
		}
		#endregion HasFilesCheckedOut

		#endregion

		#region SerializeData

		/// <summary>
		/// Serializes config class into xml.
		/// </summary>
		/// <param name="theClass"></param>
		/// <param name="type"></param>
		/// <returns>string</returns>
		internal static string SerializeData(object theClass, System.Type type)
		{
			// Serializes theClass with an XmlSerializer for type. Because StringWriter reports
			// UTF-16, the XML declaration says utf-16 whatever encoding is later used to store the
			// string.
			string xmlizedString = "";
 
			try
			{
				XmlSerializer serializer = new XmlSerializer(type);
				StringWriter stringWriter = new StringWriter();
				serializer.Serialize(stringWriter, theClass);
				xmlizedString = stringWriter.ToString();
			}
			catch
			{
				throw;
			}
			return xmlizedString;
		}
		#endregion SerializeData(object myObject)

		#region DeSerializeData

		/// <summary>
		/// Deserializes xml into config class.
		/// </summary>
		/// <param name="theClass"></param>
		/// <param name="ClassData"></param>
		/// <param name="type"></param>
		/// <returns>object</returns>
		internal static object DeSerializeData(object theClass, string ClassData, System.Type type)
		{
			// The incoming theClass value is ignored and replaced by the deserialized object. The
			// caller must cast the result to type. Malformed XML throws InvalidOperationException
			// from XmlSerializer.
			try
			{
				XmlSerializer serializer = new XmlSerializer(type);
				StringReader stringReader = new StringReader(ClassData);
				theClass = serializer.Deserialize(stringReader);
				return theClass;
			}
			catch
			{
				throw;
			}
		}
		#endregion DeSerializeData(object myObject)

		#region DoesConfigListExist
		/// <summary>
		/// Same Title match as DoesListExist, fixed to ConfigListName ("WorkflowConfiguration").
		/// </summary>
		internal static bool DoesConfigListExist(SPWeb spWeb)
		{
			foreach (SPList spList in spWeb.Lists)
			{
				if (spList.Title == ConfigListName)
				{
					return true;
				}
			}
			return false;
		}
		#endregion DoessConfigListExist

		#region PublishWorkflow
		/// <summary>
		/// Starts a ConfigProcess instance that carries the serialized configuration, uses the
		/// workflow title as its folio, and sets Action to "Publish". OriginalEvent is set to ""
		/// when the saved OrigEvent state equals the configured event, and to the saved event
		/// otherwise, so the process can tell when the event has changed. The connection is closed
		/// in finally on every path.
		/// </summary>
		public static void PublishWorkflow(CWFData cWFData)
		{
			Connection k2Con = null;
			try
			{
				k2Con = new Connection();
				k2Con.Open(GetK2Server, Common.ConnString);
				ProcessInstance ProcInst = k2Con.CreateProcessInstance(ConfigProcess);

				ProcInst.XmlFields[ConfigurationWorkflowXmlField].Value = cWFData.WFConfig.getSerializedXML();
				ProcInst.Folio = cWFData.WFConfig.Settings.Title;

				if (cWFData.myState["OrigEvent"] == cWFData.WFConfig.Settings.Event)
				{
					ProcInst.DataFields["OriginalEvent"].Value= "";
				}
				else
				{
					ProcInst.DataFields["OriginalEvent"].Value= cWFData.myState["OrigEvent"];
				}

				ProcInst.DataFields["Action"].Value= "Publish"; 
				k2Con.StartProcessInstance(ProcInst, true);
			}
			catch(Exception ex)
			{
				// Rethrows as a plain Exception with the caught message and the caught exception's
				// inner exception. The caught exception itself, its type and its stack trace are
				// not kept.
				throw new Exception(ex.Message, ex.InnerException);
			}
			finally
			{
				if (k2Con != null)
				{
					k2Con.Close(); 
				}
			}
		}
		#endregion PublishWorkflow

		#region RemoveWorkflow
		/// <summary>
		/// Same sequence as PublishWorkflow with Action set to "Remove" and the folio prefixed with
		/// "Remove process: ". OriginalEvent is not set here.
		/// </summary>
		public static void RemoveWorkflow(Config config)
		{
			Connection k2Con = null;
			try
			{
				k2Con = new Connection();
				k2Con.Open(GetK2Server, Common.ConnString);
				ProcessInstance ProcInst = k2Con.CreateProcessInstance(ConfigProcess);

				ProcInst.XmlFields[ConfigurationWorkflowXmlField].Value = config.getSerializedXML();
				ProcInst.Folio = "Remove process: "+ config.Settings.Title;
				ProcInst.DataFields["Action"].Value= "Remove"; 
				k2Con.StartProcessInstance(ProcInst, true);
			}
			catch(Exception ex)
			{
				throw new Exception(ex.Message, ex.InnerException);
			}
			finally
			{
				if (k2Con != null)
				{
					k2Con.Close(); 
				}
			}
		}

		#endregion RemoveWorkflow

		#region ObjectCopy
		/// <summary>
		/// Makes a deep copy by binary-serializing obj into memory and deserializing it again.
		/// Every object in the graph must be serializable, or Serialize throws
		/// SerializationException. The 5000-byte capacity is only a starting size, and the stream
		/// grows as needed.
		/// </summary>
		public static object ObjectCopy(object obj)
		{
			object newObj = null;
			MemoryStream ms = new MemoryStream(5000);
			// The Clone streaming context is passed to custom serialization code that checks the
			// context state.
			BinaryFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
			formatter.Serialize(ms, obj);
			// The stream is rewound so Deserialize reads from the start of the bytes just written.
			ms.Seek(0, 0);
			newObj = formatter.Deserialize(ms);

			ms.Close();

			return newObj;
		}

		#endregion

		#region MasterStateCheck
		public static void MasterStateCheck(CWFData cWFData)
		{
			string uniqueID=cWFData.myState["UniqueWFID"];
		}
		#endregion

	}
}
