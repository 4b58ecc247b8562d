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
	}
}
