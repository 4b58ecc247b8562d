using System;
using System.Collections.Generic;

/// <summary>
/// A remembered selection of items to wear together.
/// </summary>
public class EquipSet
{
	public Item[] items = new Item[0];

	public virtual void CopyFrom(EquipSet other) { items = (Item[])other.items.Clone(); }

	/// <summary>
	/// Takes the items flagged in the equipment dialog.
	/// </summary>
	public virtual void SetFrom(Inventory inv) { items = inv.FlaggedItems(); }

	/// <summary>
	/// True when exactly the set's items are equipped in the inventory.
	/// </summary>
	public virtual bool Matches(Inventory inv)
	{
		var worn = new List<Item>();
		foreach (var it in inv.items) if (it.equipped) worn.Add(it);
		if (worn.Count != items.Length) return false;
		foreach (var it in items) if (!worn.Contains(it)) return false;
		return true;
	}
}
