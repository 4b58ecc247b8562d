/*
 * Defines game beliefs as Belief subclasses. Each belief builds its description text, lists prayer
 * strings, and carries out the chosen prayer in DoPrayer, which finds the choice by searching for
 * words in those same strings, so the two must stay in step. NoGods spends intelligence to get
 * temporary buffs. InnerGod spends a shard count kept on the creature. DarkGod builds up power
 * from first kills of each creature type and spends it on rescues. Persistent state lives on the
 * Creature, in tags and in its monsterType kill counters, and not in the belief object.
 */
using UnityEngine;
using System;

[Serializable]
public class NoGods : Belief
{
	public NoGods() : base("Atheism", "no gods")
	{
	}

	/// <summary>
	/// A null believer gives the generic text shown when a belief is offered as a choice. Otherwise
	/// the wording depends on whether this is the player's own belief and on alignment.
	/// </summary>
	override public string Description(Creature believer)
	{
		string desc = null;
		if (believer)
		{
			// Without a player, or when the player follows a different belief, the third-person
			// wording is used.
			if (!Player.creature || Player.creature.belief != this)
				desc = believer.I("believe").Capitalize() + " in no supernatural powers, but instead that " + believer.It() + " need only use " + believer.MyP() + " intelligence to solve any problem.";
			else
				desc = "If " + believer.I("just think") + " about things hard enough, " + believer.It() + " can solve any problem by " + believer.Myself() + ".";

			if (believer.IsLawful())
				desc += " As a Lawful follower " + believer.It() + " will be cautious about preserving " + believer.MyP() + " faculties.";
			else if (believer.IsChaotic())
				desc += " As a Chaotic follower " + believer.It() + " will throw caution, and brain cells, to the wind if necessary.";
			else
				desc += " As a Neutral follower " + believer.It() + " will not let " + believer.MyP() + " faculties drop below average.";
		}
		else
			desc = "Adherents believe in no gods. Instead, they believe that if they just thinks about things hard enough, any problem can be solved by themselves.";

		if (believer && Dungeon.instance.debugBeliefs)
			desc += "\n INT=" + believer.INT.Value() + "/" + believer.INT.valueBest;

		// With no believer, the cost of the belief is appended. The too-stupid notice is only ever
		// shown to the player.
		if (!believer) 
			desc += "\n\nOverworking your brain instead of leaving the work to a higher power seems a waste.";
		else if (TooStupid(believer) && believer.IsPlayer())
		{
			if (believer.IsLawful()) desc += "\nYou are smart enough to know it's time to stop.";
			else if (believer.IsNeutral()) desc += "\nYour brain is too mediocre to strain any further.";
			else desc += "\nYou're brain no good of thinks now.";
		}

		return desc;
	}

	public override string HolyBookTitle()
	{
		return "Book";
	}

	public override string HolyBookMessage()
	{
		return "This book promotes the idea of not believing in any gods.";
	}
	
	public override ItemType TalismanType(Creature believer)
	{
		return Dungeon.ItemTypeNamed("Compendium of World Beliefs", ItemCategory.Spellbook);
	}

	public override string PrayVerb(Creature believer)
	{
		return "Consider your options...";
	}

	public override Texture PrayIcon(Creature believer)
	{
		return WI.GetExtraIcon("Atheism");
	}

	/// <summary>
	/// The INT floors below which prayer is refused are Lawful 16, Neutral 10 and Chaotic 6.
	/// Alignments are tested in that order. A null or unmatched believer is never too stupid.
	/// </summary>
	virtual public bool TooStupid(Creature believer)
	{
		return
			!believer ? false :
			believer.IsLawful() ? believer.INT.Value() < 16 :
			believer.IsNeutral() ? believer.INT.Value() < 10 :
			believer.IsChaotic() ? believer.INT.Value() < 6 :
			false;
	}

	/// <summary>
	/// An empty list disables praying. Each string holds "melee", "medical" or "mana", which
	/// DoPrayer searches for.
	/// </summary>
	override public string[] Prayers(Creature believer)
	{
		var options = new string[]{};
		if (!TooStupid(believer))
		{
			options = options.AddArrays(new string[]{
				"Think about melee trickery",
				"Think about medical wizardry",
				"Think about mana conjury",
			});
		}
		return options;
	}

	override public Texture[] PrayerIcons(Creature believer)
	{
		return null;
	}

	/// <summary>
	/// effect is read before the INT cost is applied, so the buff uses the pre-prayer value.
	/// </summary>
	override public void DoPrayer(Creature believer, string s)
	{
		float effect = believer.INT.Value();
		int damage = -2;
		if (believer.IsLawful()) damage = -1;
		// Chaotic cost is 1 - Next(2)*6. If Next(2) yields 0 or 1, the change is +1 (a gain) or
		// -5.
		if (believer.IsChaotic()) damage = 1 - believer.rnd.Next(2)*6;

		var destroyed = false;
		// If the stat change is refused, the prayer counts as costless. That rules out the
		// permanent loss below and picks the "exercise" wording.
		if (!believer.ChangeStat(StatType.INT,damage,false))
			damage = 0;
		// When INT actually dropped, there is a 1-in-3 chance that best INT also drops for good.
		// destroyed then selects the harsher message.
		if (damage < 0 && believer.rnd.Next(3) == 0)
		{
			--believer.INT.valueBest;
			destroyed = true;
		}

		if (s.IndexOf("melee") >= 0)
		{
			believer.toHit.AddForTime(believer, effect, 10);
			// Example with INT 15 at level 4: toHit +15 and damage +round(2 + 4*15/10) = 8, each
			// for 10.
			believer.damageBonus.AddForTime(believer, Mathf.RoundToInt(2 + believer.xpLevel*effect/10), 10);
			GivePlayerMessage(believer, believer.I(damage < 0 ? (destroyed ? "destroy" : "pop") : "exercise") + " a blood vessel thinking of a few devastating attacks!");
		}
		else if (s.IndexOf("medical") >= 0)
		{
			// Heals hpMax*INT/18, so INT 18 restores a full hpMax. Regeneration at level 5 with
			// INT 15 is round(75/25)*10 = 30.
			believer.AddHP(believer.hpMax*effect/18,1);
			believer.regeneration.AddForTime(believer, Mathf.RoundToInt(believer.xpLevel*effect/25)*10, 10);
			GivePlayerMessage(believer, believer.I(damage < 0 ? (destroyed ? "destroy" : "sprain") : "exercise") + " some neurones thinking of a medical miracle!");
		}
		else if (s.IndexOf("mana") >= 0)
		{
			// Refills mana completely. Magic regeneration at level 4 with INT 10 is round(2 +
			// 40/2) = 22.
			believer.mana = believer.manaMax;
			believer.magicRegeneration.AddForTime(believer, Mathf.RoundToInt(2 + believer.xpLevel*effect/2), 10);
			GivePlayerMessage(believer, believer.My() + " mind " + (damage < 0 ? (destroyed ? "dissolves into" : "bleeds") : "breeds") + " mana!");
		}
	}
}

[Serializable]
public class InnerGod : Belief
{
	/// <summary>
	/// Fraction of mana recovery kept while the shard survives. ManaRecoveryRate returns 1 once no
	/// charges are left.
	/// </summary>
	public float manaRecoveryRate;

	public InnerGod() : base("Inner Power", "inner power")
	{
		manaRecoveryRate = 0.75f;
	}

	override public string Description(Creature believer)
	{
		// Good alignment gives a spark of light, Neutral a crystal shard, and anything else a
		// splinter of ice. The same three-way split is used by the talisman, verb, icon and prayer
		// prefix.
		var inner = !believer ? "powerful shard" : !believer.IsGood() ? !believer.IsNeutral() ? "splinter of ice" : "crystal shard" : "spark of light";
		var desc = (!believer ? "Adherents believe" : believer.I("believe")).Capitalize() + " a " + inner + " is embedded inside " + (!believer ? "their bodies before birth" : believer.Me()) + " and that it may, with experience, be called upon for help.";
		if (!believer)
			desc += "\n\nLosing " + manaRecoveryRate.FractionAsWords() + " of your mana recovery to feed an imaginary shard seems a waste.";
		else
		{
			if (Player.creature)
			{
				desc += "\n";
				// The default of 2 means never used. Values above 2 are stored level-ups. 1 means
				// the next call is the last, and 0 means the shard is gone.
				var charges = Charges(believer,0);
				// Example: xpLevelBest 7 with 4 charges gives "since level 4".
				if (charges > 2)
					desc += (believer.I("ha(ve|s)")).Capitalize() + " not called upon it since level " + (believer.xpLevelBest-charges+1) + ".";
				else if (charges == 2)
					desc += (believer.I("ha(ve|s)")).Capitalize() + " not yet called upon it" + (believer.xpLevel >= believer.xpLevelBest ? string.Empty : " when") + " at level " + believer.xpLevelBest + ".";
				else if (charges == 1)
				{
					desc += (believer.I("ha(ve|s)")).Capitalize() + " already called upon it" + (believer.xpLevel >= believer.xpLevelBest ? string.Empty : " when") + " at level " + believer.xpLevelBest + ".";
					desc += "\nTo call again will destroy it.";
				}
				else
					desc += "The " + inner + " that was within " + believer.Me() + " is gone forever.";
			}
		}

		return desc;
	}
	
	public override ItemType TalismanType(Creature believer)
	{
		return Dungeon.ItemTypeNamed(!believer.IsGood() ? !believer.IsNeutral() ? "Talisman of Inner Ice" : "Talisman of Inner Crystal" : "Talisman of Inner Light", ItemCategory.Amulet);
	}

	public override string PrimaryDeity(Alignment alignment)
	{
		return 
			alignment == Alignment.LawfulGood || alignment == Alignment.ChaoticGood ? "the Light" :
			alignment == Alignment.Neutral ? "the Crystal" :
			"the Ice"
		;
	}

	public override string PrayVerb(Creature believer)
	{
		return
			!believer.IsGood() ? !believer.IsNeutral() ? "Demand of the Ice..." : "Call on the Crystal..." :
			"Ask of the Light..."
		;
	}

	public override Texture PrayIcon(Creature believer)
	{
		return WI.GetExtraIcon(!believer.IsGood() ? !believer.IsNeutral() ? "InnerIce" : "InnerCrystal" : "InnerLight");
	}

	// TECH: This is one of two instances where a belief can store information on a
	// Creature in the world. Could require the belief to be held in the same game ENTIRELY, though.
	virtual public int Charges(Creature believer, int change)
	{
		// The tag defaults to 2. Once it reaches 0, change is ignored, so a spent shard stays gone
		// even through level-ups. The value after any change is returned.
		var charges = believer.TagInt("innerShard",2);
		if (charges != 0 && change != 0)
		{
			charges += change;
			believer.SetTagInt("innerShard",charges);
		}
		return charges;
	}

	override public string[] Prayers(Creature believer)
	{
		var charges = Charges(believer,0);
		// A spent shard offers no prayers. DoPrayer matches the options by their final word, so
		// the alignment prefix has no effect on dispatch.
		if (charges <= 0) return new string[]{};

		var order = 
			!believer.IsGood() ? !believer.IsNeutral() ? "Demand " : "Call for " : "Ask for "
		;

		return new string[]{
			order + "Healing",
			order + "Protection",
			order + "Mana",
			order + "Help",
		};
	}

	override public Texture[] PrayerIcons(Creature believer)
	{
		return null;
	}

	override public void DoPrayer(Creature believer, string s)
	{
		var charges = Charges(believer,0);
		if (charges <= 0) return;
		// The local count becomes the power of this call. The store is set to 1, or to 0 when this
		// was the last charge. Example: 4 charges give power 3 and leave 1. 2 charges give power 1
		// and leave 1. 1 charge gives power 0 and leaves 0.
		--charges;
		Charges(believer,charges != 0 ? -charges : -1);

		string desc = null;
		if (believer.IsPlayer()) 
			if (believer.IsGood()) desc = charges == 0 ? "The light within disappears forever {0} you for the last time." : "Your light within grows dimmer {0} you.";
			else if (believer.IsNeutral()) desc = charges == 0 ? "You are freed forever from the crystal within {0} you for the last time." : "Your crystal within disolves slightly {0} you.";
			else desc = charges == 0 ? "You are freed forever from the ice within {0} you for the last time." : "Your ice within melts slightly {0} you.";
		else
			desc = "Something inside " + believer.LabelThe() + " {0} " + believer.It() + ".";

		// The final, shard-destroying call acts at the full power of 3.
		if (charges == 0) charges = 3;

		// Help gives every effect a 1-in-2 chance. The other prayers give each unchosen effect a
		// 1-in-6 chance.
		var dist = s.EndsWith("Help") ? 2 : 6;

		var success = false;
		var multiple = new string[]{};
		// With Help, no effect matches on the first pass, so all three effects rely on the second
		// pass's chance and the believer's need.
		for(var n = 1; n >= 0; --n)
		{
			// First pass affecting the caster, second pass random chance if the caster already has an effect.
			if (s.EndsWith("Healing") == !(n == 0))
				if (n != 0 || (believer.rnd.Next(dist) == 0 && believer.hp < believer.hpMax * 0.95f))
				{
					success = true;
					// At power 3 this restores a full hpMax.
					believer.AddHP(believer.hpMax*charges/3);
					multiple = multiple.AddArrays(new string[]{"heals"});
				}
			
			if (s.EndsWith("Protection") == !(n == 0))
				if (n != 0 || (believer.rnd.Next(dist) == 0 && believer.invulnerability.Off()))
				{
					success = true;
					// Invulnerability lasts 10 per point of power.
					believer.invulnerability.AddTime(10*charges);
					multiple = multiple.AddArrays(new string[]{"protects"});
				}
			
			if (s.EndsWith("Mana") == !(n == 0))
				if (n != 0 || (believer.rnd.Next(dist) == 0 && believer.mana < believer.manaMax * 0.95f))
				{
					success = true;
					// Mana gained is a third of manaMax per point of power, capped at manaMax.
					believer.mana = Mathf.Min(believer.manaMax, believer.mana + believer.manaMax*charges/3);
					multiple = multiple.AddArrays(new string[]{"empowers"});
				}
		}
		if (success)
			GivePlayerMessage(believer, string.Format(desc, "as it " + Util.ListAsWords(multiple, "then also", ", ", "and")));
		else
		{
			// If nothing took effect, the charge is not wasted. The best-ranked killable enemy
			// within 4 + power is hit instead.
			var enemies = believer.OthersInRange(4 + charges, KillableByGod);
			if (enemies.Length > 0)
			{
				Array.Sort(enemies, believer.ByBestToDamage);
				var target = enemies[0];
				// Example: level 5 with power 2 deals 8 + 5*4*2 = 48. The "smites" wording is used
				// when this exceeds the target's hp.
				var smite = 8 + believer.xpLevel*4 * charges;
				if (target.hp < smite)
					GivePlayerMessage(believer, "%d smites " + target.Me() + "!");
				else
					GivePlayerMessage(believer, "%d blasts " + target.Me());
				target.LoseHP(smite, "smote by ");
			}
			else
			{
				if (believer.IsPlayer())
					GivePlayerMessage(believer, string.Format(desc, charges != 0 ? "but does nothing for" : "fails"));
				// The charge is still consumed. The believer only spends a little time.
				believer.UseTime(0.1f);
			}
		}
	}

	override public float ManaRecoveryRate(Creature believer)
	{
		return Charges(believer,0) <= 0 ? 1 : manaRecoveryRate;
	}

	/// <summary>
	/// Each level-up stores one more charge, except once the shard is gone.
	/// </summary>
	public override void LeveledUp(Creature believer)
	{
		Charges(believer,1);
	}
}

[Serializable]
public class DarkGod : Belief
{
	public DarkGod() : base("Darkness", "The Darkness")
	{
	}

	/// <summary>
	/// The text depends on whether there is a believer and whether it is the player's belief. Only
	/// the player's own belief shows the count of beasts sent, in tiers.
	/// </summary>
	override public string Description(Creature believer)
	{
		var desc = (!believer ? "believers worship" : believer.I("worship")).Capitalize() + " the Darkness. ";
		if (!believer)
			desc += "They believe that this force seeks one of each type of soul, and with each unique beast slain to it, " +
					"the power of Darkness increases and its followers pleadings will be more likely noticed.";
		else if (!Player.creature || Player.creature.belief != this)
			desc += believer.It() + " believes that when they slay a new type of creature in the dungeon, the Darkness takes it to accumulate power, " +
					" and that this power may answer " + believer.MyP() + " pleadings.";
		else
			desc += "When " + believer.I("slay") + " a new type of creature in the dungeon, " +
					"the Darkness takes it away. The more the dead" +
					" accumulate in the Darkness, the more powerfully it may answer " + believer.MyP() + " pleadings.";

		if (believer)
		{
			if (Player.creature && Player.creature.belief == this)
			{
				desc += "\n";
				var charges = Charges(believer,0);
				desc += (believer.I("ha(ve|s)")).Capitalize() + " sent ";
				if (charges >= 50) desc += "a legendary number of new beasts into the Darkness.";
				else if (charges >= 30) desc += "a great many new beasts into the Darkness.";
				else if (charges >= 20) desc += "very many new beasts into the Darkness.";
				else if (charges >= 10) desc += "many new beasts into the Darkness.";
				else if (charges >= 5) desc += "a few new beasts into the Darkness.";
				else if (charges > 1) desc += charges.NumberAsWords() + " new beasts into the Darkness.";
				else if (charges > 0) desc += "a single new beast into the Darkness.";
				else desc += "no new beasts into the Darkness.";
				if (Dungeon.instance.debugBeliefs)
					desc += "\n" + HelpProvided(believer) + " help will be provided.";
			}
		}
		else
			desc += "\n\nGiving some vague \"Darkness\" most of the credit for some of your battles would diminish your experiences!";

		return desc;
	}
	
	public override ItemType TalismanType(Creature believer)
	{
		return Dungeon.ItemTypeNamed("Talisman of The Darkness", ItemCategory.Amulet);
	}

	public override string PrayVerb(Creature believer)
	{
		return
			(believer.CurrentRoom().IsLit() ? "Call" : "Speak")
			+ " to the Darkness..."
		;
	}

	public override Texture PrayIcon(Creature believer)
	{
		return WI.GetExtraIcon("Darkness");
	}

	// TECH: This is one of two instances where a belief can store information on a
	// Creature in the world. Could require the belief to be held in the same game ENTIRELY, though.
	virtual public int Charges(Creature believer, int change)
	{
		// The tag defaults to 0. A negative change is clamped so power never goes below 0. For any
		// nonzero change, -change is returned instead of the new total. Example: power 4 with
		// change -10 stores 0 and returns 4.
		var charges = believer.TagInt("darknessPower",0);
		if (change != 0)
		{
			if (change < 0 && -change > charges) change = -charges;
			charges += change;
			believer.SetTagInt("darknessPower",charges);
			return -change; // Return the amount taken to the Darkness.
		}
		return charges;
	}

	/// <summary>
	/// Returns the nearest living friendly non-player within range 5 whose type has never been
	/// killed (kills == 0), or null.
	/// </summary>
	virtual public Creature FindTribute(Creature believer)
	{
		var others = believer.OthersInRange(5);
		Array.Sort(others, believer.ByDistance);
		foreach(var other in others)
			if (other.IsAlive() && other.monsterType.kills == 0 && other.IsMyFriend(believer) && !other.IsPlayer())
				return other;
		return null;
	}

	/// <summary>
	/// The leading quote on each string is stripped in DoPrayer before prefix matching.
	/// Self-offering needs more than half hp and is allowed only once per creature, through the
	/// selfDarkness tag.
	/// </summary>
	override public string[] Prayers(Creature believer)
	{
		var charges = Charges(believer,0);
		var prayers = new string[]{};
		if (charges > 0)
			prayers = prayers.AddArrays(new string[]{
			"\"Save my useless soul!\""
			});

		var tribute = FindTribute(believer);
		if (tribute)
			prayers = prayers.AddArrays(new string[]{"\"Take this loyal " + tribute.monsterType.Label1() + " into the Darkness!\""});

		if (believer.hp > believer.hpMax/2 && !believer.TagBoolean("selfDarkness"))
			prayers = prayers.AddArrays(new string[]{"\"Take this useless " + believer.monsterType.Label1() + " into the Darkness!\""});

		return prayers;
	}

	override public Texture[] PrayerIcons(Creature believer)
	{
		return null;
	}

	/// <summary>
	/// Spends up to 10 power. Example: 7 power at level 3 gives 7*3*7 = 147. A lit room halves it
	/// to 73, and the charisma multiplier is then applied.
	/// </summary>
	virtual public float HelpProvided(Creature believer)
	{
		var help = Charges(believer,-10) * 3*(4 + believer.xpLevel);
		if (believer.CurrentRoom().IsLit()) help = (int)(help*0.5f);
		return help*CharismaMultiplier(believer);
	}
	
	override public void DoPrayer(Creature believer, string s)
	{
		var help = new string[]{};
		// Drops the opening quote so StartsWith can match the prayer text.
		s = s.Substring(1);
		if (s.StartsWith("Save"))
		{
			// givenHP is a budget spent in turn on removing enemies, escaping, locking doors and
			// healing.
			var givenHP = HelpProvided(believer);
			var realHP = 0;
			var others = believer.OthersInRange(5, believer.WillAttack);
			Array.Sort(others, believer.ByDistance);
			// Hostile non-players within 5 are taken nearest first while their hp fits in the
			// remaining budget. Those too strong add their hp to realHP as the threat still left.
			foreach(var other in others)
				if (!other.IsPlayer())
				if (other.hp < givenHP)
				{
					help = help.AddArrays(new string[]{"takes " + other.LabelThe()});
					givenHP -= other.hp;
					// Leaves 0.01 hp, then TakeToDarkness counts the kill for its type and
					// destroys the creature.
					other.LoseHP(other.hp - 0.01f, "taken by the darkness");
					TakeToDarkness(believer, other);
				}
				else
					realHP += (int)other.hp;
			// Teleporting needs at least 10 budget and a remaining threat above what the believer
			// could have after healing. It costs 10.
			if (givenHP >= 10 && realHP > Mathf.Min(believer.hpMax,believer.hp+givenHP) && believer.TeleportTo(believer.DarkSafetyToMe))
			{
				help = help.AddArrays(new string[]{"steals " + believer.Me() + " away"});
				givenHP -= 10;
				var room = believer.CurrentRoom();
				// Doors are locked only when more than 10 remains and the room has no path up or
				// down. Each door locked costs 5.
				if (givenHP > 10 && !room.HasPathUp() && !room.HasPathDown())
				{
					var left = room.DoorLeft();
					var right = room.DoorRight();
					// A door is locked only if it is unbroken and the other door is absent or also
					// unbroken.
					if (left != null && !left.broken) if (!right || !right.broken)
					{
						left.SetClosed();
						left.SetLocked(true);
						givenHP -= 5;
					}
					if (right != null && !right.broken) if (!left || !left.broken)
					{
						right.SetClosed();
						right.SetLocked(true);
						givenHP -= 5;
					}
				}
			}

			var charismaHP = 0f;
			// All remaining budget ends up in charismaHP. Below 70% hp, the missing hp is counted
			// first.
			if (believer.hp < believer.hpMax*0.7f)
			{
				var free = Mathf.Min(believer.hpMax - believer.hp, givenHP);
				if (free > 0)
				{
					charismaHP += free;
					givenHP -= free;
				}
			}

			charismaHP += givenHP;
			if (charismaHP > 1)
			{
				help = help.AddArrays(new string[]{"fills " + believer.Me() + " with stolen life"});
				believer.AddHP(charismaHP, 1);
			}

			// The power was spent even when nothing happened, in which case the player only hears
			// laughter.
			if (help.Length > 0)
			{
				believer.CurrentRoom().FadeInDark();
				GivePlayerMessage(believer, "The Darkness " + Util.ListAsWords(help, "then", ", ", help.Length <= 2 ? "and" : "and then finally"));
			}
			else if (believer.IsPlayer())
				WI.DoQuickMessage("You hear maniacal laughter in the distance.");
		}
		else if (s.StartsWith("Take this loyal"))
		{
			var other = FindTribute(believer);
			// FindTribute can return null if the tribute left range after the prayer list was
			// shown.
			if (other)
			{
				GivePlayerMessage(believer, "%d takes " + other.LabelThe() + ".");
				other.LoseHP(other.hp, "given to the Darkness", believer);
				// That kill will add to the player's Darkness already. No extra credit needed.
			}
		}
		else if (s.StartsWith("Take this useless"))
		{
			// Drops the believer to 1 hp for a single point of power. The tag blocks the offer
			// from being made again. TakeToDarkness does not destroy a player.
			believer.hp = 1;
			Charges(believer, 1);
			GivePlayerMessage(believer, "%d takes all it wants from " + believer.Me() + ".");
			believer.AddTag("selfDarkness");
			TakeToDarkness(believer, believer);
		}
	}

	/// <summary>
	/// Returns true when the Darkness claims this kill. The believer gains 1 power and the body is
	/// destroyed.
	/// </summary>
	override public bool TakeTheDead(Creature believer, Creature victim, Vector3 killforce)
	{
		if (victim.lifeSaving.On()) return(false);
		if (victim.teleportControl.On()) return false;
		// Kills under lifeSaving or teleportControl, and types with maxGenerated of 2 or less, are
		// never claimed.
		if (victim.monsterType.maxGenerated <= 2) return(false); // No use to the Darkness.
		if
		(
			// There must not have been a previous kill in this universe of this type.
			// If you summon creatures, or find more of the same type, they don't count.
			believer.IsPlayer() ?
				victim.monsterType.playerKills <= 0 :
			victim.monsterType.kills - victim.monsterType.playerKills <= 0
		) {
			// Only the first kill of a type counts. For the player that is the first player kill
			// of it, and for others the first kill not made by the player.
			Charges(believer,1);
			if (Player.CanSee(victim))
				WI.DoQuickMessage(
					Player.creature.belief != this ?
						"Something dark takes " + victim.LabelThe() + ", and " + believer.I("do(es)n't") + " seem to have learned much from the experience."
						:
						"The Darkness takes " + victim.LabelThe() + ", leaving " + believer.Me() + " with nothing."
					);
			TakeToDarkness(believer, victim);
			return true;
		}
		return false;
	}

	virtual public void TakeToDarkness(Creature believer, Creature victim)
	{
		// Raising kills, and playerKills for a player believer, keeps later kills of this type
		// from counting as first kills.
		++victim.monsterType.kills; // So you can't get credit for it.
		if (believer.IsPlayer())
			++victim.monsterType.playerKills;
		victim.CurrentRoom().FadeInDark();
		victim.SpawnVisual("Darkness");
		if (!victim.IsPlayer())
			victim.UtterlyDestroy();
	}
}

/// <summary>
/// Declares only its display names. All behaviour is inherited from Belief.
/// </summary>
[Serializable]
public class NatureGod : Belief
{
	public NatureGod() : base("Naturism", "the power of natural objects")
	{
	}
}

/// <summary>
/// Declares only its display names. All behaviour is inherited from Belief.
/// </summary>
[Serializable]
public class PassionGod : Belief
{
	public PassionGod() : base("Passion", "the power of love and romance")
	{
	}
}

/// <summary>
/// Declares only its display names. All behaviour is inherited from Belief.
/// </summary>
[Serializable]
public class LuckGod : Belief
{
	public LuckGod() : base("Luck", "luck")
	{
	}
}

/// <summary>
/// Declares only its display names. All behaviour is inherited from Belief.
/// </summary>
[Serializable]
public class AncestorGods : Belief
{
	public AncestorGods() : base("ancestor worship", "the ancestral spirits")
	{
	}
}

/// <summary>
/// Declares only its display names. All behaviour is inherited from Belief.
/// </summary>
[Serializable]
public class DruidGods : Belief
{
	public DruidGods() : base("Druidism", "the elemental gods")
	{
	}
}
