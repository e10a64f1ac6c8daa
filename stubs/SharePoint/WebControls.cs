// Stand-in for SharePoint (WSS 2.0) web controls: SPControl (the request's site and web, bound by SPRequestModule)
// and the page controls of the SharePoint layout pages, which render nothing here.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
	public class SPControl : Control
	{
		internal const string WebUrlKey = "SPWebUrl";

		public static Microsoft.SharePoint.SPSite GetContextSite(HttpContext context)
		{
			return GetContextWeb(context).Site;
		}

		/// <summary>
		/// The web bound to the request by SPRequestModule (the root web if none), one object per request.
		/// </summary>
		public static Microsoft.SharePoint.SPWeb GetContextWeb(HttpContext context)
		{
			Microsoft.SharePoint.SPWeb web = (Microsoft.SharePoint.SPWeb)context.Items["SPWeb"];
			if (web == null)
			{
				string url = (string)context.Items[WebUrlKey];
				web = new Microsoft.SharePoint.SPSite(context.Request.Url.GetLeftPart(UriPartial.Authority) + (url == null ? "/" : url)).OpenWeb();
				context.Items["SPWeb"] = web;
			}
			return web;
		}
	}

	/// <summary>
	/// A SharePoint page control that renders nothing here.
	/// </summary>
	public class EmptyControl : WebControl
	{
		protected override void Render(HtmlTextWriter writer)
		{
		}
	}

	public class CssLink : EmptyControl { }
	public class CustomJSUrl : EmptyControl { }
	public class FormDigest : EmptyControl { }
	public class Navigation : EmptyControl { }
	public class PortalConnection : EmptyControl { }
	public class ProjectProperty : EmptyControl { }
	public class Theme : EmptyControl { }
	public class ViewSearchForm : EmptyControl { }
}
