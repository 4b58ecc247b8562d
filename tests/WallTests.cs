/*
 * These tests find each kind of special wall across the dungeon and teleport a knight in front of
 * it. They then drive its dialog with scripted input and check the state the dialog changes: shop
 * ownership and credit, coins, fountain charges, creature counts, stat exercise and lift position.
 * Walls gathers the candidates, and At starts the game and places the player there, so At must run
 * before any other game call in a test. InCage does the same job for the Mines lift, at either of
 * its two stops.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The room features: shops, fountains, kennels, idols, the Mines lift, traps.</summary>
public class WallTests
{
	/// <summary>
	/// Every map layer from 0 to mapHeight is scanned, and missing layers and destroyed rooms are
	/// skipped. Wall slots 0 to 2 of each room are read, and only those of type T are kept.
	/// </summary>
	static T[] Walls<T>() where T : SpecialWalls
	{
		var d = Dungeon.instance;
		return Enumerable.Range(0, d.mapHeight).Select(Dungeon.GetMapLayer).Where(ml => ml != null).SelectMany(ml => ml.rooms).Where(r => r)
			.SelectMany(r => Enumerable.Range(0, 3).Select(r.SpecialWallsAtIndex)).OfType<T>().ToArray();
	}

	/// <summary>A new knight game with the player standing at the first wall of type T on layer 1 (its room entered).</summary>
	static T At<T>() where T : SpecialWalls
	{
		Play.NewGame("knight");
		// The shallowest matching wall is chosen, so each test uses the same fixture for a given
		// dungeon.
		var w = Walls<T>().OrderBy(s => s.room.depth).First();
		// The player stands half a unit right of the wall front and slightly above it, so the wall
		// is in reach.
		Assert.True(Player.creature.TeleportTo(w.FrontPosition() + new Vector3(0.5f, 0.1f, 0)));
		Play.Settle(20);
		return w;
	}

	[Fact]
	public void ShopBuysForStoreCreditAndSellsItsStockForCreditAndGold()
	{
		var shop = At<Shop>();
		// The cheapest stock item is picked, and a copy of its type is made for the player to
		// sell.
		var cheap = shop.GetInventory().items.OrderBy(shop.Price).First();
		var mine = cheap.type.GenerateInactive(shop.room);
		Player.creature.AddToInventory(mine);
		// The player gets exactly that item's price in coins, so buying it back is always
		// affordable, even before the sale credit.
		Player.creature.inventory.AddCoins(shop.Price(cheap));
		int gold = Player.creature.inventory.TotalCoins();
		Play.Do("key Return", "frames 3");
		Assert.Contains("for services, to sell, or to buy?", Play.Screen());
		Play.Do("click Sell", "frames 3", "click " + mine.LabelA(), "click Sell", "frames 3");
		Assert.Same(shop, mine.shopOwner);
		Assert.Null(mine.owner);
		int credit = shop.storeCredit;
		Assert.True(credit > 0);
		Player.DoCommand("use");
		Play.Do("frames 3");
		Assert.Contains("You have " + credit + " coins of store credit.", Play.Screen());
		Play.Do("click Buy", "frames 3", "click " + cheap.LabelA(), "click Buy", "frames 3");
		// The stock item and the sold copy share a type and therefore a label, so the click may
		// buy either one. Whichever now has an owner is the one bought.
		var bought = cheap.owner ? cheap : mine;
		Assert.Same(Player.creature, bought.owner);
		Assert.Null(bought.shopOwner);
		Assert.Equal(0, shop.storeCredit);
		// Store credit is spent first, and only the rest comes out of the coins. For example, with
		// a price of 20 and 12 credit, the player pays 8.
		Assert.Equal(gold - (shop.Price(bought) - credit), Player.creature.inventory.TotalCoins());
		Play.NoErrors();
	}

	[Fact]
	public void ShopIdentifiesForAFee()
	{
		var shop = At<Shop>();
		var c = Player.creature;
		var potion = Play.Give("speed");
		int gold = c.inventory.TotalCoins();
		Player.DoCommand("use");
		Play.Do("frames 3", "click Services", "frames 3", "click identify (15 gold)", "frames 3");
		Assert.Contains("Identify an item...", Play.Screen());
		Play.Do("click " + potion.LabelA(), "frames 3");
		Assert.True(potion.IsFullyIdentified());
		Assert.Equal(gold - 15, c.inventory.TotalCoins());
		Play.NoErrors();
	}

	[Fact]
	public void ShopRefusesWhatYouCannotAffordAndAnAngryKeeperDemandsPay()
	{
		var shop = At<Shop>();
		// The dearest stock item is picked, and the next line confirms it costs more than the
		// player holds.
		var item = shop.GetInventory().items.OrderBy(shop.Price).Last();
		Assert.True(shop.Price(item) > Player.creature.inventory.TotalCoins());
		Player.DoCommand("use");
		Play.Do("frames 3", "click Buy", "frames 3", "click " + item.LabelA(), "click Buy", "frames 3");
		Assert.Contains("You cannot afford", Play.Screen());
		Assert.Same(shop, item.shopOwner);
		shop.shopKeeper.GetAngry();
		// The talk with the angry keeper is started directly, without walking up to him.
		Player.instance.StartCoroutine(Player.instance.InteractCreature(true, shop.shopKeeper));
		Play.Do("frames 3");
		Assert.Contains("Pay me 100 gold, or die!", Play.Screen());
		Play.Do("click \"I don't have it!\"", "frames 3");
		Assert.Contains("Too bad! Die, pauper!", Play.Screen());
		Assert.True(shop.shopKeeper.peace.Off());
		Assert.Equal(CustomerStatus.Bad, shop.customerStatus);
		// After 200 more coins, the keeper's demand must rise to 200, and paying it must restore
		// his peace.
		Player.creature.inventory.AddCoins(200);
		Player.instance.StartCoroutine(Player.instance.InteractCreature(true, shop.shopKeeper));
		Play.Do("frames 3");
		Assert.Contains("Pay me 200 gold", Play.Screen());
		Play.Do("click Pay", "frames 3");
		Assert.True(shop.shopKeeper.peace.On());
		Play.NoErrors();
	}

	[Fact]
	public void LooseItemsStayOnTheFloorOfRunningAndSuspendedRooms()
	{
		var shop = At<Shop>();
		// The first suspended room among indices 0 to 49 is used, so the floor check also covers
		// rooms that are not running.
		var far = Enumerable.Range(0, 50).Select(Dungeon.instance.RoomAtIndex).First(r => r.suspended);
		// The ruby is dropped one unit inside the room and 0.3 above its floor.
		var ruby = Dungeon.ItemTypeOnlyNamed("ruby").Generate(new Vector3(far.x + 1, far.FloorY() + 0.3f, 0), Quaternion.identity, far);
		Play.Settle(150);
		Assert.NotEmpty(shop.GetInventory().items);
		// After 150 settle steps, each item must still lie within one unit above its room's floor,
		// so nothing has fallen through.
		foreach (var it in shop.GetInventory().items) Assert.InRange(it.transform.position.y, shop.room.FloorY(), shop.room.FloorY() + 1);
		Assert.InRange(ruby.transform.position.y, far.FloorY(), far.FloorY() + 1);
		Play.NoErrors();
	}

	[Fact]
	public void TheShopLampDimsWhenItsRoomGoesDark()
	{
		var shop = At<Shop>();
		var lamp = shop.GetComponentInChildren<Light>();
		// The shop lamp must start lit, with intensity above 0.5.
		Assert.True(lamp.enabled && lamp.intensity > 0.5f, "lamp " + lamp.intensity);
		shop.room.FadeInDark();
		Play.Do("frames 20");
		// Twenty frames after the room fades dark, the lamp must dim into the range 0.05 to 0.5
		// without going fully off.
		Assert.InRange(lamp.intensity, 0.05f, 0.5f);
		Play.NoErrors();
	}

	[Fact]
	public void FountainIsDrunkUntilDryAndDipsAnItem()
	{
		var f = At<FountainWall>();
		int charges = f.charges;
		Player.DoCommand("use");
		Play.Do("frames 3");
		Assert.Contains("Drink from the fountain, or dip something into it?", Play.Screen());
		var c = Player.creature;
		var newt = Dungeon.MonsterTypeNamedApprox("newt");
		var n = newt.countGenerated;
		Play.Do("click Drink", "frames 3");
		Assert.Contains("You drink from the fountain.", Play.Screen());
		// Each drink uses one charge.
		Assert.Equal(charges - 1, f.charges);
		// The water gives sight of the unseen or telepathy, or asks what monster comes.
		if (Play.Screen().Contains("What creature do you wish to create?")) Play.Do("type newt", "click Create!", "frames 5");
		// Any one of the three outcomes counts, and a creation request is answered with a newt so
		// that its count can be checked.
		Assert.True(c.seeInvisible.On() || c.telepathy.On() || newt.countGenerated == n + 1);
		n = newt.countGenerated;
		Player.DoCommand("use");
		// Dipping a potion uses a second charge.
		Play.Do("frames 3", "click Dip", "frames 3", "click " + c.inventory.FindFirst(ItemCategory.Potion).LabelA(), "frames 3");
		Assert.Contains("into the fountain", Play.output.ToString());
		Assert.Equal(charges - 2, f.charges);
		// In this run the dip always leads to the creation prompt, so a newt is typed without
		// checking for the prompt first.
		Play.Do("type newt", "click Create!", "frames 5");
		Assert.Equal(n + 1, newt.countGenerated);
		// Forcing the charges to zero must make the next use report the fountain dry.
		f.charges = 0;
		Player.DoCommand("use");
		Play.Do("frames 3");
		Assert.Contains("The fountain is dry.", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void AKennelLetsOutItsJackalsOnce()
	{
		At<SpawningWall>();
		var jackals = Creature.All(x => x.monsterType.name == "jackal").Length;
		Play.Do("key Return", "frames 3");
		Assert.Contains("Open the kennel?", Play.Screen());
		Play.Do("click Open", "frames 3");
		// Opening the kennel must add exactly two jackals, and a second opening does nothing.
		Assert.Equal(jackals + 2, Creature.All(x => x.monsterType.name == "jackal").Length);
		Assert.Contains("Jackals rush out of the kennel!", Play.output.ToString());
		Play.Do("key Return", "frames 3", "click Open", "frames 3");
		Assert.Contains("Nothing happens.", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void TheIdolTakesItsTollOnce()
	{
		At<InteractiveSpecialWalls>();
		var cha = Player.creature.CHA.exercise;
		Play.Do("key Return", "frames 3");
		Assert.Contains("Touch the idol?", Play.Screen());
		Play.Do("click Touch", "frames 3");
		// Touching the idol must cost one point of charisma exercise, and touching it a second
		// time must cost nothing more.
		Assert.Equal(cha - 1, Player.creature.CHA.exercise);
		Play.Do("key Return", "frames 3");
		Assert.Contains("Nothing happens.", Play.Screen());
		Assert.Equal(cha - 1, Player.creature.CHA.exercise);
		Play.NoErrors();
	}

	[Fact]
	public void ThreeSwordsMakeATrapThatTakesAPotion()
	{
		Play.NewGame("knight");
		var sword = Player.creature.inventory.FindFirst(ItemCategory.Weapon);
		// Make Trap is offered only once the Trapping talent is above zero.
		Assert.DoesNotContain("Make Trap", sword.GetValidInventoryActions(true));
		Player.talents[(int)Talent.Trapping].valueBase = 1;
		Assert.Contains("Make Trap", sword.GetValidInventoryActions(true));
		// With only two swords, the action must refuse and ask for three of the same kind.
		Play.Give("long sword");
		sword.DoAction("Make Trap");
		Play.Do("frames 3");
		Assert.Contains("You need 3 the same to make a trap.", Play.Screen());
		Play.Do("click OK", "frames 2");
		var known = Play.Give("long sword");
		// The third sword's enchantment is made known, so it gets its own label and can be clicked
		// apart from the others.
		known.enchantmentKnown = true;
		var potion = Player.creature.inventory.FindFirst(ItemCategory.Potion);
		sword.DoAction("Make Trap");
		Play.Do("frames 3", "click A long sword", "click " + known.LabelA(), "click Make Trap", "frames 3", "click " + potion.LabelA(), "frames 3");
		var trap = (TrapPlaced)Player.creature.inventory.items.Single(i => i is TrapPlaced);
		Assert.Equal(sword.type, trap.weaponType);
		// All three swords are used up, and the chosen potion becomes part of the trap.
		Assert.Equal(0, Player.creature.inventory.Count(sword.type));
		Assert.Same(potion, trap.compoundedItem);
		Assert.Contains("is set into your trap", Play.Screen());
		Play.NoErrors();
	}

	/// <summary>A new knight game with the player in the middle of the Mines lift cage, at its top or bottom stop.</summary>
	static Transform InCage(bool bottom)
	{
		Play.NewGame("knight");
		var cage = Dungeon.instance.gnomishMines.lift;
		// Each layer is 10 units tall, so the bottom stop lies 10 times (height minus 2) below the
		// top. For example, a height of 5 moves the cage down by 30.
		if (bottom) cage.position += new Vector3(0, -10 * (Dungeon.instance.gnomishMines.height - 2), 0);
		Assert.True(Player.creature.TeleportTo(cage.position + new Vector3(0, 0.1f, 0)));
		Play.Settle(20);
		return cage;
	}

	[Fact]
	public void TheDownButtonTakesTheCageAndThePlayerOneLayerDown()
	{
		var cage = InCage(false);
		// At the top stop the player is one layer below the top of the Mines.
		Assert.Equal(Dungeon.instance.gnomishMines.top + 1, Player.creature.CurrentRoom().depth);
		float y = cage.position.y;
		Play.Do("hold LeftArrow 30", "frames 150");
		// The cage must drop one layer of 10 units, compared to 2 decimal places, with the player
		// still inside.
		Assert.Equal(y - 10, cage.position.y, 2);
		Assert.Equal(Dungeon.instance.gnomishMines.top + 2, Player.creature.CurrentRoom().depth);
		Assert.True(LiftControl.InLift(Player.creature));
		Play.NoErrors();
	}

	[Fact]
	public void TheLiftRefusesAtTheBottomAndWhenACreatureBlocksTheCage()
	{
		var cage = InCage(true);
		float y = cage.position.y;
		// Standing one unit left of the cage's middle sends the request, which must be refused at
		// the bottom.
		Assert.True(Player.creature.TeleportTo(cage.position + new Vector3(-1, 0.1f, 0)));
		Play.Do("frames 5");
		Assert.Contains("You are already at the bottom.", Play.Screen());
		Assert.Equal(y, cage.position.y);
		cage = InCage(false);
		y = cage.position.y;
		// A newt spawned two units away must block the cage, and the refusal message names it.
		var newt = Play.Spawn("newt", 2);
		Assert.True(Player.creature.TeleportTo(cage.position + new Vector3(-1, 0.1f, 0)));
		Play.Do("frames 5");
		Assert.Contains(WI.Capitalize(newt.LabelThe()) + " is blocking the lift cage.", Play.Screen());
		Assert.Equal(y, cage.position.y);
		Play.NoErrors();
	}
}
