/*
 * Removes each listed item from a list with one first-match List.Remove per entry; items not in
 * the list are ignored.
 */
using System.Collections.Generic;

namespace Easily.Ticker
{
	public static class ListExtension
	{
		/// <summary>
		/// 从list中移除items里的每一项（Ticker.Update删除已结束的任务）
		/// </summary>
		public static void Remove<T>(this List<T> list, List<T> items)
		{
			for (int i = 0; i < items.Count; i++)
				list.Remove(items[i]);
		}
	}
}
