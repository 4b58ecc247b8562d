/// <summary>
/// A belief whose followers bank calories by eating: AteFood adds them to the "thankedCalories"
/// tag. DoPrayer rolls the bank against ThankedCaloriesRequired and empties it. On success it
/// tries, in order: healing that depends on alignment, an Excalibur gift in a sanctuary, smiting
/// nearby foes for neutral or evil believers, curing ailments, and uncursing items. Prayers reports
/// how much has been banked, and Description explains the god and the fourfold eating time.
/// </summary>
[System.Serializable]
public class FoodGod : Belief {
	public FoodGod () : base("Foodism", "the Big Guy")
	{
	}

	public virtual int ThankedCaloriesRequired (Creature believer)
	{
		// 4000 divided by the charisma multiplier, then truncated; a multiplier of 2 gives 2000.
		// The debug flag forces the requirement to 1.
		return (int)(Dungeon.instance.debugBeliefsForceGood ? 1 : 4000 / CharismaMultiplier(believer));
	}

	public override System.String Description (Creature believer)
	{
		var d = WI.Capitalize(believer ? believer.I("believe") : "followers believe")+" in a god which "+(believer ? believer.It()+believer.PluralVerb(" call") : "they call")+" the \"Big Guy\". "+
		(believer ? WI.Capitalize(believer.I("give"))+" thanks before eating food in the hope that " : "They believe that so long as they thank this god before eating food, ")+
		"the Big Guy will help out in times of need.";
		if (!believer) {
			d += " Their lawful followers believe one must be in great need in order to be helped."+
			" Chaotic followers have proven this not to be the case, but seldom receive as much help."+
			" Others believe help is only given to those in an unfair fight.";
			d += "\n\nTaking "+Util.NumberAsWords(EatTimeMultiplier())+" times as long to eat everything seems a risky in this place!";
		}
		// Debug text shows banked calories over the requirement.
		if (believer && Dungeon.instance.debugBeliefs) d += "\n"+believer.TagInt("thankedCalories",0)+"/"+ThankedCaloriesRequired(believer);
		return d;
	}

	public override ItemType TalismanType (Creature believer)
	{
		return Dungeon.ItemTypeNamed("Talisman of the Big Guy", ItemCategory.Food);
	}

	public override UnityEngine.Texture PrayIcon (Creature believer)
	{
		return WI.GetExtraIcon("BigGuy");
	}

	public override System.String[] Prayers (Creature believer)
	{
		var help = System.String.Empty;
		var thankedCalories = believer.TagInt("thankedCalories",0);
		if (thankedCalories>0) {
			var needed = ThankedCaloriesRequired(believer);
			help += "\nyou have thanked the Big Guy before eating";
			if (Player.gastronomy.Value()>0) {
				var presented = Util.NumberApproximate(thankedCalories);
				// With gastronomy, the exact figure is shown approximated. "about" is used when
				// the total is within the requirement and the approximation does not exceed it,
				// "nearly" when the approximation rounds up, and "at least" when the total is over
				// the requirement. Without gastronomy, bands at 1.5, 0.8, 0.5 and 0.25 of the
				// requirement are used instead.
				help += (thankedCalories<=needed ? presented<=thankedCalories ? " about " : " nearly " : " at least ")+presented+" calories";
			} else if (thankedCalories>needed*1.5f) help += " a lot of food";
			else if (thankedCalories>needed*0.8f) help += " a good bit of food";
			else if (thankedCalories>needed*0.5f) help += " a fair bit of food";
			else if (thankedCalories>needed*0.25f) help += " a bit of food";
			else help += " a small amount of food";
			// DoPrayer always sets LastHelp, so this wording appears after any earlier prayer.
			if (!System.String.IsNullOrEmpty(believer.Tag("LastHelp"))) help += " since you last prayed";
			if (believer.IsPolymorphed()) help += " in this form";
			help += ".";
		} else help += "\nyou haven't eaten anything, so you haven't thanked the Big Guy.";
		return new System.String[] { "Pray"+help };
	}

	public override void DoPrayer (Creature believer, System.String s)
	{
		var thankedCalories = believer.TagInt("thankedCalories", 0);
		var thanksNeeded = ThankedCaloriesRequired(believer);
		// Banked calories plus a random top-up must reach nine eighths of the requirement; with
		// 2000 needed the bar is 2250, so 2000 banked passes only if the roll adds at least 250.
		var thanked = thankedCalories + believer.rnd.Next(thanksNeeded/4) >= thanksNeeded + thanksNeeded/8;
		// The bank is emptied before the outcome is known, so a failed prayer also spends it.
		believer.SetTagInt("thankedCalories", 0);
		believer.SetTagInt("LastHelp", thankedCalories);
		if (thanked) {
			// Lawful believers are healed to 85% only at or below 5% health. Chaotic believers are
			// healed to a random 50–80% at or below 35%.
			var hp = believer.hp / believer.hpMax;
			if (believer.IsLawful() && hp<=0.05f) {
				GivePlayerMessage(believer, "%d heals "+believer.Me());
				believer.AddHP(believer.hpMax*0.85f - believer.hp);
				return;
			}
			if (believer.IsChaotic() && hp<=0.35f) {
				GivePlayerMessage(believer, "%d heals "+believer.Me());
				believer.AddHP(believer.hpMax*believer.rnd.NextSingle(0.5f,0.8f) - believer.hp);
				return;
			}
			var shop = believer.CurrentRoom().SpecialWallsAt(believer.transform.position.x) as Shop;
			// Needs a sanctuary and more than 1.5 times the requirement. If the believer already
			// owns Excalibur it gains one enchantment, up to 10; at 10 there is no gift. An
			// Excalibur held by someone else is taken from them, and one is generated if none
			// exists.
			if (shop && shop.description=="Sanctuary" && thankedCalories>thanksNeeded*1.5f) {
				var it = Dungeon.ItemTypeOnlyNamed("Excalibur");
				var existing = Item.AllOfType(it);
				Item ex = null;
				if (existing.Length>0) {
					ex = existing[0];
					if (ex.owner==believer) {
						if (ex.enchantment<10) {
							ex.Enchant(1);
							return;
						} else ex = null;
					}
				} else ex = it.GenerateInactive(believer.CurrentRoom());
				if (ex) {
					GivePlayerMessage(believer, "%d gives "+believer.Me()+" a gift!");
					var already = ex.owner ? ex.owner.FirstEquipped(ItemCategory.Weapon) : null;
					if (already) ex.owner.Unequip(already);
					believer.AddToInventory(new Item[] { ex }, true, true);
					return;
				}
			}
			if (believer.IsNeutral() || believer.IsEvil()) {
				// Heals the believer to 60%. The healed amount is then dealt to nearby non-friends
				// in ByBestToDamage order, each taking at most half its max HP, its current HP and
				// the amount still remaining. For example, 20 healed against a foe with 30 max and
				// 10 current HP deals 10, leaving 10 for the next foe.
				if (hp < 0.6f) {
					var hpNeeded = believer.hpMax*0.6f-believer.hp;
					believer.AddHP(hpNeeded);
					var killed = false;
					var nearby = believer.OthersInRange(3, KillableByGod);
					if (nearby.Length>0) {
						System.Array.Sort(nearby, believer.ByBestToDamage);
						foreach (var c in nearby) {
							if (believer.IsMyFriend(c)) continue;
							var killedDamage = c.hpMax/2;
							if (killedDamage>c.hp) killedDamage = (int)c.hp;
							if (killedDamage>hpNeeded) killedDamage = (int)hpNeeded;
							c.LoseHP(killedDamage, "killed by "+deity);
							killed = true;
							hpNeeded -= killedDamage;
							if (hpNeeded<=0) break;
						}
					}
					if (killed) GivePlayerMessage(believer, "%d evens the field a bit.");
					else GivePlayerMessage(believer, "%d heals "+believer.Me());
					return;
				}
			}
			// Single bars, so that each kind of ailment is cured, not only the first found.
			if (believer.CureAllIntrinsics() | believer.CureAllDeadly() | believer.Stuck()) {
				// Unstick runs even when only an ailment was cured.
				believer.Unstick();
				GivePlayerMessage(believer, "%d helps "+believer.Me());
				return;
			} else if (RemoveCurse.Uncurse(3, believer.inventory.items, believer.rnd, null)!=0) {
				GivePlayerMessage(believer, "%d bestows blessings upon "+believer.Me());
				return;
			}
		}
		// Reached when the roll fails or no form of help applies; it costs 0.1 time.
		if (believer.IsPlayer()) Player.QuickNothingHappens();
		believer.UseTime(0.1f);
	}

	public override void AteFood (Creature believer, float calories)
	{
		var thanked = believer.TagInt("thankedCalories", 0);
		// A random amount of up to half a calorie is added before rounding, so small meals can tip
		// the total up.
		believer.SetTagInt("thankedCalories", UnityEngine.Mathf.RoundToInt(thanked+calories+believer.rnd.NextSingle()*0.5f));
	}

	public override int EatTimeMultiplier ()
	{
		// Eating takes four times as long; Description quotes this value.
		return 4;
	}
}
