using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The creature's clock and what it drives: hunger, regeneration, timed intrinsics and stats,
/// experience, and the messages for gained and lost intrinsics.
/// </summary>
public partial class Creature : MonoBehaviour, SimpleIndexable
{
	float deadTime;

	/// <summary>
	/// Player messages when an intrinsic turns on and off, in Intrinsic order; empty means silent.
	/// </summary>
	static string[] intrinsicMessages = {
		"You feel deathly sick.|You feel better.", "You can't see!|You can see again.", "Oh wow! Everything looks so cosmic!|Everything looks so boring now.",
		"You feel somewhat confused.|You feel less confused now.", "You can't move!|You can move again.", "You fall asleep.|You wake up.",
		"You are slowing down.|You feel limber.", "You feel hidden.|You feel exposed.", "You can see the unseen.|Your vision becomes normal.",
		"You feel quick!|You feel yourself slow down.", "You float into the air!|You float gently to the ground.", "You feel cool.|You feel warmer.",
		"You feel unstable.|You feel stable.", "You feel in control of yourself.|You feel less in control of yourself.", "You stagger...|You feel a bit steadier.",
		"You feel in touch with the minds around you.|Your mind feels quiet.", "You feel healthy.|You feel a little sick.", "You feel clear headed.|You feel muddled.",
		"You move very quietly.|You feel clumsy.", "Your legs feel springy.|Your legs feel normal.", "You feel light on your feet.|You feel heavier.",
		"Your hands begin to twitch.|Your hands feel steady.", "You feel reflective.|You feel less reflective.", "Your outline shimmers.|Your outline becomes solid.",
		"You feel protected from death.|You feel mortal.", "You can breathe anywhere.|You need air again.", "Your appetite shrinks.|Your appetite returns.",
		"You feel drowsy.|You feel awake.", "You feel unchangeable.|You feel changeable.", "You feel alert.|You feel less alert.",
		"", "You feel hungrier.|Your appetite calms down.", "You feel warm.|You feel cooler.", "You feel grounded.|You feel conductive.",
		"You feel peaceful.|You feel aggressive.", "You feel protected.|You feel vulnerable.", "You feel scared!|You feel brave again.",
		"You feel wide awake.|You feel tired.", "You feel very jumpy.|You feel less jumpy.", "You feel in control of where you go.|You feel less in control of where you go.",
		"", "You can't breathe!|You can breathe again.", "", "Your vision sharpens in the dark.|Your eyes adjust to the dark.",
		"You feel cancelled.|You feel magical again.", "You feel like fighting everyone!|You feel calmer.", "You feel magical.|You feel mundane.",
		"You are frozen solid!|You thaw out.", "You feel invulnerable!|You feel vulnerable again."
	};

	static Intrinsic[] badIntrinsics = {
		Intrinsic.Sickness, Intrinsic.Blindness, Intrinsic.Hallucination, Intrinsic.Confusion, Intrinsic.Paralysis, Intrinsic.Sleep,
		Intrinsic.Petrification, Intrinsic.Stun, Intrinsic.Fumbling, Intrinsic.Sleepiness, Intrinsic.Burden, Intrinsic.FoodConsumption,
		Intrinsic.Flee, Intrinsic.Teleportitis, Intrinsic.Strangulation, Intrinsic.Cancellation, Intrinsic.Frozen, Intrinsic.Polymorph
	};

	static Intrinsic[] deadlyIntrinsics = { Intrinsic.Sickness, Intrinsic.Petrification, Intrinsic.Strangulation, Intrinsic.Frozen };

	int BurdenLevel() { return Mathf.Clamp(burden.Total(), 0, burdenSpeed.Length - 1); }

	/// <summary>
	/// How much faster than normal the creature moves: the speed step times the burden step, with
	/// monsters held to maxEnemySpeed.
	/// </summary>
	public virtual float IntrinsicSpeedMultiplier()
	{
		var m = speedSpeed[Mathf.Clamp(speed.Total_Speed(), 0, speedSpeed.Length - 1)] * burdenSpeed[BurdenLevel()];
		if (!IsPlayer() && walkSpeed > 0 && walkSpeed * m > maxEnemySpeed) m = Mathf.Max(1, maxEnemySpeed / walkSpeed);
		return m;
	}

	/// <summary>
	/// Runs the creature's clock forward by t seconds of action, scaled by speed and burden.
	/// </summary>
	public virtual void UseTime(float t)
	{
		if (t <= 0) return;
		t *= speedTimeScale[Mathf.Clamp(speed.Total_Speed(), 0, speedTimeScale.Length - 1)] * burdenTimeScale[BurdenLevel()];
		time += t;
		TimePasses(t);
	}

	/// <summary>
	/// A creature in a suspended room jumps straight to the player's time.
	/// </summary>
	public virtual void CatchUpTime()
	{
		if (!Player.creature || Player.creature.time <= time) return;
		var dt = (float)(Player.creature.time - time);
		time = Player.creature.time;
		if (IsAlive()) TimePasses(dt);
	}

	protected virtual void TimePasses(float t)
	{
		foreach (var i in intrinsic) i.TimePasses(t);
		foreach (var s in stats) if (s != null) s.TimePasses(this, t);
		if (belief != null) belief.TimePasses(this, t);
		foreach (var it in (Item[])inventory.items.Clone()) if (it) it.TimePasses(t);
		if (hp <= 0) return;

		if (IsPlayer() || tame.On())
		{
			var burn = slowDigestion.On() ? 0.2f : 1f;
			burn *= 1 + foodConsumption.Total();
			nutrition -= t * burn;
			UpdateHungerStatus();
			if (hungerStatus == Hunger.Starved) { StartCoroutine(Die("starvation", null, null, Vector3.zero)); return; }
			if (hungerStatus == Hunger.Fainting && rnd.PerSecond(0.1f, t) && paralysis.Off())
			{
				if (IsPlayer()) WI.DoQuickMessage("You faint from lack of food.");
				paralysis.AddTime(2 + rnd.Next(4));
			}
		}

		if (hp < hpMax && !NonHealing() && hungerStatus < Hunger.Weak)
		{
			hp = Mathf.Min(hpMax, hp + t * MonsterRecover(xpLevel, (int)regeneration.Value()));
		}
		if (mana < manaMax)
		{
			var rate = (1 + magicRegeneration.Value() + WIS.Value() / 6f) / 20f;
			if (belief != null) rate *= belief.ManaRecoveryRate(this);
			mana = Mathf.Min(manaMax, mana + t * Mathf.Max(0, rate));
		}
		if (sickness.On()) LoseHP(t * 0.25f, "sickness");
		if (strangulation.On() && magicalBreathing.Off()) LoseHP(t * Mathf.Max(1, hpMax / 6f), "strangulation");
		var room = CurrentRoom();
		if (hp <= 0 || !gameObject.activeInHierarchy || (room && room.suspended)) return;

		if (originalForm && time > unpolymorphTime) { Unpolymorph(); return; }
		if (polymorph.On() && polymorphControl.Off() && time > nextPolymorphTime)
		{
			if (nextPolymorphTime > 0) UncontrolledPolymorph();
			nextPolymorphTime = (float)time + 100 + rnd.Next(200);
		}
		if (teleportitis.On() && time > nextTeleportTime)
		{
			if (nextTeleportTime > 0 && CurrentRoom()) Teleport();
			nextTeleportTime = (float)time + 50 + rnd.Next(100);
		}
		if (lycanthropeType != null && time > nextLycanthropicTime)
		{
			if (nextLycanthropicTime > 0 && (polymorphControl.Off() || !IsPlayer())) UncontrolledPolymorph();
			else if (nextLycanthropicTime > 0) Player.instance.StartCoroutine("DoLycanthropyControl");
			nextLycanthropicTime = (float)time + 200 + rnd.Next(300);
		}
	}

	/// <summary>
	/// A dead creature keeps its clock. One with revivals left gets up again after ten seconds.
	/// Returns true when it revived, so it makes no corpse moves this frame.
	/// </summary>
	public virtual bool CheckRegeneration(float deltaT)
	{
		time += deltaT;
		if (revives <= 0 || NonHealing()) return false;
		deadTime += deltaT;
		if (deadTime < 10) return false;
		deadTime = 0;
		var see = Player.CanSee(this);
		var label = LabelThe();
		if (!Revive()) return false;
		if (see) WI.DoQuickMessage(label + " rises from the dead!");
		return true;
	}

	// --- hunger ---

	public virtual Hunger HungerStatus()
	{
		if (nutrition > maxFoodStore * 0.9f) return Hunger.Oversatiated;
		if (nutrition > 1000) return Hunger.Satiated;
		if (nutrition > 150) return Hunger.NotHungry;
		if (nutrition > 50) return Hunger.Hungry;
		if (nutrition > 0) return Hunger.Weak;
		if (nutrition > -200) return Hunger.Fainting;
		return Hunger.Starved;
	}

	void UpdateHungerStatus()
	{
		var h = HungerStatus();
		if (h == hungerStatus) return;
		var worse = h > hungerStatus;
		hungerStatus = h;
		if (!IsPlayer()) return;
		if (worse)
		{
			if (h == Hunger.Hungry) WI.GiveTutorial("hunger", "You are getting hungry. Eat something.");
			if (h >= Hunger.Hungry) WI.DoQuickMessage(h == Hunger.Hungry ? "You are beginning to feel hungry." : h == Hunger.Weak ? "You are beginning to feel weak." : h == Hunger.Fainting ? "You feel faint from hunger." : "You are starving!");
			Player.Interrupt("hunger");
		}
		else WI.DoQuickMessage(h == Hunger.Oversatiated ? "You are stuffed." : h == Hunger.Satiated ? "You feel full." : h == Hunger.NotHungry ? "You are no longer hungry." : h == Hunger.Hungry ? "You only feel hungry now." : h == Hunger.Weak ? "You only feel weak now." : "You only feel faint now.");
	}

	/// <summary>
	/// Adds food energy. Eating while already oversatiated makes the eater choke the food back up,
	/// which returns false: the food is then used up without its effect.
	/// </summary>
	public virtual bool GainNutrition(Item food, float amount)
	{
		if (HungerStatus() == Hunger.Oversatiated && amount > 0)
		{
			nutrition -= 500;
			if (IsPlayer()) WI.DoQuickMessage("You choke over " + (food ? food.LabelThe() : "it") + " and vomit!");
			else if (Player.CanSee(this)) WI.DoQuickMessage(I("vomit") + ".");
			stun.AddTime(2);
			UpdateHungerStatus();
			return false;
		}
		nutrition = Mathf.Min(nutrition + amount, maxFoodStore);
		UpdateHungerStatus();
		return true;
	}

	// --- experience ---

	public virtual void GainXP(int amount)
	{
		if (amount <= 0 || hp <= 0) return;
		xp += amount;
		if (xp > xpBest) xpBest = xp;
		var msg = string.Empty;
		while (xpLevel < nextLevelXP.Length && xp >= nextLevelXP[xpLevel])
		{
			xpLevel++;
			var hpGain = Mathf.Max(1, rnd.Next(8) + 1 + Mathf.FloorToInt((CON.Value() - 12) / 3));
			var manaGain = Mathf.Max(0, rnd.Next(3) + Mathf.FloorToInt((Mathf.Max(INT.Value(), WIS.Value()) - 10) / 3));
			hpMax += hpGain;
			hp += hpGain;
			manaMax += manaGain;
			mana += manaGain;
			if (xpLevel > xpLevelBest)
			{
				xpLevelBest = xpLevel;
				if (belief != null) belief.LeveledUp(this);
				if (IsPlayer())
				{
					Player.skillUpgradesAvailable++;
					Player.talentUpgradesAvailable++;
				}
			}
			msg = "Welcome to experience level " + xpLevel + ".";
		}
		if (msg.Length == 0) return;
		if (IsPlayer() && Player.instance) Player.instance.StartCoroutine_Auto(new Player.LevelUpGenerator(msg + (Player.talentUpgradesAvailable > 0 ? "\nYou can choose a new talent." : string.Empty)).GetEnumerator());
		else if (Player.CanSee(this)) WI.DoQuickMessage(LabelThe() + " seems more experienced.");
	}

	// --- stats ---

	StatBasis BasisOfType()
	{
		var n = monsterType.name.ToLower();
		if (n.Contains("barbarian")) return StatBasis.Barbarian;
		if (n.Contains("wizard") || n.Contains("mage")) return StatBasis.Wizard;
		switch (monsterType.race)
		{
			case Race.Construct: case Race.Machine: case Race.Mold: case Race.Fungus: case Race.Amoeboid: case Race.Vortex: case Race.Elemental: case Race.Spheroid: return StatBasis.Mindless;
			case Race.Insect: case Race.Arachnid: return StatBasis.Insect;
			case Race.Canine: case Race.Feline: case Race.Rodent: case Race.Bird: case Race.Bat: case Race.Quadruped: case Race.Primate: case Race.Snake: case Race.Aquator: return StatBasis.Animal;
			case Race.Troll: case Race.Ogre: case Race.Giant: return StatBasis.Beast;
			case Race.Dragon: case Race.MajorDemon: case Race.MinorDemon: case Race.Gargoyle: case Race.Mimic: case Race.MindFlayer: case Race.Deity: return StatBasis.Monster;
			case Race.Fairy: case Race.Nymph: case Race.Leprechaun: return StatBasis.Nimble;
		}
		return StatBasis.Human;
	}

	/// <summary>
	/// Rolls the six attributes of a new creature from its stat basis in Dungeon's tables: each
	/// starts at its minimum and the rest of the basis total is spread at random below the maxima.
	/// Then the type's level (1 at least) is the creature's, health and mana follow from it and the
	/// attributes, and the type's innate intrinsics are set.
	/// </summary>
	void RollStats()
	{
		var d = Dungeon.instance;
		var b = (int)BasisOfType();
		var min = new[] { d.statBasisSTRmin[b], d.statBasisDEXmin[b], d.statBasisCONmin[b], d.statBasisINTmin[b], d.statBasisWISmin[b], d.statBasisCHAmin[b] };
		var max = new[] { d.statBasisSTRmax[b], d.statBasisDEXmax[b], d.statBasisCONmax[b], d.statBasisINTmax[b], d.statBasisWISmax[b], d.statBasisCHAmax[b] };
		var v = (int[])min.Clone();
		var left = d.statBasisTotal[b];
		foreach (var m in min) left -= m;
		for (int tries = 0; left > 0 && tries < 1000; tries++)
		{
			var i = rnd.Next(nNormalStats);
			if (v[i] >= max[i]) continue;
			v[i]++;
			left--;
		}
		for (int i = 0; i < nNormalStats; i++) stats[i].SetInitial(v[i]);
		xpLevel = xpLevelBest = Mathf.Max(1, monsterType.level);
		hpMax = Mathf.Max(1, monsterType.level * 8 + rnd.Next(8) + 1 + Mathf.FloorToInt((CON.Value() - 12) / 2));
		hp = hpMax;
		manaMax = Mathf.Max(0, Mathf.FloorToInt((INT.Value() + WIS.Value()) / 4 + monsterType.level * 2));
		mana = manaMax;
		foreach (var i in monsterType.intrinsics) intrinsic[(int)i].SetSilently(true);
	}

	/// <summary>
	/// Moves a base attribute by delta within its limits. Returns false when it cannot move.
	/// </summary>
	public virtual bool ChangeStat(StatType type, int delta, bool silent)
	{
		var s = stats[(int)type];
		if (s == null || delta == 0) return false;
		var was = s.Value();
		var nv = Mathf.Clamp(s.valueBase + delta, s.valueMin, s.valueMax);
		if (nv == s.valueBase) return false;
		s.valueBase = nv;
		if (nv > s.valueBest) s.valueBest = nv;
		var changed = (int)(s.Value() - was);
		if (changed != 0) WI.ShowChange(this, s.FloatText(), changed);
		if (!silent && IsPlayer()) WI.DoQuickMessage("You feel " + (delta > 0 ? s.adjectiveInc : s.adjectiveDec) + "!");
		return true;
	}

	public virtual bool DecreaseStat(StatType type, bool silent) { return ChangeStat(type, -1, silent); }
	public virtual float Strength() { return STR.Value(); }

	/// <summary>
	/// 0 for a noisy creature up to 1 for a silent one: stealth counts half, invisibility a
	/// quarter, and the player's silence talent its extra stealth amount.
	/// </summary>
	public virtual float StealthRate()
	{
		var s = stealth.On() ? 0.5f : 0f;
		if (invisibility.On()) s += 0.25f;
		if (IsPlayer()) s += Dungeon.extraStealthAmount[(int)Player.talents[(int)Talent.Silence].Value()];
		return Mathf.Clamp01(s);
	}

	/// <summary>
	/// Throwing skill makes throws quicker: 1 when unskilled, 2 at grand master.
	/// </summary>
	public virtual float ThrowSkillSpeed()
	{
		if (!IsPlayer()) return 1;
		return 1 + Mathf.Max(0, (int)Player.skills[(int)Skill.Throwing].SkillValue() - (int)SkillLevel.Unskilled) * 0.2f;
	}

	/// <summary>
	/// The strength multiplier of an effect used with this item type: 1 for monsters, and for the
	/// player a quarter more per skill level above basic.
	/// </summary>
	public virtual float SkillPower(ItemType t)
	{
		if (!IsPlayer() || t.skillRequired == Skill.None) return 1;
		return 1 + ((int)Player.SkillWith(t) - (int)SkillLevel.Basic) * 0.25f;
	}

	// --- intrinsics ---

	public virtual void GainedIntrinsic(Intrinsic i, IntrinsicState.Change c) { GainedIntrinsic(i, null, c); }

	public virtual void GainedIntrinsic(Intrinsic i, Item cause, IntrinsicState.Change c)
	{
		var st = intrinsic[(int)i];
		st.isBad = Array.IndexOf(badIntrinsics, i) >= 0;
		AddIntrinsicVisual(i);
		if (i == Intrinsic.Sleep || i == Intrinsic.Paralysis || i == Intrinsic.Frozen) attacking = false;
		if (i == Intrinsic.Tameness) { peace.Set(false); if (targetCreature == Player.creature) targetCreature = null; }
		if (!IsPlayer()) return;
		st.useIcon = true;
		string m;
		if (i == Intrinsic.Burden) m = burdenInc[BurdenLevel()];
		else m = IntrinsicMessage(i, true);
		if (!string.IsNullOrEmpty(m))
		{
			st.known = true;
			WI.DoQuickMessage(m);
			if (cause && !cause.type.identified && c == IntrinsicState.Change.Cause) cause.IdentifyType();
		}
		if (st.isBad) Player.Interrupt(i.ToString().ToLower());
	}

	public virtual void LostIntrinsic(Intrinsic i, IntrinsicState.Change c) { LostIntrinsic(i, null, c); }

	public virtual void LostIntrinsic(Intrinsic i, Item cause, IntrinsicState.Change c)
	{
		var st = intrinsic[(int)i];
		if (st.Off() && st.visual) { Destroy(st.visual); st.visual = null; }
		if (i == Intrinsic.Levitation && st.Off()) levitationStoppable = false;
		if (!IsPlayer()) return;
		string m;
		if (i == Intrinsic.Burden) m = burdenDec[BurdenLevel()];
		else m = st.Off() ? IntrinsicMessage(i, false) : null;
		if (!string.IsNullOrEmpty(m) && (st.known || st.isBad)) WI.DoQuickMessage(m);
	}

	static string IntrinsicMessage(Intrinsic i, bool gained)
	{
		if ((int)i >= intrinsicMessages.Length) return null;
		var m = intrinsicMessages[(int)i];
		var bar = m.IndexOf('|');
		if (bar < 0) return null;
		return gained ? m.Substring(0, bar) : m.Substring(bar + 1);
	}

	/// <summary>
	/// Attaches the visual effect named after the intrinsic, from WI.intrinsicVisualPrefabs.
	/// </summary>
	public virtual void AddIntrinsicVisual(Intrinsic i)
	{
		var st = intrinsic[(int)i];
		if (st.visual || !WI.instance || WI.instance.intrinsicVisualPrefabs == null) return;
		foreach (var p in WI.instance.intrinsicVisualPrefabs)
		{
			if (!p || p.name != i.ToString()) continue;
			st.visual = (GameObject)Instantiate(p, HotSpot(), transform.rotation);
			st.visual.transform.parent = transform;
			st.useVisual = true;
			return;
		}
	}

	/// <summary>
	/// The first equipped or compounded item causing the intrinsic, or null.
	/// </summary>
	public virtual Item ExtrinsicCauseItem(Intrinsic i)
	{
		var effect = intrinsic[(int)i];
		if (!effect.Extrinsically()) return null;
		foreach (var e in equipmentSlots)
		{
			if (Causes(e, i)) return e;
			if (e && Causes(e.compoundedItem, i)) return e.compoundedItem;
		}
		foreach (var e in tool) if (Causes(e, i)) return e;
		return null;
	}

	static bool Causes(Item e, Intrinsic i)
	{
		if (!e) return false;
		var holders = new GameObject[] { e.gameObject, e.type.effects, e.type.blessedEffects };
		foreach (var h in holders)
			if (h) foreach (var a in h.GetComponentsInChildren<AddIntrinsicCause>(true)) if (a.intrinsic == i) return true;
		return false;
	}

	/// <summary>
	/// Ends every deadly condition and starvation. Returns whether anything was cured.
	/// </summary>
	public virtual bool CureAllDeadly()
	{
		var any = false;
		foreach (var d in deadlyIntrinsics) if (intrinsic[(int)d].On()) { intrinsic[(int)d].Set(false); any = true; }
		if (HungerStatus() >= Hunger.Weak) { nutrition = 900; UpdateHungerStatus(); any = true; }
		return any;
	}

	/// <summary>
	/// Ends the timed bad intrinsics that are not deadly. Returns whether anything was cured.
	/// </summary>
	public virtual bool CureAllIntrinsics()
	{
		var any = false;
		foreach (var b in badIntrinsics)
		{
			if (b == Intrinsic.Burden || Array.IndexOf(deadlyIntrinsics, b) >= 0) continue;
			var st = intrinsic[(int)b];
			if (st.On() && !st.Extrinsically()) { st.Set(false); any = true; }
		}
		return any;
	}

	/// <summary>
	/// Mesmerized means tame only for a while, not for good.
	/// </summary>
	public virtual bool IsMesmerized() { return tame.On() && !tame.Intrinsically(); }

	public virtual bool Immobilized() { return paralysis.On() || frozen.On() || sleep.On() || petrification.On(); }

	public virtual void Wake()
	{
		if (sleep.On() && !sleep.Extrinsically()) sleep.Set(false);
		alert.Set(true);
	}

	/// <summary>
	/// Makes the hands clumsy for t seconds: equipped weapons may slip.
	/// </summary>
	public virtual void Fumble(float t)
	{
		fumbling.AddTime(t);
	}

	public virtual MonsterType LycanthropyType() { return lycanthropeType; }

	/// <summary>
	/// Magic resistance as a percentage chance, a quarter point more per level of the attacker.
	/// </summary>
	public virtual bool TryResistMagic(Item item, Creature attacker)
	{
		var mr = magicRes.Value() + xpLevel * 2 - (attacker ? attacker.xpLevel * 0.25f : 0);
		if (cancellation.On()) mr += 50;
		return rnd.Next(100) < mr;
	}
}
