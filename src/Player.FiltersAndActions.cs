using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The filters the inventory pickers use, and the small item, container, door, shop and creature
/// actions that the command routines call.
/// </summary>
public partial class Player : MonoBehaviour
{
	// --- filters ---

	public static bool ItemHasAction(Item it, string[] actions)
	{
		foreach (var a in it.GetValidInventoryActions(true)) if (Array.IndexOf(actions, a) >= 0) return true;
		return false;
	}

	public static bool DoAction(Item it, string action) { return it.DoAction(action); }

	public virtual bool ItemIsFood(Item it) { return it.type.category == ItemCategory.Food && !it.shopOwner; }

	public virtual bool ItemCommonlyThrown(Item it)
	{
		return it.type.weaponClass == WeaponClass.Throwing || it.type.skillRequired == Skill.Throwing || it.type.category == ItemCategory.Potion
			|| (it.IsProjectile() && !creature.FirstEquipped(ItemCategory.Weapon));
	}

	public virtual bool ItemIsDippable(Item it) { return it.type.category != ItemCategory.Coin && !(it.equipped && it.buc == BUC.Cursed); }

	public virtual bool ItemCanForce(Item it) { return it.type.category == ItemCategory.Weapon && !it.IsProjectile() && !it.IsLauncher() && it.type.weaponClass != WeaponClass.PartOfOwner; }

	public virtual bool ItemIsEquipable(Item it) { return it.equipped || (it.owner && it.owner.IfEquip(it) != EquipResult.NoSlot); }

	public virtual bool ItemIsEquipped(Item it) { return it.equipped; }

	public virtual bool ItemIsNonBlankScroll(Item it) { return it.type.category == ItemCategory.Scroll && !(it.type.identified && it.type.identifiedName == "blank paper"); }

	public virtual bool ItemIsNotOnFloor(Item it)
	{
		var r = it.CurrentRoom();
		return !r || it.transform.position.y > r.FloorY() + 0.5f;
	}

	public virtual bool ItemIsUnidentified(Item it) { return !it.IsFullyIdentified(); }

	public virtual bool IsBlackPotion(Item it) { return it.type.category == ItemCategory.Potion && it.type.appearance.name.ToLower().Contains("black"); }

	public virtual bool IsTrappablePotion(Item it) { return it.type.category == ItemCategory.Potion && !(it.type.identified && it.type.identifiedName == "water"); }

	public virtual bool IsBindableGem(Item it) { return it is AttackStone || it.type.category == ItemCategory.Gem; }

	public virtual bool CanSteal(Item it) { return it.type.weaponClass != WeaponClass.PartOfOwner; }

	public virtual bool PetFetchable(Item it) { return !it.owner && !it.shopOwner && !it.container && it.type.weaponClass != WeaponClass.PartOfOwner; }

	public virtual bool PetStealable(Item it) { return it.shopOwner || (it.owner && it.owner.tame.Off() && !it.owner.IsPlayer() && !it.equipped); }

	public virtual bool IsFriendFeedable(Item it) { return it.type.category == ItemCategory.Food || (it.type.category == ItemCategory.Potion && it.type.nutrition > 0); }

	/// <summary>
	/// Pre-selected in the pick-up dialog: what can be carried without burden and is not known cursed.
	/// </summary>
	public virtual bool ProbablyWantToPickUp(Item it)
	{
		return it.type.category != ItemCategory.Container && creature.CanPickupWithoutBurden(it) && !(it.bucKnown && it.buc == BUC.Cursed);
	}

	public virtual bool IsInteractableCreature(Creature c)
	{
		return !c.IsPlayer() && (c.IsAlive() || c.tame.On()) && CanSee(c) && (c.tame.On() || c.peace.On() || c.flee.On() || c.Shop() || c == waz);
	}

	public virtual bool IsInteractableCreatureNotPet(Creature c) { return c.tame.Off() && IsInteractableCreature(c); }

	/// <summary>
	/// Sorts animal forms by the level they need, lowest first.
	/// </summary>
	static int ByAnimalFormLevel(MonsterType a, MonsterType b) { return a.LevelForPlayerAnimalForm().CompareTo(b.LevelForPlayerAnimalForm()); }

	// --- knowledge and pick-up ---

	/// <summary>
	/// What the talents let the player see at a glance: gastronomy knows food, weapon knowledge
	/// weapons, mycology mushrooms. Without a dialog to show it, the player is told.
	/// </summary>
	public virtual void ApplySpecialKnowledge(Inventory inv, bool flagQuery)
	{
		foreach (var it in inv.items)
		{
			var learned = false;
			if (gastronomy.Value() > 0 && it.type.category == ItemCategory.Food && !it.enchantmentKnown) learned = it.enchantmentKnown = true;
			if (weaponKnowledge.Value() > 0 && it.type.category == ItemCategory.Weapon && !it.enchantmentKnown) learned = it.enchantmentKnown = true;
			if (mycology.Value() > 0 && it is Mushroom && !it.type.identified) { it.type.identified = true; learned = true; }
			if (learned && !flagQuery) WI.DoQuickMessage("You recognize " + it.LabelA() + ".");
		}
	}

	public virtual void VerbosePickup(Item it) { WI.DoQuickMessage("You pick up " + it.LabelA() + "."); }

	/// <summary>
	/// Monsters hiding as objects within reach give themselves away. True when one did.
	/// </summary>
	public virtual bool WakeHiders()
	{
		var woke = false;
		foreach (var c in creature.OthersInRange(pickUpRange + 0.5f))
		{
			if (c.IsDead() || string.IsNullOrEmpty(c.monsterType.ai.hideAs) || c.peace.Off()) continue;
			var hidden = c.LabelA();
			c.peace.Set(false);
			c.Wake();
			c.targetCreature = creature;
			WI.DoQuickMessage("Wait! That " + hidden.Replace("a ", string.Empty) + " is " + c.LabelA() + "!");
			woke = true;
		}
		if (woke) didInteract = true;
		return woke;
	}

	public virtual float LootDistance() { return pickUpRange; }

	/// <summary>
	/// Opens a container; a container found in a shop counts as the shop's.
	/// </summary>
	public virtual IEnumerator Loot(Container c, Shop shop)
	{
		if (!c) yield break;
		if (shop && !c.shopOwner) c.shopOwner = shop;
		didInteract = true;
		yield return StartCoroutine_Auto(LootContainer(c));
	}

	/// <summary>
	/// Loots the nearest container in reach, if any.
	/// </summary>
	IEnumerator<YieldInstruction> LootContainer()
	{
		var inv = Inventory.AllInRange(creature, LootDistance(), false, currentSpecialWalls as Shop);
		Container best = null;
		foreach (var it in inv.items)
		{
			var c = it as Container;
			if (c && (!best || creature.DistanceTo(c) < creature.DistanceTo(best))) best = c;
		}
		if (!best) yield break;
		didInteract = true;
		yield return StartCoroutine_Auto(LootContainer(best));
	}

	/// <summary>
	/// Locks or unlocks the nearby closed door with a fitting key or a lock pick.
	/// </summary>
	IEnumerator<YieldInstruction> LockDoor()
	{
		var d = creature.NearbyDoor();
		if (!d || d.broken || d.lockBroken) yield break;
		if (d.isOpen)
		{
			WI.DoQuickMessage("The door must be closed first.");
			yield break;
		}
		var tool = creature.UnlockingTool(d.keyType);
		if (!tool) yield break;
		yield return WI.DoModalDialog(d.Label(), (d.locked ? "Unlock" : "Lock") + " the door with " + tool.LabelYour() + "?", "No", d.locked ? "Unlock" : "Lock");
		if (WI.messageAnswer != 1) yield break;
		didInteract = true;
		d.SetLocked(!d.locked);
		creature.UseTime(1);
		WI.DoQuickMessage("You " + (d.locked ? "lock" : "unlock") + " the door.");
	}

	public virtual void ThrowAnything()
	{
		StartCoroutine_Auto(OneActionOnSomething("Throw", "Throw", "You have nothing to throw.", 0));
	}

	// --- small actions reached from items ---

	public static void SellToShop(Shop s) { instance.StartCoroutine_Auto(new OnActionAsShopBuyGenerator(s).GetEnumerator()); }

	public static void DoPourPotion(Potion p) { instance.StartCoroutine_Auto(instance.Pour(p)); }

	/// <summary>
	/// The first potion fit for ink: known ink, else any dark potion.
	/// </summary>
	public static Potion FindInk()
	{
		Potion dark = null;
		foreach (var it in creature.inventory.items)
		{
			var p = it as Potion;
			if (!p) continue;
			if (p.type.identified && p.type.identifiedName == "ink") return p;
			if (!dark && instance.IsBlackPotion(p)) dark = p;
		}
		return dark;
	}

	public static void DoWrite(WritingImplement wi, Scroll s, Potion ink) { instance.StartCoroutine_Auto(instance.CopyScroll(wi, s, ink)); }

	public static void NothingHappens(Item it)
	{
		WI.DoQuickMessage("Nothing seems to happen.");
		if (it && !it.type.identified && string.IsNullOrEmpty(it.type.knowledge)) it.type.knowledge = "nothing seemed to happen";
	}

	public static void QuickNothingHappens() { WI.DoQuickMessage("Nothing happens."); }

	/// <summary>
	/// Wears a remembered set: what is not in it comes off, then its items go on.
	/// </summary>
	public virtual void ChangeEquipmentSet(int i)
	{
		if (i < 0 || i >= equipSets.Length) return;
		if (equipSets[i].items.Length == 0) { WI.DoQuickMessage("Equipment set " + (i + 1) + " is empty."); return; }
		ChangeEquipmentSet(equipSets[i]);
	}

	public virtual void ChangeEquipmentSet(EquipSet es)
	{
		var changed = 0;
		foreach (var it in (Item[])creature.inventory.items.Clone())
			if (it.equipped && Array.IndexOf(es.items, it) < 0 && it.DoAction("Unequip", true)) changed++;
		foreach (var it in es.items)
			if (it && it.owner == creature && !it.equipped && it.DoAction("Equip", false)) changed++;
		if (changed > 0) creature.UseTime(0.25f * changed);
	}

	public virtual IEnumerator ChangePetEquipment(Creature pet) { return EquipPet(pet); }

	/// <summary>
	/// The guild guard is appeased when the player logs in to the guild.
	/// </summary>
	public static void MakeWazHappy()
	{
		if (!waz || !instance) return;
		waz.peace.Set(true);
		waz.targetCreature = null;
		instance.StartCoroutine_Auto(new TalkToWazGenerator().GetEnumerator());
	}

	// --- creatures ---

	IEnumerator InteractNearby()
	{
		yield return StartCoroutine_Auto(new InteractNearbyGenerator(true, false, this).GetEnumerator());
	}

	/// <summary>
	/// Talking to one creature: pets get their command menu, shopkeepers their shop or their
	/// demand, the guard, the gnome king and leprechauns their own talk; a beaten enemy may be
	/// spared, a sleeping one robbed by a thief; anyone else ignores the player. A peaceful
	/// hacker is the guild's guard.
	/// </summary>
	public virtual IEnumerator InteractCreature(bool fromMenu, Creature c)
	{
		if (!c) yield break;
		didInteract = true;
		if (c.tame.On()) { yield return StartCoroutine_Auto(PetInteraction(new[] { c })); yield break; }
		if (c == waz || (c.monsterType.name == "hacker" && c.peace.On()))
		{
			waz = c;
			yield return StartCoroutine_Auto(new TalkToWazGenerator().GetEnumerator());
			yield break;
		}
		var shop = c.Shop();
		if (shop)
		{
			if (c.peace.On()) yield return StartCoroutine_Auto(new OnActionAsShopKeepWallGenerator(shop, this).GetEnumerator());
			else yield return StartCoroutine_Auto(new AngryShopkeeperGenerator(c).GetEnumerator());
			yield break;
		}
		if (c.monsterType.name == "gnome king") { yield return StartCoroutine_Auto(KingOfGnomes(c)); yield break; }
		// A beaten enemy, a leprechaun too, may be spared (the leprechauns count the mercies).
		if (c.IsAlive() && c.peace.Off() && (c.flee.On() || c.hp < c.hpMax * 0.25f))
		{
			var ransom = c.inventory.FindFirst(ItemCategory.Coin);
			yield return StartCoroutine_Auto(new MercyDialogGenerator(c, ransom, "\"Spare me!\"" + (ransom ? " " + c.I("offer") + " " + ransom.LabelA() + "." : string.Empty), c.LabelThe() + " thanks you.", this).GetEnumerator());
			yield break;
		}
		if (c.monsterType.race == Race.Leprechaun)
		{
			yield return StartCoroutine_Auto(Leprechaun(new CreatureAndTime { creature = c, deltaT = 1 }));
			yield break;
		}
		if (larceny.Value() > 0 && c.IsAlive() && (c.sleep.On() || c.alert.Off()) && creature.DistanceTo(c) < 1.5f)
		{
			yield return StartCoroutine_Auto(new StealGenerator(c, this).GetEnumerator());
			yield break;
		}
		WI.DoQuickMessage(c.IsAlive() ? c.LabelThe() + " ignores you." : c.LabelThe() + " is not very talkative.");
	}

	/// <summary>
	/// The create monster prompt: its text field, and the last three requests as buttons.
	/// </summary>
	public virtual bool CreateMonsterGUI()
	{
		WI.inputText = WI.input.TextField(WI.inputText, 100, GUILayout.ExpandWidth(true));
		for (int i = 2; i >= 0; i--)
		{
			var recent = PlayerPrefs.GetString("CM" + i, string.Empty);
			if (string.IsNullOrEmpty(recent) || !WI.input.Button(recent)) continue;
			WI.inputText = recent;
			WI.messageAnswer = 1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// A request for a one-of-a-kind creature, which is not worth remembering for next time.
	/// </summary>
	public virtual bool IsFixedCreature(string text)
	{
		var mt = Dungeon.MonsterTypeNamedApprox(text.Trim());
		return mt != null && mt.maxGenerated == 1;
	}
}
