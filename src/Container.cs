using UnityEngine;
using System;

/// <summary>
/// A bag or chest holding other items; carried in the bag tool slot. It can be locked.
/// </summary>
[Serializable]
public class Container : Equipment
{
	[NonSerialized] public Inventory inventory = new Inventory(null);
	public bool lockable;
	public bool locked;

	public override ToolSlotType ToolSlot() { return ToolSlotType.Container; }

	public override string[] GetValidInventoryActions(bool userActionsOnly)
	{
		var a = base.GetValidInventoryActions(userActionsOnly);
		return locked ? a : (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), a, inventory.items.Length > 0 ? new string[] { "Add Stuff", "Remove Stuff" } : new string[] { "Add Stuff" });
	}

	public override float Weight()
	{
		inventory.RecalculateWeight();
		return base.Weight() + inventory.weight;
	}

	/// <summary>
	/// Items in use (equipped), the container itself and parts of the owner stay out.
	/// </summary>
	public virtual bool CanBeAdded(Item it) { return it != this && !it.equipped && it.type.weaponClass != WeaponClass.PartOfOwner; }

	public virtual void SetLocked(bool l) { locked = l; }

	/// <summary>
	/// The bag of Midas turns what is put in into its weight in gold.
	/// </summary>
	public virtual void ProcessIfMidasBag()
	{
		if (type.identifiedName.IndexOf("Midas") < 0) return;
		int gold = 0;
		foreach (var it in (Item[])inventory.items.Clone())
			if (it.type.category != ItemCategory.Coin)
			{
				gold += Mathf.CeilToInt(it.Weight());
				it.count = 1;
				it.UseUp();
			}
		if (gold == 0) return;
		inventory.AddCoins(gold);
		inventory.items[inventory.items.Length - 1].container = this;
		if (Player.CanSee(this)) WI.DoQuickMessage("Everything in " + LabelThe() + " turns to gold!");
		type.identified = true;
	}

	/// <summary>
	/// Add Stuff and Remove Stuff open the player's dialogs; Unlock, Kick and Force&lt;slot&gt; work
	/// the lock and say whether it gave way.
	/// </summary>
	public override bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		var c = owner ? owner : Player.creature;
		if (action == "Add Stuff" || action == "Remove Stuff") { Player.instance.StartCoroutine(action.Replace(" ", string.Empty), this); return true; }
		if (action == "Unlock")
		{
			var tool = c.UnlockingTool(string.Empty);
			if (!tool) return false;
			c.UseTime(0.5f);
			SetLocked(false);
			if (c.IsPlayer()) WI.DoQuickMessage("You unlock " + LabelThe() + " with " + tool.LabelYour() + ".");
			// A lock pick wears out 1 time in 10; a key never does.
			if (tool.type == Dungeon.instance.lockPickItemType && c.rnd.Next(10) == 0)
			{
				if (c.IsPlayer()) WI.DoQuickMessage("The lock pick wears out.");
				tool.UseUp();
			}
			return true;
		}
		if (action == "Kick")
		{
			// As with doors: strength 18 always breaks the lock, 5 or less never does.
			float str = c.Strength();
			c.UseTime(0.25f);
			if (str > 5 && (str >= 18 || c.rnd.Next((int)(20 - str)) <= 1))
			{
				SetLocked(false);
				lockable = false;
				if (c.IsPlayer()) WI.DoQuickMessage("WHAMM! The lock of " + LabelThe() + " breaks open.");
				return true;
			}
			if (c.IsPlayer()) WI.DoQuickMessage("WHAMM!");
			return false;
		}
		if (action.StartsWith("Force"))
		{
			int slot;
			if (!int.TryParse(action.Substring(5), out slot) || slot < 0) return false;
			var weapon = c.equipmentSlots[slot];
			if (!weapon) return false;
			c.UseTime(0.25f);
			// The blade snaps 1 time in 10; otherwise the lock is pried off for good.
			if (c.rnd.Next(10) == 0)
			{
				if (c.IsPlayer()) WI.DoQuickMessage("Your " + weapon.LabelX() + " snaps and is destroyed!");
				weapon.count = 1;
				weapon.UseUp();
				return false;
			}
			SetLocked(false);
			lockable = false;
			if (c.IsPlayer()) WI.DoQuickMessage("You force the lock of " + LabelThe() + ".");
			return true;
		}
		return base.DoAction(action, giveNegativeFeedback);
	}

	public override void SerializeTo(TextTree t, int n, bool equip)
	{
		base.SerializeTo(t, n, equip);
		t.Add("locked", locked);
		t.Add("lockable", lockable);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		locked = t.GetBoolean("locked");
		lockable = t.GetBoolean("lockable");
	}
}
