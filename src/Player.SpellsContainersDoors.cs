/*
 * Player coroutines for casting spells, looting or filling containers, and opening, closing,
 * locking, forcing or kicking doors. Most steps show a modal dialog through WI, yield until it
 * closes, then branch on WI.messageAnswer, the index of the chosen button, so each answer must be
 * read right after its own dialog. The didInteract flag is shared: UseEverythingAround clears it,
 * the container and door code set it when something was done, and ManualUse reads it to decide
 * whether to try a door after a container. Time spent is charged through creature.UseTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class Player : MonoBehaviour
{
	IEnumerator<Coroutine> ChooseAndCastSpell(int i)
	{
		WI.SkipTutorial("casting");
		WI.GiveTutorial("castingchance", "Your chance to cast a spell is limited by your skills and by any metal weapons and armour you are using. Being smart helps too.");
		
		// i counts from one, matching the number keys in the tutorial below, so slot 1 is passed
		// as index 0.
		yield return StartCoroutine_Auto(ChooseSpell("Abilities", i - 1, true, true));
		// A negative answer means no spell was picked; otherwise the answer indexes
		// creature.spells.
		if (WI.messageAnswer < 0) {
			yield break;
		}
		
		var spell = creature.spells [WI.messageAnswer].type;
		if (!WI.mobile && !WI.input.JoystickMode()) {
			WI.GiveTutorial("castingkeys", "You can also cast spells by pressing the number corresponding to its order in your spell list, " +
					"so 1 to cast " + creature.spells [0].type.identifiedName + ".");
		}
			
		// Started without yielding, so this coroutine ends while the cast runs on.
		StartCoroutine_Auto(CastSpell(spell));
	}
	
	/// <summary>
	/// Dispatches on the effect's cast style: Direction and Target are handed to their own
	/// coroutines and run once, since castMore stays false. Every other style pays mana, activates
	/// the effect and uses the weapon attack's time in place, and only this branch can loop when
	/// the player picks "Again".
	/// </summary>
	public IEnumerator<YieldInstruction> CastSpell(ItemType spell, Staff manaSource = null)
	{
		var effects = spell.effects;
		var functions = effects.GetComponent<EffectFunctions> ();
		bool castMore = true;
		while (castMore) {
			castMore = false;
			// functions may be absent; then the in-place branch is taken.
			if (functions && functions.CastStyle() == CastSty.Direction) {
				yield return StartCoroutine_Auto(CastDirectional(spell, manaSource));
			} else if (functions && functions.CastStyle() == CastSty.Target) {
				yield return StartCoroutine_Auto(CastDirect(spell, manaSource));
			} else {
				// MP deduct and effect activate
				var mana = spell.ManaRequired();
				// Mana comes from the staff when one is given; the caster's skill is exercised
				// only when the creature pays.
				if (manaSource) {
					manaSource.mana -= mana;
					DoStaffAttackStone(manaSource);
				} else {
					Player.ExerciseSkill(spell);
					Player.creature.mana -= mana;
				}
				manaSpentTotal += mana;
				var effectInput = new EffectInput(Player.creature, "Fingers_L", spell);
				effects.SendMessage("ActivateEffect", effectInput);
				Player.creature.UseTime(spell.weaponAttack.duration);
				
				// If the screen is busy no dialog appears, castMore stays false and the loop ends.
				if (functions && functions.WorthRecasting(effectInput) && !WI.ScreenBusy()) {
					yield return WI.DoModalDialog(spell.identifiedName, string.Empty, "Stop", "Again");
					// Buttons are indexed 0 "Stop", 1 "Again".
					castMore = WI.messageAnswer == 1;
				}
			}
		}
	}
	
	IEnumerator<YieldInstruction> LootContainer(Container c)
	{
		// Counts only a shopkeeper who is both present and alive.
		var haveShopKeeper = c.shopOwner && c.shopOwner.ShopKeeperPresent() && c.shopOwner.ShopKeeperAlive();
		if (haveShopKeeper) {
			yield return WI.DoModalDialog(c.shopOwner.shopKeeper.characterName, "\"Leave that chest alone!\"", "OK", "Loot it!");
			// 0 is "OK"; 1 "Loot it!" carries on and leads to the steal below.
			if (WI.messageAnswer == 0) {
				yield break;
			}
		}
		var lockTool = Player.creature.UnlockingTool(string.Empty);
		// A lock pick can unlock but is kept out of the relock menu further down.
		var lockPick = lockTool && lockTool.type == Dungeon.instance.lockPickItemType;
		var handleLock = true;
		
		// Locked
		if(c.locked) {
			// Unlock
			if (lockTool) {
				yield return WI.DoModalDialog(
					c.LabelX(), c.LabelThe() + " is locked, " + 
					"do you want to unlock it with " + lockTool.LabelYour() +
					"?", "No", "Unlock");
				// 1 is "Unlock"; 0 leaves without touching the container.
				if (WI.messageAnswer > 0) {
					c.DoAction("Unlock");
				} else {
					yield break;
				}
			} else {
				// Without a tool the force/kick dialog repeats while the lock holds; a failed kick
				// asks again, a failed force ends. Answers are 0 No, 1 Force, 2 Kick.
				while (c.locked) {
					yield return WI.DoModalDialog(
						c.LabelX(), c.LabelThe() + " is locked, " + 
						"do you want to force the lock with a weapon, or try to kick it open?", 
						"No", "Force", "Kick");
					if (WI.messageAnswer == 2) {
						c.DoAction("Kick");
					} else if (WI.messageAnswer == 1) {
						// Remembered so it can be wielded again after forcing.
						var originalWeapon = Player.creature.FirstEquipped(ItemCategory.Weapon);
						var inventorySelect = WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Force with what?", ItemCanForce);
						// A null selector ends the attempt before anything is awaited.
						if (inventorySelect == null) {
							yield break;
						}
						yield return inventorySelect;
						if (!WI.inventorySelectedItem) {
							yield break;
						}
						if (!WI.inventorySelectedItem.equipped) {
							if (originalWeapon && !originalWeapon.DoAction("Unequip")) {
								yield break;
							}
							if (!WI.inventorySelectedItem.DoAction("Equip")) {
								yield break;
							}
						}
						// The action name carries the chosen item's equipment index, e.g. index 0
						// gives "Force0".
						var success = c.DoAction("Force" + Player.creature.FindEquipmentIndex(WI.inventorySelectedItem));
						// If the original weapon was swapped out, the forcing item is unequipped
						// (or is already gone) before the original is wielded again.
						if (originalWeapon && !originalWeapon.equipped) {
							if (!WI.inventorySelectedItem || WI.inventorySelectedItem.DoAction("Unequip")) {
								if (originalWeapon) originalWeapon.DoAction("Wield");
							}
						}
						if (!success) {
							yield break;
						}
					} else {
						yield break;
					}
				}
			}
			// Once unlocked in this call, the plain menu is used rather than one offering to lock
			// it again.
			handleLock = false;
		}
		// Not locked, have shopkeeper. Steal.
		if (haveShopKeeper && c.shopOwner.shopKeeper) { // If still alive
			c.shopOwner.Steal(new Container[] { c }, true);
		}
		// Handle lock and being empty
		if (handleLock && c.lockable && lockTool && !lockPick) {
			var label = c.LabelX();
			// Answers are 0 No, 1 Pick Up, 2 Lock, 3 In, and 4 Out only when the container holds
			// items.
			var options = new [] { "No", "Pick Up", "Lock", "In" };
			var inOut = string.Empty;
			if (c.inventory.items.Length > 0) {
				options = options.Concat(new [] { "Out" }).ToArray();
				inOut = ", take stuff out";
			} else {
				label = "Empty " + label;
			}
			yield return WI.DoModalDialog(label, 
				"Do you want to put stuff in" +
				inOut + ", or lock " + c.LabelThe() + "?", 
				options);
			// After the shift, In (3) becomes 2 and Out (4) becomes 3, the same numbers the plain
			// menu uses, so one switch below serves both.
			if (WI.messageAnswer == 2) {
				// Lock it
				c.SetLocked(true);
				didInteract = true;
				yield break;
			} else {
				// Don't lock it, but still parse bag stuff (skip the lock option)
				if (WI.messageAnswer > 2) WI.messageAnswer--;
			}
		} else {
			// Handle being empty
			var label = c.LabelX();
			// Answers are 0 No, 1 Pick Up, 2 In, and 3 Out only when items exist.
			var options = new [] { "No", "Pick Up", "In" };
			var inOut = string.Empty;
			if (c.inventory.items.Length > 0) {
				options = options.Concat(new [] { "Out" }).ToArray();
				inOut = ", or take stuff out";
			} else {
				label = "Empty " + label;
			}
			yield return WI.DoModalDialog(label, 
				"Do you want to put stuff in" +
				inOut + "?", 
				options);
		}
		// Answer 0 does nothing and leaves didInteract unchanged.
		if (WI.messageAnswer == 1) {
			didInteract = true;
			StartCoroutine_Auto(PickUp(PickUpMode.Quick));
		} else if (WI.messageAnswer == 2) {
			didInteract = true;
			c.DoAction("Add Stuff");
		} else if (WI.messageAnswer == 3) {
			didInteract = true;
			c.DoAction("Remove Stuff");
		}
	}

	IEnumerator<YieldInstruction> AddStuff(Container c)
	{
		var inventory = creature.inventory;
		// A null selector means no item passes c.CanBeAdded; the message then depends on whether
		// the inventory is empty.
		var inventorySelect = WI.DoInventorySelectMultipleFiltered(inventory, "Inventory", "Move to " + c.LabelX(), c.CanBeAdded);
		if (inventorySelect == null) {
			if (inventory.items.Length > 0) WI.DoMessage("Inventory", "You are currently using everything you have.");
			else WI.DoMessage("Inventory", "You have nothing to add.");
		} else {
			WI.SetInventoryButtons(SpecialButtons.Select | SpecialButtons.Cancel);
			yield return inventorySelect;
			// Items move only when flags exist after the selection; the move costs 0.5 time and
			// the container then gets its Midas processing.
			if (inventory.flags != null) {
				creature.UseTime(0.5f);
				inventory.MoveFlaggedTo(c);
				c.ProcessIfMidasBag();
			}
		}
	}

	IEnumerator<YieldInstruction> RemoveStuff(Container c)
	{
		var inventory = c.inventory;
		// A null selector is taken as an empty container.
		var inventoryTakeAll = WI.DoInventorySelectAll(inventory, c.LabelX(), "Remove from " + c.LabelX());
		if (inventoryTakeAll == null) {
			WI.DoMessage(c.LabelX(), c.LabelThe() + " is empty.");
		} else {
			yield return inventoryTakeAll;
			// Moves flagged items to the player for 0.5 time.
			if (inventory.flags != null) {
				creature.UseTime(0.5f);
				inventory.MoveFlaggedTo(creature);
			}
		}
	}

	IEnumerator<Coroutine> ManualUse()
	{
		yield return StartCoroutine_Auto(LootContainer());
		// The door is tried only when the container step did nothing.
		if (!didInteract) {
			yield return StartCoroutine_Auto(LockDoor());
		}
	}

	IEnumerator<Coroutine> UseEverythingAround()
	{
		// Reset so the flag reflects only this call.
		didInteract = false;
		// Waking hiders uses up the action.
		if (WakeHiders()) {
			yield break;
		}
		var inv = Inventory.AllInRange(creature, pickUpRange, false, currentSpecialWalls as Shop);
		// Nothing is looted while levitating.
		if (inv.items.Length > 0 && !creature.levitation.On()) {
			for (var i = 0; i < inv.items.Length; i++) {
				var item = inv.items [i];
				// Only containers within LootDistance count, taken in inventory order.
				if (item.type.category == ItemCategory.Container && creature.DistanceTo(item) < LootDistance()) {
					yield return StartCoroutine_Auto(Loot(item as Container, null));
					// A refusal (answer 0) with nothing done moves on to the next container; any
					// other outcome counts as an interaction and stops the scan.
					if (!didInteract && WI.messageAnswer == 0) {
						continue;
					}
					didInteract = true;
					break;
				}
			}
		}
		yield break;
	}

	public IEnumerator<Coroutine> UseDoorsAround()
	{
		if (creature.NearbyDoor()) {
			yield return StartCoroutine_Auto(HandleDoor(creature.NearbyDoor()));
		}
		yield break;
	}

	IEnumerator<object> SequentHandleDoor(Door d, bool autoOpen)
	{
		// Waits one frame, then starts HandleDoor without waiting for it.
		yield return null;
		StartCoroutine_Auto(HandleDoor(d, autoOpen));
	}

	IEnumerator<YieldInstruction> HandleDoor(Door d, bool autoOpen = false)
	{
		// Does nothing while any UI mode is active.
		if(WI.mode != UIMode.None) yield break;
		if (d.isOpen) {
			if (d.broken) {
				WI.DoQuickMessage("The door is broken. You cannot close it.");
			} else {
				var occupant = d.CreatureBlockingClose();
				if (occupant) {
					WI.DoQuickMessage(occupant.IAm() + " blocking the doorway. You cannot close it.");
				} else {
					d.SetOpen(false, creature.transform.position);
					WI.SkipTutorial("closedoor");
				}
			}
		} else {
			// The tool lookup uses the door's key type.
			var unlockingItem = creature.UnlockingTool(d.keyType);
			var lockPick = unlockingItem && unlockingItem.type == Dungeon.instance.lockPickItemType;
			bool kick;
			bool forceLockWithWeapon;
			Item originalWeapon = null;
			// Repeats until the door is open; in practice only a kick while not levitating reaches
			// the loop condition, so a failed kick asks again.
			do {
				kick = false;
				forceLockWithWeapon = false;
				if (unlockingItem) {
					if (d.locked) {
						if (autoOpen) {
							// autoOpen answers as if "Unlock" were chosen, without a dialog.
							WI.messageAnswer = 2;
						} else {
							yield return WI.DoModalDialog("Door", "Do you want to kick or unlock the door?", 
								"No", "Kick", lockPick ? "Pick the lock" : "Unlock");
						}
						if (WI.messageAnswer == 2) {
							d.SetLocked(false);
							// The SetOpen call below is outside this if and runs in both cases.
							if (!string.IsNullOrEmpty(d.keyType)) WI.DoQuickMessage("You unlock the door with " + unlockingItem.LabelThe());
								d.SetOpen(true, creature.transform.position);
							if (lockPick) {
								// Next(10) returns 0 to 9, so a pick wears out 1 time in 10,
								// costing 0.125 time.
								if (creature.rnd.Next(10) == 0) {
									creature.UseTime(0.125f);
									WI.DoQuickMessage("The lock pick wears out.");
									unlockingItem.UseUp();
								}
							}
							didInteract = true;
							yield break;
						} else if (WI.messageAnswer == 1) {
							kick = true;
						} else if (WI.messageAnswer == 0) {
							yield break;
						}
					} else {
						// A lock pick on an unlocked door just opens it, with no lock offer.
						if (lockPick) {
							d.SetOpen(true, creature.transform.position);
							didInteract = true;
							yield break;
						}
						yield return WI.DoModalDialog("Door", "Do you want to open or lock the door?", 
							"No", "Open", "Lock");
						if (WI.messageAnswer == 2) {
							d.SetLocked(true);
							didInteract = true;
							yield break;
						} else if (WI.messageAnswer == 1) {
							d.SetOpen(true, creature.transform.position);
							didInteract = true;
							yield break;
						} else {
							yield break;
						}
					}
				} else {
					if (d.locked) {
						yield return WI.DoModalDialog("Door", 
							"The door is locked, do you want to force the lock with a weapon, or kick it down?", 
							"No", "Force", "Kick");
						if (WI.messageAnswer == 1) {
							forceLockWithWeapon = true;
						} else if (WI.messageAnswer == 2) {
							kick = true;
						} else {
							yield break;
						}
					} else {
						d.SetOpen(true, creature.transform.position);
						didInteract = true;
						yield break;
					}
				}
				// Stays null unless a weapon is used to force.
				Item newWeapon = null;
				if (forceLockWithWeapon) {
					originalWeapon = creature.FirstEquipped(ItemCategory.Weapon);
					var inventorySelect = WI.DoInventorySelectOneFiltered(creature.inventory, "Force with what?", ItemCanForce);
					if (inventorySelect == null) {
						yield break;
					}
					yield return inventorySelect;
					if (!WI.inventorySelectedItem) {
						yield break;
					}
					newWeapon = WI.inventorySelectedItem;
					// The swap happens only when a different item was chosen.
					if (newWeapon != originalWeapon) {
						if (originalWeapon && !originalWeapon.DoAction("Unequip")) {
							yield break;
						}
						if (!newWeapon.DoAction("Equip")) {
							yield break;
						}
					}
				}
				
				didInteract = true;
				if (forceLockWithWeapon) {
					// Forcing always fails on a door with a key type; otherwise the weapon breaks
					// 1 time in 10. Both cost 0.25 time.
					if (!string.IsNullOrEmpty(d.keyType) || creature.rnd.Next(10) == 0) {
						creature.UseTime(0.25f);
						WI.DoQuickMessage("Your " + newWeapon.LabelX() + " snaps and is destroyed!");
						newWeapon.UseUp();
					} else {
						creature.UseTime(0.25f);
						WI.DoQuickMessage("You break the lock.");
						d.SetLocked(false);
						d.SetOpen(true, creature.transform.position);
						d.lockBroken = true;
						// Only a successful force swaps the original weapon back in.
						if (newWeapon != originalWeapon && newWeapon.DoAction("Unequip")) {
							if (originalWeapon) {
								originalWeapon.DoAction("Equip");
							}
						}
					}
					yield break;
				} else if (kick) {
					var c = creature.Strength();
					if (creature.levitation.On()) {
						// Levitating, the player is pushed 3 units along x away from the door and
						// nothing else happens.
						creature.Propel(new Vector3(d.transform.position.x > creature.transform.position.x ? -3f : 3f, 0, 0));
						WI.DoQuickMessage("You jump against the door.");
						yield break;
					} else {
						Sound.kickDoor.Play(d.transform.position);
						creature.UseTime(0.25f);
						// Strength 5 or less never works; a keyed door resists below 25, rattling
						// from 20. Otherwise 18 or more always breaks it, else Next(20 - c) must
						// be 0 or 1, e.g. c = 10 gives Next(10), a 2 in 10 chance.
						if (c <= 5) {
							WI.DoQuickMessage("Your weak kick does nothing.");
						} else if (!string.IsNullOrEmpty(d.keyType) && c < 25) {
							if (c >= 20) {
								WI.DoQuickMessage("The door rattles from your heavy kick.");
							} else {
								WI.DoQuickMessage("The door does not budge at all.");
							}
						} else {
							if (c >= 18 || creature.rnd.Next((int)(20 - c)) <= 1) {
								// Breaking costs 0.7 time on top of the 0.25 already spent.
								creature.UseTime(0.7f);
								WI.DoQuickMessage("Your kick breaks the locked door.");
								d.SetBroken(true, creature.transform.position);
							} else {
								if (c < 14) {
									WI.DoQuickMessage("Your weak kick does little.");
								} else {
									WI.DoQuickMessage("Your kick weakens the hinges.");
								}
							}
						}
					}
				}
			} while (!d.isOpen);
		}
	}
}
