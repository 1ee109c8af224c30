using System.Collections.Generic;
using UnityEngine;

namespace Sigh
{
	public static class ListExtensions
	{
		/// <summary>
		/// The element at the index clamped into the list, so the first or last one past either end.
		/// </summary>
		public static T GetFromClampIndex<T>(this IList<T> list, int index)
		{
			return list[Mathf.Clamp(index, 0, list.Count - 1)];
		}
	}
}
