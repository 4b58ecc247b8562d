using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Skills, spells and special abilities, and the long actions (occupations) of eating, reading
/// and changing equipment.
/// </summary>
public partial class Player : MonoBehaviour
{
	/// <summary>
	/// Exercise needed before a skill can be raised with an upgrade point.
	/// </summary>
	public const int skillExerciseNeeded = 1200;

	public static void ExerciseSkill(ItemType t) { if (t != null) ExerciseSkill(t.skillRequired, 20); }

	public static void ExerciseSkill(Skill s, int amount)
	{
		if (s == Skill.None || skills == null) return;
		var st = skills[(int)s];
		var before = st.exercise;
		st.exercise += amount;
		if (before < skillExerciseNeeded && st.exercise >= skillExerciseNeeded && st.SkillValue() < SkillLevel.GrandMaster && instance)
			instance.StartCoroutine_Auto(new SkillUpGenerator("You feel more confident in your " + Dungeon.skillDescription[(int)s] + "." + (skillUpgradesAvailable > 0 ? " You can improve them now." : string.Empty)).GetEnumerator());
	}

	/// <summary>
	/// Practice given from outside, such as a god's teaching; it is announced.
	/// </summary>
	public static void GainSkill(Skill s, int amount)
	{
		if (s == Skill.None) return;
		if (skills[(int)s].SkillValue() < SkillLevel.Basic) skills[(int)s].SetInitial((float)SkillLevel.Basic);
		ExerciseSkill(s, amount);
	}

	public static void GainSkillLevel(Skill s)
	{
		if (s == Skill.None) return;
		var st = skills[(int)s];
		if (st.SkillValue() >= SkillLevel.GrandMaster) return;
		st.SetInitial(Mathf.Max(st.valueBase + 1, (float)SkillLevel.Basic));
		st.exercise = 0;
		WI.DoQuickMessage("You are now " + st.SkillValue().ToString().ToLower() + " with " + Dungeon.skillItemName[(int)s] + ".");
	}

	/// <summary>
	/// The player's level with what the item type needs; a belief that provides it counts as basic.
	/// </summary>
	public static SkillLevel SkillWith(ItemType t)
	{
		if (t == null || t.skillRequired == Skill.None) return SkillLevel.Basic;
		var level = skills[(int)t.skillRequired].SkillValue();
		if (creature && creature.belief != null && creature.belief.ProvidesSkill(creature, t) && level < SkillLevel.Basic) level = SkillLevel.Basic;
		return level;
	}

	public static string SkillLabel(ItemType t) { return Dungeon.skillItemName[(int)t.skillRequired]; }

	/// <summary>
	/// 0 when the spell cannot be cast; else the skill's base chance, plus INT, less a penalty for
	/// worn metal that the battle magery talent softens.
	/// </summary>
	public static float SkillCastChance(ItemType spell)
	{
		if (creature.confusion.On()) return 0;
		var level = SkillWith(spell);
		if (level < SkillLevel.Basic) return 0;
		var chance = 0.6f + 0.1f * ((int)level - (int)SkillLevel.Basic) + (creature.INT.Value() - 12) * 0.02f;
		chance -= creature.WeightOfMetalEquipment() * 0.002f * Dungeon.battleMagePenaltyMultiplier[(int)talents[(int)Talent.BattleMagery].Value()];
		return Mathf.Clamp(chance, 0.05f, 1);
	}

	public virtual string SpellLabel(LearnedSpell s)
	{
		var left = s.forgetTime - creature.time;
		return s.type.identifiedName + "\n" + Mathf.CeilToInt(s.type.ManaRequired()) + " mana, " + Mathf.RoundToInt(SkillCastChance(s.type) * 100) + "%"
			+ (left <= 0 ? ", forgotten" : left < 1000 ? ", fading" : string.Empty);
	}

	/// <summary>
	/// The larceny ability's success rate, from the talent and DEX.
	/// </summary>
	public static float LarcenyChance()
	{
		return Mathf.Clamp(0.25f + 0.15f * larceny.Value() + (creature.DEX.Value() - 10) * 0.02f, 0.05f, 0.95f);
	}

	/// <summary>
	/// Forms the animal forms talent allows: levels up to its maximum, other than the player's own.
	/// </summary>
	public static bool AnimalFormSelector(MonsterType mt)
	{
		var level = mt.LevelForPlayerAnimalForm();
		return level >= 0 && level <= Dungeon.animalFormsMaxLevel[(int)animalForms.Value()] && mt != originalCreature.monsterType;
	}

	/// <summary>
	/// Moves a chosen spell to the top of the list, which sets its number key, until cancelled.
	/// </summary>
	public virtual IEnumerator ArrangeSpells()
	{
		while (creature.spells.Length > 1)
		{
			var labels = new string[creature.spells.Length];
			for (int i = 0; i < labels.Length; i++) labels[i] = (i + 1) + ". " + creature.spells[i].type.identifiedName;
			yield return WI.DoList(labels, null, "Arrange Spells", "Choose a spell to move to the top.", new[] { "Done" });
			if (WI.messageAnswer <= 0 || WI.messageAnswer >= labels.Length) yield break;
			var s = creature.spells[WI.messageAnswer];
			Array.Copy(creature.spells, 0, creature.spells, 1, WI.messageAnswer);
			creature.spells[0] = s;
		}
	}

	IEnumerator CastDirectional(ItemType spell, Staff manaSource) { return DoSpellCast(spell, manaSource, true); }
	IEnumerator CastDirect(ItemType spell, Staff manaSource) { return DoSpellCast(spell, manaSource, false); }

	/// <summary>
	/// A spell cast from a staff sets off an attack stone bound into it, sparing the caster.
	/// </summary>
	void DoStaffAttackStone(Staff staff)
	{
		var stone = staff.compoundedItem as AttackStone;
		if (stone) stone.DoAttack(creature);
	}

	// --- occupations ---

	void StartOccupation(EquipmentOccupation action)
	{
		occupation = new Occupation(action.Label(), action.Description, c => action.Step(c), action.Interrupt);
		if (!action.Step(creature) || action.stopped) occupation = null;
	}

	/// <summary>
	/// Eats a quarter second at a time until the food is gone or something interrupts.
	/// </summary>
	public static void StartEating(Food food)
	{
		if (!food || !creature) return;
		if (food.count > 1) food = food.Unmerge(1) as Food;
		var label = food.LabelThe();
		var total = food.TimeToEatBy(creature);
		float eaten = 0;
		occupation = new Occupation("Eating", () => "You are eating " + label + (total > 0 ? " (" + Mathf.RoundToInt(100 * eaten / total) + "%)." : "."), c =>
		{
			if (!food || food.owner && food.owner != c) return false;
			const float bite = 0.25f;
			eaten += bite;
			var done = food.EatBy(c, bite);
			c.UseTime(bite);
			return !done && food && c.IsAlive();
		});
		didInteract = true;
	}

	/// <summary>
	/// Studies the book for a time that grows with the spell's mana, then tries to learn it.
	/// </summary>
	public static void StartReadingSpellbook(Spellbook book)
	{
		if (!book || !creature) return;
		var total = 2 + book.type.ManaRequired() * 0.5f;
		float read = 0;
		occupation = new Occupation("Reading", () => "You are studying " + book.LabelThe() + " (" + Mathf.RoundToInt(100 * read / total) + "%).", c =>
		{
			if (!book || book.owner != c || c.blindness.On()) return false;
			read += 0.25f;
			c.UseTime(0.25f);
			if (read < total) return true;
			if (c.LearnSpell(book)) ExerciseSkill(book.type);
			return false;
		});
	}
}
