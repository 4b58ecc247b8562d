/*
 * Each test drives a fresh game through scripted key, click and frame steps, then checks item
 * fields, the inventory, the message log or the screen text. Items come from Play.Give and are
 * held as variables, so the checks can read them directly after the script runs. Every test ends
 * with Play.NoErrors as a last check on the run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tools applied to items, the lamp filled with oil, and the effects items send to creatures.</summary>
public class ToolTests
{
	[Fact]
	public void FillingALampWithOilAddsItAndUsesThePotion()
	{
		Play.NewGame();
		var lamp = Play.Give("lamp");
		var oil = Play.Give("oil");
		// A new lamp starts at 1500, and the fill below must raise it to 2300, so one potion of
		// oil adds 800 here.
		Assert.Equal(1500, lamp.enchantment);
		Play.Do("key I", "click A lamp", "click Fill", "frames 3", "click A potion of oil", "frames 3");
		Assert.Equal(2300, lamp.enchantment);
		// The used potion no longer exists, so the Unity object tests false.
		Assert.False(oil);
		Assert.Contains("Your lamp is full.", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void AFullLampSpillsTheOilAndFumbles()
	{
		Play.NewGame();
		var lamp = Play.Give("lamp");
		var oil = Play.Give("oil");
		// Set to 2000, the lamp counts as full, so the same fill script must leave 2000 unchanged
		// yet still use up the oil.
		lamp.enchantment = 2000;
		Play.Do("key I", "click A lamp", "click Fill", "frames 3", "click A potion of oil", "frames 3");
		Assert.Equal(2000, lamp.enchantment);
		Assert.False(oil);
		Assert.Contains("Oil pours everywhere. What a mess.", Play.output.ToString());
		Assert.True(Player.creature.fumbling.On());
		Play.NoErrors();
	}

	[Fact]
	public void ApplyingAToolToAWeaponUsesOneUse()
	{
		Play.NewGame();
		var c = Player.creature;
		var stone = Play.Give("whetstone");
		// A tool's remaining uses are kept in its enchantment field, and a new whetstone must have
		// at least one.
		var uses = stone.enchantment;
		Assert.True(uses > 0);
		var staff = c.inventory.FindFirst(ItemCategory.Weapon);
		var time = c.time;
		Play.Do("key I", "click A whetstone", "click Apply", "frames 3");
		Assert.Contains("Apply the whetstone to...", Play.Screen());
		// The target list must offer the weapon but not the ruby, so only suitable items are
		// listed.
		Assert.DoesNotContain("ruby", Play.Screen());
		Play.Do("click A quarterstaff", "click Apply", "frames 3");
		Assert.Equal(uses - 1, stone.enchantment);
		// Both the touched weapon and the player's clock must move forward, which shows the apply
		// really took a turn.
		Assert.True(staff.lastInteractTime >= 2);
		Assert.True(c.time > time);
		Play.NoErrors();
	}

	[Fact]
	public void AUsedUpToolAppliesToNothing()
	{
		Play.NewGame();
		var stone = Play.Give("whetstone");
		// With zero uses left, the apply must print the used-up message and leave the staff
		// untouched.
		stone.enchantment = 0;
		var staff = Player.creature.inventory.FindFirst(ItemCategory.Weapon);
		var before = staff.lastInteractTime;
		Play.Do("key I", "click A whetstone", "click Apply", "frames 3", "click A quarterstaff", "click Apply", "frames 3");
		Assert.Contains("The whetstone is used up.", Play.output.ToString());
		Assert.Equal(before, staff.lastInteractTime);
		Play.NoErrors();
	}

	[Fact]
	public void PlayingTheFluteAtAMonsterPutsItToSleep()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		var flute = Play.Give("magic flute");
		// The equip screen is walked from the starting weapon to the flute, so the flute is held
		// before any monster appears.
		Play.Do("key E", "click " + c.inventory.FindFirst(ItemCategory.Weapon).LabelA(), "click " + flute.LabelA(), "click OK", "click Got it", "frames 30");
		Assert.True(flute.equipped);
		Play.Spawn("newt", -1.5f);
		// The pet may kill the sleeping newt at once, so its messages tell.
		for (int i = 0; i < 10 && !Play.output.ToString().Contains("The newt falls asleep."); i++) Play.Do("hold LeftArrow 2", "frames 20");
		Assert.Contains("You play a tune for the newt.", Play.output.ToString());
		Assert.Contains("The newt falls asleep.", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void WritingOnABlankScrollWithInkCopiesAScroll()
	{
		Play.NewGame();
		var c = Player.creature;
		Play.Give("magic marker");
		var ink = Play.Give("ink");
		var blank = Play.Give("blank paper");
		var light = Play.Give("light");
		Play.Do("key I", "click " + blank.LabelA(), "click Write", "frames 3", "click " + light.LabelA(), "frames 3");
		Assert.False(ink);
		Assert.False(blank);
		// The blank paper becomes a second scroll of the chosen type, so two of that type are
		// counted.
		Assert.Equal(2, c.inventory.Count(light.type));
		Assert.Contains("You write a", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void ACharmScrollTamesTheMonsterBesideTheReader()
	{
		Play.NewGame();
		var newt = Play.Spawn("newt", 1);
		var scroll = Play.Give("taming");
		Play.Do("key R", "frames 2", "click " + scroll.LabelA(), "frames 10");
		Assert.True(newt.tame.On());
		// Reading the scroll must also identify its type for every later copy.
		Assert.True(Dungeon.ItemTypeOnlyNamed("taming").identified);
		Play.NoErrors();
	}

	[Fact]
	public void AScrollOfIdentifyListsTheUnidentifiedItemsAndIdentifiesTheOneChosen()
	{
		Play.NewGame("knight");
		var scroll = Play.Give("identify");
		var ring = Play.Give("protection");
		Play.Do("key R", "frames 2", "click " + scroll.LabelA(), "frames 3", "click OK", "frames 3");
		Assert.Contains("Identify an item...", Play.Screen());
		Play.Do("click " + ring.LabelA(), "frames 3");
		Assert.True(ring.IsFullyIdentified());
		Play.NoErrors();
	}

	[Fact]
	public void AScrollOfChargingChargesTheChosenWand()
	{
		Play.NewGame();
		var scroll = Play.Give("charging");
		// The scroll is pinned to uncursed, and the test expects exactly one added charge.
		scroll.buc = BUC.Uncursed;
		var wand = Player.creature.inventory.FindFirst(ItemCategory.Wand);
		var charges = wand.enchantment;
		Play.Do("key R", "frames 2", "click " + scroll.LabelA(), "frames 3", "click " + wand.LabelA(), "frames 3");
		Assert.Equal(charges + 1, wand.enchantment);
		Play.NoErrors();
	}

	[Fact]
	public void AScrollOfMagicMappingMapsTheRoomsOfTheSection()
	{
		Play.NewGame("knight");
		// Null or destroyed rooms are skipped, and the first room wider than 10 on layer 3 is
		// chosen.
		var room = Dungeon.GetMapLayer(3).rooms.First(r => r && r.width > 10);
		Assert.True(Player.creature.TeleportTo(room));
		Play.Settle(10);
		var scroll = Play.Give("magic mapping");
		Play.Do("key R", "frames 2", "click " + scroll.LabelA(), "frames 3");
		// Every room on layer 3 that shares the player's branch must end up mapped.
		Assert.All(Dungeon.GetMapLayer(3).rooms.Where(r => r && r.branch == room.branch), r => Assert.True(r.magicMapped));
		Play.NoErrors();
	}
}
