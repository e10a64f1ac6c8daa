using System;
using Microsoft.SharePoint;

namespace SourceCode.SharePoint.HelperClasses
{
	/// <summary>
	/// SharePoint helpers of the document controls; they hand on to SharePointWorkflowServices.Common.
	/// </summary>
	public class SPSHelper
	{
		/// <summary>
		/// The documents listed in an AttachedDocuments XML (&lt;spsdocuments&gt;&lt;documents&gt;&lt;document&gt;...),
		/// as written by Common.GetAttachedDocumentsXml.
		/// </summary>
		public static FileCollection GetFileDetailsFromK2(string attachedDocumentsXml, SPWeb web)
		{
			return global::SharePointWorkflowServices.Common.GetFileDetailsFromK2(attachedDocumentsXml, web);
		}

		public static string GetSiteURL(string serverRelativeUrl)
		{
			return global::SharePointWorkflowServices.Common.GetSiteURL(serverRelativeUrl);
		}

		public static string GetServerUrlOnly(string url)
		{
			return global::SharePointWorkflowServices.Common.GetServerUrlOnly(url);
		}
	}
}
