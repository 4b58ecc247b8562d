/*
 * Defines items that can be equipped and the line and area hit queries used for aiming and
 * attacks. Equipping goes through DoAction, which asks the owner to equip, runs PostWield for
 * comparisons and curse reveals on success, and otherwise builds a "Cannot Equip" message or tries
 * to swap out a blocking item. For shots, GetHitsTowards leads to GetHits. GetHits calls
 * GetRaycastHits, which stops the sweep at the first wall through GetEndPoint and GetEndHit, and
 * then ConvertHits filters the contacts into Hit objects, calling itself again for each bounce.
 * GetAreaHits sorts with the shared static tLoc before it converts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Equipment : Item {

	/// <summary>
	/// These fields are not serialized; the constructor sets the two verbs, which are used to build
	/// equip and unequip messages.
	/// </summary>
	[NonSerialized]
	public string equipVerb;
	[NonSerialized]
	public string unequipVerb;
	/// <summary>
	/// When this is null or empty, PostWield shows no curse message and does not reveal the blessed
	/// or cursed state.
	/// </summary>
	[NonSerialized]
	public string curseEquipMessage;
	
	const float maxHitRange = 20;
	public const float maxHitEffectRadius = 2;
	/// <summary>
	/// How far a shot's start is pulled back along its direction; GetHitsTowards also adds it to
	/// the range.
	/// </summary>
	const float rangeBackAdjust = 0.4f;
	/// <summary>
	/// Radius of the capsule swept along a shot in GetRaycastHits.
	/// </summary>
	public const float projectileRadius = 0.03f;
	
	/// <summary>
	/// One contact along a shot path; each constructor sets at most one of creature, item,
	/// decoration or wall, and a point-only Hit marks the end of the path.
	/// </summary>
	[Serializable]
	public class Hit {
		public Vector3 point;	// 2-d position
		/// <summary>
		/// Distance from the shot's start; in bounced segments GetHits adds the distance already
		/// travelled.
		/// </summary>
		public float distance;
		public Creature creature;
		/// <summary>
		/// Set by ConvertHits when this creature stops the shot and sends it back.
		/// </summary>
		public bool reflected;
		public Item item;
		public Decoration decoration;
		public GameObject wall;
		/// <summary>
		/// Reflected direction, set only for wall hits.
		/// </summary>
		public Vector3 bounceDir;
		
		public Hit(Vector3 p) {
			point = p;
		}
		public Hit(Vector3 p, float d, Item x) {
			point = p;
			distance = d;
			item = x;
		}
		public Hit(Vector3 p, float d, Creature x) {
			point = p;
			distance = d;
			creature = x;
			reflected = false;
		}
		public Hit(Vector3 p, float d, Decoration x) {
			point = p;
			distance = d;
			decoration = x;
		}
		public Hit(Vector3 p, float d, GameObject x, Vector3 b) {
			point = p;
			distance = d;
			wall = x;
			bounceDir = b;
		}
		
		/// <summary>
		/// Picks the target in the order wall, item, creature, decoration; returns null for an
		/// end-point Hit.
		/// </summary>
		public virtual GameObject Obj() {
			return wall ? wall : (item ? item.gameObject : (creature ? creature.gameObject : (decoration ? decoration.gameObject : null)));
		}
		
		/// <summary>
		/// A Hit with no target set also prints as " wall", even when it is only the end point.
		/// </summary>
		public override string ToString() { 
			string s = point.ToString() + "@" + distance + " ";
			if (creature) return s + creature.LabelA() + (reflected ? " (reflected)" : "");
			if (item) return s + item.LabelX();
			if (decoration) return s + decoration.Label();
			return s + " wall";
		}
	}
	
	public Equipment() {
		equipVerb = "equip";
		unequipVerb = "unequip";
	}
	
	public override string[] GetValidInventoryActions(bool userActionsOnly) {
		string[] options = base.GetValidInventoryActions(userActionsOnly);
		// Outside user-only lists, Equip or Unequip is appended to match the current state.
		if (!userActionsOnly) options = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(string), options, new string[] { equipped ? "Unequip" : "Equip" } );
		return options;
	}
	
	public override void PostWield(EquipmentSlotSpecial special) {
		
		// Only the player's main weapons get this check; once a second weapon is wielded, the
		// tutorial appears and the two weapons' DPS are compared.
		if (owner.IsPlayer() && type.category == ItemCategory.Weapon && special == EquipmentSlotSpecial.NotSpecial) { // other weapon type is wands
			Item otherWeapon = owner.FirstEquippedExcept(ItemCategory.Weapon, EquipmentSlotSpecial.NotSpecial, this);
			if (otherWeapon) {
				WI.GiveTutorial("dualweapon", "When you wield two weapons, they take turns. They are slightly slower unless you have the talent.");
				if (Player.weaponKnowledge.Value() > 0) {
					string otherWeaponText = otherWeapon.LabelYour();
					// When both weapons look alike, "your X" would be ambiguous, so the label
					// names how the other one is equipped.
					if (type.appearance.name == otherWeapon.type.appearance.name) otherWeaponText = otherWeapon.LabelThe() + " " + otherWeapon.HowEquipped(true);
					if (DPS() < otherWeapon.DPS()) WI.DoQuickMessage(LabelThe() + " seems less dangerous than " + otherWeaponText);
					else if (DPS() > otherWeapon.DPS()) WI.DoQuickMessage(LabelThe() + " seems more dangerous than " + otherWeaponText);
					else WI.DoQuickMessage(LabelThe() + " seems the same as " + otherWeaponText);
				}
			}
		}
		
		if (Player.CanSee(owner)) if (!String.IsNullOrEmpty(curseEquipMessage)) {
			if (buc == BUC.Cursed) {
				// If the curse was unknown, " is cursed - it " is inserted between the label and
				// curseEquipMessage.
				string msg = LabelThe() + (!bucKnown ? " is cursed - it " : " ") + curseEquipMessage;
				if (owner == Player.creature) WI.DoMessage("Cursed!", msg);
				else WI.DoQuickMessage(msg);
				bucKnown = true;
			}
			else if (owner.IsPlayer()) {
				// A player equipping a non-cursed item in sight learns its state, but only blessed
				// items that were unknown get a message.
				if (buc == BUC.Blessed && !bucKnown) WI.DoQuickMessage(LabelThe() + " feels great.");
				bucKnown = true;
			}
		}
		// Unique types identify themselves as soon as they are wielded.
		if (type.unique && !type.identified)
			IdentifyType();
	}
	
	public override bool DoAction(string action, bool giveNegativeFeedback = true) {
		bool result;
		// This matches both "Equip" and "EquipSecondary".
		if (action.StartsWith("Equip")) {
			EquipmentSlotSpecial special = EquipmentSlotSpecial.NotSpecial;
			if (action.EndsWith("Secondary")) special = EquipmentSlotSpecial.Secondary;	// note this doesn't allow for dual wielding wands currently, only weapons
			EquipResult equipResult = owner.TryEquip(this, special);
			if (equipResult == EquipResult.Success) {
				PostWield(special);
				result = true;
			}
			else {
				if (giveNegativeFeedback) {
					System.Text.StringBuilder warn = new System.Text.StringBuilder();
					// Any failure in the secondary slot gets this one message, whatever the
					// EquipResult was.
					if (special == EquipmentSlotSpecial.Secondary)  warn.Append(owner.I() + " can't wield " + LabelThe() + " as a secondary weapon");
					else if (equipResult == EquipResult.TooHeavy) {
							warn.Append(LabelThe());
							warn.Append(" is too big" + (!owner.IsPlayer() ? " for " + owner.It() : "") + " to ");
							warn.Append(equipVerb);
							// This hint is added only when the player is in a changed form.
							if (owner.IsPlayer() && Player.creature != Player.originalCreature) warn.Append(" in your current form");
					}
					else if (equipResult == EquipResult.WrongSize) {
						Armour armour = this as Armour;
						// Only Armour can explain its fit problem; other items get a generic line.
						if (armour) {
							warn.Append(LabelThe());
							warn.Append(" is ");
							warn.Append(armour.FitProblem(owner.monsterType));
							warn.Append(" to fit " + owner.Me());
						}
						else warn.Append("Somehow it seems the wrong size");
					}
					else if (equipResult == EquipResult.RobeTangle) {
						if (type.category == ItemCategory.Robe) warn.Append(owner.I() + " can't wear a robe and a large shield");
						else {
							warn.Append(LabelThe());
							warn.Append(" would tangle in " + owner.MyP() + " robe. Perhaps something smaller?");
						}
					}
					else if (equipResult == EquipResult.LauncherBlocked) {
						warn.Append(LabelThe() + " needs to be in " + owner.MyP() + " left hand, with " + owner.MyP() + " right hand free");
					}
					else {
						warn.Append(owner.I());
						int max = owner.monsterType.MaxEquip(type.category);
						// A maximum of 0 means this body type cannot use the category at all.
						if (max == 0) {
							warn.Append(" cannot " + equipVerb + " ");
							warn.Append(LabelA());
							if (owner.IsPlayer() && Player.creature != Player.originalCreature) warn.Append(" in your current form");
						}
						else {
							// Takes the first slot for this category; if it is empty, the first
							// filled slot listed as incompatible with it is taken as the blocker.
							int index = owner.FirstEquipmentSlotIndex(type.category);
							Item item = owner.equipmentSlots[index];
							if (!item) {
								foreach (int other in owner.monsterType.equipmentSlots[index].incompatibilities) {
									item = owner.equipmentSlots[other];
									if (item) break;
								}
							}
							// Swap attempt: if the blocker unequips and this item then equips, the
							// method returns early with no warning. If unequipping fails, for
							// example on a cursed item, the code falls through to the slot
							// messages.
							if (item && item.DoAction("Unequip") && owner.TryEquip(this) == EquipResult.Success) {	// try swapping
								PostWield(special);
								result = true;
								return result;
							}
							else if (owner.CountEquipped(type.category) == 1) warn.Append(" can only " + equipVerb + " one thing " + owner.monsterType.equipmentSlots[index].preposition + " " + owner.MyP() + " " + owner.monsterType.equipmentSlots[index].bodyPart);
							else warn.Append(" do not have a free " + owner.monsterType.equipmentSlots[index].bodyPart);
						}
					}
					// Every failure message ends with "!" and is shown as a titled dialog.
					warn.Append("!");
					WI.DoMessage("Cannot Equip", warn.ToString());
				}
				result = false;
			}
		}
		else if (action == "Unequip") {
			// A cursed item stays on a living owner unless it occupies a tool slot; a dead owner's
			// items can always come off.
			if (buc == BUC.Cursed && !owner.IsDead() && ToolSlot() == ToolSlotType.None) {	// is being removed, e.g. drop/sell
				if (owner.IsPlayer()) {
					if (giveNegativeFeedback) WI.DoQuickMessage(owner.I() + " can't " + unequipVerb + " " + LabelYourNoBuc() + " - " + ItIs() + " cursed!");
					// Trying to remove the item reveals the curse to the player even when no
					// message is shown.
					bucKnown = true;
				}
				result = false;
			}
			else result = owner.Unequip(this);
		}
		else result = base.DoAction(action, giveNegativeFeedback);
		
		return result;
	}

	public static RaycastHit GetEndHit(Vector3 from, Vector3 dir, float range) {
		// Queries are flattened onto the creature plane.
		from.z = Dungeon.instance.creatureZ;
		dir.z = 0;

		RaycastHit[] hits = Physics.RaycastAll(from, dir, range, Layers.AllWalls);
		// RaycastAll returns hits in no set order, so they are sorted so the nearest solid wall is
		// found first.
		Array.Sort(hits, Util.ByDistance);
		foreach (RaycastHit hit in hits) if (!hit.collider.isTrigger) return hit;
		// When there is no solid wall, the default RaycastHit has a null collider, which
		// GetEndPoint checks.
		return new RaycastHit();
	}
		
	public static Vector3 GetEndPoint(Vector3 from, Vector3 dir, float range) {
		RaycastHit hit = GetEndHit(from, dir, range);
		// With no wall in range, the end is the full range along dir.
		return hit.collider ? hit.point : from+dir*range;
	}
	
	private static RaycastHit[] GetRaycastHits(Vector3 from, Vector3 dir, float range, int layers) {
		from.z = Dungeon.instance.creatureZ;
		dir.z = 0;
		dir.Normalize();
		Vector3 to = GetEndPoint(from, dir, range);
		// The capsule starts 5 units in front of the plane and sweeps 10 along z, so it covers
		// everything within projectileRadius of the segment that ends at the wall.
		RaycastHit[] hits = Physics.CapsuleCastAll(from+new Vector3(0,0,-5), to+new Vector3(0,0,-5), projectileRadius, Vector3.forward, 5+5, layers);
		for (int i = 0; i < hits.Length; i++) hits[i].distance = (hits[i].point-from).magnitude;	// currently hit.distance is the full z-distance
		Array.Sort(hits, Util.ByDistance);
		return hits;
	}
	
	public static Vector3[] GetHitMarkerPositions(Vector3 from, Vector3 dir, float range, Creature exclude) {

		// Marker positions use the back-adjusted start and never bounce.
		from = from - dir * rangeBackAdjust;
		ArrayList points = new ArrayList();
		
		Hit[] hits = GetHits(from, dir, exclude, exclude, range, false);
		foreach(Hit hit in hits) {
			if (hit.creature) {
				// Creatures that the player can't see get no marker; visible ones are marked at
				// half their height.
				if (Player.CanSee(hit.creature)) points.Add(hit.creature.transform.position + new Vector3(0, hit.creature.monsterType.ySize/2, 0));
			}
			else if (hit.item) points.Add(hit.item.VisualPosition());
			else points.Add(hit.point);
		}
		return (points.ToArray(typeof(Vector3)) as Vector3[]);
	}
	
	public static Hit[] GetHits(Vector3 from, Vector3 dir, Creature exclude, Creature excludeGear, float range, bool bounce) {
		Hit[] hits = new Hit[0]; 
		// Contacts closer than 0.3 to the start are dropped by ConvertHits.
		RaycastHit[] raycastHits = GetRaycastHits(from, dir, range, Layers.AllCreatures+Layers.AllItems+262144);
		if (raycastHits != null && raycastHits.Length > 0) hits = (Hit[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Hit), hits, ConvertHits(from, 0.3f, raycastHits, exclude, excludeGear, bounce, null));
		if (bounce) {
			Vector3 p = default(Vector3);
			Vector3 d = default(Vector3);
			Creature ignoreCreature = null;
			Hit lastHit = (hits.Length > 0 ? hits[hits.Length-1] : null);
			bool added = false;
			// A reflecting creature sends the shot back by flipping the larger component of the
			// direction; for example, (0.8, 0.6) becomes (-0.8, 0.6).
			if (lastHit != null && lastHit.creature && lastHit.reflected) {
				p = lastHit.point;
				d = dir;
				if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) d.x = -d.x;
				else d.y = -d.y;
				added = true;
			}
			else {
				// Otherwise the shot bounces off the end wall, and the last creature hit is
				// excluded from the rebound instead of the original exclude.
				RaycastHit endHit = GetEndHit(from, dir, range);
				if (endHit.collider) {
					if (lastHit != null && lastHit.creature) ignoreCreature = lastHit.creature;
					p = endHit.point;
					d = Vector3.Reflect(dir, endHit.normal);
					hits = (Hit[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Hit), hits, new Hit[] { new Hit(endHit.point, endHit.distance, endHit.collider.gameObject, Vector3.Reflect(dir, endHit.normal)) } );
					added = true;
				}
			}
			if (added) {
				float dist = (p-from).magnitude;
				if (dist > 0.05f && dist < range-0.05f) { // not too long, not final hit
					// Recursion uses the remaining range; for example, with range 10 and a bounce
					// at 4, the rebound gets 6 and its hits get 4 added to their distance.
					Hit[] reflected = GetHits(p, d, ignoreCreature, excludeGear, range-dist, true);
					foreach(Hit reflect in reflected) reflect.distance += dist;
					hits = (Hit[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Hit), hits, reflected);
				}
			}
			else hits = (Hit[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Hit), hits, new Hit[] { new Hit(GetEndPoint(from,dir,range)) } );	// end hit just in case we for some reason didn't hit a wall on a bounce
		}
		else hits = (Hit[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Hit), hits, new Hit[] { new Hit(GetEndPoint(from,dir,range)) } );
		return hits;
	}
	
	/// <summary>
	/// Turns distance-sorted contacts into Hits, keeping each creature, item and decoration once,
	/// and stops at the first barrier or reflecting creature.
	/// </summary>
	public static Hit[] ConvertHits(Vector3 from, float minRange, RaycastHit[] thits, Creature exclude, Creature excludeGear, bool bounce, Room nearRoom) {
		ArrayList hits = new ArrayList();
		HashSet<Creature> tcreatures = new HashSet<Creature>();
		HashSet<Item> titems = new HashSet<Item>();
		HashSet<Decoration> tdecorations = new HashSet<Decoration>();
		
		if (thits != null && thits.Length > 0) {
			float minRange2 = minRange*minRange;
			foreach(RaycastHit thit in thits) {
				// Squared distances avoid a square root; for example, a minRange of 0.3 skips
				// contacts closer than 0.09 squared.
				if ((thit.point - from).sqrMagnitude < minRange2) continue;
				if (thit.collider.isTrigger) continue;
				Creature creature = Util.GetComponentInParent(thit.collider, typeof(Creature)) as Creature;
				Item item = Util.GetComponentInParent(thit.collider, typeof(Item)) as Item;
				// Tests the collider's layer bit against the barrier mask; a barrier belonging to
				// the excluded creature or its mount is passed through.
				if (((1 << (thit.collider.gameObject.layer & 31)) & Layers.AllBarriers) != 0) if (!creature || !exclude || (creature != exclude && creature != exclude.mount)) {
					// Items within 2 units of the wall point are collected, each with the wall
					// distance plus its offset from that point.
					thits = Physics.SphereCastAll(thit.point+new Vector3(0,0,-5), 2, new Vector3(0,0,1), 5+5, Layers.AllItems);
					float dist = thit.distance;
					Vector3 point = thit.point;
					foreach(RaycastHit thit2 in thits) {
						item = Util.GetComponentInParent(thit2.collider, typeof(Item)) as Item;
						if (item) if (!item.owner || !exclude || (item.owner != exclude && item.owner != exclude.mount)) if (!nearRoom || nearRoom.IsDirectlyConnectedTo(item.CurrentRoom())) if (!titems.Contains(item)) {
							titems.Add(item);
							hits.Add(new Hit(thit2.point, dist+(thit2.point-point).magnitude, item));
						}
					}
					break;	// wall
				}
				if (creature && !item) {	// just hit a creature
					if (!exclude || (creature != exclude && creature != exclude.mount)) if (!tcreatures.Contains(creature)) if (!creature.Shop() || !creature.Shop().isSecure) if (!nearRoom || nearRoom.IsDirectlyConnectedTo(creature.CurrentRoom())) {
						tcreatures.Add(creature);
						Hit hit = new Hit(thit.point, thit.distance, creature);
						hits.Add(hit);
						// The shot stops here, marked as reflected, when a reflection is on,
						// unless the contact is within 0.8 and there is no exclude.
						if (creature.reflection.On() || thit.collider.gameObject.layer == 24) if (thit.distance > 0.8f || exclude) { hit.reflected = true; break; }
					}
				}
				else if (item) {
					// Skips items held by exclude, excludeGear or their mounts, duplicates, items
					// in secure shops and items outside rooms connected to nearRoom.
					if (!item.owner || ((item.owner != exclude && (!exclude || item.owner != exclude.mount) && item.owner != excludeGear && (!excludeGear || item.owner != excludeGear.mount)))) if (!titems.Contains(item)) if (!item.shopOwner || !item.shopOwner.isSecure) if (!nearRoom || nearRoom.IsDirectlyConnectedTo(item.CurrentRoom())) {
						titems.Add(item);
						hits.Add(new Hit(thit.point, thit.distance, item));
						// When the item's owner was already hit, the owner's Hit is moved to the
						// end of the list, so it comes after the item.
						if (item.owner && tcreatures.Contains(item.owner)) {
							for (int i = 0; i < hits.Count; i++) {
								Hit chit = hits[i] as Hit;
								if (chit.creature == item.owner) {
									hits.RemoveAt(i);
									hits.Add(chit);
									break;
								}
							}
						}
					}
				}
				else {
					Decoration decoration = Util.GetComponentInParent(thit.collider, typeof(Decoration)) as Decoration;
					if (decoration && !tdecorations.Contains(decoration)) if (!nearRoom || nearRoom.IsDirectlyConnectedTo(Dungeon.instance.RoomAt(decoration.transform.position))) {
						tdecorations.Add(decoration);
						hits.Add(new Hit(thit.point, thit.distance, decoration));
					}
				}
			}
		}
		return (hits.ToArray(typeof(Hit)) as Hit[]);
	}

	public override Hit[] GetHitsTowards(Vector3 towards, float range, bool bounce) {
		// Wands start the shot pulled back from the item's position; every caller's range is
		// extended by rangeBackAdjust.
		return GetHitsTowards(owner, this.transform.position, towards, (type.category == ItemCategory.Wand), range, bounce);
	}
	
	public static Hit[] GetHitsTowards(Creature exclude, Vector3 from, Vector3 towards, bool backAdjust, float range, bool bounce) {
		Vector3 dir = (towards-from).normalized;
		if (backAdjust) from -= dir * rangeBackAdjust;
		range += rangeBackAdjust;
		return GetHits(from, dir, exclude, exclude, range, bounce);
	}

	/// <summary>
	/// Comparator state for ByDistanceFromTLoc; it must be set just before sorting, as GetAreaHits
	/// does.
	/// </summary>
	static Vector3 tLoc;
	public static int ByDistanceFromTLoc(RaycastHit a, RaycastHit b) {
		return Math.Sign((a.point-tLoc).sqrMagnitude - (b.point-tLoc).sqrMagnitude);
	}
	public static Hit[] GetAreaHits(Vector3 location, float radius, Creature exclude, Room nearRoom) {
		location.z = Dungeon.instance.creatureZ;
		// The sphere sweeps through the plane from 3+radius in front of it to the same distance
		// behind, so it catches everything within radius of the location.
		RaycastHit[] hits = Physics.SphereCastAll(location-new Vector3(0,0,3+radius), radius, new Vector3(0,0,1), 3+3+radius*2, Layers.AllItems+Layers.AllCreatures+262144);
		tLoc = location;
		Array.Sort(hits, ByDistanceFromTLoc);
		// A minRange of 0 keeps contacts at the center; the same creature serves as exclude and
		// excludeGear, and there is no bounce.
		return ConvertHits(location, 0, hits, exclude, exclude, false, nearRoom);
	}
	public override Hit[] GetAreaHits(Vector3 location, float radius) {
		// Excludes the owner and only counts targets in rooms directly connected to this item's
		// room.
		return GetAreaHits(location, radius, owner, CurrentRoom());
	}	
}
