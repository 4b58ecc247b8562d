using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Identity, message wording, tags, the save index, senses and the Unity life cycle.
/// </summary>
public partial class Creature : MonoBehaviour, SimpleIndexable
{
	public virtual void Awake()
	{
		controller = GetComponent<CharacterController>();
		_animation = GetComponentInChildren<Animation>();
		creatureIndex.Add(this);
	}

	/// <summary>
	/// Fills in whatever the generator left unset, so a creature made from a bare prefab can act.
	/// </summary>
	public virtual void Start()
	{
		if (started) return;
		if (rnd == null) rnd = new RandomStream(UnityEngine.Random.Range(1, int.MaxValue));
		if (invrnd == null) invrnd = new RandomStream(rnd.Next());
		if (monsterType != null)
		{
			InitEquipmentSlots();
			if (hpMax <= 0 && Dungeon.instance) RollStats();
			else if (hpMax <= 0) hp = hpMax = Mathf.Max(1, monsterType.level * 8);
		}
		if (tags == null) tags = new string[0];
		if (ragdollInfo == null || ragdollInfo.Length == 0) BuildRagdollInfo();
		if (faceDirection == Vector3.zero) faceDirection = transform.forward;
		started = true;
	}

	public virtual void OnDestroy()
	{
		creatureIndex.Remove(this);
		if (Player.waz == this) Player.waz = null;
	}

	/// <summary>
	/// Readies a body for the player: no AI of its own, out of the monster map, and moved by a
	/// CharacterController sized to it.
	/// </summary>
	public virtual void BecomePlayerBody()
	{
		var ai = GetComponent<MonsterAI>();
		if (ai) Destroy(ai);
		if (Dungeon.instance) Dungeon.instance.RemoveCreatureAt(transform.position, this);
		if (!controller)
		{
			controller = gameObject.AddComponent<CharacterController>();
			controller.height = monsterType.ySize;
			controller.radius = Mathf.Min(monsterType.xSize, monsterType.zSize) / 2;
			controller.center = new Vector3(0, monsterType.ySize / 2, 0);
		}
	}

	public virtual int GetIndex() { return index; }
	public virtual void SetIndex(int i) { index = i; }
	/// <summary>
	/// While a game loads, saved indices map to the creatures being restored.
	/// </summary>
	public static Creature FindIndex(int i)
	{
		Creature c;
		if (loading != null && loading.TryGetValue(i, out c)) return c;
		return creatureIndex.Find(i);
	}

	public virtual string LabelWithLevel() { return "Level " + xpLevel + " " + monsterType.Label1(); }

	public virtual bool IsPlayer() { return this == Player.creature; }
	public virtual bool IsDead() { return hp <= 0; }
	public virtual bool IsAlive() { return hp > 0; }
	public virtual void Log(string s) { if (logger != null) logger.Log(s); }
	public virtual void SetActive(bool on) { gameObject.SetActive(on); }

	/// <summary>
	/// The player's room changes only through SetNewPlayerRoom; other creatures follow their position.
	/// </summary>
	public virtual Room CurrentRoom()
	{
		if (mount) return mount.CurrentRoom();
		if (IsPlayer() || !Dungeon.instance) return currentRoom;
		var r = Dungeon.instance.RoomAt(transform.position);
		if (r) currentRoom = r;
		return currentRoom;
	}

	/// <summary>
	/// The middle of the body, or of the ragdoll once dead.
	/// </summary>
	public virtual Vector3 HotSpot()
	{
		if (hp <= 0 && ragdollInfo != null && ragdollInfo.Length > 0 && ragdollInfo[0] != null && ragdollInfo[0].gameObject)
			return ragdollInfo[0].gameObject.transform.position;
		return transform.position + new Vector3(0, monsterType != null ? monsterType.ySize * 0.5f : 0.5f, 0);
	}

	public virtual Vector3 HotSpot(string bone)
	{
		if (bone == "Head")
		{
			if (!hsHead) hsHead = Util.FindRecursively(transform, bone);
			return hsHead ? hsHead.position : HotSpot();
		}
		var t = Util.FindRecursively(transform, bone);
		return t ? t.position : HotSpot();
	}

	/// <summary>
	/// The shop in this creature's room that it keeps, if any.
	/// </summary>
	public virtual Shop Shop()
	{
		var room = CurrentRoom();
		if (!room) return null;
		SpecialWalls sw;
		for (int i = 0; (sw = room.SpecialWallsAtIndex(i)) != null; i++)
		{
			var s = sw as Shop;
			if (s && s.shopKeeper == this) return s;
		}
		return null;
	}

	public virtual bool OnScreen()
	{
		var cam = Camera.main;
		if (!cam) return Player.creature && Mathf.Abs(Player.creature.transform.position.x - transform.position.x) < 12 && CurrentRoom() == Player.creature.CurrentRoom();
		var v = cam.WorldToViewportPoint(HotSpot());
		return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
	}

	public virtual void DestroyGameObject()
	{
		UnstickFromAll();
		if (Dungeon.instance) Dungeon.instance.RemoveCreatureAt(transform.position, this);
		if (rider) rider.mount = null;
		if (mount) mount.rider = null;
		rider = mount = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Removes the creature and everything it carries from the world without a corpse.
	/// </summary>
	public virtual void UtterlyDestroy()
	{
		foreach (var it in (Item[])inventory.items.Clone()) if (it) it.UseUp();
		DestroyGameObject();
	}

	// --- wording: the player is "you", other creatures are named or get pronouns by sex ---

	bool SecondOrPlural() { return IsPlayer() || sex == Sex.Plural; }

	public virtual string LabelThe()
	{
		if (IsPlayer()) return "you";
		var a = LabelA();
		if (a.StartsWith("a ")) return "the " + a.Substring(2);
		if (a.StartsWith("an ")) return "the " + a.Substring(3);
		return a;
	}

	public virtual string I() { return Me(); }
	public virtual string I(string verb) { return LabelThe() + " " + PluralVerb(verb); }
	public virtual string Is() { return SecondOrPlural() ? "are" : "is"; }
	public virtual string IAm() { return I() + " " + Is(); }
	public virtual string IFeel(string how) { return I("feel") + " " + how; }
	/// <summary>
	/// A creature that has just died (hp already 0 in Die) is named as it was: "You kill the newt."
	/// </summary>
	public virtual string Me()
	{
		if (hp > 0) return LabelThe();
		var was = hp;
		hp = 1;
		var label = LabelThe();
		hp = was;
		return label;
	}
	public virtual string It() { return IsPlayer() ? "you" : sex == Sex.Male ? "he" : sex == Sex.Female ? "she" : sex == Sex.Plural ? "they" : "it"; }
	public virtual string MeP() { return IsPlayer() ? "you" : sex == Sex.Male ? "him" : sex == Sex.Female ? "her" : sex == Sex.Plural ? "them" : "it"; }
	public virtual string MyP() { return IsPlayer() ? "your" : sex == Sex.Male ? "his" : sex == Sex.Female ? "her" : sex == Sex.Plural ? "their" : "its"; }
	public virtual string Myself() { return IsPlayer() ? "yourself" : sex == Sex.Male ? "himself" : sex == Sex.Female ? "herself" : sex == Sex.Plural ? "themselves" : "itself"; }

	public virtual string My()
	{
		if (IsPlayer()) return "your";
		var l = LabelThe();
		return l.EndsWith("s") ? l + "'" : l + "'s";
	}

	public virtual string PluralVerb(string plural, string singular) { return SecondOrPlural() ? plural : singular; }

	/// <summary>
	/// "(a|b)" picks a for you or plural and b otherwise, "(s)"/"(es)" is kept only for the singular,
	/// and a verb without either gets the singular ending on its last word.
	/// </summary>
	public virtual string PluralVerb(string verb) { return Conjugate(verb, SecondOrPlural()); }

	static string Conjugate(string v, bool plural)
	{
		int o = v.IndexOf('(');
		int c = o < 0 ? -1 : v.IndexOf(')', o);
		if (c > o)
		{
			var inner = v.Substring(o + 1, c - o - 1);
			int bar = inner.IndexOf('|');
			var rep = bar >= 0 ? (plural ? inner.Substring(0, bar) : inner.Substring(bar + 1)) : (plural ? string.Empty : inner);
			var rest = v.Substring(c + 1);
			return v.Substring(0, o) + rep + (rest.IndexOf('(') >= 0 ? Conjugate(rest, plural) : rest);
		}
		if (plural) return v;
		var t = v.TrimEnd();
		var tail = v.Substring(t.Length);
		if (t.Length == 0) return v;
		if (t.EndsWith("y") && t.Length > 1 && "aeiou".IndexOf(t[t.Length - 2]) < 0) return t.Substring(0, t.Length - 1) + "ies" + tail;
		if (t.EndsWith("s") || t.EndsWith("sh") || t.EndsWith("ch") || t.EndsWith("x") || t.EndsWith("z") || t.EndsWith("o")) return t + "es" + tail;
		return t + "s" + tail;
	}

	// --- tags: "name" or "name=value" strings, saved with the creature ---

	int TagPos(string name)
	{
		if (tags == null) tags = new string[0];
		for (int i = 0; i < tags.Length; i++)
			if (tags[i] == name || tags[i].StartsWith(name + "=")) return i;
		return -1;
	}

	/// <summary>
	/// The tag's value, "" for a tag without one or when absent (TagBoolean tells them apart).
	/// </summary>
	public virtual string Tag(string name)
	{
		int i = TagPos(name);
		if (i < 0) return string.Empty;
		return tags[i].Length > name.Length ? tags[i].Substring(name.Length + 1) : string.Empty;
	}

	public virtual void SetTag(string name, string value)
	{
		var s = string.IsNullOrEmpty(value) ? name : name + "=" + value;
		int i = TagPos(name);
		if (i >= 0) tags[i] = s;
		else
		{
			Array.Resize(ref tags, tags.Length + 1);
			tags[tags.Length - 1] = s;
		}
	}

	public virtual void AddTag(string name) { if (TagPos(name) < 0) SetTag(name, null); }
	public virtual bool TagBoolean(string name) { return TagPos(name) >= 0; }
	public virtual int TagInt(string name) { return TagInt(name, 0); }

	public virtual int TagInt(string name, int def)
	{
		int v;
		return int.TryParse(Tag(name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : def;
	}

	public virtual void SetTagInt(string name, int v) { SetTag(name, v.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	public virtual void IncTag(string name, int by) { SetTagInt(name, TagInt(name, 0) + by); }
	public virtual void IncTag(string name) { IncTag(name, 1); }

	public static Creature[] AllWithTag(string name)
	{
		var r = new List<Creature>();
		foreach (var c in creatureIndex.All()) if (c && c.TagBoolean(name)) r.Add(c);
		return r.ToArray();
	}

	// --- senses ---

	/// <summary>
	/// Whether a straight look at c is possible: visibly joined rooms, and within 30 in light or
	/// with infravision, else 3. Invisibility and blindness are left to CanSee.
	/// </summary>
	public virtual bool CanSeeLocation(Creature c)
	{
		if (!c) return false;
		var a = CurrentRoom();
		var b = c.CurrentRoom();
		if (!a || !b) return false;
		if (a != b && !a.IsDirectlyVisiblyConnectedTo(b)) return false;
		return DistanceTo(c) <= (b.IsLit() || infravision.On() ? 30 : 3);
	}

	public virtual bool CanSee(Creature c)
	{
		if (!c) return false;
		if (c == this) return blindness.Off();
		if (blindness.On()) return telepathy.On() && c.IsAlive() && DistanceTo(c) < 8;
		if (c.invisibility.On() && seeInvisible.Off()) return false;
		return CanSeeLocation(c);
	}

	/// <summary>
	/// Level, health, hunger and mood of a pet, as shown in its command dialog.
	/// </summary>
	public virtual string BasicStatus()
	{
		var s = WI.Capitalize(It()) + " " + Is() + " level " + xpLevel + ", with " + Mathf.CeilToInt(hp) + " of " + hpMax + " hit points";
		var h = HungerStatus();
		if (h != Hunger.NotHungry) s += " and " + HungerLabel(h);
		s += ".";
		if (burden.On()) s += " " + WI.Capitalize(It()) + " " + PluralVerb("look") + " " + burdenAdjPet[Mathf.Min(burden.Total(), burdenAdjPet.Length - 1)] + ".";
		if (IsMesmerized()) s += " " + WI.Capitalize(It()) + " " + Is() + " mesmerized.";
		return s;
	}

	static string HungerLabel(Hunger h) { return h == Hunger.NotHungry ? "not hungry" : h.ToString().ToLower(); }

	/// <summary>
	/// The attribute sheet: level, alignment, belief, stats and the known intrinsics.
	/// </summary>
	public virtual string ProbeInfo()
	{
		var s = (string.IsNullOrEmpty(characterName) ? WI.Capitalize(LabelA()) : characterName) + ", level " + xpLevel + " " + monsterType.Label1() + "\n";
		s += alignment + (belief != null ? ", believing in " + belief.deity : string.Empty) + "\n";
		s += "HP " + Mathf.CeilToInt(hp) + "/" + hpMax + "  Mana " + Mathf.FloorToInt(mana) + "/" + manaMax + "  XP " + xp + "\n";
		for (int i = 0; i < stats.Length; i++) if (stats[i] != null) s += stats[i].FloatText() + " " + stats[i].Value() + (i + 1 < stats.Length ? "  " : "\n");
		var known = new List<string>();
		foreach (var ist in intrinsic) if (ist.On() && (ist.known || ist.Intrinsically())) known.Add(ist.intrinsic.ToString());
		if (known.Count > 0) s += "\n" + string.Join(", ", known.ToArray());
		s += "\nYou are " + HungerLabel(HungerStatus()) + (burden.On() ? " and " + burdenAdj[Mathf.Min(burden.Total(), burdenAdj.Length - 1)] : string.Empty) + ".";
		return s;
	}
}
