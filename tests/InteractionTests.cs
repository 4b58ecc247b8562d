/*
 * Starts a fresh game for each test with Play.NewGame, so no state carries from one test to the
 * next. It then drives the player's world-acting commands through Player.DoCommand or simulated
 * input and checks their effect on game state and on the text that Play.Screen or Play.output
 * returns. Play.Do steps the game a given number of frames after each command so a dialog is open
 * before it is read or clicked. Each test ends with Play.NoErrors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's commands that act on the world: doors, brewing, creating, polymorph, teleport, rest.</summary>
public class InteractionTests
{
	[Fact]
	public void DoorsOpenCloseAndAskBeforeForcingALock()
	{
		Play.NewGame("knight");
		var d = Dungeon.instance;
		// Scans every map layer by depth, skipping null layers and null rooms, for the first room
		// with a left door; First throws if there is none, which fails the test.
		var room = Enumerable.Range(0, d.mapHeight).Select(Dungeon.GetMapLayer).Where(ml => ml != null).SelectMany(ml => ml.rooms).First(r => r && r.DoorLeft());
		var door = room.DoorLeft();
		// The player is placed 1.2 units to the right of the door, near enough for the door
		// command to act on it; TeleportTo returning false fails the test at once.
		Assert.True(Player.creature.TeleportTo(door.transform.position + new Vector3(1.2f, 0.1f, 0)));
		Play.Settle(20);
		// Door state is set directly so the test starts closed and unlocked, whatever the
		// generator chose.
		door.SetOpen(false, Vector3.zero);
		door.SetLocked(false);
		Player.DoCommand("door");
		Play.Do("frames 5");
		Assert.True(door.isOpen);
		Player.DoCommand("door");
		Play.Do("frames 5");
		Assert.False(door.isOpen);
		// Once locked and with no lock pick carried, the command only asks; answering No must
		// leave the door locked and shut.
		door.SetLocked(true);
		Player.DoCommand("door");
		Play.Do("frames 3");
		Assert.Contains("The door is locked", Play.Screen());
		Play.Do("click No", "frames 3");
		Assert.True(door.locked && !door.isOpen);
		// With a lock pick carried, the dialog offers picking, and choosing it both unlocks and
		// opens the door.
		Play.Give("lock pick");
		Player.DoCommand("door");
		Play.Do("frames 3", "click Pick the lock", "frames 5");
		Assert.True(!door.locked && door.isOpen);
		Play.NoErrors();
	}

	[Fact]
	public void TheWineCellarDoorOpensOnlyWithTheGnomeKingsKey()
	{
		Play.NewGame("knight");
		// This door starts locked, as asserted below, and must open only to the key and never to a
		// lock pick.
		var door = Dungeon.instance.gnomishMines.wineCellar.DoorRight();
		Assert.True(Player.creature.TeleportTo(door.transform.position + new Vector3(1.2f, 0.1f, 0)));
		Play.Settle(20);
		Assert.True(door.locked);
		Play.Give("lock pick");
		Player.DoCommand("door");
		Play.Do("frames 3");
		// Even while the player holds a lock pick, the dialog must not offer to pick this lock.
		Assert.DoesNotContain("Pick the lock", Play.Screen());
		Play.Do("click No", "frames 3");
		Assert.True(door.locked && !door.isOpen);
		Play.Give("wine cellar key");
		Player.DoCommand("door");
		Play.Do("frames 3", "click Unlock", "frames 5");
		Assert.True(!door.locked && door.isOpen);
		Assert.Contains("You unlock the door with the wine cellar key", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void MycologyBrewsHealingFromTwoRedMushrooms()
	{
		Play.NewGame("knight");
		var m = Play.Give("red mushroom");
		Assert.DoesNotContain("Make...", m.GetValidInventoryActions(true));
		// Make... is offered only once mycology is above zero; a single mushroom then gets the
		// not-enough message.
		Player.mycology.valueBase = 1;
		Assert.Contains("Make...", m.GetValidInventoryActions(true));
		m.DoAction("Make...", true);
		Play.Do("frames 3");
		Assert.Contains("don't have enough mushrooms", Play.Screen());
		Play.Do("click OK", "frames 2");
		Play.Give("red mushroom");
		// Potions are counted before brewing, so the later check looks for an increase whatever
		// the starting kit holds.
		var potions = Player.creature.inventory.items.Count(i => i.type.category == ItemCategory.Potion);
		m.DoAction("Make...", true);
		// "murky" is the label of unidentified healing, as the label test shows; brewing it must
		// use up both red mushrooms.
		Play.Do("frames 3", "click murky", "frames 5");
		Assert.Equal(0, Player.creature.inventory.Count(Dungeon.ItemTypeNamed("red mushroom", ItemCategory.Food)));
		Assert.True(Player.creature.inventory.items.Count(i => i.type.category == ItemCategory.Potion) > potions);
		// At the top level every recipe is offered: three of each colour make ink.
		Player.mycology.valueBase = 3;
		m = Play.Give("red mushroom");
		m.count = 3;
		Play.Give("blue mushroom").count = 3;
		m.DoAction("Make...", true);
		Play.Do("frames 3", "click potion of ink", "frames 5");
		Assert.Equal(1, Player.creature.inventory.Count(Dungeon.ItemTypeOnlyNamed("ink")));
		Play.NoErrors();
	}

	[Fact]
	public void ZappingCreateMonsterMakesTheNamedCreatureBesideThePlayer()
	{
		Play.NewGame("knight");
		var wand = Play.Give("create monster");
		wand.enchantment = 1;
		var newt = Dungeon.MonsterTypeNamedApprox("newt");
		var n = newt.countGenerated;
		// The wand is zapped and its message confirmed, then the monster's name is typed into the
		// creation dialog; countGenerated rising by exactly one shows that a single newt was made.
		Play.Do("key Z", "click " + wand.LabelA(), "frames 3", "click Fire", "frames 5", "click OK", "frames 3", "type newt", "click Create!", "frames 5");
		Assert.Equal(n + 1, newt.countGenerated);
		// Within 5 units of the player counts as beside them.
		Assert.Contains(Creature.All(c => c.monsterType == newt), c => Player.creature.DistanceTo(c) < 5);
		Play.NoErrors();
	}

	[Fact]
	public void AnimalFormsTalentCastsAFormAndBack()
	{
		Play.NewGame();
		// The default class's creature is kept so the return can be checked against the very same
		// object.
		var wizard = Player.creature;
		Player.animalForms.valueBase = 1;
		Play.Do("key Q", "frames 3", "click take an animal form", "frames 5");
		// At level 1 of the talent the form list must not include the gnome.
		Assert.DoesNotContain("gnome", Play.Screen());
		Play.Do("click Level 1 jackal", "frames 10");
		Assert.Equal("jackal", Player.creature.monsterType.name);
		Play.Do("key Q", "frames 3", "click return to your form", "frames 10");
		// Assert.Same needs the original creature object, not a new creature of the same type.
		Assert.Same(wizard, Player.creature);
		Play.NoErrors();
	}

	[Fact]
	public void TeleportationWithControlMovesThePlayerToTheChosenPlaceAndIsRefusedInTheStartRoom()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		// AddCause(null) turns each intrinsic on without a source item. The time that passes lets
		// teleportitis try to fire while the player is still in the start room, and the game must
		// refuse it with a message.
		c.teleportControl.AddCause(null);
		c.teleportitis.AddCause(null);
		c.UseTime(1);
		c.UseTime(200);
		c.teleportitis.RemoveCause(null);
		Play.Do("frames 3");
		Assert.Contains("prevents you from teleporting", Play.Screen());
		Play.Do("click OK", "frames 2");
		// A room wider than 10 on map layer 3 leaves space for the controlled teleport to carry
		// the player to the right.
		var room = Dungeon.GetMapLayer(3).rooms.First(r => r && r.width > 10);
		Assert.True(c.TeleportTo(room));
		Play.Settle(10);
		var x = c.transform.position.x;
		var scroll = Play.Give("teleportation");
		// With teleport control, the cursor is held right for 60 frames before the teleport is
		// confirmed; the player must land more than one unit right of where they stood.
		Play.Do("key R", "frames 2", "click " + scroll.LabelA(), "frames 3", "hold RightArrow 60", "click Teleport", "frames 10");
		Assert.True(c.transform.position.x > x + 1);
		Play.NoErrors();
	}

	[Fact]
	public void RestButtonRestsUntilAKeyMoves()
	{
		Play.NewGame("knight");
		Play.Do("click Rest", "frames 3");
		// The Rest button sets both resting and controlRest, and three frames of a held arrow key
		// must end the rest.
		Assert.True(Player.IsResting());
		Assert.True(Player.creature.controlRest);
		Play.Do("hold LeftArrow 3", "frames 1");
		Assert.False(Player.IsResting());
		Play.NoErrors();
	}

	[Fact]
	public void MapKeyOpensTheInformationPanelAndDebugEntriesStayHidden()
	{
		Play.NewGame("knight");
		// Out of debug mode the pause menu offers Save & Quit but not Restart; closing it and
		// pressing M opens the information panel.
		Assert.False(Player.InDebugMode());
		Play.Do("key Escape", "frames 2");
		Assert.Contains("Save & Quit", Play.Screen());
		Assert.DoesNotContain("Restart", Play.Screen());
		Play.Do("key Escape", "frames 2", "key M", "frames 2");
		Assert.Equal(UIMode.InformationPanel, WI.mode);
		Assert.Contains("Map", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void LarcenyStealsFromASleepingCreature()
	{
		Play.NewGame("knight");
		// With larceny at 1 and a sleeping newt holding a ruby, interacting with the newt offers
		// the ruby, and taking it makes the player its owner.
		Player.larceny.valueBase = 1;
		var newt = Play.Spawn("newt", 1);
		var ruby = Dungeon.ItemTypeNamed("ruby", ItemCategory.Gem).Generate(newt.transform.position, Quaternion.identity, newt.CurrentRoom());
		newt.AddToInventory(ruby);
		newt.sleep.Set(true);
		// InteractCreature is a coroutine, so it runs on the player's MonoBehaviour, and the
		// frames that follow let its dialog open.
		Player.instance.StartCoroutine(Player.instance.InteractCreature(true, newt));
		Play.Do("frames 3", "click A ruby", "frames 5");
		Assert.Same(Player.creature, ruby.owner);
		Play.NoErrors();
	}

	[Fact]
	public void LongActionRunsUntilAKeyCancelsIt()
	{
		Play.NewGame("knight");
		int steps = 0;
		// The occupation counts each call of its step callback; a key press must then show the
		// occupation's message with a Cancel choice, and cancelling clears Player.occupation.
		Player.occupation = new Occupation("Digging", () => "You are digging.", c => { steps++; return true; });
		Play.Do("frames 5");
		Assert.True(steps > 0);
		Play.Do("key LeftArrow", "frames 2");
		Assert.Contains("You are digging.", Play.Screen());
		Play.Do("click Cancel", "frames 3");
		Assert.Null(Player.occupation);
		Play.NoErrors();
	}

	[Fact]
	public void CharacterSheetShowsTheClass()
	{
		Play.NewGame("knight");
		Play.Do("key C", "frames 2");
		// ToLower lets the class name match however it is capitalised on the sheet.
		Assert.Contains("knight", Play.Screen().ToLower());
		Play.NoErrors();
	}
}
