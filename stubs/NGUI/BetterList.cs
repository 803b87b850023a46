// Replaces NGUI's BetterList<T>: a growable list exposing its item count as `size`.
using System.Collections.Generic;

public class BetterList<T>
{
	List<T> mItems = new List<T>();

	public int size { get { return mItems.Count; } }

	public T this[int i]
	{
		get { return mItems[i]; }
	}

	public void Add(T item) { mItems.Add(item); }

	public bool Contains(T item) { return mItems.Contains(item); }

	public void Clear() { mItems.Clear(); }
}
