/*
 * Implements the Norse pantheon belief: a fixed table of gods, each asked for one kind of help,
 * with per-believer cooldowns stored as creature tags. Prayers builds one menu line for each god
 * that passes GodRelevant, and PrayerIcons walks the same table with the same filter so the two
 * arrays line up. DoPrayer later recovers the god's name from the text of the chosen line. Each
 * god's '<name>Time' tag marks when it stops being annoyed, GodHelpRate turns that mark into a
 * success chance, and DoPrayer rolls against it, moves the marks through MoreTime and applies the
 * god's own effect; '<name>Last' and '<name>LastTime' keep the previous outcome and its turn for
 * the menu text.
 */
using System;
using UnityEngine;

[Serializable]
public class NorseGods : Belief {
	public NorseGods () : base ("Norse Gods", "the Norse gods") {
	}

	/// <summary>
	/// Here it is only read by Description, which shows 100 - 0.95 * 100 = 5 percent, spelled out
	/// in words.
	/// </summary>
	[NonSerialized] public static float slowDown = 0.95f;
	//Anger duration
	[NonSerialized] public static int angerTime = 500;
	//Temporarily ignore duration
	[NonSerialized] public static int annoyTime = 700;
	[NonSerialized] public static int annoyTimeRnd = 100;
	//Ignore duration
	[NonSerialized] public static int disturbTime = 100;
	[NonSerialized] public static int disturbTimeRnd = 20;
	/// <summary>
	/// Chaotic believers' help rate is scaled over this many turns after a god's mark passes.
	/// </summary>
	[NonSerialized] public static int chaoticHappyTime = 1700;

	[Serializable]
	public class NorseGod {
		public string name;
		private string description;
		public NorseGod (string n, string desc) {
			name = n;
			description = desc;
		}
		public virtual string Description (Creature believer) {
			// %me is replaced before %my; neither placeholder contains the other, so the order has
			// no effect.
			var a = description.Replace ("%me", believer.MeP ());
			return a.Replace ("%my", believer.MyP ());
		}
	}
	/// <summary>
	/// Table order drives Prayers, PrayerIcons and the debug listing; names double as tag prefixes
	/// ('&lt;name&gt;Time', '&lt;name&gt;Last', '&lt;name&gt;LastTime') and as the strings DoPrayer
	/// compares against.
	/// </summary>
	[NonSerialized] public static NorseGod[] gods = new NorseGod[] {
		new NorseGods.NorseGod ("Odin", "give %me knowledge"),
		new NorseGods.NorseGod ("Loki", "give %me trickery"),
		new NorseGods.NorseGod ("Tyr", "send %me assistance"),
		new NorseGods.NorseGod ("Thor", "smite %my enemy"),
		new NorseGods.NorseGod ("Freyr", "give %me inspiration"),
		new NorseGods.NorseGod ("Freya", "give %me inspiration"),
		new NorseGods.NorseGod ("Eir", "heal %my wounds"),
		new NorseGods.NorseGod ("Bragi", "teach %me music"),
		new NorseGods.NorseGod ("Skaði", "teach %me archery"),
		new NorseGods.NorseGod ("Andhrímnir", "feed %me"),
		new NorseGods.NorseGod ("Sif", "feed %me")
	};

	/// <summary>
	/// Buckets a turn count into rough words: 300 gives 'a few minutes', 1500 'about half an hour',
	/// and 6000 or more 'long'.
	/// </summary>
	public static string TimeApproximateString (float t) {
		return t < 20 ? "a few moments" : t < 450 ? "a few minutes" : t < 800 ? "about 10 minutes" : t < 1420 ? "about 20 minutes" : t < 2000 ? "about half an hour" : t < 3800 ? "about an hour" : t < 6000 ? "about an hour and a half" : "long";
	}

	public override string PrimaryDeity (Alignment alignment) {
		// Both lawful alignments pick Odin, Neutral picks Tyr, and every other alignment falls
		// through to Loki.
		return alignment == Alignment.LawfulGood || alignment == Alignment.LawfulEvil ? "Odin" : alignment == Alignment.Neutral ? "Tyr" : "Loki";
	}

	public virtual bool GodRelevant (NorseGod ng, Creature believer) {
		var n = ng.name;
		// Odin, Loki and Tyr need lawful, chaotic and neutral believers; Freyr shows only to
		// females and Freya only to males. Food gods hide at hunger statuses at or below Hungry in
		// enum order, and for the player also by diet tags: Sif needs non-carnivore, Andhrímnir
		// needs non-vegetarian without non-carnivore. Bragi needs an equipped MusicalInstrument
		// weapon and Skaði an equipped launcher. Thor and Eir pass for everyone.
		return !(n == "Odin" && !believer.IsLawful ()) && !(n == "Loki" && !believer.IsChaotic ()) && !(n == "Tyr" && !believer.IsNeutral ()) && !(n == "Freyr" && believer.sex != Sex.Female) && !(n == "Freya" && believer.sex != Sex.Male) && !(n == "Andhrímnir" && (believer.HungerStatus () <= Hunger.Hungry || believer.IsPlayer () && (!Player.creature.TagBoolean("non-vegetarian") || Player.creature.TagBoolean("non-carnivore")))) && !(n == "Sif" && (believer.HungerStatus () <= Hunger.Hungry || believer.IsPlayer () && !Player.creature.TagBoolean("non-carnivore"))) && !(n == "Bragi" && !(believer.FirstEquipped (ItemCategory.Weapon) as MusicalInstrument)) && !(n == "Skaði" && (!believer.FirstEquipped (ItemCategory.Weapon) || !believer.FirstEquipped (ItemCategory.Weapon).IsLauncher ()));
	}

	public override string Description (Creature believer) {
		// With no believer the text speaks of followers in general and adds both alignment notes
		// plus the slowdown; with a believer only its own alignment's note appears.
		var a = WI.Capitalize (!believer ? "Followers of " + deity + " believe" : believer.I ("believe")) + " in a pantheon of gods. ";
		a += (!believer ? "They believe" : WI.Capitalize (believer.It () + believer.PluralVerb (" believe"))) + " these gods are easily angered and so " + (!believer ? "they are" : believer.It () + " must be") + " cautious not to bother them with " + (!believer ? "their" : believer.MyP ()) + " problems too often.";

		if (!believer) {
			a += " Their lawful followers believe great patience entitles them to twice the reward, while chaotic followers believe despite their patience, the gods are sometimes capricious.";
			a += "\n\nBeing slowed by even " + Util.NumberAsWords (Mathf.RoundToInt (100-slowDown*100)) + " percent to think about all those gods seems a dangerous distraction.";
		} else if (believer.IsLawful ()) {
			a += " As a lawful follower, " + believer.It () + " believe great patience brings great reward.";
		} else if (believer.IsChaotic ()) {
			a += " As a chaotic follower, " + believer.It () + " believe gods are capricious with their rewards.";
		}

		if (believer && Dungeon.instance.debugBeliefs) {
			a += "\n";
			foreach (var ng in gods) {
				// Debug output: turns left until each god's Time mark, negative once the mark has
				// passed.
				a += ng.name + ":" + Mathf.CeilToInt ((float)(believer.TagInt (ng.name + "Time") - believer.time)) + "  ";
			}
		}
		return a;
	}

	public override string HolyBookTitle () {
		return "Holy Book";
	}
	public override string HolyBookMessage () {
		return "This book promotes a belief in the " + name + ".";
	}

	public override ItemType TalismanType (Creature believer = null) {
		return Dungeon.ItemTypeNamed ("Talisman of the Æsir", ItemCategory.Food);
	}

	public override Texture PrayIcon (Creature believer) {
		return WI.GetExtraIcon ("Aesir");
	}
	public override bool ProvidesSkill (Creature believer, ItemType t) {
		// The TaughtSpell tag holds the turn at which an Odin-granted spell lapses; -1 is the
		// fallback when no such tag exists.
		return believer.TagInt ("TaughtSpell" + t.identifiedName, -1) > believer.time;
	}

	public override string[] Prayers (Creature believer) {
		var a = new string[]{};
		// The first pass counts gods that already have a recorded outcome and keeps the last such
		// name in table order, for the 'probably annoyed' hint.
		int lastGod = 0;
		var lastName = "";
		foreach (var ng in gods) {
			if (!String.IsNullOrEmpty (believer.Tag (ng.name + "Last"))){
				lastGod++;
				lastName = ng.name;
			}
		}

		foreach (var ng in gods) {
			if (!GodRelevant (ng, believer))
				continue;
			var gh = GodHelpRate (believer, ng.name);
			var h = "";
			var last = believer.Tag (ng.name + "Last");
			// Turns since this god was last prayed to; LastTime falls back to 0 when unset.
			var time = believer.time - believer.TagInt (ng.name + "LastTime", 0);
			if (!String.IsNullOrEmpty (last)) {
				h += "\n";
				h += last + " " + TimeApproximateString ((float)time) + " ago";
			} else {
				// Annoyance is hinted only when exactly one god has an outcome and this untried
				// god's help rate is below one half.
				if (lastGod == 1 && gh < 0.5f)
					h += "\nprobably annoyed that you prayed to " + lastName;
				else {
					h += "\n";
					// A rate strictly between 0 and 0.1 reads as help arriving later rather than
					// as a low chance.
					if (gh > 0 && gh < 0.1f)
						h += "will " + ng.Description (believer) + " ... later";
					else
						h += Util.ChanceAsWords (gh) + " " + ng.Description (believer);
				}
			}
			if (!String.IsNullOrEmpty (h)) h += ".";
			// The label is 'Pray to <name>' followed by a newline; DoPrayer takes the word just
			// before the first newline as the god, so names must stay single words. The array
			// grows by one element on each pass.
			a = (string[])Boo.Lang.Runtime.RuntimeServices.AddArrays (typeof (string), a, new string[]{"Pray to " + ng.name + h});
		}
		return a;
	}

	public override Texture[] PrayerIcons (Creature believer) {
		var a = new Texture[]{ };
		foreach (var ng in gods) {
			if (!GodRelevant (ng, believer))
				continue;
			// Same filter and table order as Prayers, so icon i matches prayer i; icons are keyed
			// by the first letter, so Freyr and Freya share one, as do Skaði and Sif.
			a = (Texture[])Boo.Lang.Runtime.RuntimeServices.AddArrays (typeof (Texture), a, new Texture[]{ WI.GetExtraIcon ("Rune-" + ng.name [0]) });
		}
		return a;
	}

	/// <summary>
	/// Scales a cooldown by alignment, then divides by CharismaMultiplier. Lawful doubles the base
	/// and cuts the random spread to an eighth; chaotic halves the base and doubles the spread. For
	/// annoyTime 700 with spread 100: lawful gets 1400 plus rnd.Next(12), chaotic 350 plus
	/// rnd.Next(200), others 700 plus rnd.Next(100), before the division.
	/// </summary>
	public virtual int MoreTime (Creature believer, int t, int trnd) {
		if (believer.IsLawful ()) {
			t *= 2;
			trnd /= 8;
		}
		else if (believer.IsChaotic ()) {
			t /= 2;
			trnd *= 2;
		}
		// A spread of zero or less skips the random call; angerTime is passed with 0, and a lawful
		// disturb spread of 20 shrinks to 2.
		return (int)((trnd <= 0 ? t : t + believer.rnd.Next (trnd)) / CharismaMultiplier (believer));
	}
	/// <summary>
	/// The '&lt;god&gt;Time' tag is the turn until which this god stays annoyed.
	/// </summary>
	public virtual int GodTime (Creature believer, string g) {
		return believer.TagInt (g + "Time");
	}
	public virtual float GodHelpRate (Creature believer, string to) {
		var t = believer.time - GodTime (believer, to);
		// Lawful and neutral believers get 0 until the mark passes and 1 after it. Chaotic
		// believers get t divided by chaoticHappyTime while t is between 0 and chaoticHappyTime,
		// and 1 after that.
		return believer.IsChaotic () && t > 0 && t < chaoticHappyTime ? (float)(t / chaoticHappyTime) : (t <= 0 ? 0 : 1);
	}

	public override void DoPrayer (Creature believer, string s) {
		// Example: 'Pray to Thor\n...' gives d1 = 12, the last space before index 12 is at 7, and
		// the substring from 8 with length 4 is 'Thor'. Without a newline the whole string is
		// searched.
		int d1 = s.IndexOf ('\n');
		if (d1 < 0)
			d1 = s.Length;
		int d3 = s.LastIndexOf (' ', d1 - 1);
		var god = s.Substring (d3 + 1, d1 - d3 - 1);

		// Stored before the roll, so the menu can show how long ago this god was asked whatever
		// the outcome.
		believer.SetTagInt (god + "LastTime", Mathf.FloorToInt ((float)believer.time));

		float gh = GodHelpRate (believer, god);
		if (Dungeon.instance.debugBeliefsForceGood)
			gh = 1;
		bool good = believer.rnd.NextSingle () < gh;
		// Three outcomes: good when the roll beats the rate; bad when the rate was positive but
		// the roll failed; neither, meaning anger, when the rate is 0 because the god is still
		// annoyed.
		bool bad = gh > 0 ? !good : false;

		int blessing = 1;
		if (believer.IsLawful ()) {
			// wait longer to please lawful gods, but get more
			blessing *= 2;
		}

		// Read before this prayer overwrites the Last tag, so a repeat prayer during anger can be
		// detected.
		var lastHarm = believer.Tag (god + "Last") == "harmed you";
		if (good) {
			if (believer.IsPlayer ())
				WI.DoQuickMessage (god + " is pleased.");
			// Success resets this god's mark to now plus the annoy cooldown. Every other god's
			// existing mark is pushed later by the short disturb cooldown, so a mark far in the
			// past can stay in the past.
			foreach (var ng in gods)
				believer.SetTagInt (ng.name + "Time", ng.name == god ? Mathf.FloorToInt ((float)believer.time) + MoreTime (believer, annoyTime, annoyTimeRnd) : GodTime (believer, ng.name) + MoreTime (believer, disturbTime, disturbTimeRnd));
			believer.SetTag (god + "Last", "helped you");
		} else if (bad) {
			if (believer.IsPlayer ())
				WI.DoQuickMessage (god + " decides to mess with you.");
			believer.SetTag (god + "Last", "messed with you");
		} else {
			// Repeated anger ends the prayer here: no effect, no further delay and no UseTime
			// charge.
			if (lastHarm) {
				if (believer.IsPlayer ())
					WI.DoQuickMessage (god + " is still angry.");
				return;
			}
			if (believer.IsPlayer ())
				WI.DoQuickMessage (god + " is angry.");
			// Anger extends the existing mark rather than resetting it from now: 1000 lawful, 250
			// chaotic, 500 otherwise, before CharismaMultiplier. The god's effect below then runs
			// with good and bad both false.
			believer.IncTag (god + "Time", MoreTime (believer, angerTime, 0));
			believer.SetTag (god + "Last", "harmed you");
		}

		if (god == "Odin") {
			if (good) {
				// Odin's favor restores full mana, then walks the three spells in random order and
				// teaches the first unknown one that LearnSpell accepts, for blessing * 5 (5, or
				// 10 when lawful).
				var spells = new ItemType[] { Dungeon.ItemTypeNamed ("fireball", ItemCategory.Spellbook), Dungeon.ItemTypeNamed ("lightning", ItemCategory.Spellbook), Dungeon.ItemTypeNamed ("finger of death", ItemCategory.Spellbook) };
				Util.Shuffle (spells, believer.rnd);
				var j = 0;
				believer.mana = believer.manaMax;
				foreach (var t in spells) {
					if (believer.SpellKnowledge (t) <= 0) {
						var d = 5;
  						if (believer.LearnSpell (t, blessing * d, believer.IsPlayer () ? god : "",
                                PlayerMessage (believer, "%d grants " + believer.Me () + " the ability to cast the "
                                    + t.identifiedName + " spell!", god))) {
							// ASSUME there is special case code for player abilities using this, see "TaughtSpell"
 							believer.SetTagInt ("TaughtSpell" + t.identifiedName, Mathf.FloorToInt ((float)(believer.time + blessing * d + 1)));
							break;
						}
					}
					// j counts spells passed over; the break skips this increment, so j equals the
					// array length only when nothing was taught.
					j++;
				}
				if (j == spells.Length)
					GivePlayerMessage (believer, "%d admires " + believer.My () + " knowledge.", god);
			} else if (believer.INT.Value () < 5)
				GivePlayerMessage (believer, "%d laughs at " + believer.My () + " stupidity.", god);
			else {
				// Displeasure costs one INT, unless INT is already below 5, in which case Odin
				// only mocks.
				believer.DecreaseStat (StatType.INT, false);
				GivePlayerMessage (believer, "%d burns " + believer.My () + " brain!", god);
			}
		} else if (god == "Loki") {
			if (good) {
				var trapType = Dungeon.ItemTypeNamed ("trap", ItemCategory.Tool);
				// More than four traps already carried stops Loki from making another.
				var num = believer.inventory.Count (trapType);

				if (num > 4)
					GivePlayerMessage (believer, "%d admires " + believer.My () + " collection of traps.", god);
				else {
					var item = trapType.GenerateInactive (believer.CurrentRoom ());

					if (item) {
						item.DropNear (believer);
						var trapSpells = new string[] { "confusion", "blindness",
							"paralysis", "sleeping", "sickness", "speed"
						};
						Util.Shuffle (trapSpells, believer.rnd);
						// The trap takes the first shuffled potion kind that generates; if none
						// does, it stays dropped with no potion.
						foreach (var st in trapSpells) {
							var potion = Dungeon.ItemTypeNamed (st, ItemCategory.Potion).GenerateInactive (believer.CurrentRoom ()) as Potion;
							if (potion) {
								item.GetComponent<TrapPlaced>().AddPotion (potion);
								break;
							}
						}
						GivePlayerMessage (believer, "%d creates a trap.", god);
					} else {
						GivePlayerMessage (believer, "%d tells " + believer.Me () + " a joke. " + believer.I ("laugh") + ".", god);
					}
				}
			} else {
				// A displeased Loki spawns a coyote; the best-to-damage creature within 5 only
				// changes the message text.
				Creature target = null;
				var n = believer.OthersInRange (5.0f);
				if (n.Length > 0) {
					Array.Sort (n, believer.ByBestToDamage);
					target = n [0];
				}
				var m = Dungeon.instance.GenerateMonster (believer.transform.position, Dungeon.MonsterTypeNamed ("coyote"), false);
				if (m)
					GivePlayerMessage (believer, "%d sends a coyote" + (!target ? "." : " to help " + target.Me () + "!"), god);
				else if (believer.IsPlayer ())
					Player.QuickNothingHappens();
			}

		} else if (god == "Tyr") {
			// Tyr reuses an existing Fenrir-tagged creature, taking its Gleipnir and teleporting
			// it to the believer; a failed teleport leads to nothing happening. Otherwise a new
			// monstrous wolf becomes Fenrir, with a damage bonus equal to the believer's level and
			// regeneration of -999.
			var f = Creature.AllWithTag ("Fenrir");
			Creature fenrir = null;
			var gleipnirType = Dungeon.ItemTypeOnlyNamed ("Gleipnir");
			Item gleipnir = null;
			if (f.Length > 0) {
				fenrir = f [0];
				gleipnir = fenrir.inventory.FindFirst (gleipnirType);
				if (!fenrir.TeleportTo (believer.transform.position))
					fenrir = null;
			} else {
				fenrir = Dungeon.instance.GenerateMonster (believer.transform.position, Dungeon.MonsterTypeNamed ("monstrous wolf"), false);
				if (fenrir) {
					fenrir.damageBonus.SetInitial (believer.xpLevel);
					fenrir.regeneration.SetInitial (-999);
					fenrir.AddTag ("Fenrir");
					fenrir.characterName = "Fenrir";
				}
			}
			if (fenrir) {
				// Fenrir arrives at full HP whether the outcome is good or not.
				fenrir.hp = fenrir.hpMax;
				GivePlayerMessage (believer, "%d sends Fenrir!", god);
				if (good) {
					// Gleipnir is taken from Fenrir's own inventory first, then from any existing
					// one, and is generated only as a last resort; it is then cursed and equipped
					// on Fenrir.
					if (!gleipnir) {
						gleipnir = Item.AnyOfType (gleipnirType);
						if (!gleipnir)
							gleipnir = gleipnirType.GenerateInactive (believer.CurrentRoom ());
					}
					if (gleipnir) {
						fenrir.AddToInventory (new Item[]{ gleipnir }, true, true);
						// ASSUME there is special case code for blocking unequipping due to this
						gleipnir.buc = BUC.Cursed;
						if (!gleipnir.equipped)
							gleipnir.DoAction ("Equip");
					}
				} else {
					// Otherwise the carried Gleipnir is used up and Fenrir is set untame.
					if (gleipnir)
						gleipnir.UseUp ();
					fenrir.tame.Set (false);
				}
			} else if (believer.IsPlayer ())
				Player.QuickNothingHappens ();

		} else if (god == "Thor") {
			// The lightning spell's effect only supplies the bolt visual at the end.
			var effect = Dungeon.ItemTypeNamed ("lightning", ItemCategory.Spellbook).effects.GetComponent<LightningAttack> ();
			Creature target = null;
			if (good) {
				var n = believer.OthersInRange (5, KillableByGod);
				if (n.Length > 0) {
					Array.Sort (n, believer.ByBestToDamage);
					target = n [0];
					// Damage is 6 * blessing + level * (4 + 4 * blessing): a level 5 lawful
					// believer deals 12 + 60 = 72, others 6 + 40 = 46. 'Smites' is shown when this
					// exceeds the target's HP.
					var dmg = 6 * blessing + believer.xpLevel * (4 + 4 * blessing);
					if (target.hp < dmg)
						GivePlayerMessage (believer, "%d smites " + target.Me () + "!", god);
					else
						GivePlayerMessage (believer, "%d zaps " + target.Me (), god);
					target.LoseHP (dmg, "smote by " + god);
				} else {
					// With no killable target within 5, Thor takes a quarter of the believer's own
					// HP even on success.
					target = believer;
					GivePlayerMessage (believer, "%d zaps " + target.Me () + "!", god);
					target.LoseHP (target.hp / 4, "smote by " + god);
				}
			} else {
				target = believer;
				GivePlayerMessage(believer, bad ? "%d laughs, then zaps " + target.Me () + "!" : "%d zaps " + target.Me () + "!", god);
				// Bad costs HP/5 + 1 and anger HP/2 + 1; at 40 HP that is 9 or 21.
				target.LoseHP (target.hp / (bad ? 5 : 2) + 1, "smote by " + god);
			}
			if (target) {
				var bts = new Vector3[2];
				bts [1] = target.HotSpot ();
				// The bolt starts 20 units above the target's hotspot and 20 back along z.
				bts [0] = new Vector3 (bts [1].x, bts [1].y + 20, bts [1].z - 20);
				effect.DoVisual (bts, 2);
			}

		} else if (god == "Freya" || god == "Freyr") {
			if (good) {
				// Three stats and regeneration get the same timed boost.
				believer.CHA.SetForTime (believer, 25, 10);
				believer.DEX.SetForTime (believer, 25, 10);
				believer.CON.SetForTime (believer, 25, 10);
				believer.regeneration.AddForTime (believer, 5, 10);				
				GivePlayerMessage (believer, "%d inspires " + believer.Me () + " to greatness!", god);
			} else {
				GivePlayerMessage (believer, "%d breaks " + believer.My () + " heart!", god);
				// Heartbreak costs HP/8 when bad and HP/4 when angry.
				believer.LoseHP (believer.hp / (bad ? 8 : 4), "smote by " + god);
			}
		} else if (god == "Eir") {
			if (good) {
				// Heals 1 + level * blessing * 6: level 5 gives 31, or 61 when lawful.
				believer.AddHP (1 + believer.xpLevel * blessing * 6);
				GivePlayerMessage (believer, "%d heals " + believer.Me () + "!", god);
			} else {
				// A displeased Eir heals the nearest wounded non-friend within 5 instead, by a
				// quarter of its max HP when bad or half when angry. If creatures are near but
				// none qualifies, no message is shown.
				var n = believer.OthersInRange (5);
				Creature target = null;
				if (n.Length > 0) {
					Array.Sort (n, believer.ByDistance);
					foreach (var t in n)
						if (!believer.IsMyFriend (t) && t.hp < t.hpMax) {
							target = t;
							break;
						}
					if (target) {
						target.AddHP (target.hpMax / (bad ? 4 : 2));
						GivePlayerMessage (believer, "%d heals " + target.Me () + (!bad ? "!" : " for fun!"), god);
					}
				} else
					GivePlayerMessage (believer, "%d trims " + (bad && target ? target.My () : "her") + " toenails.", god);
			}
		} else if (god == "Skaði") {
			var weaponEquipped = believer.FirstEquipped (ItemCategory.Weapon);
			// With no equipped weapon the prayer ends here, which also skips the UseTime charge.
			if (!weaponEquipped)
				return;
			if (good) {
				// For the player, skill rises first until Master; after that, or for other
				// believers, the weapon is enchanted, and when neither applies, blessing arrows
				// are sent.
				if (believer.IsPlayer () && Player.SkillWith (weaponEquipped.type) < SkillLevel.Master) {
					Player.GainSkillLevel (weaponEquipped.type.skillRequired);
					GivePlayerMessage (believer, "%d taught " + believer.Me () + " better marksmanship!", god);
				} else if (weaponEquipped.enchantment < 6 || weaponEquipped.enchantment == 7) {
					weaponEquipped.Enchant (1);
					GivePlayerMessage (believer, "%d enchants " + weaponEquipped.LabelYour () + "!", god);
				} else {
					believer.AddToInventory (Item.GenerateNamedItems (blessing + " blessed +1 steel arrow", believer.rnd, believer.CurrentRoom ()), false, false);
					GivePlayerMessage (believer, "%d sends arrows!", god);
				}
			} else {
				// Displeasure removes one enchantment above +1; at +1 or less the weapon is
				// destroyed.
				if (weaponEquipped.enchantment > 1) {
					weaponEquipped.Enchant (-1);
					GivePlayerMessage (believer, "%d disenchants " + weaponEquipped.LabelYour () + "!", god);
				} else {
					GivePlayerMessage (believer, "%d takes " + weaponEquipped.LabelYour () + "!", god);
					weaponEquipped.UseUp ();
				}
			}
		} else if (god == "Andhrímnir" || god == "Sif") {
			if (good) {
				// Sends one item, or two for lawful believers: meat from Andhrímnir, bread from
				// Sif.
				believer.AddToInventory (Item.GenerateNamedItems (blessing + (god == "Andhrímnir" ? " meat" : " loaf of bread"), believer.rnd, believer.CurrentRoom ()), false, false);
				GivePlayerMessage (believer, "%d sends food!", god);
			} else {
				// Displeasure spawns a possessed weapon at the believer; the message appears only
				// if it was created.
				var m = Dungeon.instance.GenerateMonster (believer.transform.position, Dungeon.MonsterTypeNamed ("possessed weapon"), true);
				if (m) {
					GivePlayerMessage (believer, "%d sends cutlery!", god);
				}
			}
		} else if (god == "Bragi") {
			var instrument = believer.FirstEquipped (ItemCategory.Weapon) as MusicalInstrument;
			// Only the player with an equipped instrument is affected; other believers get nothing
			// from Bragi.
			if (believer.IsPlayer () && instrument) {
				if (good) {
					Player.GainSkill (Skill.Music, 1200);
					GivePlayerMessage(believer, "%d taught " + believer.Me () + " to play better!", god);
				} else {
					GivePlayerMessage (believer, "%d takes " + instrument.LabelYour () + "!", god);
					instrument.UseUp ();
				}
			}
		}
		// Any outcome but good costs an extra 0.1 time, except where the early returns above end
		// the prayer first.
		if (!good)
			believer.UseTime (0.1f);
	}
}
