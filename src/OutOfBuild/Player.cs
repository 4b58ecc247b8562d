// Kept out of the build (see README): Player.cs methods written against another game's API (their game versions are in Player.GnomesTrapsPotions.cs), and Boo generator shells with no MoveNext that nothing reaches.
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

public partial class Player : MonoBehaviour
{
	/// <summary>
	/// Offers a paid escort out of the dungeon. Nothing is offered unless the creature is alert,
	/// awake, alive and can see the player; an alive creature that cannot see the player only gives
	/// the "doesn't notice you" message.
	/// </summary>
	public virtual IEnumerator DoLeprechaunKing(CreatureAndTime ct)
	{
		Creature creature = ct.creature;
		// The price scales with ct.time and the cast truncates it. For example, a leprechaunPrice
		// of 150 and a time of 0.33 give 49.5, which becomes 49.
		int price = (int)((float)map.level.leprechaunPrice * ct.time);
		if (creature.alert.On() && creature.sleep.Off() && creature.IsAlive() && creature.CanSee(Player.creature))
		{
			DrawLevel();
			// The speech depends on map.cleverness and on whether ct.time is below 0.95. The
			// welcome line is added only when NextDouble is under 0.5 (time at or below 0) or
			// under 0.25 (any other time). Answer index 1 leads to the payment path.
			yield return WI.DoModalDialog(creature.LabelThe(), "Ho ho, greetings, " + Player.creature.characterName + ", " + Global.Get(PLAYER.role, "roleName") + " of renown!" + ((!map.cleverness.Off()) ? (" Why, my folks tell me you even have given that no-good dragon what-for! Kept my favorite traveler alive, aye!" + (((Player.creature.rnd.NextDouble() >= ((ct.time <= 0f) ? 0.5 : 0.25)) ? string.Empty : (" Always welcome in these" + ((ct.time < 0.95f) ? "dungeon halls" : "mines") + "!")) + "\nBut... t'would be a sad thing to see you go so soon. If you'd have me escort you out of these ticklish places," + WI.Gender(" my dear", " my lady", false) + " it will cost you.")) : (" My my, you must keep a high fortune to forestall my guiding you out of these collapsing" + ((ct.time < 0.95f) ? " dungeon halls" : " mines") + "." + WI.Gender(" With your lady wife waitin' for you, I s'pose!", " With your dear husband waitin' for you, I s'pose!", false) + Player.creature.rnd.PickOne("\nYou can just imagine her tears, falling somewhere in the dark depths, " + ((ct.time < 0.95f) ? "overwhelmed by" : "inundated") + " by all this blasted, eternal stone...\nLet her dry her eyes, and tell that to me face when you get outside!", string.Empty) + "\nOr you could let me " + ((ct.time < 0.95f) ? "point out" : "dig") + " the way out for you, of course... tho' it'd cost you.")) + "\nI suppose I could use this.\n" + price + " gold. Hop on my cart.", new string[] { "Sure, why not? This could be fun.", "You're right. See you later!" });
			if (WI.messageAnswer == 1)
			{
				// The coins are checked before any are removed, so a short purse changes nothing
				// and only gets the reply dialog.
				if (Player.creature.inventory.TotalCoins() >= price)
				{
					creature.SetState(CreatureState.OnScreen);
					Player.creature.inventory.RemoveCoins(price);
					// The creature is put to sleep after being paid, and the level is redrawn
					// before the fade starts.
					creature.sleep.Set();
					DrawLevel();
					Dungeon.instance.SendMessage("Fade");
					// Waits out the fade-out time so the level changes only once the screen has
					// faded.
					yield return new WaitForSeconds(Global.playerLeavesLevelFadeoutTime);
					if (map.cleverness.On())
					{
						// The integer cast truncates ct.time before the multiplication. A time of
						// 0.95 gives level 0, and a time of 1.2 gives 1000.
						map.GoToMapLevel(1000 * (int)ct.time, ct.time, Node.Get(typeof(ExitMapNode)));
					}
					else
					{
						// Scans every level in MapLevelRange at this time and keeps the shallowest
						// one that has an exit node.
						MapLevel found = null;
						int[] array = Dungeon.instance.MapLevelRange();
						foreach (int i in array)
						{
							MapLevel m = Dungeon.instance.MapLevelAt(i, ct.time);
							if (m.places.ObjectByNode(typeof(ExitMapNode)) != null && (found == null || m.depth < found.depth))
							{
								found = m;
							}
						}
						map.GoToMapLevel(found.depth, ct.time, Node.Get(typeof(ExitMapNode)));
					}
					// worth goes down by the price, and the message reports the new worth.
					Player.creature.worth -= price;
					WI.DoQuickMessage("You are at least " + Player.creature.worth + " gold coins richer.");
				}
				else
				{
					yield return WI.DoModalDialog(creature.LabelThe(), "I should hope so too." + ((!WI.safelyHitMouse) ? string.Empty : (ExtString.StartsWithVowel(WI.safelyHitMouse.creature.characterName) ? "\n(That wasn't Lady Kyralessa you fought, was it?)" : "\n(That wasn't Lord Kyros you fought, was it?)")), new string[0]);
				}
			}
		}
		else if (creature.IsAlive() && !creature.CanSee(Player.creature))
		{
			WI.DoMessage("Where are you?", creature.LabelThe() + " doesn't seem to notice you.");
		}
	}

	/// <summary>
	/// Lets the player pick a potion flagged "appliable to trap" to set off on the trap. The prompt
	/// adds a replacement hint only when the trap's own type passes the same filter.
	/// </summary>
	public virtual IEnumerator AddPotionToTrap(TrapPlaced trap)
	{
		Func<ItemType, bool> filter = (ItemType t) => t.category == ItemCategory.Potion && Global.GetBool(t, "appliable to trap");
		// The current talisman is read before the selection, so it can be reported as displaced
		// afterwards.
		Item old = trap.trap.talisman;
		yield return StartCoroutine(SelectItem(filter, false, "Apply a potion to the trap", (!filter.Invoke(trap.type)) ? string.Empty : ("Or you can apply a potion here to replace the " + trap.type.Label() + ".")));
		// Continues only when nothing else was interacted with and an answer was chosen. The
		// answer indexes Dungeon.active.generatedItems.
		if (!didInteract && WI.messageAnswer >= 0)
		{
			Item it = Dungeon.active.generatedItems[WI.messageAnswer];
			// The item gets the acting creature and its time to use as options before OnHit is
			// invoked on it.
			CreatureAndTime ct = default(CreatureAndTime);
			ct.creature = creature;
			ct.time = creature.TimeToUse();
			it.options = ct;
			it.InvokeName("OnHit", default(DynVal), DynVal.NewBoolean(false), DynVal.NewBoolean(false), DynVal.NewBoolean(false), DynVal.NewBoolean(false));
			// Breakage roll: with a breakage of 0.3 the item is used up about 30% of the time, and
			// otherwise one is just removed from the inventory.
			if ((double)UnityEngine.Random.value < Global.Get(it, "breakage"))
			{
				WI.DoQuickMessage("The " + it.type.Label() + " is used up.");
				it.UseUp();
			}
			else
			{
				creature.inventory.Remove(it, 1);
			}
			if (old != null)
			{
				WI.DoQuickMessage("You displace the " + old.type.Label());
			}
		}
	}

	/// <summary>
	/// Builds a trap from one item of from1's type, using a chosen potion flagged "applicable to
	/// trap top" as its talisman. The hint about using one item appears only for stacks larger than
	/// one.
	/// </summary>
	public virtual IEnumerator MakeTrap(Weapon from1)
	{
		Func<ItemType, bool> filter = (ItemType t) => t.category == ItemCategory.Potion && Global.GetBool(t, "applicable to trap top");
		yield return StartCoroutine(SelectItem(filter, false, "Choose a talisman for the trap", (from1.stackSize <= 1) ? string.Empty : ("You will use one " + from1.type.Label() + " to make the trap."), "make it so"));
		if (!didInteract && WI.messageAnswer >= 0)
		{
			Item it = Dungeon.active.generatedItems[WI.messageAnswer];
			// One item of the weapon's type is removed from the inventory and used up before the
			// trap is made.
			foreach (Item item in creature.inventory.Remove(from1.type, 1))
			{
				item.UseUp();
			}
			// The trap type comes from the weapon type's associatedTrap, and the talisman is the
			// chosen potion's type. The trap is placed at the creature's position in its current
			// room and costs 1 time unit under creating.
			TrapType tt = from1.type.associatedTrap;
			Trap t2 = new Trap(tt, it.type);
			TrapPlaced p = creature.CurrentRoom().PutTrap(creature.Position(), t2);
			WI.DoQuickMessage("You arrange the " + p.type.Label() + " to be activated when the " + it.type.Label() + " under it is triggered.");
			creature.UseTime(1f, TimeCategory.creating);
		}
	}

	[System.Serializable]
	internal sealed partial class _OnActionSpecial2_c__Iterator49 :
			Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
	{
		internal Player _self__87;

		public _OnActionSpecial2_c__Iterator49(Player self_)
		{
			// Stores the player so that each enumerator made by GetEnumerator gets it.
			_self__87 = self_;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
		{
			// Each call builds a new enumerator from the stored player alone, so separate
			// enumerations do not share progress.
			return new Player._OnActionSpecial2_c__Iterator49._OnActionSpecial2_c__Iterator49_c__GeneratorEnumerator10(_self__87);
		}

		[System.Serializable]
		internal sealed partial class _OnActionSpecial2_c__Iterator49_c__GeneratorEnumerator10 :
				Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
		{
			internal string _prompt_88;

			internal Player _self__89;

			public _OnActionSpecial2_c__Iterator49_c__GeneratorEnumerator10(Player self_)
			{
				_self__89 = self_;
			}
		}
	}
[Serializable]
internal sealed partial class mx : GenericGenerator<Coroutine>
{
internal int bxg;

internal Player bxh;

/// <summary>
/// The constructor stores its two arguments in bxg and bxh, and GetEnumerator passes both to a new
/// my.
/// </summary>
public mx(int spellNumber, Player self_)
{
bxg = spellNumber;
bxh = self_;
}

public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
{
return new Player.mx.my(bxg, bxh);
}

[Serializable]
internal sealed partial class my : GenericGeneratorEnumerator<Coroutine>, System.Collections.IEnumerator
{
internal ItemType bxi;

internal int bxj;

internal Player bxk;

public my(int spellNumber, Player self_)
{
bxj = spellNumber;
bxk = self_;
}
}
}
    [System.Serializable]
    internal sealed partial class qn : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal Creature clj;
        /// <summary>
        /// Keeps the creature in clj for each enumerator that GetEnumerator creates.
        /// </summary>
        public qn(Creature c)
        {
            clj = c;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.qn.qo(clj);
        }
        [System.Serializable]
        internal sealed partial class qo : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal float clk;
            internal string cll;
            internal int clm;
            internal bool cln;
            internal Item clo;
            internal string clp;
            internal bool clq;
            internal int clr;
            internal Creature cls;
            /// <summary>
            /// Only cls is set here; the other fields keep their default values until they are
            /// assigned.
            /// </summary>
            public qo(Creature c)
            {
                cls = c;
            }
        }
    }
}
