using System;
using System.Collections.Generic;

/// <summary>
/// Inspector data: items to make with a chance, named as for Item.GenerateNamedItems,
/// e.g. "3 cursed -1 dagger".
/// </summary>
[Serializable]
public class InventorySpec
{
	public string item;
	public float chance = 1;

	public static Item[] Generate(InventorySpec[] specs, RandomStream rnd, Room room)
	{
		var r = new List<Item>();
		foreach (var s in specs)
			if (rnd.NextDouble() < s.chance) r.AddRange(Item.GenerateNamedItems(s.item, rnd, room));
		return r.ToArray();
	}
}
