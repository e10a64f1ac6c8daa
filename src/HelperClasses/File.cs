using System;
using System.Collections;

namespace SourceCode.SharePoint.HelperClasses
{
	/// <summary>
	/// A document of a library attached to (or selected for) a workflow. Urls: Folder and FolderAndFileURL
	/// web-relative, SiteUrl the web's server-relative url without its leading "/", ServerUrl "http://host".
	/// </summary>
	[Serializable]
	public class File
	{
		public int ID;
		public string FileName = "";
		public string Folder = "";
		public string FolderAndFileURL = "";
		public string FileFullURL = "";
		public string ServerUrl = "";
		public string SiteUrl = "";
		public string Image = "";
		public string WorkflowDataXml = "";
		public string ReportDataXml = "";
	}

	/// <summary>
	/// A list of documents.
	/// </summary>
	[Serializable]
	public class FileCollection : CollectionBase
	{
		public File this[int index]
		{
			get { return (File)List[index]; }
		}

		public int Add(File file)
		{
			return List.Add(file);
		}

		public void Remove(File file)
		{
			List.Remove(file);
		}
	}
}
