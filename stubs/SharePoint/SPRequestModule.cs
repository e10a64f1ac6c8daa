// Stand-in for what SharePoint (WSS 2.0) does on each request: maps <web url>/_layouts/... to the site's /_layouts/...
// with that web bound for SPControl, signs the user in from the Basic authorization header (user name only), and
// answers the access-denied page and a library's default view.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
	public class SPRequestModule : IHttpModule
	{
		public void Init(HttpApplication app)
		{
			app.BeginRequest += new EventHandler(OnBeginRequest);
			app.AuthenticateRequest += new EventHandler(OnAuthenticateRequest);
		}

		public void Dispose()
		{
		}

		private void OnBeginRequest(object sender, EventArgs e)
		{
			HttpContext context = ((HttpApplication)sender).Context;
			string path = context.Request.Path;
			if (path.ToLower().EndsWith("/_layouts/1033/reqacc.aspx"))
			{
				Answer(context, "<h1>Access denied</h1>");
				return;
			}
			if (path.ToLower().EndsWith("/forms/allitems.aspx"))
			{
				string folderUrl = path.Substring(0, path.Length - "/Forms/AllItems.aspx".Length);
				SPFolder folder = new SPSite(context.Request.Url.GetLeftPart(UriPartial.Authority) + folderUrl).OpenWeb().GetFolder(folderUrl);
				StringBuilder html = new StringBuilder("<h1>" + HttpUtility.HtmlEncode(folder.Name) + "</h1><ul>");
				foreach (SPFile file in folder.Files)
				{
					html.Append("<li>" + HttpUtility.HtmlEncode(file.Name) + "</li>");
				}
				Answer(context, html.Append("</ul>").ToString());
				return;
			}
			int i = path.ToLower().IndexOf("/_layouts/");
			if (i > 0)
			{
				context.Items[SPControl.WebUrlKey] = path.Substring(0, i);
				context.RewritePath(path.Substring(i) + context.Request.Url.Query);
			}
		}

		private static void Answer(HttpContext context, string body)
		{
			context.Response.ContentType = "text/html";
			context.Response.Write("<html><body>" + body + "</body></html>");
			context.ApplicationInstance.CompleteRequest();
		}

		private void OnAuthenticateRequest(object sender, EventArgs e)
		{
			HttpContext context = ((HttpApplication)sender).Context;
			string login = "";
			string header = context.Request.Headers["Authorization"];
			if (header != null && header.StartsWith("Basic "))
			{
				login = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
				if (login.IndexOf(':') > -1)
				{
					login = login.Substring(0, login.IndexOf(':'));
				}
			}
			// With no Basic header the stub signs the request in as the store's default login,
			// where a real server would refuse it or ask for credentials.
			if (login.Length == 0)
			{
				login = SPStore.DefaultLogin(SPStore.Load());
			}
			context.User = new GenericPrincipal(new SPIdentity(login), new string[0]);
			System.Threading.Thread.CurrentPrincipal = context.User;
		}
	}

	/// <summary>
	/// A Windows identity (of the process's token, so that Impersonate works) whose Name is the SharePoint login.
	/// </summary>
	internal class SPIdentity : WindowsIdentity
	{
		private string login;

		internal SPIdentity(string login) : base(WindowsIdentity.GetCurrent().Token)
		{
			this.login = login;
		}

		public override string Name
		{
			get { return login; }
		}

		public override bool IsAuthenticated
		{
			get { return true; }
		}
	}
}
