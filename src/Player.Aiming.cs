/*
 * Runs the player's aiming and use actions as coroutines: polymorph choice, teleporting, scroll
 * copying, wand zaps, spell casts, launcher fire, throws and lamp filling. Each one opens a WI
 * dialog, yields on it, and then reads the shared static results (messageAnswer, chosenLocation,
 * chosenTarget, inventorySelectedItem). Those fields must be read after the coroutine's own yield
 * and before another dialog replaces them. The wand, launcher and throw paths change equipment
 * before aiming and put it back afterwards. They deduct shop fees only when the aim is confirmed.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Ray = UnityEngine.Ray;
using Random = UnityEngine.Random;
using Array = UnityScript.Lang.Array;
using System.Collections;
using System.Collections.Generic;


public partial class Player : MonoBehaviour
{
	IEnumerator DoLycanthropyControl ()
	{
		MonsterType monsterType = creature.LycanthropyType ();
		yield return WI.DoModalDialog ("Polymorph Control", "Do you wish to become " + monsterType.LabelA () + "?", new string[] {"Stay " + creature.LabelA (), "Transmogrify!"});

		// Answer 0 is the "Stay" button, so any other answer (the "Transmogrify!" button) starts
		// the uncontrolled polymorph.
		if (WI.messageAnswer != 0) {
			creature.UncontrolledPolymorph ();
			yield break;
		}
	}
	
	IEnumerator DoChooseTeleport ()
	{
		if (!creature.CurrentRoom ().teleportAllowed) {
			WI.DoMessage ("Teleport", "Something about this place prevents you from teleporting.");
			yield break;
		}
		yield return WI.DoModalChooseLocation ("Teleport", "Choose your destination.", "Teleport", new Vector3 (200, 30, 0));
		
		// A nonzero answer means a spot was chosen. The code tries the exact point first and falls
		// back to the room at that point. The 0.5 time cost is charged even when both attempts
		// fail.
		if (WI.messageAnswer != 0) {
			if (!creature.TeleportTo (WI.chosenLocation) && !creature.TeleportTo (Dungeon.instance.RoomAt (WI.chosenLocation))) {
				WI.DoQuickMessage ("Mysterious forces prevent you from teleporting.");
				freezeCamera = false;
			}
			creature.time += 0.5f;
		}
	}

	IEnumerator CopyScroll (WritingImplement wi, Scroll s, Potion ink)
	{
		// The selector returns null when no inventory item passes the filter, so null means there
		// is nothing to copy and no time is spent.
		YieldInstruction continuation = WI.DoInventorySelectOneFiltered (creature.inventory, "Copy from...", ItemIsNonBlankScroll);
		if (continuation != null)
		{
			yield return continuation;
			// A cancelled pick leaves the selection empty, so only a real pick costs 1.5 time and
			// writes that scroll's type onto s with the ink.
			if (WI.inventorySelectedItem) {
				creature.UseTime (1.5f);
				wi.WriteOn (s, WI.inventorySelectedItem.type, ink);
			}
		}
		else
			WI.DoQuickMessage ("You have no scrolls to copy from.");
		yield break;
	}
	
	IEnumerator DoWandAttack (Wand wand)
	{
		int storeFee = 0;
		if (wand.shopOwner) {
			// The fee is a third of the shop price with integer division, so a price of 100 gives
			// a fee of 33. It is announced only when the keeper is alive and audible, but it is
			// deducted on any confirmed zap.
			storeFee = wand.shopOwner.Price (wand) / 3;
			if (wand.shopOwner.ShopKeeperAlive () && Player.CanHear (wand.shopOwner.shopKeeper))
				WI.DoQuickMessage ("\"The usage fee will be " + storeFee + " coins.\"");
		}
		int equipIndex = creature.FindEquipmentIndex (wand);
		bool wasUnequipped = false;
		Item stashedItem = null;
		int equippedIndex = 0;
		// A negative index means the wand isn't equipped. If equipping it directly fails, the item
		// in the blocking wand slot is unwielded and remembered with its slot so it can be
		// restored. Any refused action ends the coroutine.
		if (equipIndex < 0) {
			wasUnequipped = true;
			if (creature.IfEquip (wand) != EquipResult.Success)
			{
				equippedIndex = creature.EquipmentSlotBlocking (ItemCategory.Wand);
				if (equippedIndex >= 0) stashedItem = creature.equipmentSlots [equippedIndex];
				if (stashedItem && !stashedItem.DoAction ("Unwield"))
					yield break;
			}
			if (!wand.DoAction ("Wield"))
				yield break;
			equipIndex = creature.FindEquipmentIndex (wand);
		}
		if (equipIndex < 0)
			Debug.LogError ("Wand not wielded");
		// An unidentified wand aims with the generic maxFiringRange instead of its type's attack
		// range.
		float maxRange = wand.type.identified ? wand.type.weaponAttack.range : maxFiringRange;
		Vector3 neck = Util.FindRecursively (creature.transform, "Neck").position;
		yield return WI.DoModalChooseFiringDirection (wand.transform, wand.type.category, neck, maxRange, equipIndex, wand.LabelX(), "Choose a direction.");
		if (WI.messageAnswer == 1)
		{
			if (wand.shopOwner)
				wand.shopOwner.storeCredit -= storeFee;
			if (WI.chosenTarget == creature)
				wand.ZapOwner ();
			else
				wand.ZapAt (creature.MaybeConfusedTarget (WI.chosenLocation, neck));
		}
		// The wand is unwielded only if this coroutine wielded it and the wand still exists and
		// belongs to the creature after the zap. The displaced item then goes back to its original
		// slot.
		if (wasUnequipped && wand && wand.owner == creature &&  !wand.DoAction ("Unwield"))
			yield break;
		if (stashedItem)
			creature.EquipToSlot (stashedItem, equippedIndex);
		yield break;
	}
	
	IEnumerator DoSpellCast (ItemType spell, Staff manaSource, bool directional)
	{
		float manaRequired = spell.ManaRequired ();
		// Mana comes from the staff when one is given, otherwise from the creature. A shortfall
		// ends the cast before any prompt appears.
		if (manaSource)
		{
			if (manaSource.mana < manaRequired)
			{
				WI.DoQuickMessage (manaSource.LabelYour () + " does not have enough mana to cast that spell.");
				yield break;
			}
		}
		else
		{
			if (creature.mana < manaRequired)
			{
				WI.DoQuickMessage ("You do not have enough mana to cast that spell.");
				yield break;
			}
		}
		float castRange = spell.weaponAttack.range;
		Vector3 neck = Util.FindRecursively (creature.transform, "Neck").position;
		
		// Directional spells aim like a firing weapon with no launcher transform and slot -1.
		// Other spells pick a target within the cast range.
		if (directional)
			yield return WI.DoModalChooseFiringDirection (null, spell.category, neck, castRange, -1, spell.Label(true, false, true), "Choose a direction.");
		else
			yield return WI.DoModalChooseTarget (spell.Label(true, false, true), "Choose a target.", "Cast", castRange);
		if (WI.messageAnswer == 1)
		{
			if (manaSource)
			{
				manaSource.mana -= manaRequired;
				DoStaffAttackStone (manaSource);
			}
			else
				creature.mana -= manaRequired;
			// The running total counts mana spent from a staff as well as the creature's own.
			manaSpentTotal += manaRequired;
			ExerciseSkill (spell);
			EffectInput input = null;
			// A self target passes the creature itself. A directional cast passes the possibly
			// confused aim point. A targeted cast passes the chosen target unchanged.
			if (WI.chosenTarget == creature)
				input = new EffectInput (creature, "Fingers_L", spell, creature);
			else if (directional)
				input = new EffectInput (creature, "Fingers_L", spell, creature.MaybeConfusedTarget (WI.chosenLocation, neck));
			else
				input = new EffectInput (creature, "Fingers_L", spell, WI.chosenTarget);
			
			GameObject effect = spell.effects;
			EffectFunctions effectScript = effect.GetComponent<EffectFunctions> ();
			// With RequireReceiver, Unity reports an error if nothing on the effect object handles
			// ActivateEffect.
			effect.SendMessage ("ActivateEffect", input, SendMessageOptions.RequireReceiver);
			freezeCamera = false;
			
			// Only non-directional spells are charged the attack duration here.
			if (!directional)
				creature.UseTime (spell.weaponAttack.duration);
			yield break;
		}
	}

	IEnumerator DoLaunch (Weapon launcher, Projectile projectile, bool unwieldAfter)
	{
		int equipIndex = creature.FindEquipmentIndex (launcher);
		Item primaryReplacement = null;
		Item secondaryReplacement = null;
		bool wieldChanged = false;
		// A launcher sitting in a secondary slot is moved to primary. The occupants of slots 0 and
		// 1 (or, if a slot is empty, the first item in a slot incompatible with it) are
		// unequipped. The launcher is then unequipped and re-equipped, so it lands in a
		// non-secondary slot.
		if (creature.monsterType.equipmentSlots [equipIndex].special == EquipmentSlotSpecial.Secondary)
		{
			// find something to free the primary slot
			primaryReplacement = creature.equipmentSlots [0];
			secondaryReplacement = creature.equipmentSlots [1];
			if (!primaryReplacement)
			{
				foreach (int slotIndex in creature.monsterType.equipmentSlots[0].incompatibilities)
				{
					primaryReplacement = creature.equipmentSlots [slotIndex];
					if (primaryReplacement)
						break;
				}
			}
			if (primaryReplacement && !primaryReplacement.DoAction ("Unequip"))
				yield break;
			if (!secondaryReplacement)
			{
				foreach (int slotIndex in creature.monsterType.equipmentSlots[1].incompatibilities)
				{
					secondaryReplacement = creature.equipmentSlots [slotIndex];
					if (secondaryReplacement)
						break;
				}
			}
			if (secondaryReplacement && !secondaryReplacement.DoAction ("Unequip"))
				yield break;
			if (!launcher.DoAction ("Unequip"))
				yield break;
			if (!launcher.DoAction ("Equip"))
				yield break;
			equipIndex = creature.FindEquipmentIndex (launcher);
			if (creature.monsterType.equipmentSlots [equipIndex].special == EquipmentSlotSpecial.Secondary)
			{
				// this would cause an infinite equip / unequip loop
				WI.DoQuickMessage ("You can't fire " + launcher.LabelYour() + " with your current gear");
				yield break ;
			}
			// Forcing unwieldAfter means a launcher moved here is always taken off again once the
			// occupation runs.
			unwieldAfter = true;
			wieldChanged = true;
			
		}
		if (equipIndex < 0)
			Debug.LogError ("Launcher not wielded");
		// The displaced items go in the first list. The launcher goes in the second when it is to
		// be unwielded, and in the third when its slot was changed. EquipmentOccupation receives
		// all three lists.
		Array itemsToUnequip = new Array ();
		Array itemsToReequip = new Array ();
		Array tempEquipment = new Array ();
		if (unwieldAfter) itemsToReequip.Add(launcher);
		if (primaryReplacement) itemsToUnequip.Add(primaryReplacement);
		if (secondaryReplacement) itemsToUnequip.Add(secondaryReplacement);
		if (wieldChanged) tempEquipment.Add(launcher);
		EquipmentOccupation action = new EquipmentOccupation(itemsToUnequip, itemsToReequip, tempEquipment);
		action.timeScale = 1.0f;
		// The occupation step time is halved. A cancel at 240 sets it to zero, yet the occupation
		// still starts, so the gear changes above are still handed to it.
		action.stepTime = action.stepTime / 2;
		float maxRange = projectile.type.effects.GetComponent<RangedAttack>().Range(projectile);
		Vector3 neck = Util.FindRecursively (creature.transform, "Neck").position;
		yield return WI.DoModalChooseFiringDirection (launcher.transform, launcher.type.category, neck, maxRange, equipIndex, launcher.LabelX() + " firing " + projectile.LabelX(), "Choose a direction.");
		if (WI.messageAnswer == 1)
		{
			// split projectile stack
			if (projectile.count > 1)
				projectile = projectile.Unmerge (1) as Projectile;
			if (projectile.shopOwner)
			{
				// Fired shop ammo costs its full price, and clearing shopOwner stops it counting
				// as shop stock afterwards.
				int storeFee = projectile.shopOwner.Price (projectile);
				if (projectile.shopOwner.ShopKeeperAlive () && Player.CanHear (projectile.shopOwner.shopKeeper))
					WI.DoQuickMessage ("\"Damaged goods! That will be " + storeFee + " coins.\"");
				projectile.shopOwner.storeCredit -= storeFee;
				projectile.shopOwner = null;
			}
			projectile.FireAt (creature.MaybeConfusedTarget(WI.chosenLocation, neck));
		}
		else
		{
			action.stepTime = 0;
		}
		StartOccupation (action);
		yield break;
	}
	
	IEnumerator CannotThrow (Item item)
	{
		yield return WI.DoModalDialog ("Throw", item.LabelThe () + " is too heavy for you to throw with your current strength and skill.", new string[] {"Cancel", "Drop"});
		// Answer 0 is "Cancel", which still unequips the item: armour through the owner's Unequip,
		// anything else through its action. "Drop" drops it.
		if (WI.messageAnswer == 0)
		{
			if (item.equipped)
			{
				if (item as Armour)
					item.owner.Unequip (item);
				else
					item.DoAction ("Unequip");
			}
		}
		else
			item.DoAction ("Drop");
	}
	
	public IEnumerator ThrowItem (Item projectile, Item rewieldAfter)
	{
		// Items that count as projectiles need a launcher, so the throw is refused and any
		// set-aside weapon is re-equipped.
		if (projectile.IsProjectile())
		{
			WI.DoMessage ("Throw", "You cannot throw " + projectile.LabelA() + " by hand.");
			if (rewieldAfter)
				rewieldAfter.DoAction ("Equip");
			yield break;
		}
		ThrownAttack throwEffect = Dungeon.instance.genericThrowEffect;
		// When the throw is too weak, CannotThrow runs as its own coroutine so that this one can
		// end at once after re-equipping.
		if (throwEffect.MaxThrowSpeed (projectile, creature) < minThrowSpeed)
		{
			if (rewieldAfter)
				rewieldAfter.DoAction ("Equip");
			StartCoroutine (CannotThrow (projectile));
			yield break;
		}
		int equipIndex = creature.FindEquipmentIndex (projectile);
		if (equipIndex < 0)
			Debug.LogError ("Weapon not wielded");
		Vector3 neck = Util.FindRecursively (creature.transform, "Neck").position;
		yield return WI.DoModalChooseDirectionAndPower (projectile, throwEffect, projectile.type.category, neck, equipIndex, "Throw " + projectile.LabelA (), "Choose the direction and power.");
		if (WI.messageAnswer == 1)
		{
			if (projectile.shopOwner)
			{
				int storeFee = projectile.shopOwner.Price (projectile);
				if (projectile.shopOwner.ShopKeeperAlive () && Player.CanHear (projectile.shopOwner.shopKeeper))
					WI.DoQuickMessage ("\"Damaged goods! That will be " + storeFee + " coins.\"");
				projectile.shopOwner.storeCredit -= storeFee;
				projectile.shopOwner = null;
			}
			projectile.ThrowAt (creature.MaybeConfusedTarget(WI.chosenLocation, neck));
		}
		else
		{
			// A cancelled throw unequips the item. If a non-armour item refuses to unequip, the
			// coroutine ends before the re-equip step.
			if (projectile as Armour)
				creature.Unequip (projectile);
			else if (!projectile.DoAction ("Unequip"))
				yield break;
		}
		if (rewieldAfter)
			rewieldAfter.DoAction ("Equip");
		if (WI.messageAnswer == 1)
			creature.UseTime (0.25f / creature.ThrowSkillSpeed());
		yield break;
	}
	
	IEnumerator LampFillMenu (Lamp lamp)
	{
		// Waits one frame before opening the selector.
		yield return null;
		YieldInstruction continuation = WI.DoInventorySelectOneFiltered (creature.inventory, "Fill with...", IsBlackPotion);
		if (continuation != null)
			yield return continuation;
		else
		{
			WI.DoQuickMessage ("You have no potions that look like oil.");
			yield break;
		}
		Item potion = WI.inventorySelectedItem;
		if (!potion)
			yield break;
		// Pouring identifies the potion's type whatever it turns out to be.
		potion.IdentifyType ();
		if (potion.type.identifiedName == "oil")
		{
			// Oil adds 800 to a lamp below 2000: 1000 becomes 1800 ("fuller") and 1500 becomes
			// 2300 ("full"). At 2000 or more, it spills and causes a 120 fumble. A potion other
			// than oil destroys the lamp.
			if (lamp.enchantment >= 2000f)
			{
				WI.DoQuickMessage ("Oil pours everywhere. What a mess.");
				creature.Fumble (120f);
			}
			else
			{
				lamp.enchantment += 800;
				WI.DoQuickMessage (lamp.enchantment < 2000 ? "Your lamp is fuller." : "Your lamp is full.");
			}
		}
		else
		{
			WI.DoQuickMessage ("Your lamp is destroyed.");
			lamp.UseUp ();
		}
		// The potion is used up on every path that reaches this point.
		potion.UseUp ();
		yield break;
	}

}
