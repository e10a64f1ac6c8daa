/*
 * Starts one isolated site per test class. It copies the seed data and the web folder into a new
 * temp directory, makes sure an LDAP server is listening on port 3890, and runs bin/Host.exe under
 * mono on a free loopback port, with SWS_DATA pointing at the data copy. Browser plays the user
 * agent: Get fetches a page, PostBack and PostFile rebuild that page's form from Html, and Send
 * submits it with cookies and Basic auth, following redirects itself. Every call overwrites Url,
 * Html and Status on the same Browser and returns it, so calls chain and each postback starts from
 * the last page loaded.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SharePointWorkflowServices.Tests
{
	/// <summary>
	/// One running site per test class: a fresh data folder and copy of web/ laid from the seeds, slapd, and the host on a free port.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		/// <summary>
		/// Found once, by walking up from the test binaries to the folder that holds the solution
		/// file.
		/// </summary>
		public static readonly string Root = FindRoot();
		public const string ListId = "{0d7b3a52-2c1e-4b8f-9a6d-5e4f3c2b1a01}";
		/// <summary>
		/// Data is the copy the host reads and the tests edit, and Web is the copy the host serves.
		/// </summary>
		public readonly string Data, Web, BaseUrl;
		Process host;

		public SiteFixture()
		{
			// The "N" format gives 32 hex digits with no hyphens, so each fixture gets its own
			// directory.
			string dir = Path.Combine(Path.GetTempPath(), "sws-test-" + Guid.NewGuid().ToString("N"));
			Data = Path.Combine(dir, "data");
			Web = Path.Combine(dir, "web");
			Directory.CreateDirectory(Data);
			Copy(Path.Combine(Root, "stubs/SharePoint/seed"), Path.Combine(Data, "sharepoint"));
			File.Copy(Path.Combine(Root, "stubs/K2/seed.xml"), Path.Combine(Data, "k2.xml"));
			Copy(Path.Combine(Root, "web"), Web);
			StartLdap();
			int port = FreePort();
			BaseUrl = "http://127.0.0.1:" + port;
			ProcessStartInfo psi = new ProcessStartInfo("mono", "bin/Host.exe " + port + " " + Web);
			psi.WorkingDirectory = Web;
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["SWS_DATA"] = Data;
			// MONO_IOMAP=all makes mono resolve file paths case-insensitively, and TMPDIR keeps
			// the host's temp files inside the fixture directory.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			psi.EnvironmentVariables["TMPDIR"] = dir;
			host = Process.Start(psi);
			// Blocks until the host writes its first output line before the constructor returns.
			host.StandardOutput.ReadLine();
		}

		/// <summary>
		/// The URL of a page of the site, e.g. Url("ConfigureWorkflow.aspx?Folder=Shared%20Documents").
		/// </summary>
		public string Url(string page)
		{
			return BaseUrl + "/sites/demo/_layouts/K2V3/SWS/" + page;
		}

		public Browser Browser(string user)
		{
			return new Browser(user);
		}

		public string ReadData(string name)
		{
			return File.ReadAllText(Path.Combine(Data, name));
		}

		public void WriteData(string name, string text)
		{
			File.WriteAllText(Path.Combine(Data, name), text);
		}

		/// <summary>
		/// Replaces text in a file of the data folder and returns the file as it was, for the test to put back with WriteData.
		/// </summary>
		public string ChangeData(string name, string from, string to)
		{
			string was = ReadData(name);
			// Fails the test when from is absent, so a replacement that changes nothing cannot
			// pass unnoticed.
			Xunit.Assert.Contains(from, was);
			WriteData(name, was.Replace(from, to));
			return was;
		}

		public void Dispose()
		{
			// Kill throws if the process has already exited, and that exception is ignored.
			try { host.Kill(); } catch {}
		}

		static string FindRoot()
		{
			string d = AppDomain.CurrentDomain.BaseDirectory;
			while(!File.Exists(Path.Combine(d, "SharePointWorkflowServices.sln")))
				d = Path.GetDirectoryName(d.TrimEnd('/'));
			return d;
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach(string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach(string d in Directory.GetDirectories(from))
				Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}

		static int FreePort()
		{
			// Port 0 makes the system choose a free port, and the listener is stopped so the host
			// can bind it.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// Serialises fixtures that start at the same time, so only one of them launches the LDAP
		/// server.
		/// </summary>
		static readonly object ldapLock = new object();
		static void StartLdap()
		{
			lock(ldapLock)
			{
				// A successful connection means a server is already running, and a refused one
				// throws SocketException and falls through to the start.
				try { new TcpClient("127.0.0.1", 3890).Close(); return; } catch(SocketException) {}
				Process p = Process.Start("bash", "\"" + Path.Combine(Root, "stubs/ldap/start.sh") + "\" \"" + Path.Combine(Path.GetTempPath(), "sws-ldap-" + Guid.NewGuid().ToString("N")) + "\" 3890");
				// Waits for the start script to exit.
				p.WaitForExit();
			}
		}
	}

	/// <summary>
	/// A signed-in user's browser: GET a page, then post its form back with the control that was clicked.
	/// </summary>
	public class Browser
	{
		/// <summary>
		/// With null, requests carry no Authorization header.
		/// </summary>
		readonly string user;
		/// <summary>
		/// Kept for the Browser's lifetime, so cookies set by any response, redirects included, go
		/// with every later request.
		/// </summary>
		readonly CookieContainer cookies = new CookieContainer();
		public string Url, Html;
		public int Status;

		public Browser(string user)
		{
			this.user = user;
		}

		public Browser Get(string url)
		{
			return Send(url, null, null);
		}

		/// <summary>
		/// Posts the page's form back. target is the clicked control's name: a button (sent as name=value) or,
		/// for a link button or hand-made __doPostBack, the __EVENTTARGET; fields override the form's values.
		/// </summary>
		public Browser PostBack(string target, string argument, params string[] fields)
		{
			return PostFile(target, argument, null, null, fields);
		}

		/// <summary>
		/// As PostBack, sending the form as multipart/form-data with fileContent as the file input fileField.
		/// </summary>
		public Browser PostFile(string target, string argument, string fileField, string fileContent, params string[] fields)
		{
			NameValueCollection form = Form();
			// Treats target as a submit button when an input of type submit has that name, with
			// the attributes in either order.
			bool button = Regex.IsMatch(Html, "<input[^>]*type=\"submit\"[^>]*name=\"" + Regex.Escape(target) + "\"", RegexOptions.IgnoreCase)
				|| Regex.IsMatch(Html, "<input[^>]*name=\"" + Regex.Escape(target) + "\"[^>]*type=\"submit\"", RegexOptions.IgnoreCase);
			if(button)
				form[target] = Attr(Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(target) + "\"[^>]*>").Value, "value") ?? "";
			else
			{
				// Otherwise acts like __doPostBack, which the page handles through these two
				// fields.
				form["__EVENTTARGET"] = target;
				form["__EVENTARGUMENT"] = argument ?? "";
			}
			// fields holds name/value pairs, so ("txtName", "x") sets txtName; an unpaired last
			// entry is ignored.
			for(int i = 0; i + 1 < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			StringBuilder body = new StringBuilder();
			foreach(string k in form.AllKeys)
			{
				if(fileField != null)
					body.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + k + "\"\r\n\r\n" + form[k] + "\r\n");
				else
					body.Append(HttpUtility.UrlEncode(k)).Append('=').Append(HttpUtility.UrlEncode(form[k])).Append('&');
			}
			if(fileField != null)
				body.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"upload.xml\"\r\nContent-Type: text/xml\r\n\r\n" + fileContent + "\r\n--" + Boundary + "--\r\n");
			Match action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			// The action is HTML-decoded (&amp; becomes &) and resolved against the current Url;
			// with no form action, the post goes to the current page.
			string url = action.Success ? new Uri(new Uri(Url), HttpUtility.HtmlDecode(action.Groups[1].Value)).ToString() : Url;
			return Send(url, body.ToString(), fileField != null ? "multipart/form-data; boundary=" + Boundary : "application/x-www-form-urlencoded");
		}

		/// <summary>
		/// The values the form would send: inputs (checked boxes only), selected options and text areas.
		/// </summary>
		public NameValueCollection Form()
		{
			NameValueCollection form = new NameValueCollection();
			foreach(Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
			{
				string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
				// Skips unnamed inputs, buttons, file inputs and any tag containing " disabled".
				if(name == null || type == "submit" || type == "button" || type == "image" || type == "file" || m.Value.IndexOf(" disabled") >= 0)
					continue;
				// A checkbox or radio is kept only if its tag contains "checked" anywhere; a later
				// input with the same name replaces an earlier one.
				if((type == "checkbox" || type == "radio") && m.Value.IndexOf("checked") < 0)
					continue;
				// A checked checkbox with no value sends "on".
				form[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
			}
			foreach(Match m in Regex.Matches(Html, "<select([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string name = Attr(m.Groups[1].Value, "name");
				Match opt = Regex.Match(m.Groups[2].Value, "<option[^>]*selected=\"selected\"[^>]*>", RegexOptions.IgnoreCase);
				if(!opt.Success)
					opt = Regex.Match(m.Groups[2].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
				// Uses the selected option, or else the first one; multiple and disabled selects
				// are skipped.
				if(name != null && opt.Success && m.Groups[1].Value.IndexOf("multiple") < 0 && m.Groups[1].Value.IndexOf(" disabled") < 0)
					form[name] = Attr(opt.Value, "value");
			}
			foreach(Match m in Regex.Matches(Html, "<textarea([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				if(Attr(m.Groups[1].Value, "name") != null)
					form[Attr(m.Groups[1].Value, "name")] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
			return form;
		}

		static string Attr(string tag, string name)
		{
			// The leading \s keeps "name" from matching inside "data-name". The result is null
			// when the attribute is absent and HTML-decoded otherwise.
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
		}

		const string Boundary = "----SwsTestBoundary";

		Browser Send(string url, string body, string contentType)
		{
			// Redirects are followed here, not by HttpWebRequest, so cookies from 3xx responses
			// land in the container and Url ends as the final page.
			for(int hops = 0; ; hops++)
			{
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
				req.CookieContainer = cookies;
				req.AllowAutoRedirect = false;
				req.Timeout = 120000;
				if(user != null)
					req.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":x"));
				if(body != null)
				{
					req.Method = "POST";
					req.ContentType = contentType;
					byte[] b = Encoding.UTF8.GetBytes(body);
					using(Stream s = req.GetRequestStream())
						s.Write(b, 0, b.Length);
				}
				HttpWebResponse resp;
				try { resp = (HttpWebResponse)req.GetResponse(); }
				catch(WebException ex) { resp = (HttpWebResponse)ex.Response; if(resp == null) throw; }
				using(resp)
				{
					Url = url;
					Status = (int)resp.StatusCode;
					Html = new StreamReader(resp.GetResponseStream()).ReadToEnd();
					string location = resp.Headers["Location"];
					// Up to six redirects are followed; the seventh response is returned even if
					// it redirects.
					if(location == null || Status < 300 || Status >= 400 || hops > 5)
						return this;
					url = new Uri(new Uri(url), location).ToString();
					// A redirect is followed as a GET, so the POST body is not sent again.
					body = null;
				}
			}
		}
	}
}
