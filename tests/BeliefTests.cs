/*
 * Runs belief scenarios end to end in a fresh game from Play.NewGame. The player either reads a
 * holy book through the R key and clicks, or has Player.creature.belief set directly. Prayers go
 * through the Q menu or straight through Belief.DoPrayer, and Play.Do runs its steps in the order
 * given, with frames steps between inputs. State such as thankedCalories tags, alignment and INT
 * is set by hand just before the step that reads it. Checks read Play.Screen for what is shown and
 * Play.output for messages.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Beliefs: converting through a holy book, and what the gods do for their believers.</summary>
public class BeliefTests
{
	/// <summary>
	/// Single throws unless exactly one item type is a belief book whose weaponAttack.name matches,
	/// so the argument must match that name exactly; the book is generated inactive in the player's
	/// room and moved into the pack.
	/// </summary>
	static Item HolyBook(string belief = "Foodism")
	{
		var book = Dungeon.instance.itemTypes.Single(t => t.identifiedName == "belief" && t.weaponAttack.name == belief).GenerateInactive(Player.creature.CurrentRoom());
		Player.creature.AddToInventory(book);
		// A fixed enchantment, so reading does not hang on the value the generator picked;
		// CommandTests shows a spellbook at 0 is too worn to read.
		book.enchantment = 3;
		return book;
	}

	[Fact]
	public void ReadingAHolyBookConvertsTheBeliever()
	{
		Play.NewGame();
		var book = HolyBook();
		Play.Do("key R", "frames 2", "click A " + book.Label(1, false, false), "frames 3");
		Assert.Contains("This book promotes a belief in the Big Guy.", Play.Screen());
		Play.Do("click Believe!", "frames 3");
		Assert.Same(Belief.foodGod, Player.creature.belief);
		Assert.Contains("You now believe in the Big Guy", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void IgnoringTheBookOrReadingItAgainChangesNothing()
	{
		Play.NewGame();
		var book = HolyBook();
		var label = "click A " + book.Label(1, false, false);
		Play.Do("key R", "frames 2", label, "frames 3", "click Ignore", "frames 3");
		Assert.Null(Player.creature.belief);
		// Set directly so the second read meets a believer; the dialog then offers OK but no
		// Believe! button.
		Player.creature.belief = Belief.foodGod;
		Play.Do("key R", "frames 2", label, "frames 3");
		Assert.Contains("This is already your belief.", Play.Screen());
		Assert.DoesNotContain("Believe!", Play.Screen());
		Play.Do("click OK", "frames 3");
		Assert.Same(Belief.foodGod, Player.creature.belief);
		Play.NoErrors();
	}

	[Fact]
	public void TheBigGuyCountsThanksAndAnswersAPrayerByUncursing()
	{
		Play.NewGame();
		var c = Player.creature;
		c.belief = Belief.foodGod;
		Play.Give("apple");
		Play.Do("key I", "click An apple", "click Eat", "frames 200");
		// Once 200 frames let the meal end, one apple has earned 50 or 51 thankedCalories.
		Assert.InRange(c.TagInt("thankedCalories", 0), 50, 51);
		// A large stock of thanks makes the prayer pay out; the answer spends it all, back to 0,
		// as the asserts below check.
		c.SetTagInt("thankedCalories", 100000);
		var ring = c.inventory.FindFirst(ItemCategory.Ring);
		ring.buc = BUC.Cursed;
		Play.Do("key Q", "frames 2", "click Pray to the Big Guy...", "frames 2", "click Pray", "frames 3");
		Assert.Equal(BUC.Uncursed, ring.buc);
		Assert.Equal(0, c.TagInt("thankedCalories", 0));
		Assert.Contains("the Big Guy bestows blessings upon you", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void TheNorseBookConvertsAndItsGodsAnswerPrayers()
	{
		Play.NewGame();
		var c = Player.creature;
		var book = HolyBook("Norse Gods");
		Play.Do("key R", "frames 2", "click A " + book.Label(1, false, false), "frames 3", "click Believe!", "frames 3");
		Assert.IsType<NorseGods>(c.belief);
		Play.Do("key Q", "frames 2", "click Pray to the Norse gods...", "frames 2", "click Pray to Thor", "frames 3");
		Assert.Contains("zaps you", Play.Screen());
		// Pleased, Odin teaches a lawful believer a spell and Loki gives a chaotic one a trap with a potion.
		Dungeon.instance.debugBeliefsForceGood = true;
		c.alignment = Alignment.LawfulGood;
		// Called straight, without the Q menu, each prayer picks its god by the same label the
		// menu shows.
		c.belief.DoPrayer(c, "Pray to Odin");
		c.alignment = Alignment.ChaoticGood;
		c.belief.DoPrayer(c, "Pray to Loki");
		// Tyr sends Fenrir bound by Gleipnir, Sif sends bread.
		c.belief.DoPrayer(c, "Pray to Tyr");
		c.belief.DoPrayer(c, "Pray to Sif");
		Assert.Single(c.spells);
		Assert.Contains(Item.All(i => i is TrapPlaced), t => t.compoundedItem is Potion);
		Assert.True(Creature.AllWithTag("Fenrir")[0].inventory.FindFirst(Dungeon.ItemTypeOnlyNamed("Gleipnir")).equipped);
		Assert.True(c.inventory.FindFirst(Dungeon.ItemTypeOnlyNamed("loaf of bread")));
		// Their messages, queued behind Thor's, show one after another.
		Play.Settle(2);
		Assert.Contains("Odin grants you the ability to cast the " + c.spells[0].type.identifiedName + " spell!", Play.output.ToString());
		Assert.Contains("Loki creates a trap.", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void TheBookOfAtheismConvertsAndTheAtheistThinksAwayIntelligenceForMana()
	{
		Play.NewGame();
		var c = Player.creature;
		var book = HolyBook("Atheism");
		Play.Do("key R", "frames 2", "click A " + book.Label(1, false, false), "frames 3");
		Assert.Contains("This book promotes the idea of not believing in any gods.", Play.Screen());
		Play.Do("click Disbelieve!", "frames 3");
		Assert.Same(Belief.noGods, c.belief);
		c.alignment = Alignment.Neutral;
		// Best and base both set to 14; thinking about mana fills mana to manaMax and leaves INT
		// at 12.
		c.INT.valueBest = c.INT.valueBase = 14;
		c.mana = 0;
		Play.Do("key Q", "frames 2", "click Consider your options...", "frames 2", "click Think about mana conjury", "frames 3");
		Assert.Equal(c.manaMax, c.mana);
		Assert.Equal(12, c.INT.Value());
		// With base INT 9 the atheist is offered no options at all.
		c.INT.valueBase = 9;
		Assert.Empty(Belief.noGods.Prayers(c));
		Play.NoErrors();
	}

	[Fact]
	public void TheBigGuyCuresEveryAilmentAtOnceAndGivesTheSwordInASanctuary()
	{
		Play.NewGame();
		var c = Player.creature;
		c.belief = Belief.foodGod;
		// Full HP, so the only ailments under test are confusion and sickness, each given 100 of
		// time.
		c.hp = c.hpMax;
		c.confusion.AddTime(100);
		c.sickness.AddTime(100);
		c.SetTagInt("thankedCalories", 100000);
		var pray = new[] { "key Q", "frames 2", "click Pray to the Big Guy...", "frames 2", "click Pray", "frames 3" };
		Play.Do(pray);
		Assert.False(c.confusion.On());
		Assert.False(c.sickness.On());
		// In a shop called Sanctuary the gift is the sword, made anew as none exists yet.
		var shop = Enumerable.Range(0, Dungeon.instance.mapHeight).Select(Dungeon.GetMapLayer).Where(ml => ml != null).SelectMany(ml => ml.rooms).Where(r => r)
			.SelectMany(r => Enumerable.Range(0, 3).Select(r.SpecialWallsAtIndex)).OfType<Shop>().OrderBy(s => s.room.depth).First();
		Assert.True(c.TeleportTo(shop.FrontPosition() + new Vector3(0.5f, 0.1f, 0)));
		Play.Settle(20);
		// Renamed after arrival; the thanks are restocked because the first prayer spent them.
		shop.description = "Sanctuary";
		c.SetTagInt("thankedCalories", 100000);
		Play.Do(pray);
		Assert.True(c.inventory.FindFirst(Dungeon.ItemTypeOnlyNamed("Excalibur")).equipped);
		Assert.Contains("the Big Guy gives you a gift!", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void TheDarknessTakesNoTributeThatIsGoneWhenThePrayerIsChosen()
	{
		Play.NewGame();
		var c = Player.creature;
		c.belief = Belief.darkGod;
		Play.Do("key Q", "frames 2", "click " + c.belief.PrayVerb(c), "frames 2");
		Assert.Contains("Take this loyal", Play.Screen());
		// The pet dies while the list is shown.
		for (Creature t; (t = Belief.darkGod.FindTribute(c)) != null; ) t.LoseHP(t.hp, "old age");
		Play.Do("click \"Take this loyal", "frames 3");
		Assert.DoesNotContain("Take this", Play.Screen());
		Assert.DoesNotContain("The Darkness takes", Play.output.ToString());
		Play.NoErrors();
	}
}
