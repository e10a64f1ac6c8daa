namespace SharePointWorkflowServices.ClientEventPages
{
	using System;
	using SourceCode.SharePoint.HelperClasses;
	using SourceCode.SharePoint.UserControls;
	using SourceCode.SharePointWorkflowServicesWebObject;

	/// <summary>
	///		Picks more documents of the site to attach to the item.
	/// </summary>
	public class AddDocument : UCBase
	{
		protected FolderFileView FolderFileView1;

		#region Member Variables

		public event SaveAttachedFiles SaveFiles;
		public delegate void SaveAttachedFiles(FileCollection files);

		#endregion

		#region Methods

		/// <summary>
		///		Opens the folder of the item's first document when the panel is entered anew.
		/// </summary>
		public void SetupControls()
		{
			if (ucCWFData.myState["ShowInitial"] == "true")
			{
				FolderFileView1.WebTitle = spWeb.ServerRelativeUrl;
				FolderFileView1.ListName = spList.RootFolder.Name;
				FolderFileView1.FolderPath = AttachedFiles[0].Folder;
				FolderFileView1.Width = 200;
				FolderFileView1.ShowInitial = true;
				ucCWFData.myState["ShowInitial"] = "false";
			}
		}

		#endregion

		#region Event Handlers

		private void Page_Load(object sender, System.EventArgs e)
		{
			FolderFileView1.AttachedFiles = AttachedFiles;
			FolderFileView1.SaveTheFiles += new FolderFileView.SaveAllFiles(FolderFileView1_SaveTheFiles);
			FolderFileView1.BackClicked += new FolderFileView.ClickBack(FolderFileView1_BackClicked);
			FolderFileView1.FolderSelected += new FolderFileView.SelectFolder(FolderFileView1_FolderSelected);
		}

		private void FolderFileView1_SaveTheFiles(FileCollection files)
		{
			SaveFiles(files);
		}

		private void FolderFileView1_BackClicked(EventArgs e)
		{
			ucCWFData.ucPage = ucCWFData.ucBackPage;
			MoveNextPage();
		}

		private void FolderFileView1_FolderSelected(string folderUrl, string listName)
		{
			FolderFileView1.FolderPath = folderUrl;
			FolderFileView1.ListName = listName;
		}

		#endregion

		#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
