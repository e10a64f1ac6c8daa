using System;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// The project's page base: the web object's page base with the project's permission check.
	/// </summary>
	public class PageBase : SourceCode.SharePointWorkflowServicesWebObject.PageBase
	{
		/// <summary>
		/// Whether the user holds the permission.
		/// </summary>
		public bool HasPermission(SecurityHelper.PermissionTypes type)
		{
			// Checks against the PermissionList held by the web object's page base.
			return SecurityHelper.HasPermission(PermissionList, type);
		}

		/// <summary>
		/// Reads the request's SharePoint objects again (after the state was taken from Context.Items).
		/// </summary>
		public void InitObjects()
		{
			LoadRequestObjects();
		}
	}
}
