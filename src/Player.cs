/*
 * Player coroutines and helpers for dealing with things in the dungeon: a gnome king's branching
 * talk that depends on how many gnomes the player has killed, item-type picking, attacking
 * decorations, brewing potions from mushrooms and answering wall prompts. Static Do* methods
 * forward to the shared `instance`, and Start* methods run the matching coroutine on it. Each
 * dialog coroutine yields a WI dialog or list and then reads WI.messageAnswer, so the answer is
 * read right after the yield. The king's "quest" tag holds the quest state: empty before any
 * offer, "y" once taken, "n" once closed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;

public partial class Player : MonoBehaviour
{
	/// <summary>
	/// Acts only when the king is alert, awake, alive, sees the player and stands within 1 unit on
	/// the x axis. With an empty tag, the branch depends on kills: 0 or forgiven makes the player a
	/// friend, 1 to 9 offers the cellar quest, 10 to 29 asks 1000 gold, and 30 or more banishes the
	/// player.
	/// </summary>
	public virtual IEnumerator DoGnomeKing(Creature c)
	{
		if (wineCellarKey == null)
		{
			// Looked up once and kept in the field for later calls.
			wineCellarKey = Dungeon.ItemTypeOnlyNamed("wine cellar key");
		}
		if (c.alert.On() && c.sleep.Off() && c.IsAlive() && c.CanSee(creature))
		{
			float dist = Mathf.Abs(c.transform.position.x - creature.transform.position.x);
			if (dist > 1)
			{
				yield break;
			}
			string q = c.Tag("quest");
			if (q == "n")
			{
				yield break;
			}
			int kills = Dungeon.PlayerRaceKills(Race.Gnome);
			bool attack = false;
			if (q == string.Empty)
			{
				// The king may no longer hold the key; without it, the dialogs still run but no
				// quest is started.
				Item key = c.inventory.FindFirst(wineCellarKey);
				string msg = null;
				if (kills <= 0 || c.TagBoolean("forgive"))
				{
					Dungeon.instance.gnomishMines.ruledByPlayer = true;
					msg = "you are a friend to my people. ";
					if (key)
					{
						msg += "I beg you, take this key to my wine cellar and slay the mighty beasts that have come to dwell there.";
					}
					// Answer 1 is "Yes"; the quest starts only if the king also has the key.
					yield return WI.DoModalDialog(c.LabelThe(), msg, new string[] { "No", "Yes" });
					if (WI.messageAnswer == 1 && key)
					{
						c.SetTag("quest", "y");
						WI.DoQuickMessage("You receive " + key.LabelA());
						creature.AddToInventory(key);
					}
				}
				else if (kills < 10)
				{
					msg = "you have attacked my people, but we are desperate. ";
					if (key)
					{
						msg += "Take this key to my wine cellar. ";
					}
					msg += "Clear out the rats hiding " + ((!key) ? "in the old wine cellar" : "there") + " and we shall forgive you.";
					yield return WI.DoModalDialog(c.LabelThe(), msg, new string[] { "No", "Yes" });
					if (WI.messageAnswer == 1 && key)
					{
						c.SetTag("quest", "y");
						creature.AddToInventory(key);
						WI.DoQuickMessage("You receive " + key.LabelA());
						Dungeon.instance.gnomishMines.ruledByPlayer = true;
					}
				}
				else if (kills < 30)
				{
					msg = "you have murdered my people, for 1000 gold, we will forgive you.";
					// With under 1000 coins there is a single button, so nothing can change here.
					if (creature.inventory.TotalCoins() < 1000)
					{
						yield return WI.DoModalDialog(c.LabelThe(), msg, new string[] { "I don't have it!" });
					}
					else
					{
						yield return WI.DoModalDialog(c.LabelThe(), msg, new string[] { "No", "Yes" });
						if (WI.messageAnswer == 1)
						{
							creature.inventory.RemoveCoins(1000);
							c.inventory.AddCoins(1000);
							c.AddTag("forgive");
							Dungeon.instance.gnomishMines.ruledByPlayer = true;
						}
					}
				}
				else
				{
					msg = "you have viciously slain my people. For this, I banish you to the old wine cellar which is now home to mighty beasts.";
					// Set before the dialog, so the quest counts as taken whichever choice is
					// made.
					c.SetTag("quest", "y");
					yield return WI.DoModalDialog(c.LabelThe(), msg, new string[] { "Fight the King", "Submit to punishment" });
					// Answer 1 is "Submit to punishment"; answer 0, "Fight the King", triggers the
					// attack.
					if (WI.messageAnswer == 1)
					{
						creature.TeleportForcedTo(Dungeon.instance.gnomishMines.wineCellar, true);
					}
					else
					{
						attack = true;
					}
				}
			}
			else if (q == "y")
			{
				bool beastsKilled = Dungeon.instance.gnomishMines.AllBeastsKilled();
				int payment = 0;
				// At 30 or more kills there is no dialog: living beasts mean an attack, and dead
				// ones close the quest.
				if (kills >= 30)
				{
					if (!beastsKilled)
					{
						WI.DoMessage(c.LabelThe(), "You! Guards!");
						attack = true;
					}
					else
					{
						WI.DoMessage(c.LabelThe(), "So, the beasts are dead. Now begone before I tire of you.");
						Dungeon.instance.gnomishMines.ruledByPlayer = true;
						c.SetTag("quest", "n");
					}
				}
				else
				{
					// The second button's label admits the lie when beasts remain.
					yield return WI.DoModalDialog(c.LabelThe(), "Have you slain the beasts yet?", new string[] { "No", (!beastsKilled) ? "Yes (lie)" : "Yes" });
					string msg = string.Empty;
					if (!beastsKilled)
					{
						// Answering "No" while beasts live leaves the tag at "y", so the king asks
						// again on the next visit.
						if (WI.messageAnswer == 1)
						{
							// A lie works only with CHA above 19 and earns 500 gold; otherwise the
							// king attacks. The quest closes in both cases.
							if (creature.CHA.Value() > 19)
							{
								msg = "Excellent!";
								payment = 500;
							}
							else
							{
								WI.DoMessage(c.LabelThe(), "Liar! You think I do not know the goings on in my own Kingdom? Guards!");
								Dungeon.instance.gnomishMines.ruledByPlayer = false;
								attack = true;
							}
							c.SetTag("quest", "n");
						}
					}
					else
					{
						// A true "Yes" pays 1000 with zero kills, else 500. A modest "No" adds 500
						// or takes away 250 after a CHA roll. For example, with zero kills and a
						// failed roll, the player gets 1000 - 250 = 750.
						payment = ((kills != 0) ? 500 : 1000);
						if (WI.messageAnswer == 1)
						{
							msg = "Excellent!";
						}
						else
						{
							msg = "You are too modest! My scouts report the cellar is cleared!";
							if (creature.CHA.Value() > 20 + creature.rnd.Next(3))
							{
								payment += 500;
							}
							else
							{
								payment -= 250;
							}
						}
						c.SetTag("quest", "n");
					}
					// Gold moves from the king's inventory to the player's.
					if (payment != 0)
					{
						c.inventory.RemoveCoins(payment);
						creature.inventory.AddCoins(payment);
						WI.DoMessage(c.LabelThe(), "\"" + msg + "\"\n\nHe gives you " + payment + " gold coins.");
					}
				}
			}
			else if (kills >= 30)
			{
				attack = true;
			}
			// Alerts friends within 10 units, then turns peace off for 3 time units.
			if (attack)
			{
				c.AlertFriends(10f);
				c.peace.Set(false);
				c.peace.AddTime(3f);
			}
		}
		else if (c.IsAlive() && !c.CanSee(creature))
		{
			WI.DoMessage("Where are you?", c.LabelThe() + " doesn't seem to notice you.");
		}
	}

	public virtual bool IsBoots(Item it)
	{
		return it.type.category == ItemCategory.Boots;
	}

	/// <summary>
	/// Fits the filter parameter of SelectItemType.
	/// </summary>
	public virtual bool IsBootType(ItemType it)
	{
		return it.category == ItemCategory.Boots;
	}

	/// <summary>
	/// Builds parallel index, label and icon arrays, one element at a time, for item types that
	/// pass the filter and whose identified name does not start with '-'.
	/// </summary>
	public virtual IEnumerator SelectItemType(string title, string message, Func<ItemType, bool> filter)
	{
		int[] types = new int[0];
		string[] texts = new string[0];
		Texture[] icons = new Texture[0];
		for (int i = 0; i < Dungeon.instance.itemTypes.Length; i++)
		{
			ItemType it = Dungeon.instance.itemTypes[i];
			if (it.identifiedName[0] != '-' && filter.Invoke(it))
			{
				types = (int[])RuntimeServices.AddArrays(typeof(int), types, new int[1] { i });
				texts = (string[])RuntimeServices.AddArrays(typeof(string), texts, new string[1] { it.Label() });
				icons = (Texture[])RuntimeServices.AddArrays(typeof(Texture), icons, new Texture[1] { it.Icon() });
			}
		}
		yield return WI.DoList(texts, icons, title, message);
		// Maps the chosen row back to an index into Dungeon.instance.itemTypes. A negative answer,
		// such as a cancel, is left unchanged.
		if (WI.messageAnswer >= 0)
		{
			WI.messageAnswer = types[WI.messageAnswer];
		}
	}

	public static bool DoAttackDecoration(Decoration d)
	{
		return instance.AttackDecoration(d);
	}

	/// <summary>
	/// Returns true only when a reach attack within 1 unit lands. The decoration then becomes a
	/// physics body and the turn counts as an interaction.
	/// </summary>
	public virtual bool AttackDecoration(Decoration d)
	{
		if (creature.DoAttackThatCanReach(d.transform.position, 1f))
		{
			didInteract = true;
			d.BecomeRigidbody();
			return true;
		}
		return false;
	}

	public static void DoAddPotionToTrap(TrapPlaced trap)
	{
		instance.StartAddPotionToTrap(trap);
	}

	public virtual void StartAddPotionToTrap(TrapPlaced trap)
	{
		// Runs on this MonoBehaviour, so the coroutine stops if the player object is disabled.
		StartCoroutine(AddPotionToTrap(trap));
	}

	public static void DoMakeTrap(Weapon from)
	{
		instance.StartMakeTrap(from);
	}

	public virtual void StartMakeTrap(Weapon from)
	{
		StartCoroutine(MakeTrap(from));
	}

	public static void DoMakePotionsFromMushrooms()
	{
		instance.StartMakePotionsFromMushrooms();
	}

	public virtual void StartMakePotionsFromMushrooms()
	{
		StartCoroutine(MakePotionsFromMushrooms());
	}

	/// <summary>
	/// The first yield delays the work by one frame.
	/// </summary>
	public virtual IEnumerator MakePotionsFromMushrooms()
	{
		yield return null;
		PotionRecipe[] recipes = new PotionRecipe[0];
		ItemType redMushroom = Dungeon.ItemTypeNamed("red mushroom", ItemCategory.Food);
		ItemType blueMushroom = Dungeon.ItemTypeNamed("blue mushroom", ItemCategory.Food);
		int red = creature.inventory.Count(redMushroom);
		int blue = creature.inventory.Count(blueMushroom);
		string[] cannotMake = new string[0];
		// Covers recipe tiers 1 through the mycology level. Each recipe is either makeable with
		// the mushrooms carried or named in the missing list.
		for (int i = 1; i <= mycology.Value(); i++)
		{
			foreach (PotionRecipe r in Dungeon.mycologyPotionRecipes[i])
			{
				if (r.red <= red && r.blue <= blue)
				{
					recipes = (PotionRecipe[])RuntimeServices.AddArrays(typeof(PotionRecipe), recipes, new PotionRecipe[1] { r });
				}
				else
				{
					cannotMake = (string[])RuntimeServices.AddArrays(typeof(string), cannotMake, new string[1] { r.item });
				}
			}
		}
		string title = "Brew Potions";
		int n = recipes.Length;
		string msg = "You don't have enough mushrooms to make ";
		if (n == 0)
		{
			msg += "any potions.";
			WI.DoMessage(title, msg);
		}
		else
		{
			string[] texts = new string[n];
			Texture[] icons = new Texture[n];
			ItemType[] itemTypes = new ItemType[n];
			for (int j = 0; j < n; j++)
			{
				PotionRecipe r = recipes[j];
				ItemType it = (itemTypes[j] = Dungeon.ItemTypeNamed(r.item, ItemCategory.Potion));
				texts[j] = it.Label() + "\n" + ((r.red == 0) ? string.Empty : Util.PluralNumber(r.red, "red mushroom")) + ((r.blue == 0) ? string.Empty : ((r.red == 0 ? string.Empty : " and ") + Util.PluralNumber(r.blue, "blue mushroom")));
				icons[j] = it.Icon();
			}
			if (cannotMake.Length > 0)
			{
				// Joins names as "A, B, or C". For example, with ["healing","speed"] the loop
				// gives "healing", then ", or speed".
				for (int k = 0; k < cannotMake.Length; k++)
				{
					if (k > 0)
					{
						msg += ", ";
					}
					if (k > 0 && k == cannotMake.Length - 1)
					{
						msg += "or ";
					}
					msg += cannotMake[k];
				}
				msg += " potions.";
			}
			else
			{
				// When every recipe can be made and there is exactly one, the message is empty.
				msg = ((n != 1) ? "You can make all of your mushroom recipes." : string.Empty);
			}
			yield return WI.DoList(texts, icons, title, msg, new string[] { "Cancel" });
			if (WI.messageAnswer >= 0)
			{
				ItemType it = itemTypes[WI.messageAnswer];
				PotionRecipe r = recipes[WI.messageAnswer];
				// Takes the recipe's red and blue mushrooms, uses them up, adds the potion and
				// spends one time unit.
				Item[] used = (Item[])RuntimeServices.AddArrays(typeof(Item), creature.inventory.Remove(redMushroom, r.red), creature.inventory.Remove(blueMushroom, r.blue));
				foreach (Item item in used)
				{
					item.UseUp();
				}
				creature.AddToInventory(it.GenerateInactive(creature.CurrentRoom()));
				WI.DoQuickMessage("You make " + it.LabelA());
				creature.UseTime(1f);
			}
		}
	}

	public static IEnumerator DoSpawningWall(SpawningWall sw)
	{
		return instance.InteractSpawningWall(sw);
	}

	public virtual IEnumerator InteractSpawningWall(SpawningWall sw)
	{
		// With no question, the wall yields once and nothing happens, and didInteract stays
		// unchanged.
		if (string.IsNullOrEmpty(sw.interactQuestion))
		{
			yield return null;
		}
		else
		{
			yield return WI.DoModalDialog(sw.label, sw.interactQuestion, new string[2] { "No", sw.interactAnswer });
			if (WI.messageAnswer == 1)
			{
				didInteract = true;
				sw.DoInteractResult();
			}
		}
	}

	public static IEnumerator DoInteractiveSpecialWalls(InteractiveSpecialWalls sw)
	{
		return instance.InteractInteractiveSpecialWalls(sw);
	}

	public virtual IEnumerator InteractInteractiveSpecialWalls(InteractiveSpecialWalls sw)
	{
		string question = sw.InteractQuestion();
		if (!string.IsNullOrEmpty(question))
		{
			yield return WI.DoModalDialog(sw.InteractLabel(), question, new string[2] { "No", sw.interactAnswer });
			if (WI.messageAnswer == 1)
			{
				didInteract = true;
				sw.DoInteractResult();
			}
		}
		else
		{
			didInteract = true;
			sw.DoInteractResult();
		}
	}

	/// <summary>
	/// Sorts from highest level to lowest. For example, with a at level 3 and b at level 5,
	/// 5.CompareTo(3) is positive, so b comes first.
	/// </summary>
	internal int CompareAnimalFormLevel(MonsterType a, MonsterType b)
	{
		return b.LevelForPlayerAnimalForm().CompareTo(a.LevelForPlayerAnimalForm());
	}
}
