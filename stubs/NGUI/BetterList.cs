// Stand-in for NGUI's BetterList: a growable list.
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unlike NGUI, exposes no buffer or size.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();

	public void Add(T item)
	{
		items.Add(item);
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
