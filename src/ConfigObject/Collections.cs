using System;
using System.Collections;
using SharePointWorkflowServices;

namespace SourceCode.SharePointWorkflowServices2005.ConfigObject
{
	/// <summary>
	/// An object with a position (Order/Number) in its collection.
	/// </summary>
	public interface ISortableObject
	{
		int getOrder();
		void setOrder(int order);
	}

	/// <summary>
	/// A collection whose items carry their own position: an added item goes to the end,
	/// and the positions are renumbered 0..n-1 after a remove or a resort.
	/// </summary>
	[Serializable]
	public abstract class SortableCollection : CollectionBase
	{
		protected override void OnInsert(int index, object value)
		{
			((ISortableObject)value).setOrder(index);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Renumber();
		}

		/// <summary>
		/// Removes the item at the given position (nothing when there is none, e.g. -1 for a stage never added).
		/// </summary>
		public void Remove(int index)
		{
			if (index >= 0 && index < Count)
			{
				RemoveAt(index);
			}
		}

		/// <summary>
		/// Sorts the items by their Order/Number after a reorder and renumbers them.
		/// </summary>
		public void Resort()
		{
			InnerList.Sort(new GenericSort("getOrder", "asc"));
			Renumber();
		}

		private void Renumber()
		{
			for (int i = 0; i < InnerList.Count; i++)
			{
				((ISortableObject)InnerList[i]).setOrder(i);
			}
		}
	}

	/// <summary>
	/// The stages of a workflow.
	/// </summary>
	[Serializable]
	public class StageCollection : SortableCollection
	{
		[System.Runtime.CompilerServices.IndexerName("ItemAt")]
		public Stage this[int index]
		{
			get { return (Stage)List[index]; }
		}

		public Stage Item(int index)
		{
			return (Stage)List[index];
		}

		public int Add(Stage stage)
		{
			return List.Add(stage);
		}
	}

	/// <summary>
	/// The users and groups of a stage.
	/// </summary>
	[Serializable]
	public class DestObjectCollection : SortableCollection
	{
		public DestObject this[int index]
		{
			get { return (DestObject)List[index]; }
		}

		public int Add(DestObject obj)
		{
			return List.Add(obj);
		}

		/// <summary>
		/// Removes the user or group with this ID.
		/// </summary>
		public void Remove(string id)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i].ID == id)
				{
					RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// True when a user or group with the same name is already in the collection.
		/// </summary>
		public bool doesObjectExist(DestObject obj)
		{
			foreach (DestObject dest in List)
			{
				if (String.Compare(dest.Name, obj.Name, true) == 0)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The approval or declined actions of a workflow (also the catalogue from WorkflowActions.xml).
	/// </summary>
	[Serializable]
	public class ActionsCollection : SortableCollection
	{
		[System.Runtime.CompilerServices.IndexerName("ItemAt")]
		public Action this[int index]
		{
			get { return (Action)List[index]; }
		}

		public Action Item(int index)
		{
			return (Action)List[index];
		}

		public int Add(Action action)
		{
			return List.Add(action);
		}

		public void Remove(Action action)
		{
			List.Remove(action);
		}
	}

	/// <summary>
	/// The reports from WorkflowReports.xml.
	/// </summary>
	[Serializable]
	public class ReportsCollection : CollectionBase
	{
		public int Add(Report report)
		{
			return List.Add(report);
		}
	}
}
