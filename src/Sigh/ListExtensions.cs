using System.Collections.Generic;
using System.Linq;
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

		/// <summary>
		/// A new list of the same elements in random order.
		/// </summary>
		public static List<T> Shuffle<T>(this List<T> source)
		{
			var list = source.ToList();
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				var swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
			return list;
		}

		/// <summary>
		/// One element picked at random; the default value when there is none.
		/// </summary>
		public static T RandomElement<T>(this IEnumerable<T> source)
		{
			var list = source.ToList();
			return list.Count == 0 ? default : list[Random.Range(0, list.Count)];
		}
	}
}
