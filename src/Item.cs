using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// An item in the world: loose, carried (owner), inside a container or bound into another item.
/// count is the stack size; enchantment doubles as charges, oil or freshness by the type's style.
/// </summary>
[Serializable]
public class Item : MonoBehaviour, SimpleIndexable
{
	public enum Possessive { None, Owner }

	/// <summary>
	/// Diet flags, as the global Vore: Omni is Herbi plus Carni.
	/// </summary>
	public enum Vore { None = 0, Herbi = 1, Carni = 2, Omni = 3, Processed = 4, MeatOrProcessed = 6, Normal = 15, Metali = 16, Litho = 32, Anything = 65535 }

	[Serializable]
	public class Attachment { public Creature creature; }

	public ItemType type;
	public int count = 1;
	public BUC buc = BUC.Uncursed;
	public bool bucKnown;
	public float enchantment;
	public bool enchantmentKnown;
	public bool equipped;
	public bool erosionProof;
	/// <summary>
	/// Rust, corrosion or rot, 0 to 3; it lowers the net enchantment.
	/// </summary>
	public int erosion;
	public bool burnt;
	public int greased;
	public int buffPoisoned;
	/// <summary>
	/// 0 until first interaction, 1 for the pseudo first one, later MarkRecent stamps.
	/// </summary>
	public int lastInteractTime;
	public RandomColorSpec[] randomizedColors = new RandomColorSpec[0];
	[NonSerialized] public Creature owner;
	[NonSerialized] public Container container;
	[NonSerialized] public Shop shopOwner;
	[NonSerialized] public Item compoundedItem;
	[NonSerialized] public Item compoundedWith;
	[NonSerialized] public Attachment attach;

	static SimpleIndex<Item> itemIndex = new SimpleIndex<Item>();
	/// <summary>
	/// Saved index to loaded item, used by FindIndex while a save is read; live indices differ.
	/// </summary>
	static Dictionary<int, Item> loaded;
	[NonSerialized] int index = -1;

	public virtual int GetIndex() { return index; }
	public virtual void SetIndex(int i) { index = i; }

	public static Item FindIndex(int i)
	{
		Item it;
		return loaded != null && loaded.TryGetValue(i, out it) ? it : itemIndex.Find(i);
	}

	/// <summary>
	/// Every live item that passes the filter, carried or not.
	/// </summary>
	public static Item[] All(Func<Item, bool> filter)
	{
		var r = new List<Item>();
		foreach (var it in itemIndex.All()) if (it && filter(it)) r.Add(it);
		return r.ToArray();
	}

	public static Item[] AllOfType(ItemType t) { return All(it => it.type == t); }

	public static Item AnyOfType(ItemType t)
	{
		foreach (var it in itemIndex.All()) if (it && it.type == t) return it;
		return null;
	}

	public static string DebugInfo()
	{
		int n = 0, loose = 0;
		foreach (var it in itemIndex.All()) if (it) { n++; if (!it.owner && !it.container) loose++; }
		return n + " items (" + loose + " loose)\n";
	}

	public static void SerializeAllTo(TextTree t)
	{
		foreach (var it in itemIndex.All())
			// Traps of the map are saved with their map layer.
			if (it && !(it is TrapPlaced && ((TrapPlaced)it).trap != null)) it.SerializeTo(t.Add(it.GetIndex().ToString()), it.owner ? it.owner.FindEquipmentIndex(it) : -1, it.equipped);
	}

	/// <summary>
	/// Makes every saved item, then reads them, so links between items resolve; then puts each back
	/// into its owner's inventory, slot or container, or into the world.
	/// </summary>
	public static void DeserializeAll(TextTree t)
	{
		loaded = new Dictionary<int, Item>();
		if (t == null || !t.HasSubtree()) return;
		foreach (var kv in t)
		{
			var ty = kv.Value.GetItemType("type");
			if (ty != null) loaded[int.Parse(kv.Key)] = ty.Make();
		}
		Item it;
		foreach (var kv in t) if (loaded.TryGetValue(int.Parse(kv.Key), out it)) it.Deserialize(kv.Value);
		foreach (var kv in t)
		{
			if (!loaded.TryGetValue(int.Parse(kv.Key), out it)) continue;
			var o = it.owner;
			if (o)
			{
				it.owner = null;
				o.AddToInventory(it);
				// Marked worn first, so the worn effects, whose causes were saved with the creature, do
				// not run again.
				if (kv.Value.GetBoolean("equipped")) { it.equipped = true; o.EquipToSlot(it, kv.Value.GetInt("slot", -1)); }
			}
			else if (it.container) it.container.inventory.Add(it);
			else if (!it.compoundedWith) it.DropInPosition(it.transform.position, it.transform.rotation, Vector3.zero);
		}
	}

	/// <summary>
	/// Parses "[count] [blessed|uncursed|cursed] [+n|-n] name", e.g. "2 blessed +1 steel arrow", into
	/// one stack. The name may also be the type's label, singular or plural ("scrolls of teleportation").
	/// A count of 0 or less, or an unknown name, gives nothing.
	/// </summary>
	public static Item[] GenerateNamedItems(string spec, RandomStream rnd, Room room)
	{
		var w = spec.Trim().Split(' ');
		int i = 0, n = 1;
		if (int.TryParse(w[0], out n)) i++; else n = 1;
		BUC b = BUC.None;
		if (i < w.Length - 1 && char.IsLetter(w[i][0]) && Enum.TryParse<BUC>(w[i], true, out b)) i++;
		float e = 0;
		bool hasE = i < w.Length - 1 && (w[i][0] == '+' || w[i][0] == '-') && float.TryParse(w[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out e);
		if (hasE) i++;
		var name = string.Join(" ", w, i, w.Length - i);
		var t = n > 0 ? Dungeon.ItemTypeNamed(name, rnd) ?? Array.Find(Dungeon.instance.itemTypes, x => x.Label(true, false, false) == name || x.Label(true, true, false) == name) : null;
		if (t == null) return new Item[0];
		var it = t.GenerateInactive(room);
		it.count = n;
		if (b != BUC.None) it.buc = b;
		if (hasE) it.enchantment = e;
		return new Item[] { it };
	}

	// --- Unity messages ---

	public virtual void Awake() { if (index < 0) itemIndex.Add(this); }
	public virtual void Start() { if (randomizedColors.Length > 0) SetRandomizedColors(); }
	public virtual void Update() { }
	public virtual void LateUpdate() { }
	public virtual void OnDisable() { }
	public virtual void OnCollisionEnter(Collision collision) { }
	public virtual void OnDestroy() { itemIndex.Remove(this); }

	// --- labels ---

	/// <summary>
	/// The item as the player knows it, e.g. "2 uncursed +1 daggers"; n is the count to describe.
	/// </summary>
	public virtual string Label(int n, bool fullyIdentified, bool showBuc) { return Label(n, fullyIdentified, showBuc, Possessive.None); }

	string Label(int n, bool fullyIdentified, bool showBuc, Possessive p)
	{
		if (fullyIdentified)
		{
			bool ti = type.identified, bk = bucKnown, ek = enchantmentKnown;
			type.identified = bucKnown = enchantmentKnown = true;
			var s = Label(n, false, showBuc, p);
			type.identified = ti; bucKnown = bk; enchantmentKnown = ek;
			return s;
		}
		n = Mathf.Max(n, 1);
		string r = n > 1 ? n + " " : string.Empty;
		if (showBuc && bucKnown && buc != BUC.None) r += buc.ToString().ToLower() + " ";
		if (burnt) r += "burnt ";
		if (erosion > 0) r += (erosion > 1 ? "very " : string.Empty) + (type.IsMetal() ? "rusty " : "damaged ");
		return r + EnchantmentLabel() + TypeLabel(p, n > 1);
	}

	public virtual string LabelA()
	{
		var s = Label(count, false, true);
		return count > 1 ? s : ("aeiouAEIOU".IndexOf(s[0]) >= 0 ? "an " : "a ") + s;
	}

	public virtual string LabelAFullyIdentifiedNoBuc()
	{
		var s = Label(count, true, false);
		return count > 1 ? s : ("aeiouAEIOU".IndexOf(s[0]) >= 0 ? "an " : "a ") + s;
	}

	public virtual string LabelThe() { return LabelThe(count); }
	public virtual string LabelThe(int n) { return "the " + Label(n, false, true); }
	public virtual string LabelYour() { return owner ? owner.MyP() + " " + Label(count, false, true, Possessive.Owner) : LabelThe(); }
	public virtual string LabelYourNoBuc() { return owner ? owner.MyP() + " " + Label(count, false, false, Possessive.Owner) : "the " + Label(count, false, false); }

	/// <summary>
	/// The bare type name, as in a title or "Your X snaps".
	/// </summary>
	public virtual string LabelX() { return TypeLabel(Possessive.None, false); }

	public virtual string ItIs() { return count > 1 ? "they are" : "it is"; }

	public virtual string TypeLabel(Possessive possession, bool plural) { return type.Label(true, plural, true); }

	/// <summary>
	/// Items that compare equal look alike to the player.
	/// </summary>
	public virtual string CompareLabel() { return type.Label(false, false, true) + (bucKnown ? buc.ToString() : string.Empty) + EnchantmentLabel(); }

	/// <summary>
	/// Known bonus, e.g. "+1 ", for bonus-style types; empty otherwise.
	/// </summary>
	public virtual string EnchantmentLabel()
	{
		if (!enchantmentKnown || type.enchantStyle != EnchantStyle.Bonus) return string.Empty;
		return (enchantment < 0 ? "-" : "+") + Mathf.Abs((int)enchantment) + " ";
	}

	public virtual string SecondLineDetails(int n)
	{
		if (equipped) return HowEquipped(false);
		return !type.identified && !string.IsNullOrEmpty(type.knowledge) ? type.knowledge : string.Empty;
	}

	/// <summary>
	/// Where it is worn or held, e.g. "in your left hand"; without the owner it is "(in left hand)".
	/// </summary>
	public virtual string HowEquipped(bool withOwner)
	{
		if (!equipped || !owner) return string.Empty;
		int i = owner.FindEquipmentIndex(this);
		if (i < 0) return withOwner ? "in use by " + owner.Me() : "(in use)";
		var slot = owner.monsterType.equipmentSlots[i];
		return withOwner ? slot.preposition + " " + owner.MyP() + " " + slot.bodyPart : "(" + slot.preposition + " " + slot.bodyPart + ")";
	}

	// --- icons and visuals ---

	public virtual Texture Icon() { return SpecificIcon(); }
	public virtual Texture SpecificIcon() { return Dungeon.AppearanceIcon(type.appearance, type.category, 0, gameObject); }
	public virtual Vector3 IconCenter() { return type.appearance.customIconOffset; }
	public virtual void PrepareForIcon() { SetRandomizedColors(); }

	public virtual void SetRandomizedColors()
	{
		foreach (var r in randomizedColors) if (r.renderer) r.renderer.material.SetColor(r.color, r.result);
	}

	public virtual void SetActive(bool on) { gameObject.SetActive(on); }

	/// <summary>
	/// Food sized by its monster gets that size back after equipped scaling was reset.
	/// </summary>
	public virtual void ScaleToSize() { if (SizeByMonster()) SetFromMonster(FromMonster()); }

	public virtual Vector3 VisualPosition()
	{
		var r = GetComponentInChildren<Renderer>();
		return r ? r.bounds.center : transform.position;
	}

	/// <summary>
	/// A loose item is approached at its position, a held one at its holder's hotspot.
	/// </summary>
	public virtual Vector3 HotSpot() { return owner ? owner.HotSpot() : container ? container.HotSpot() : transform.position; }

	public virtual Room CurrentRoom() { return owner ? owner.CurrentRoom() : container ? container.CurrentRoom() : Dungeon.instance.RoomAt(transform.position); }

	// --- creation, placement and stacks ---

	/// <summary>
	/// Rolls the BUC, the enchantment by the type's style and the colours of a new item.
	/// </summary>
	public virtual void FirstCreated(Room room)
	{
		var rnd = room ? room.rnd : Player.creature ? Player.creature.rnd : new RandomStream(UnityEngine.Random.Range(1, int.MaxValue));
		int r = rnd.Next(10);
		buc = r == 0 ? BUC.Cursed : r == 1 ? BUC.Blessed : BUC.Uncursed;
		float e = type.enchantmentExpect;
		switch (type.enchantStyle)
		{
			case EnchantStyle.Freshness: enchantment = Now(); break;
			case EnchantStyle.Charge: enchantment = rnd.Next((int)(e / 2), (int)(e * 1.5f) + 1); break;
			case EnchantStyle.EquipTime: enchantment = e; break;
			// Cursed bonuses turn negative, e.g. expect 1 gives -2..0 when cursed.
			case EnchantStyle.Bonus: enchantment = (buc == BUC.Cursed ? -1 : 1) * Mathf.Max(0, e + rnd.Next(3) - 1); break;
		}
		foreach (var c in randomizedColors) c.Randomize(rnd);
	}

	static float Now() { return Player.creature ? (float)Player.creature.time : 0; }

	public virtual void DropInPosition(Vector3 pos, Quaternion rot, Vector3 velocity)
	{
		transform.parent = null;
		transform.position = pos;
		transform.rotation = rot;
		SetActive(true);
		var rb = GetComponent<Rigidbody>();
		if (rb) { rb.isKinematic = false; rb.velocity = velocity; }
		// A suspended room's floor is switched off with it, so the item rests where it is put.
		Room room = Dungeon.instance.RoomAt(pos);
		if (rb && room && room.suspended) rb.Sleep();
	}

	/// <summary>
	/// Leaves its holder and lies loose near pos; false, and unmoved, when pos is in no room.
	/// </summary>
	public virtual bool DropNear(Vector3 pos, RandomStream rnd)
	{
		if (!Dungeon.instance.RoomAt(pos)) return false;
		Detach();
		pos += new Vector3(rnd.NextSingle(-0.3f, 0.3f), 0, rnd.NextSingle(-0.2f, 0.2f));
		DropInPosition(pos, Quaternion.AngleAxis(rnd.Next(360), Vector3.up) * Quaternion.Euler(type.appearance.customDropRotation), Vector3.zero);
		return true;
	}

	public virtual bool DropNear(Creature c) { return DropNear(c.HotSpot(), c.rnd); }

	/// <summary>
	/// Splits n off the stack as a new item with the same state, added to the same inventory or
	/// container after the rest.
	/// </summary>
	public virtual Item Unmerge(int n)
	{
		if (n >= count) return this;
		// A finished load's map would misread the live indices written below.
		loaded = null;
		var t = new TextTree();
		SerializeTo(t, -1, false);
		var it = type.Make();
		it.Deserialize(t);
		it.count = n;
		count -= n;
		if (owner) owner.inventory.Add(it);
		else if (container) container.inventory.Add(it);
		return it;
	}

	/// <summary>
	/// Takes it out of its inventory or container, off its owner and out of any binding.
	/// </summary>
	internal void Detach()
	{
		if (owner)
		{
			if (equipped) owner.Unequip(this);
			owner.inventory.Take(this);
			owner = null;
		}
		if (container) { container.inventory.Take(this); container = null; }
		if (compoundedWith) { compoundedWith.compoundedItem = null; compoundedWith = null; }
	}

	/// <summary>
	/// Uses up one of the stack; the last one destroys the item.
	/// </summary>
	public virtual void UseUp()
	{
		if (count <= 0) return;
		if (--count > 0) { if (owner) owner.inventory.RecalculateWeight(); return; }
		Detach();
		itemIndex.Remove(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// Applies the type's effect to the holder (blessed or confused variants when they apply), then
	/// uses one up.
	/// </summary>
	public virtual void UseUpForEffect()
	{
		var fx = type.effects;
		if (buc == BUC.Blessed && type.blessedEffects) fx = type.blessedEffects;
		if (type.confusedEffects.Length > 0 && (IsBurnt() || (owner && owner.confusion.On())))
			fx = type.confusedEffects[owner ? owner.rnd.Next(type.confusedEffects.Length) : 0];
		if (fx && owner) new EffectInput(owner, this).Activate(fx);
		UseUp();
	}

	/// <summary>
	/// Becomes an item of another type in the same place, keeping count and BUC; this one is gone.
	/// </summary>
	public virtual Item Polymorph(ItemType to)
	{
		var n = to.GenerateInactive(CurrentRoom());
		n.count = count;
		n.buc = buc;
		n.bucKnown = bucKnown;
		n.shopOwner = shopOwner;
		Creature o = owner;
		Container c = container;
		bool loose = !o && !c && gameObject.activeInHierarchy;
		Vector3 p = transform.position;
		Quaternion q = transform.rotation;
		count = 1;
		UseUp();
		if (o) o.AddToInventory(n);
		else if (c) c.inventory.Add(n);
		else if (loose) n.DropInPosition(p, q, Vector3.zero);
		return n;
	}

	public virtual bool Pickupable(Creature c)
	{
		if (type.weaponClass == WeaponClass.PartOfOwner || compoundedWith) return false;
		if (attach != null && attach.creature && !attach.creature.IsDead()) return false;
		return !owner || owner.IsDead() || owner == c;
	}

	/// <summary>
	/// Untouched loose items may be removed with their room; stock, held and contained ones stay.
	/// </summary>
	public virtual bool IsUnbuildable() { return lastInteractTime == 0 && !owner && !container && !shopOwner && !type.neverUnbuild; }

	public virtual bool IsThis(Item i) { return i == this; }
	public virtual bool NotThis(Item i) { return i != this; }

	public virtual void MarkRecent() { lastInteractTime = 2 + Mathf.RoundToInt(Now() * 10); }

	// --- equipment ---

	public virtual ToolSlotType ToolSlot() { return ToolSlotType.None; }
	public virtual bool IsLauncher() { return type.weaponClass >= WeaponClass.Bow && type.weaponClass <= WeaponClass.Pistol; }
	public virtual bool IsProjectile() { return type.weaponClass >= WeaponClass.AnyProjectile; }

	/// <summary>
	/// Light one-handed weapons can go in the secondary hand.
	/// </summary>
	public virtual bool CanSecondary()
	{
		return type.category == ItemCategory.Weapon && !IsLauncher() && type.weaponClass != WeaponClass.TwoHanded && type.skillRequired != Skill.Greatswords;
	}

	/// <summary>
	/// Worn effects run only when the slot is meant for the item's category; tools count as such.
	/// </summary>
	public virtual void SetEquipped(bool on, bool slotCategoryMatches)
	{
		if (equipped == on) return;
		equipped = on;
		if (slotCategoryMatches && type.effects && owner)
			new EffectInput(owner, this).Do(on ? "ActivateEquipEffect" : "DeactivateEquipEffect", type.effects, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void PostWield(EquipmentSlotSpecial special) { if (type.unique && !type.identified) IdentifyType(); }

	public virtual float DPS() { return type.weaponAttack.DPS((int)NetEnchantment()); }
	public virtual float NetEnchantment() { return enchantment - erosion; }

	public virtual Equipment.Hit[] GetHitsTowards(Vector3 towards, float range, bool bounce) { return Equipment.GetHitsTowards(owner, transform.position, towards, false, range, bounce); }
	public virtual Equipment.Hit[] GetAreaHits(Vector3 location, float radius) { return Equipment.GetAreaHits(location, radius, owner, CurrentRoom()); }

	// --- actions ---

	public virtual string[] GetValidInventoryActions(bool userActionsOnly) { return new string[] { "Drop", "Throw" }; }

	/// <summary>
	/// Drop and Throw for any item; Wield and Unwield are Equip and Unequip.
	/// </summary>
	public virtual bool DoAction(string action, bool giveNegativeFeedback = true)
	{
		if (action == "Wield") return DoAction("Equip", giveNegativeFeedback);
		if (action == "Unwield") return DoAction("Unequip", giveNegativeFeedback);
		Creature c = owner;
		if (!c) return false;
		if (action == "Unequip" && equipped) return c.Unequip(this);
		if (action == "Drop")
		{
			if (equipped && !DoAction("Unequip", giveNegativeFeedback)) return false;
			return DropNear(c);
		}
		if (action == "Throw" && c.IsPlayer())
		{
			// Thrown from the hand: the wielded weapon steps aside and comes back after.
			Item rewield = null;
			if (!equipped)
			{
				rewield = c.FirstEquipped(ItemCategory.Weapon);
				if (rewield && !rewield.DoAction("Unequip", giveNegativeFeedback)) return false;
				if (c.TryEquip(this, EquipmentSlotSpecial.AnyHand) != EquipResult.Success)
				{
					if (rewield) rewield.DoAction("Equip");
					if (giveNegativeFeedback) WI.DoQuickMessage("You have no free hand to throw " + LabelThe() + ".");
					return false;
				}
			}
			Player.instance.StartCoroutine(Player.instance.ThrowItem(this, rewield));
			return true;
		}
		if (giveNegativeFeedback && c.IsPlayer()) WI.DoQuickMessage("You can't do that with " + LabelThe() + ".");
		return false;
	}

	/// <summary>
	/// Thrown by the holder towards target through the generic throw effect.
	/// </summary>
	public virtual void ThrowAt(Vector3 target)
	{
		var c = owner;
		var fx = c && !c.IsPlayer() ? Dungeon.instance.genericCreatureThrowEffect : Dungeon.instance.genericThrowEffect.gameObject;
		new EffectInput(c, this, target).Activate(fx);
	}

	public virtual void ChargeBy(Item cause)
	{
		if (type.enchantStyle != EnchantStyle.Charge) { WI.DoQuickMessage("Nothing happens."); return; }
		Enchant(cause.buc == BUC.Cursed ? -1 : cause.buc == BUC.Blessed ? 3 : 1);
		if (owner && owner.IsPlayer()) WI.DoQuickMessage(LabelYour() + " hums with power.");
	}

	public virtual void Enchant(int delta) { enchantment += delta; }

	/// <summary>
	/// Blows up, hurting the holder; quietly gives no message.
	/// </summary>
	public virtual void Explode(Item cause, bool quietly)
	{
		if (!quietly && Player.CanSee(this)) WI.DoQuickMessage(LabelYour() + " explodes!");
		var c = owner;
		count = 1;
		UseUp();
		if (c) c.LoseHP(c.rnd.d(6) + c.rnd.d(6), "an exploding " + LabelX(), null, cause);
	}

	public virtual bool TimePasses(float t)
	{
		if (type.enchantStyle == EnchantStyle.EquipTime && equipped && enchantment > 0) enchantment = Mathf.Max(0, enchantment - t);
		// Food twice past its lifetime rots away.
		if (type.enchantStyle == EnchantStyle.Freshness && Freshness() < -1)
		{
			if (owner && owner.IsPlayer()) WI.DoQuickMessage(LabelYour() + " rots away.");
			count = 1;
			UseUp();
			return false;
		}
		return true;
	}

	// --- identification ---

	public virtual void IdentifySilently() { type.identified = true; }

	public virtual void IdentifyType()
	{
		if (type.identified) return;
		type.identified = true;
		if (Player.CanSee(this)) WI.DoQuickMessage("That is " + LabelA() + ".");
	}

	/// <summary>
	/// After a use has shown what it was: a dialog that callers can wait for.
	/// </summary>
	public virtual void IdentifyAfterUse()
	{
		if (type.identified) return;
		type.identified = true;
		WI.DoMessage("Identified", "That was " + LabelA() + "!");
	}

	/// <summary>
	/// Type, with fully also enchantment and detail; applyBUC reveals the BUC too.
	/// </summary>
	public virtual void IdentifyQuick(bool applyBUC, bool fully)
	{
		type.identified = true;
		if (applyBUC) bucKnown = true;
		if (fully) { enchantmentKnown = true; IdentifyDetail(false); }
	}

	public virtual YieldInstruction ModalIdentify(bool applyBUC, bool fully)
	{
		IdentifyQuick(applyBUC, fully);
		return WI.DoModalDialog("Identify", "That is " + LabelA() + ".", new string[] { "OK" });
	}

	/// <summary>
	/// The detail of a plain item is its enchantment; true when it was news.
	/// </summary>
	public virtual bool IdentifyDetail(bool giveMessage)
	{
		if (enchantmentKnown) return false;
		enchantmentKnown = true;
		if (giveMessage) WI.DoQuickMessage("That is " + LabelA());
		return true;
	}

	public virtual bool IsFullyIdentified() { return type.identified && bucKnown && enchantmentKnown; }

	// --- state changes; each says whether anything happened ---

	public virtual bool Bless()
	{
		if (buc == BUC.Blessed) return false;
		buc = buc == BUC.Cursed ? BUC.Uncursed : BUC.Blessed;
		if (Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " softly glows light blue.");
		return true;
	}

	public virtual bool Curse()
	{
		if (buc == BUC.Cursed) return false;
		buc = buc == BUC.Blessed ? BUC.Uncursed : BUC.Cursed;
		if (Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " glows black.");
		return true;
	}

	public virtual bool CorrodeOrRot()
	{
		if (erosionProof || erosion >= 3) return false;
		erosion++;
		if (Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + (type.IsMetal() ? " corrodes!" : " rots!"));
		return true;
	}

	public virtual bool MakeFireproof()
	{
		if (erosionProof) return false;
		erosionProof = true;
		if (Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " is covered by a thin protective film.");
		return true;
	}

	public virtual bool FixRust(bool giveMessage)
	{
		if (erosion == 0 || !type.IsMetal()) return false;
		erosion = 0;
		if (giveMessage) WI.DoQuickMessage(LabelThe() + " is no longer rusty.");
		return true;
	}

	public virtual bool FixErosion(bool giveMessage)
	{
		if (erosion == 0 && !burnt) return false;
		erosion = 0;
		burnt = false;
		if (giveMessage) WI.DoQuickMessage(LabelThe() + " looks as good as new.");
		return true;
	}

	public virtual bool FixDecay(bool giveMessage)
	{
		if (type.enchantStyle != EnchantStyle.Freshness || Freshness() >= 1) return false;
		enchantment = Now();
		if (giveMessage) WI.DoQuickMessage(LabelThe() + " looks fresh.");
		return true;
	}

	/// <summary>
	/// Fire chars an item; burnt paper burns up. Fireproof items are unaffected.
	/// </summary>
	public virtual void Burn(Creature attacker)
	{
		bool seen = Player.CanSee(this);
		if (erosionProof) { if (seen) WI.DoQuickMessage(LabelThe() + " is unaffected."); return; }
		if (burnt && (type.category == ItemCategory.Scroll || type.category == ItemCategory.Spellbook))
		{
			if (seen) WI.DoQuickMessage(LabelThe() + " burns up!");
			count = 1;
			UseUp();
			return;
		}
		burnt = true;
		if (seen) WI.DoQuickMessage(LabelThe() + " is burnt.");
	}

	public virtual bool IsBurnt() { return burnt; }

	/// <summary>
	/// 1 when new, 0 at the end of the type's lifetime, negative when rotten; enchantment holds the
	/// time the item was fresh.
	/// </summary>
	public virtual float Freshness()
	{
		float e = type.enchantmentExpect;
		return type.enchantStyle != EnchantStyle.Freshness || e <= 0 ? 1 : (enchantment - Now() + e) / e;
	}

	// --- food and potion hooks ---

	public virtual float Weight() { return type.Weight() * count; }

	public virtual Vore VoreType()
	{
		switch (type.appearance.mainMaterial)
		{
			case ItemMaterialType.FoodPlant: return Vore.Herbi;
			case ItemMaterialType.FoodMeat: return Vore.Carni;
			case ItemMaterialType.FoodProcessed: return Vore.Processed;
		}
		return type.IsMetal() ? Vore.Metali : type.appearance.mainMaterial >= ItemMaterialType.Glass && type.appearance.mainMaterial <= ItemMaterialType.Stone ? Vore.Litho : Vore.None;
	}

	public virtual bool IsCarnivoreFood() { return VoreType() == Vore.Carni; }
	public virtual bool IsVegetarianFood() { var v = VoreType(); return v == Vore.Herbi || v == Vore.Processed; }
	public virtual float NutritionalValue() { return type.nutrition; }
	public virtual float TimeToEatBy(Creature by) { return NutritionalValue() / 300; }

	/// <summary>
	/// A plain item is eaten whole at once, e.g. metal by a metal eater.
	/// </summary>
	public virtual bool EatBy(Creature by, float time)
	{
		by.GainNutrition(this, NutritionalValue());
		UseUp();
		return true;
	}

	public virtual void DrinkBy(Creature c)
	{
		if (type.nutrition > 0) c.GainNutrition(this, type.nutrition);
		UseUp();
	}

	public virtual void PourOn(Item it) { WI.DoQuickMessage("Nothing happens."); }
	public virtual bool IsTrappable() { return false; }

	// Only food has a source monster or ingredient; plain items answer "none".
	public virtual MonsterType FromMonster() { return null; }
	public virtual void SetFromMonster(MonsterType mt) { }
	public virtual ItemType FromIngredient() { return null; }
	public virtual void SetFromIngredient(Food f) { }
	public virtual void SetFromIngredient(ItemType f) { }
	public virtual bool SizeByMonster() { return false; }
	public virtual bool PartiallyEaten() { return false; }
	public virtual bool IngredientsKnown() { return true; }

	// --- save ---

	/// <summary>
	/// slot is the equipment slot index or -1; equip says whether it is worn.
	/// </summary>
	public virtual void SerializeTo(TextTree t, int slot, bool equip)
	{
		t.SetComment(LabelA());
		t.Add("type", type);
		t.Add("count", count, 1);
		t.Add("buc", (int)buc, (int)BUC.Uncursed);
		t.Add("bucKnown", bucKnown);
		t.Add("enchantment", enchantment);
		t.Add("enchantmentKnown", enchantmentKnown);
		t.Add("erosionProof", erosionProof);
		t.Add("erosion", erosion);
		t.Add("burnt", burnt);
		t.Add("greased", greased);
		t.Add("buffPoisoned", buffPoisoned);
		t.Add("lastInteractTime", lastInteractTime);
		t.Add("owner", owner);
		t.Add("container", container);
		t.Add("shopOwner", shopOwner);
		t.Add("compoundedItem", compoundedItem);
		t.Add("compoundedWith", compoundedWith);
		t.Add("slot", slot, -1);
		t.Add("equipped", equip);
		if (!owner && !container && !compoundedWith) t.Add("transform", transform);
		if (randomizedColors.Length > 0)
		{
			var u = t.Add("randomizedColors");
			for (int i = 0; i < randomizedColors.Length; i++) u.Add(i.ToString(), randomizedColors[i].result);
		}
	}

	/// <summary>
	/// Reads what SerializeTo wrote, except the slot, which DeserializeAll applies.
	/// </summary>
	public virtual void Deserialize(TextTree t)
	{
		count = t.GetInt("count", 1);
		buc = (BUC)t.GetInt("buc", (int)BUC.Uncursed);
		bucKnown = t.GetBoolean("bucKnown");
		enchantment = t.GetFloat("enchantment");
		enchantmentKnown = t.GetBoolean("enchantmentKnown");
		erosionProof = t.GetBoolean("erosionProof");
		erosion = t.GetInt("erosion");
		burnt = t.GetBoolean("burnt");
		greased = t.GetInt("greased");
		buffPoisoned = t.GetInt("buffPoisoned");
		lastInteractTime = t.GetInt("lastInteractTime");
		owner = t.GetCreature("owner");
		container = t.GetItem("container") as Container;
		shopOwner = t.GetSpecialWalls("shopOwner") as Shop;
		compoundedItem = t.GetItem("compoundedItem");
		compoundedWith = t.GetItem("compoundedWith");
		if (t.GetBoolean("transform")) t.GetTo("transform", transform);
		var u = t.Subtree("randomizedColors");
		if (u != null)
		{
			for (int i = 0; i < randomizedColors.Length; i++) if (u.GetBoolean(i.ToString())) randomizedColors[i].result = u.GetColor(i.ToString());
			SetRandomizedColors();
		}
	}
}
