using System;
using System.Reflection;

namespace SharePointWorkflowServices
{
	/// <summary>
	/// USAGE:
	///	To sort an ArrayList you can write the following in your aspx.cs file:
	///	System.Collections.ArrayList <CLASS>List = Common.<METHODCALL>();;
	///		<CLASS>List.Sort(new GenericSort("GetName", "asc"));
	///	This example sorts <CLASS>List by the GetName method.
	/// </summary>
	public class GenericSort : System.Collections.IComparer
	{
		private string sortMethodName;
		private string sortOrder;

		public GenericSort(string sortMethodName, string sortOrder)
		{
			this.sortMethodName = sortMethodName;
			this.sortOrder = sortOrder;
		}

		// The following function is called by Sort(). 
		public int Compare(Object x, Object y)
		{
			// The named method must be public and parameterless on each item's runtime type and
			// return an IComparable. A null result sorts first.
			System.IComparable xValue = (System.IComparable)x.GetType().GetMethod(sortMethodName).Invoke(x, null);
			System.IComparable yValue = (System.IComparable)y.GetType().GetMethod(sortMethodName).Invoke(y, null);
			// Only "asc", in any case, sorts ascending. Null or any other text sorts descending.
			if (sortOrder != null && sortOrder.ToUpper().Equals("ASC"))
			{
					return System.Collections.Comparer.Default.Compare(xValue, yValue);
			}
			else
			{
				return System.Collections.Comparer.Default.Compare(yValue, xValue);
			}
		}
	}
}
