/*
 * Coroutines on Player for talking with the gnome king and leprechauns, building traps from
 * matching weapons, brewing potions from mushrooms and using special walls. Most of them yield on
 * a WI dialog or inventory picker and only then read the shared static results WI.messageAnswer or
 * WI.inventorySelectedItem, so those reads must stay after the yield. Quest progress with the
 * gnome king is kept in the creature's "quest" and "forgive" tags. Kill counts from
 * Dungeon.PlayerRaceKills pick the dialog branch.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public partial class Player : MonoBehaviour 
{
	public static IEnumerator KingOfGnomes (Creature creature) 
	{
		// The key type is looked up once and cached in the static field for later calls.
		if (wineCellarKey == null) wineCellarKey = Dungeon.ItemTypeOnlyNamed("wine cellar key");
		// The king speaks only when alert, awake, alive and able to see the player; a living king
		// who cannot see the player gets the "doesn't notice you" message instead.
		if (creature.alert.On() && creature.sleep.Off() && creature.IsAlive() && creature.CanSee(Player.creature)) 
		{
			// Only horizontal distance counts, so the player must be within one unit along x.
			float dist = Mathf.Abs(creature.transform.position.x - Player.creature.transform.position.x);
			if (dist <= 1) 
			{
				// An empty tag means no quest has been offered yet, "y" means the quest is
				// running, and "n" means it is over, which silences the king.
				string quest = creature.Tag("quest");
				if (quest != "n") 
				{
					int gnomesKilled = Dungeon.PlayerRaceKills(Race.Gnome);
					bool attack = false;
					if (quest == string.Empty) 
					{
						Item key = creature.inventory.FindFirst(wineCellarKey);
						string message = null;
						// Branches by gnome kills: none (or a paid pardon) makes the player a
						// friend, 1 to 9 offers the rat quest, 10 to 29 asks for 1000 gold, and 30
						// or more banishes the player.
						if (gnomesKilled <= 0 || creature.TagBoolean("forgive")) 
						{
							Dungeon.instance.gnomishMines.ruledByPlayer = true;
							message = "you are a friend to my people. ";
							// The key is offered only while the king still carries it.
							if (key) message += "I beg you, take this key to my wine cellar and slay the mighty beasts that have come to dwell there.";
							yield return WI.DoModalDialog(creature.LabelThe(), message, new string[] {"No", "Yes"});
							// Here ruledByPlayer is already set whatever the answer; the quest tag
							// and the key need "Yes" and a key in the king's inventory.
							if (WI.messageAnswer == 1 && key) 
							{
								creature.SetTag("quest", "y");
								WI.DoQuickMessage("You receive " + key.LabelA());
								Player.creature.AddToInventory(key);
							}
						} 
						else if (gnomesKilled < 10) 
						{
							message = "you have attacked my people, but we are desperate. ";
							if (key) message += "Take this key to my wine cellar. ";
							message += "Clear out the rats hiding " + (key ? "there" : "in the old wine cellar") + " and we shall forgive you.";
							yield return WI.DoModalDialog(creature.LabelThe(), message, new string[] {"No", "Yes"});
							if (WI.messageAnswer == 1 && key) 
							{
								creature.SetTag("quest", "y");
								Player.creature.AddToInventory(key);
								WI.DoQuickMessage("You receive " + key.LabelA());
								// Unlike the friend branch, rule passes to the player only when
								// the quest is accepted.
								Dungeon.instance.gnomishMines.ruledByPlayer = true;
							}
						} 
						else if (gnomesKilled < 30) 
						{
							message = "you have murdered my people, for 1000 gold, we will forgive you.";
							// With fewer than 1000 coins there is only one button and nothing is
							// paid.
							if (Player.creature.inventory.TotalCoins() < 1000) yield return WI.DoModalDialog(creature.LabelThe(), message, new string[] {"I don't have it!"});
							else 
							{
								yield return WI.DoModalDialog(creature.LabelThe(), message, new string[] {"No", "Yes"});
								if (WI.messageAnswer == 1) 
								{
									Player.creature.inventory.RemoveCoins(1000);
									creature.inventory.AddCoins(1000);
									// The quest tag stays empty, so on the next visit the
									// "forgive" tag sends the player into the friend branch.
									creature.AddTag("forgive");
									Dungeon.instance.gnomishMines.ruledByPlayer = true;
								}
							}
						} 
						else 
						{
							message = "you have viciously slain my people. For this, I banish you to the old wine cellar which is now home to mighty beasts.";
							// The tag is set before the dialog so the next visit runs the beast
							// check whichever button is chosen; answer 1 teleports the player,
							// answer 0 makes the king attack.
							creature.SetTag("quest", "y");
							yield return WI.DoModalDialog(creature.LabelThe(), message, new string[] {"Fight the King", "Submit to punishment"});
							if (WI.messageAnswer == 1) Player.creature.TeleportForcedTo(Dungeon.instance.gnomishMines.wineCellar, true);
							else attack = true;
						}
					}
					else if (quest == "y") 
					{
						bool beastsKilled = Dungeon.instance.gnomishMines.AllBeastsKilled();
						int coins = 0;
						// With 30 or more kills there is no reward: living beasts bring the
						// guards, dead beasts close the quest and grant rule.
						if (gnomesKilled >= 30) 
						{
							if (!beastsKilled) 
							{
								WI.DoMessage(creature.LabelThe(), "You! Guards!");
								attack = true;
							}
							else 
							{
								WI.DoMessage(creature.LabelThe(), "So, the beasts are dead. Now begone before I tire of you.");
								Dungeon.instance.gnomishMines.ruledByPlayer = true;
								creature.SetTag("quest", "n");
							}
						} 
						else 
						{
							// When the beasts are still alive, the second button is labelled as a
							// lie.
							yield return WI.DoModalDialog(creature.LabelThe(), "Have you slain the beasts yet?", new string[] {"No", (beastsKilled ? "Yes" : "Yes (lie)")});
							string answer = string.Empty;
							if (!beastsKilled) 
							{
								if (WI.messageAnswer == 1) 
								{
									// A lie works only with CHA above 19; either way the quest
									// closes, while answering "No" leaves it open.
									if (Player.creature.CHA.Value() <= 19) 
									{
										WI.DoMessage(creature.LabelThe(), "Liar! You think I do not know the goings on in my own Kingdom? Guards!");
										Dungeon.instance.gnomishMines.ruledByPlayer = false;
										attack = true;
									} 
									else 
									{
										answer = "Excellent!";
										coins = 500;
									}
									creature.SetTag("quest", "n");
								}
							} 
							else 
							{
								// An honest "Yes" pays 1000 with no gnome kills, otherwise 500.
								coins = (gnomesKilled == 0 ? 1000 : 500);
								if (WI.messageAnswer == 1) answer = "Excellent!";
								else 
								{
									answer = "You are too modest! My scouts report the cellar is cleared!";
									// A modest "No" compares CHA with 20 plus a random roll: at or
									// below, a 1000 reward drops to 750; above it, a 500 reward
									// rises to 1000.
									if (Player.creature.CHA.Value() <= 20 + Player.creature.rnd.Next(3)) coins -= 250;
									else coins += 500;
								}
								creature.SetTag("quest", "n");
							}
							if (coins != 0) 
							{
								// The reward moves from the king's purse to the player's.
								creature.inventory.RemoveCoins(coins);
								Player.creature.inventory.AddCoins(coins);
								WI.DoMessage(creature.LabelThe(), "\"" + answer + "\"\n\nHe gives you " + coins + " gold coins.");
							}
						}
					} 
					else if (gnomesKilled >= 30) attack = true;
					if (attack) 
					{
						// Any hostile outcome alerts the king's friends and ends his peace.
						creature.AlertFriends(10);
						creature.peace.Set(false);
						creature.peace.AddTime(3);
					}
				}
			} 
		}
		else if (creature.IsAlive() && !creature.CanSee(Player.creature)) WI.DoMessage("Where are you?", creature.LabelThe() + " doesn't seem to notice you.");
	}
	public IEnumerator Leprechaun (CreatureAndTime ct) 
	{
		// Nothing happens while another screen is open or when no time has passed.
		if (WI.ScreenBusy()) yield break;
		if (ct.deltaT <= 0) yield break;
		if (ct.creature.DistanceTo(Player.creature) <= 3) 
		{
			// The leprechaun must be at most 0.1 above the player, or anywhere below.
			if (ct.creature.transform.position.y - Player.creature.transform.position.y <= 0.1f) 
			{
				int mercy = Player.creature.TagInt("mercy-Leprechaun", 0);
				int killsLepr = Dungeon.PlayerRaceKills(Race.Leprechaun);
				bool removeLepr = false;
				// Hostile when kills exceed mercies and more than one leprechaun has died; for
				// example 2 kills with 1 mercy turns it hostile, while a single kill never does.
				if (killsLepr > mercy && killsLepr > 1) 
				{
					WI.DoMessage(ct.creature.LabelThe(), "You're the one who has been slaying my people! Die!");
					ct.creature.peace.Set(false);
				} 
				else if (mercy >= 3) 
				{
					yield return WI.DoModalDialog(ct.creature.LabelThe(), "You're the one who has been saving my people! We're actually cobblers, you know. I can make you some fancy shoes, or improve the ones you have.", new string[] {"Later", "Improve", "New Boots"});
					if (WI.messageAnswer == 1) 
					{
						// A null selection means the player has no boots, so it is checked before
						// yielding.
						YieldInstruction selection = WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Improve", IsBoots);
						if (selection != null) 
						{
							yield return selection;
							if (WI.inventorySelectedItem) 
							{
								WI.inventorySelectedItem.Enchant(3);
								WI.DoMessage(ct.creature.LabelThe(), WI.inventorySelectedItem.LabelYour() + " glow brightly, and he disappears.");
								removeLepr = true;
							} 
						}
						else WI.DoMessage(ct.creature.LabelThe(), "You have no boots. Come back later.");
					} 
					else if (WI.messageAnswer == 2) 
					{
						yield return StartCoroutine_Auto(SelectItemType("New Shoes", "Choose your new shoes...", IsBootType));
						// SelectItemType leaves an index into Dungeon.instance.itemTypes in
						// messageAnswer; only non-negative values are used.
						if (WI.messageAnswer >= 0) 
						{
							Item shoes = Dungeon.instance.itemTypes[WI.messageAnswer].GenerateInactive(Player.creature.CurrentRoom());
							if (shoes) 
							{
								shoes.buc = BUC.Blessed;
								shoes.enchantment = 4;
								Armour shoes_ = shoes as Armour;
								// Armour is resized to fit the player's original creature type.
								if (shoes_) shoes_.ResizeForCreature(Player.originalCreature.monsterType);
								shoes.DropNear(ct.creature);
								WI.DoMessage(ct.creature.LabelThe(), shoes.LabelA() + " appears and " + ct.creature.LabelThe() + " disappears.");
								removeLepr = true;
							}
						}
					}
					else ct.creature.UseTime(5);
				} 
				else 
				{
					WI.DoMessage(ct.creature.LabelThe(), "I don't know you. Please be kind to my people.");
					ct.creature.UseTime(5);
				}
				// After a service the leprechaun vanishes and leaves its deathReplacement, if it
				// has one, where it stood.
				if (removeLepr) 
				{
					if (ct.creature.deathReplacement) Object.Instantiate(ct.creature.deathReplacement, ct.creature.transform.position, ct.creature.transform.rotation);
					ct.creature.DestroyGameObject();
				}
			}
		}
	}
	public IEnumerator AddPotionToTrap (TrapPlaced trap) 
	{
		YieldInstruction selection = WI.DoInventorySelectOneFiltered(Player.creature.inventory, "Add to " + trap.LabelYour(), IsTrappablePotion);
		// A null selection means no potion passes IsTrappablePotion.
		if (selection == null) WI.DoQuickMessage("You have no potion to enhance the trap."); 
		else 
		{
			yield return selection;
			if (WI.inventorySelectedItem) trap.AddPotion(WI.inventorySelectedItem as Potion);
		}
	}
	public IEnumerator MakeTrap (Weapon weapon) 
	{
		// Yielding first delays the rest of the coroutine by one frame.
		yield return null;
		int n = 3;
		System.Func<Item, bool> IsNeededType = item => item.type == weapon.type && item != weapon;
		int superlike = Player.creature.inventory.Count(IsNeededType);
		int alternative = Player.creature.inventory.Count(IsTrappablePotion);
		// The chosen weapon counts as one, so at least n - 1 other items of the same type are
		// needed.
		if (superlike + 1 < n) WI.DoMessage("Make Trap", "You need " + n + " the same to make a trap.");
		else 
		{
			Item[] weapons = new Item[] {};
			YieldInstruction selection = WI.DoInventorySelectMultipleFiltered(Player.creature.inventory, "More", "Make Trap", item => IsNeededType(item));
			if (selection != null) 
			{
				string message = "Choose " + (n - 1) + " more " + weapon.type.LabelPlural() + " to make the trap.";
				WI.SetCurrentMessageText(message);
				yield return selection;
				// The chosen weapon goes first, followed by the flagged picks; fewer than n ends
				// the coroutine and extras beyond n are trimmed off.
				weapons = new Item[] {weapon}.Concat(Player.creature.inventory.FlaggedItems()).ToArray();
				if (weapons.Length < n) yield break;
				if (weapons.Length > n) 
				{
					var array = new Item[n];
					System.Array.Copy(weapons, array, n);
					weapons = array;
				}
			}
			bool hasUniques = false;
			// Any unique weapon has its type identified and stops the trap from being made.
			foreach (var w in weapons)
				if (w.type.unique) 
				{
					w.IdentifyType();
					hasUniques = true;
				}
			if (!hasUniques) 
			{
				TrapPlaced trap = Dungeon.ItemTypeOnlyNamed("trap").GenerateInactive(Player.creature.CurrentRoom()) as TrapPlaced;
				trap.SetFromWeapons(weapons);
				// The potion prompt starts before the weapons are used up and the trap goes into
				// the inventory.
				StartCoroutine(AddPotionToTrap(trap));
				foreach (var w in weapons) w.UseUp();
				Player.creature.AddToInventory(trap);
			}
		}
	}
	public static IEnumerator MakePotions () 
	{
		yield return null;
		PotionRecipe[] possible = new PotionRecipe[] {};
		ItemType redMushroom = Dungeon.ItemTypeNamed("red mushroom", ItemCategory.Food);
		ItemType blueMushroom = Dungeon.ItemTypeNamed("blue mushroom", ItemCategory.Food);
		int numRed = Player.creature.inventory.Count(redMushroom);
		int numBlue = Player.creature.inventory.Count(blueMushroom);
		string[] impossibles = new string[] {};
		PotionRecipe recipe = null;
		// Recipes are gathered from every mycology level from 1 up to the player's skill; each is
		// possible if both mushroom counts suffice, and otherwise its potion name is listed as
		// impossible.
		for (int i = 1; i <= Player.mycology.Value(); i++)
			foreach (PotionRecipe pr in Dungeon.mycologyPotionRecipes[i])
			{
				recipe = pr;
				if (recipe.red <= numRed && recipe.blue <= numBlue) possible = possible.Concat(new PotionRecipe[] {recipe}).ToArray();
				else impossibles = impossibles.Concat(new string[] {recipe.item}).ToArray();
			}
		string title = "Brew Potions";
		int numItems = possible.Length;
		string message = "You don't have enough mushrooms to make ";
		if (numItems == 0) 
		{
			message += "any potions.";
			WI.DoMessage(title, message);
		}
		else 
		{
			string[] titles = new string[numItems];
			Texture[] textures = new Texture[numItems];
			ItemType[] types = new ItemType[numItems];
			for (int i=0; i<numItems; i++) 
			{
				recipe = possible[i];
				var item = Dungeon.ItemTypeNamed(recipe.item, ItemCategory.Potion);
				types[i] = item;
				// The ingredient line leaves out a colour whose count is zero, and adds " and "
				// only when both colours are needed.
				titles[i] = item.Label() + "\n" + (recipe.red == 0 ? string.Empty : Util.PluralNumber(recipe.red, "red mushroom")) + (recipe.blue == 0 ? string.Empty : (recipe.red == 0 ? string.Empty : " and ") + Util.PluralNumber(recipe.blue, "blue mushroom"));
				textures[i] = item.Icon();
			}
			if (impossibles.Length > 0) 
			{
				// Names are joined with commas, and "or " goes before the last; for ["a", "b",
				// "c"] the text reads "a, b, or c".
				for (int k=0; k<impossibles.Length; k++) 
				{
					if (k > 0) message += ", ";
					if (k > 0 && k == impossibles.Length - 1) message += "or ";
					message += impossibles[k];
				}
				message += " potions.";
			}
			else message = (numItems == 1 ? string.Empty : "You can make all of your mushroom recipes.");
			yield return WI.DoList(titles, textures, title, message, new string[] {"Cancel"});
			if (WI.messageAnswer >= 0) 
			{
				// The answer indexes both types and possible, which were filled in the same order.
				var mix = types[WI.messageAnswer];
				recipe = possible[WI.messageAnswer];
				// The required mushrooms are taken out and used up before the potion is added, and
				// brewing costs one time unit.
				var doneItems = Player.creature.inventory.Remove(redMushroom, recipe.red).Concat(Player.creature.inventory.Remove(blueMushroom, recipe.blue)).ToArray();
				foreach (var i in doneItems) i.UseUp();
				Player.creature.AddToInventory(mix.GenerateInactive(Player.creature.CurrentRoom()));
				WI.DoQuickMessage("You make " + mix.LabelA());
				Player.creature.UseTime(1);
			}
		}
	}
	public static IEnumerator Spawnable (SpawningWall sw) 
	{
		// A wall with no question acts at once; with a question, only the second button (answer 1)
		// triggers it.
		if (!string.IsNullOrEmpty(sw.interactQuestion)) 
		{
			yield return WI.DoModalDialog(sw.label, sw.interactQuestion, new string[] {"No", sw.interactAnswer});
			if (WI.messageAnswer == 1) 
			{
				// The static didInteract flag is set before the wall's result runs.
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
	public static IEnumerator NonSpawnable (InteractiveSpecialWalls sw) 
	{
		// Unlike Spawnable, the question and label come from method calls rather than fields.
		string message = sw.InteractQuestion();
		if (!string.IsNullOrEmpty(message)) 
		{
			yield return WI.DoModalDialog(sw.InteractLabel(), message, new string[] {"No", sw.interactAnswer});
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
}
