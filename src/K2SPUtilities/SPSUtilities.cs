using System;
using System.Net;

namespace SourceCode.K2SPUtilities
{
	/// <summary>
	/// SharePoint utilities: the credentials for calling a SharePoint web service.
	/// </summary>
	public class SPSUtilities
	{
		/// <summary>
		/// The credentials of the process for the SharePoint site at the url.
		/// </summary>
		public ICredentials GetCredentials(string url)
		{
			return CredentialCache.DefaultCredentials;
		}
	}
}
