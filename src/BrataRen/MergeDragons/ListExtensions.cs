using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	public static class ListExtensions
	{
		/// <summary>
		/// Removes the last item and returns it.
		/// </summary>
		public static T PopLast<T>(this List<T> i_list)
		{
			T last = i_list[i_list.Count - 1];
			i_list.RemoveAt(i_list.Count - 1);
			return last;
		}
	}
}
