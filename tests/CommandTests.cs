/*
 * Drives each player command end to end in a fresh game. Play.Do runs key, hold, click and frames
 * steps in order, Play.MouseAt places or clicks the mouse at a world point, and Player.DoCommand
 * starts a command without its key. Checks read positions, owners, counts and tags from the game
 * objects, and text from Play.Screen and Play.output. Aimed sets up a still target to the right
 * for the aiming tests. Several tests reach the next room with the same hold sequence from the
 * start room.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's commands (jobs B-1..B-16), driven by keys, clicks and Player.DoCommand.</summary>
public class CommandTests
{
	[Fact]
	public void ArrowsJumpWalkAndFallIntoTheDungeon()
	{
		Play.NewGame();
		var c = Player.creature;
		var p0 = c.transform.position;
		// Tracks the highest y over 20 single frames, since a jump peaks and falls back within
		// them.
		float top = p0.y;
		Play.Do("key UpArrow");
		for (int i = 0; i < 20; i++) { Play.Do("frames 1"); top = Mathf.Max(top, c.transform.position.y); }
		Assert.True(top > p0.y + 0.3f, "jumped to " + top);
		Play.Do("frames 30");
		// Precision 1: the landing height must match the start to one decimal place.
		Assert.Equal(p0.y, c.transform.position.y, 1);
		Play.Do("hold RightArrow 10");
		Assert.True(c.transform.position.x > p0.x + 0.3f);
		Play.Do("frames 60");
		// Walking right leaves the start floor: after 60 frames the player is more than 3 below
		// the start and in another room.
		Assert.True(c.transform.position.y < p0.y - 3);
		Assert.NotEqual(Dungeon.instance.startRoom, c.CurrentRoom());
		Play.NoErrors();
	}

	[Fact]
	public void AFlyerRisingBesideTheLadderDriftsTowardsIt()
	{
		Play.NewGame();
		var c = Player.creature;
		Play.Do("hold LeftArrow 30", "hold RightArrow 40", "frames 30");
		// The room reached by that walk must hold exactly one ClimbZone, or Single throws; its
		// collider bounds give the ladder's extent.
		var ladder = c.CurrentRoom().GetComponentsInChildren<ClimbZone>(true).Single().GetComponent<Collider>().bounds;
		// A flying form, right of the ladder's middle, holds Up only.
		c.gravity = 0;
		// 0.4 right of the ladder's centre and 1 above its foot, at the player's own depth;
		// TeleportTo reports whether the move was made.
		Assert.True(c.TeleportTo(new Vector3(ladder.center.x + 0.4f, ladder.min.y + 1, c.transform.position.z)));
		Play.Do("frames 2");
		var x = c.transform.position.x;
		Play.Do("hold UpArrow 30");
		Assert.True(c.transform.position.x < x, c.transform.position.x + " from " + x);
		Play.NoErrors();
	}

	[Fact]
	public void InTheNextRoomClicksOnScreenWalkToTheFloorAndOpenThePetsMenu()
	{
		Play.NewGame();
		var c = Player.creature;
		Play.Do("hold LeftArrow 30", "hold RightArrow 40", "frames 30", "hold RightArrow 60", "frames 100");
		Assert.NotEqual(Dungeon.instance.startRoom, c.CurrentRoom());
		var target = c.transform.position + new Vector3(2, 0, 0);
		// The target is 2 units right on the same floor; precision 0 compares the end position
		// with it after both are rounded to whole numbers.
		Play.MouseAt("mouseclick", target);
		Play.Do("frames 60");
		Assert.Equal(target.x, c.transform.position.x, 0);
		Play.MouseAt("mouseclick", Creature.All(x => x.tame.On()).Single().HotSpot());
		Play.Do("frames 60");
		Assert.Contains("your pet", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void WalkingIntoAMonsterAttacksIt()
	{
		Play.NewGame();
		// Spawn's second argument is the offset along x, as Aimed's doc shows, so the newt stands
		// 1 to the left.
		var newt = Play.Spawn("newt", -1);
		Play.Do("hold LeftArrow 60", "frames 30");
		Assert.True(newt.IsDead());
		Assert.Contains("You kill the newt", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void SelectPicksUpTheItemOnTheFloor()
	{
		Play.NewGame();
		var c = Player.creature;
		// Generated at the player's feet, so Return picks it up without walking.
		var ruby = Dungeon.ItemTypeOnlyNamed("ruby").Generate(c.transform.position, Quaternion.identity, c.CurrentRoom());
		Play.Do("key Return", "frames 5");
		Assert.Equal(c, ruby.owner);
		Play.NoErrors();
	}

	[Fact]
	public void EquipWearsARingAndDropLeavesItOnTheFloor()
	{
		Play.NewGame();
		var ring = Player.creature.inventory.FindFirst(ItemCategory.Ring);
		// The starting ring is worn, so the first pass through the dialog takes it off and the
		// second puts it back on.
		Play.Do("key E", "click " + ring.LabelA(), "click OK", "frames 3");
		Assert.False(ring.equipped);
		Assert.DoesNotContain(ring, Player.creature.equipmentSlots);
		Play.Do("key E", "click " + ring.LabelA(), "click OK", "frames 3");
		Assert.True(ring.equipped);
		Play.Do("key I", "click " + ring.LabelA(), "click Drop", "frames 3");
		Assert.Null(ring.owner);
		Assert.DoesNotContain(ring, Player.creature.inventory.items);
		Play.NoErrors();
	}

	[Fact]
	public void EquipmentSetsStoredInTheDialogAreWornByTheirKeys()
	{
		Play.NewGame();
		var ring = Player.creature.inventory.FindFirst(ItemCategory.Ring);
		// Set 1 is stored with the ring still worn, then set 2 with it toggled off; H then wears
		// set 1 and J wears set 2.
		Play.Do("key E", "click Set 1", "click OK", "frames 3", "key E", "click Set 2", "click " + ring.LabelA(), "click OK", "frames 3");
		Assert.False(ring.equipped);
		Play.Do("key H", "frames 3");
		Assert.True(ring.equipped);
		Play.Do("key J", "frames 3");
		Assert.False(ring.equipped);
		Play.Do("key E", "click Set 1", "frames 2");
		// The stored set shows the ring's toggle marked x; case is ignored in the match.
		Assert.Contains("[Toggle x] " + ring.LabelA(), Play.Screen(), System.StringComparison.OrdinalIgnoreCase);
		Play.NoErrors();
	}

	[Fact]
	public void EatingApplesOneByOneRaisesNutritionEachTimeAndUsesThemUp()
	{
		Play.NewGame();
		var c = Player.creature;
		var apples = Play.Give("apple");
		// Two apples in one stack: eating takes one, and 45 to 51 nutrition is accepted for it.
		apples.count = 2;
		float n = c.nutrition;
		Play.Do("key I", "click 2 apples", "click Eat", "frames 60");
		Assert.Equal(1, apples.count);
		Assert.InRange(c.nutrition - n, 45, 51);
		Assert.Contains("Not very meaty...", Play.output.ToString());
		Assert.DoesNotContain("A bit meaty...", Play.output.ToString());
		// The apple left was not eaten with the first: it feeds as much again.
		n = c.nutrition;
		Play.Do("key I", "click An apple", "click Eat", "frames 60");
		// The item converts to false once the last apple is used up.
		Assert.False(apples);
		Assert.InRange(c.nutrition - n, 45, 51);
		Play.NoErrors();
	}

	[Fact]
	public void QuaffingAPotionUsesItUp()
	{
		Play.NewGame();
		var potion = Play.Give("healing");
		Play.Do("key I", "click A murky potion", "click Quaff", "frames 30");
		Assert.False(potion);
		Assert.Null(Player.creature.inventory.FindFirst(ItemCategory.Potion));
		Play.NoErrors();
	}

	[Fact]
	public void ReadingAScrollUsesItUp()
	{
		Play.NewGame();
		var scroll = Play.Give("light");
		Play.Do("key R", "frames 2", "click " + scroll.LabelA(), "frames 10");
		Assert.False(scroll);
		Play.NoErrors();
	}

	[Fact]
	public void ZappingAWandAimsItUsesAChargeAndHitsAMonster()
	{
		Play.NewGame();
		var wand = Player.creature.inventory.FindFirst(ItemCategory.Wand);
		// Three charges, so the shot must leave 2.
		wand.enchantment = 3;
		Play.Do("key Z", "click " + wand.LabelA(), "frames 2");
		Assert.Contains("Choose a direction.", Play.Screen());
		var newt = Aimed("newt");
		float hp = newt.hp;
		Play.Do("click Fire", "frames 5");
		Assert.Equal(2, wand.enchantment);
		Assert.True(newt.hp < hp, "newt hp " + newt.hp);
		Assert.True(wand.equipped);
		Assert.Equal(UIMode.None, WI.mode);
		Play.NoErrors();
	}

	[Fact]
	public void ASpellLearnedFromTheBookSpendsManaAndHitsAMonsterUntilTheBookIsWorn()
	{
		Play.NewGame();
		var c = Player.creature;
		var book = c.inventory.FindFirst(ItemCategory.Spellbook);
		Play.Do("key R", "frames 2", "click " + book.LabelA(), "frames 30", "click OK", "frames 2");
		Assert.True(c.SpellKnowledge(book.type) > 0);
		c.mana = 50;
		Play.Do("key Q", "frames 2", "click force bolt", "frames 2");
		// Casting can fail and offer Try Again; it is retried up to 9 times, with 2 frames each.
		for (int i = 0; i < 9 && Play.Screen().Contains("Try Again"); i++) Play.Do("click Try Again", "frames 2");
		var newt = Aimed("newt");
		float hp = newt.hp;
		Play.Do("click Fire", "frames 5");
		Assert.True(c.mana <= 45);
		Assert.True(newt.hp < hp, "newt hp " + newt.hp);
		// At enchantment 0 the book is too worn, and reading it is refused.
		book.enchantment = 0;
		Play.Do("key R", "frames 2", "click " + book.LabelA(), "frames 3");
		Assert.Contains("is too worn for you to read.", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void AnArrowFiredFromTheBowHitsAMonster()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		var sword = c.inventory.FindFirst(ItemCategory.Weapon);
		var bow = Play.Give("bow");
		var arrows = Play.Give("arrow");
		arrows.count = 3;
		// One dialog swaps the sword for the bow and the arrows; the two Got it clicks, 30 frames
		// apart, dismiss what is shown after it.
		Play.Do("key E", "click " + sword.LabelA(), "click " + bow.LabelA(), "click " + arrows.LabelA(), "click OK", "click Got it", "frames 30", "click Got it");
		Assert.True(bow.equipped && arrows.equipped);
		var newt = Aimed("newt");
		// Clicks the newt's body above its middle, then Fire looses one of the 3 arrows.
		Play.MouseAt("mouseclick", newt.HotSpot() + new Vector3(0, 0.3f, 0));
		Play.Do("frames 3", "click Fire", "frames 5");
		Assert.Contains("You shoot the newt", Play.output.ToString());
		Assert.Equal(2, arrows.count);
		Play.NoErrors();
	}

	/// <summary>A sleeping (easily hit) monster of the named type 7 to the right, the mouse on its body above the middle, the pet moved out of the way.</summary>
	static Creature Aimed(string name)
	{
		// Pets go 3 left of the player, out of the line of fire to the right.
		var p = Player.creature.transform.position;
		foreach (var pet in Creature.All(x => x.tame.On())) pet.transform.position = p + new Vector3(-3, 0, 0);
		var c = Play.Spawn(name, 7);
		c.sleep.Set(true);
		// The mouse step only places the pointer; the caller clicks Fire itself.
		Play.MouseAt("mouse", c.HotSpot() + new Vector3(0, 0.3f, 0));
		return c;
	}

	[Fact]
	public void ThrowingARubyLandsItOnTheFloor()
	{
		Play.NewGame();
		var ruby = Player.creature.inventory.FindFirst(ItemCategory.Gem);
		// Started by name rather than by a key, then the item and Throw are clicked.
		Player.DoCommand("throw");
		Play.Do("frames 2", "click A ruby", "frames 2", "click Throw", "frames 60");
		Assert.Null(ruby.owner);
		Assert.True(ruby.gameObject.activeInHierarchy);
		Play.NoErrors();
	}

	[Fact]
	public void TalkingToAPeacefulStrangerIsIgnored()
	{
		Play.NewGame();
		var gnome = Play.Spawn("gnome", -1);
		gnome.peace.Set(true);
		Player.DoCommand("talk");
		Play.Do("frames 2", "click the gnome", "frames 5");
		Assert.Contains("The gnome ignores you.", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void FeedingThePetGivesItTheFood()
	{
		Play.NewGame();
		var meat = Play.Give("meat");
		meat.count = 2;
		var pet = Creature.All(x => x.tame.On()).Single();
		pet.transform.position = Player.creature.transform.position + new Vector3(0.5f, 0, 0);
		Player.DoCommand("talk");
		Play.Do("frames 2");
		// While the start room's other candidates are still walking away, they are listed too.
		if (Play.Screen().Contains("Interact with what?")) Play.Do("click your pet", "frames 2");
		// Feeding from the stack of 2 gives one piece, leaving 1.
		Play.Do("click Feed", "frames 2", "click 2 meats", "frames 30");
		Assert.Equal(1, meat.count);
		Play.NoErrors();
	}

	[Fact]
	public void ThePetIsRiddenAndDismounted()
	{
		Play.NewGame();
		var pet = Creature.All(x => x.tame.On()).Single();
		Play.MouseAt("mouseclick", pet.transform.position);
		Play.Do("frames 20", "click Ride", "frames 3");
		Assert.Same(pet, Player.creature.mount);
		var x = pet.transform.position.x;
		Play.Do("hold LeftArrow 20", "frames 2");
		Assert.True(pet.transform.position.x < x - 0.3f);
		Play.MouseAt("mouseclick", pet.transform.position);
		Play.Do("frames 3", "click Dismount", "frames 3");
		Assert.Null(Player.creature.mount);
		Assert.Null(pet.rider);
		Play.NoErrors();
	}

	[Fact]
	public void TheGnomeKingInHisThroneRoomGivesAFriendTheWineCellarKey()
	{
		Play.NewGame();
		// Single throws unless exactly one room across all map layers is named ThroneRoom.
		var throne = Enumerable.Range(0, Dungeon.instance.mapHeight).Select(Dungeon.GetMapLayer).Where(ml => ml != null).SelectMany(ml => ml.rooms).Single(r => r && r.name == "ThroneRoom");
		Assert.True(Player.creature.TeleportTo(throne));
		Play.Settle(10);
		var king = Creature.All(c => c.monsterType.name == "gnome king").Single();
		Assert.Same(throne, king.CurrentRoom());
		// 3 right of the king and 0.1 up, then 30 frames so the player settles before clicking
		// him.
		Assert.True(Player.creature.TeleportTo(king.transform.position + new Vector3(3, 0.1f, 0)));
		Play.Settle(30);
		Play.MouseAt("mouseclick", king.transform.position);
		Play.Do("frames 60", "click Yes", "frames 2");
		var key = Player.creature.inventory.FindFirst(Dungeon.ItemTypeOnlyNamed("wine cellar key"));
		Assert.True(key);
		// Accepting sets the king's quest tag to y and hands the mines to the player.
		Assert.Equal("y", king.Tag("quest"));
		Assert.True(Dungeon.instance.gnomishMines.ruledByPlayer);
		Play.NoErrors();
	}

	[Fact]
	public void AGeneratedLeprechaunIsPeacefulAndImprovesTheBootsOfOneWhoSparedThree()
	{
		Play.NewGame();
		var boots = Play.Give("high boots");
		// A beaten hostile one asks to be spared, and the mercy counts.
		Player.creature.SetTag("mercy-Leprechaun", "2");
		// 1.5 to the right, hostile and fleeing, as a beaten one would be.
		var beaten = Play.Spawn("leprechaun", 1.5f);
		beaten.peace.Set(false);
		beaten.flee.Set(true);
		Play.Do("click Talk", "frames 2");
		if (Play.Screen().Contains("Interact with what?")) Play.Do("click " + beaten.LabelThe(), "frames 2");
		Play.Do("click Have Mercy", "frames 3");
		Assert.Equal(3, Player.creature.TagInt("mercy-Leprechaun", 0));
		// Generated by the dungeon with only leprechauns allowed; with a mercy count of 3 it comes
		// out peaceful.
		var lep = Dungeon.instance.GenerateCreature(Player.creature.CurrentRoom(), false, m => m.name == "leprechaun");
		Assert.True(lep.peace.On());
		lep.transform.position = Player.creature.transform.position + new Vector3(-2.5f, 0, 0);
		Play.MouseAt("mouseclick", lep.transform.position);
		Play.Do("frames 40", "click Improve", "frames 2", "click A high boots", "frames 2");
		Assert.Equal(3, boots.enchantment);
		// The leprechaun is gone once it has improved the boots.
		Assert.False(lep);
		Play.NoErrors();
	}
}
