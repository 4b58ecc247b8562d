using System.Collections.Generic;

/// <summary>
/// Registry that gives each added object the next free slot as its index, so saved references can
/// be looked up again with Find. A removed object's slot is left empty and never reused.
/// </summary>
public class SimpleIndex<T> where T : class, SimpleIndexable
{
	private List<T> list = new List<T>();

	public virtual void Add(T o)
	{
		o.SetIndex(list.Count);
		list.Add(o);
	}

	public virtual void Remove(T o)
	{
		var i = o.GetIndex();
		if (i >= 0 && i < list.Count && list[i] == o) list[i] = null;
		o.SetIndex(-1);
	}

	/// <summary>
	/// Null for -1, for an index past the end, or for a removed object.
	/// </summary>
	public virtual T Find(int i)
	{
		return i >= 0 && i < list.Count ? list[i] : null;
	}

	public virtual IEnumerable<T> All()
	{
		foreach (var o in list) if (o != null) yield return o;
	}
}
