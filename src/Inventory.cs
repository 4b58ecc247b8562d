using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A list of items: a creature's or container's own, or a gathered view of nearby items.
/// flags runs beside items and holds the count picked per slot (0 = not picked); selection dialogs
/// fill it and leave it null when cancelled, and then nothing moves.
/// </summary>
public class Inventory
{
	public Creature owner;
	public Item[] items = new Item[0];
	public int[] flags;
	/// <summary>
	/// Total weight, kept up by RecalculateWeight.
	/// </summary>
	public float weight;

	public Inventory(Creature owner) { this.owner = owner; }

	/// <summary>
	/// Loose items and those on dead bodies within range of c, plus with includeLiving those held
	/// by the living; shop stock only of the given shop.
	/// </summary>
	public static Inventory AllInRange(Creature c, float range, bool includeLiving, Shop shop)
	{
		var inv = new Inventory(null);
		inv.items = Item.All(it => it.owner != c && (it.owner ? includeLiving || it.owner.IsDead() : it.gameObject.activeInHierarchy && !it.compoundedWith)
			&& (!it.shopOwner || it.shopOwner == shop) && c.DistanceTo(it) <= range);
		return inv;
	}

	/// <summary>
	/// Every item held or lying within range of pos (2-d) that passes the filter.
	/// </summary>
	public static Inventory FilteredInRange(Vector3 pos, float range, Func<Item, bool> filter)
	{
		var inv = new Inventory(null);
		inv.items = Item.All(it => (it.owner || (it.gameObject.activeInHierarchy && !it.compoundedWith)) && ((Vector2)(it.HotSpot() - pos)).magnitude <= range && filter(it));
		return inv;
	}

	internal void Add(Item it)
	{
		Array.Resize(ref items, items.Length + 1);
		items[items.Length - 1] = it;
		if (flags != null) Array.Resize(ref flags, items.Length);
		RecalculateWeight();
	}

	/// <summary>
	/// Takes the item out, with its flag.
	/// </summary>
	internal void Take(Item it)
	{
		int i = Array.IndexOf(items, it);
		if (i < 0) return;
		var l = new List<Item>(items);
		l.RemoveAt(i);
		items = l.ToArray();
		if (flags != null && i < flags.Length)
		{
			var f = new List<int>(flags);
			f.RemoveAt(i);
			flags = f.ToArray();
		}
		RecalculateWeight();
	}

	public virtual void RecalculateWeight()
	{
		weight = 0;
		foreach (var it in items) if (it) weight += it.Weight();
		// A lighter or heavier pack changes the holder's burden too, e.g. after a drop.
		if (owner && owner.inventory == this) owner.RecalculateBurden();
	}

	public virtual void SetFlags(int n)
	{
		flags = new int[items.Length];
		for (int i = 0; i < flags.Length; i++) flags[i] = n;
	}

	public virtual Item[] FlaggedItems()
	{
		var r = new List<Item>();
		if (flags != null) for (int i = 0; i < items.Length; i++) if (flags[i] != 0) r.Add(items[i]);
		return r.ToArray();
	}

	/// <summary>
	/// The flagged items, part stacks split off first, as pairs taken before anything moves.
	/// </summary>
	Item[] TakeFlagged()
	{
		var r = new List<Item>();
		if (flags == null) return r.ToArray();
		var its = (Item[])items.Clone();
		var fs = (int[])flags.Clone();
		for (int i = 0; i < its.Length; i++)
			if (fs[i] > 0 && its[i]) r.Add(fs[i] < its[i].count ? its[i].Unmerge(fs[i]) : its[i]);
		return r.ToArray();
	}

	public virtual void MoveFlaggedTo(Creature c) { MoveFlaggedTo(c, null); }

	/// <summary>
	/// Gives the flagged counts to c; done is told of each item moved.
	/// </summary>
	public virtual void MoveFlaggedTo(Creature c, CloseCallback done)
	{
		foreach (var it in TakeFlagged())
		{
			c.AddToInventory(it);
			if (done != null) done(it);
		}
		flags = null;
	}

	public virtual void MoveFlaggedTo(Container c)
	{
		foreach (var it in TakeFlagged())
		{
			it.Detach();
			it.container = c;
			it.transform.parent = c.transform;
			it.SetActive(false);
			c.inventory.Add(it);
		}
		flags = null;
		if (c.owner) c.owner.inventory.RecalculateWeight();
	}

	/// <summary>
	/// Every flagged item is dropped whole next to its holder.
	/// </summary>
	public virtual void DropFlagged()
	{
		if (flags == null) return;
		var its = (Item[])items.Clone();
		var fs = (int[])flags.Clone();
		for (int i = 0; i < its.Length; i++)
			if (fs[i] != 0 && its[i])
			{
				var c = its[i].owner ? its[i].owner : owner;
				if (c) its[i].DropNear(c);
			}
		flags = null;
	}

	public virtual void Sort(Comparison<Item> cmp) { Array.Sort(items, cmp); }

	public virtual Item FindFirst(ItemType t) { return Array.Find(items, it => it.type == t); }
	public virtual Item FindFirst(ItemCategory cat) { return Array.Find(items, it => it.type.category == cat); }

	public virtual int Count(ItemType t) { return Count(it => it.type == t); }

	/// <summary>
	/// Counts whole stacks, so 3 arrows in one stack count 3.
	/// </summary>
	public virtual int Count(Func<Item, bool> filter)
	{
		int n = 0;
		foreach (var it in items) if (it && filter(it)) n += it.count;
		return n;
	}

	/// <summary>
	/// Takes n single items of the type out, splitting stacks; the result may be shorter.
	/// </summary>
	public virtual Item[] Remove(ItemType t, int n)
	{
		var r = new List<Item>();
		for (Item it; r.Count < n && (it = FindFirst(t)); ) r.AddRange(Remove(it, 1));
		return r.ToArray();
	}

	/// <summary>
	/// Takes n single items from the stack out of this inventory, each with a count of 1.
	/// </summary>
	public virtual Item[] Remove(Item it, int n)
	{
		var r = new List<Item>();
		for (; n > 0 && it && it.count > 0; n--)
		{
			var one = it.count > 1 ? it.Unmerge(1) : it;
			one.Detach();
			r.Add(one);
			if (one == it) break;
		}
		return r.ToArray();
	}

	public virtual int TotalCoins() { return Count(it => it.type.category == ItemCategory.Coin); }

	public virtual void AddCoins(int n)
	{
		if (n <= 0) return;
		var coins = FindFirst(ItemCategory.Coin);
		if (coins) { coins.count += n; RecalculateWeight(); return; }
		var t = Array.Find(Dungeon.instance.itemTypes, x => x.category == ItemCategory.Coin);
		coins = t.GenerateInactive(owner ? owner.CurrentRoom() : null);
		coins.count = n;
		coins.buc = BUC.Uncursed;
		if (owner) owner.AddToInventory(coins); else Add(coins);
	}

	public virtual void RemoveCoins(int n)
	{
		for (Item coins; n > 0 && (coins = FindFirst(ItemCategory.Coin)); )
		{
			int take = Mathf.Min(n, coins.count);
			n -= take;
			// Down to one above the taken amount, then UseUp takes the last and removes an empty pile.
			coins.count -= take - 1;
			coins.UseUp();
		}
	}

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("count", items.Length);
		for (int i = 0; i < items.Length; i++) t.Add(i.ToString(), items[i]);
	}
}
