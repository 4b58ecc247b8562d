using UnityEngine;
using System;

/// <summary>
/// A trap made from weapons; a potion bound into it (compoundedItem) is released when it springs.
/// </summary>
[Serializable]
public class TrapPlaced : Item
{
	/// <summary>
	/// The kind of weapon the trap was made of; its attack is the trap's.
	/// </summary>
	[NonSerialized] public ItemType weaponType;
	/// <summary>
	/// The kind of trap for a trap of the map, which is saved with its map layer; null when made.
	/// </summary>
	[NonSerialized] public Trap trap;
	/// <summary>
	/// The creatures on the trap when it last looked; null until it lies loose again.
	/// </summary>
	Creature[] standing;

	public override string TypeLabel(Possessive possession, bool plural) { return trap != null && !string.IsNullOrEmpty(trap.label) && !plural ? trap.label : base.TypeLabel(possession, plural); }

	/// <summary>
	/// Takes the weapons' type, the BUC of the first and their summed enchantment.
	/// </summary>
	public virtual void SetFromWeapons(Item[] weapons)
	{
		weaponType = weapons[0].type;
		buc = weapons[0].buc;
		enchantment = 0;
		foreach (var w in weapons) enchantment += w.enchantment;
	}

	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		var a = base.GetValidInventoryActions(userActionsOnly);
		return compoundedItem ? a : (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), a, new string[] { "Add Potion" });
	}

	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		if (action != "Add Potion") return base.DoAction(action, giveNegativeFeedback);
		Player.DoAddPotionToTrap(this);
		return true;
	}

	public virtual void AddPotion(Potion p)
	{
		if (p.count > 1) p = p.Unmerge(1) as Potion;
		p.Detach();
		compoundedItem = p;
		p.compoundedWith = this;
		if (Player.CanSee(this)) WI.DoQuickMessage(p.LabelA() + " is set into " + LabelYour() + ".");
	}

	/// <summary>
	/// Only a player with the Trapping talent picks traps up (Player.PickUp tells the others why).
	/// </summary>
	public override bool Pickupable(Creature c)
	{
		return base.Pickupable(c) && Player.talents[(int)Talent.Trapping].Value() > 0;
	}

	/// <summary>
	/// Lying loose, the trap springs on a living creature that comes onto it; those already on it
	/// when it was laid (its placer) do not set it off.
	/// </summary>
	public override void Update()
	{
		Creature[] now = Creature.AllInRange(transform.position, 0.1f, c => c.IsAlive());
		if (standing != null)
			foreach (Creature c in now)
				if (Array.IndexOf(standing, c) < 0)
				{
					SpringOn(c);
					return;
				}
		standing = now;
	}

	public override void OnDisable() { standing = null; }

	/// <summary>
	/// The trap's attack (its weapons' or its kind's; a trap found or given has none) on the
	/// creature, then the bound potion's effect on it; the trap is used up (a trap of the map is
	/// left spent: count 0 and inactive).
	/// </summary>
	public virtual void SpringOn(Creature c)
	{
		if (Player.CanSee(this)) WI.DoQuickMessage(c.I("set") + " off " + LabelA() + "!");
		c.BeAttacked(weaponType != null ? weaponType.weaponAttack : trap != null ? trap.attack : null, null, this);
		Potion p = compoundedItem as Potion;
		if (p && c.IsAlive()) p.DrinkBy(c);
		// A trap of the map stays in its layer's list, which saves it: spent, not destroyed.
		if (trap != null) { count = 0; SetActive(false); }
		else UseUp();
	}

	public virtual void SerializeTo(TextTree t) { SerializeTo(t, -1, false); }

	public override void SerializeTo(TextTree t, int n, bool equip)
	{
		base.SerializeTo(t, n, equip);
		t.Add("weaponType", weaponType);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		weaponType = t.GetItemType("weaponType");
		if (count <= 0) SetActive(false);
	}
}
