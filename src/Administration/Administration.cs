using System;
using System.Collections;

namespace SourceCode.SharePoint.Administration
{
	/// <summary>
	/// Named only by using-aliases in ProcessUserView, SiteGroups and Stages.
	/// </summary>
	public class DataField
	{
	}

	public class DataFieldCollection : CollectionBase
	{
	}

	public class Process
	{
	}

	public class ProcessCollection : CollectionBase
	{
	}
}
