/*
 * Checks item rules mostly straight on Item and Inventory objects, going through the UI only where
 * a rule shows in a dialog. The rules covered are how labels reveal count, curse status,
 * enchantment and identity, how using up and dropping change inventory weight, and how selection
 * flags drive MoveFlaggedTo. Curses, intrinsics and burden are checked as they follow equipping
 * and carrying. Items come from Play.Give or are generated at the player's feet, and their fields
 * are set one by one before each check.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The item rules the player's commands rest on: labels, using up, selection flags, curses, burden.</summary>
public class ItemTests
{
	[Fact]
	public void LabelsShowCountBucEnchantmentAndIdentityAsKnown()
	{
		Play.NewGame();
		var potion = Play.Give("healing");
		potion.count = 2;
		potion.buc = BUC.Uncursed;
		// The same unidentified stack reads as murky or as uncursed potions of healing, depending
		// on Label's second argument; after IdentifyType the name shows even with that argument
		// false.
		Assert.Equal("2 murky potions", potion.Label(2, false, true));
		Assert.Equal("2 uncursed potions of healing", potion.Label(2, true, true));
		potion.IdentifyType();
		Assert.Equal("potion of healing", potion.Label(1, false, false));
		var sword = Play.Give("long sword");
		sword.buc = BUC.Cursed;
		sword.enchantment = -2;
		// Curse status and the -2 stay hidden until bucKnown and enchantmentKnown are set; LabelA
		// then adds the article.
		Assert.Equal("long sword", sword.Label(1, false, true));
		sword.bucKnown = sword.enchantmentKnown = true;
		Assert.Equal("a cursed -2 long sword", sword.LabelA());
		Play.NoErrors();
	}

	[Fact]
	public void UseUpTakesOneAndTheLastDestroysTheItem()
	{
		Play.NewGame();
		var c = Player.creature;
		var apples = Play.Give("apple");
		apples.count = 2;
		// Weight is recalculated so the baseline includes the count just set; each apple used up
		// must take 1 off the weight.
		c.inventory.RecalculateWeight();
		float w = c.inventory.weight;
		apples.UseUp();
		Assert.Equal(1, apples.count);
		Assert.Equal(w - 1, c.inventory.weight, 3);
		apples.UseUp();
		// The last UseUp destroys the item, and Unity completes a destroy at the end of a frame,
		// so one frame passes before the check.
		Play.Do("frames 1");
		Assert.False(apples);
		Assert.DoesNotContain(apples, c.inventory.items);
		Assert.Equal(w - 2, c.inventory.weight, 3);
		Play.NoErrors();
	}

	[Fact]
	public void CancellingAPickUpLeavesFlagsNullAndMovesNothing()
	{
		Play.NewGame();
		var c = Player.creature;
		var room = c.CurrentRoom();
		var a = Dungeon.ItemTypeOnlyNamed("ruby").Generate(c.transform.position, Quaternion.identity, room);
		var b = Dungeon.ItemTypeOnlyNamed("apple").Generate(c.transform.position, Quaternion.identity, room);
		Player.DoCommand("pickup");
		Play.Do("frames 2", "click Cancel", "frames 2");
		Assert.Null(a.owner);
		Assert.Null(b.owner);
		var inv = Inventory.AllInRange(c, 2, false, null);
		// SetFlags(1) flags every gathered item, but with flags cleared to null MoveFlaggedTo must
		// move nothing.
		inv.SetFlags(1);
		inv.flags = null;
		inv.MoveFlaggedTo(c);
		Assert.Null(a.owner);
		// With every flag 0 except the ruby's, only the ruby moves, and the move leaves flags null
		// again.
		inv.SetFlags(0);
		inv.flags[System.Array.IndexOf(inv.items, a)] = 1;
		inv.MoveFlaggedTo(c);
		Assert.Equal(c, a.owner);
		Assert.Null(b.owner);
		Assert.Null(inv.flags);
		Play.NoErrors();
	}

	[Fact]
	public void ADroppedPortalStoneIsAnActivePortalOnTheMapUntilPickedUp()
	{
		Play.NewGame();
		var c = Player.creature;
		var stone = Play.Give("portal stone");
		Play.Do("hold RightArrow 40", "frames 30");
		// While carried, the stone offers no portal.
		Assert.Null(Dungeon.instance.NearestActivePortal(c.transform.position));
		// Dropped underfoot, the stone offers its portal at once.
		Play.Do("key I", "click A portal stone", "click Drop", "frames 3", "click Cancel", "frames 2");
		Assert.Same(stone, Dungeon.instance.NearestActivePortal(c.transform.position));
		// A lying active portal shows its icon on screen; Return picks the stone up, which removes
		// both the portal and the icon.
		Assert.Contains("[Image] " + stone.Icon().name, Play.Screen());
		Play.Do("key Return", "frames 3");
		Assert.Same(c, stone.owner);
		Assert.Null(Dungeon.instance.NearestActivePortal(c.transform.position));
		Assert.DoesNotContain("[Image] " + stone.Icon().name, Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void SteppingOntoALyingPortalStoneOffersItsChoiceAndRunsTheOptionChosen()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		Play.Give("portal stone");
		Play.Do("hold RightArrow 40", "frames 30", "key I", "click A portal stone", "click Drop", "frames 3");
		// Dropping the stone where the player stands makes it glow and offer a choice; Cancel must
		// neither move the player nor map the room.
		Assert.Contains("The portal stone glows.", Play.Screen());
		var at = c.transform.position;
		Play.Do("click Cancel", "frames 5");
		Assert.True((c.transform.position - at).magnitude < 0.5f);
		Assert.False(c.CurrentRoom().magicMapped);
		// Walking 60 frames left and then back steps off the stone and onto it again, which offers
		// the choice once more; Look magic-maps the current room.
		Play.Do("hold LeftArrow 60", "frames 5");
		Assert.DoesNotContain("The portal stone glows.", Play.Screen());
		Play.Do("hold RightArrow 60", "frames 10");
		Assert.Contains("The portal stone glows.", Play.Screen());
		Play.Do("click Look", "frames 5");
		Assert.True(c.CurrentRoom().magicMapped);
		Play.NoErrors();
	}

	[Fact]
	public void ACursedRingCannotBeTakenOff()
	{
		Play.NewGame();
		var ring = Player.creature.inventory.FindFirst(ItemCategory.Ring);
		ring.buc = BUC.Cursed;
		// The equip key on a worn ring tries to take it off; because it is cursed, it stays on,
		// its curse becomes known, and Drop is refused.
		Play.Do("key E", "click " + ring.LabelA(), "click OK", "frames 3");
		Assert.True(ring.equipped);
		Assert.True(ring.bucKnown);
		Assert.Contains("can't take off your " + ring.Label(1, false, false) + " - it is cursed!", Play.output.ToString());
		Assert.False(ring.DoAction("Drop"));
		Assert.Equal(Player.creature, ring.owner);
		Play.NoErrors();
	}

	[Fact]
	public void APotionsIntrinsicShowsOnTheSheetForItsTimeAndARingsWhileItIsWorn()
	{
		Play.NewGame();
		var c = Player.creature;
		var potion = Play.Give("speed");
		// Quaffing speed puts it on the character sheet; 200 time units later it has worn off,
		// with a message.
		Play.Do("key I", "click " + potion.LabelA(), "click Quaff", "frames 5", "key C", "frames 2");
		Assert.Contains("Speed", Play.Screen());
		c.UseTime(200);
		Play.Do("frames 2");
		Assert.DoesNotContain("Speed", Play.Screen());
		Assert.Contains("You feel yourself slow down.", Play.output.ToString());
		var ring = c.inventory.FindFirst(ItemCategory.Ring);
		// The ring starts worn, so it is taken off and put back on; wearing it shows Protection
		// and identifies its type, and taking it off again removes the entry.
		Play.Do("key C", "key E", "click " + ring.LabelA(), "click OK", "frames 3", "key E", "click " + ring.LabelA(), "click OK", "frames 3", "key C", "frames 2");
		Assert.Contains("Protection", Play.Screen());
		Assert.True(ring.type.identified);
		Play.Do("key C", "key E", "click " + ring.LabelA(), "click OK", "frames 3", "key C", "frames 2");
		Assert.DoesNotContain("Protection", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void ALightWeaponIsWieldedInASecondarySlot()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		// The left hand holds a second weapon, as a dual wielder's does.
		c.monsterType.equipmentSlots[1].special = EquipmentSlotSpecial.Secondary;
		var sword = Play.Give("long sword");
		Assert.True(sword.DoAction("Equip Secondary"));
		Assert.Same(sword, c.equipmentSlots[1]);
		Play.NoErrors();
	}

	[Fact]
	public void HeavyLoadsBurdenAndDroppingThemLightens()
	{
		Play.NewGame();
		var c = Player.creature;
		Assert.Equal(0, c.burden.Total());
		var armour = Play.Give("leather armour");
		armour.count = 60;
		c.inventory.RecalculateWeight();
		Assert.True(c.inventory.weight >= 900);
		// After one more item and a frame, burden must be above zero with a message about the
		// load; dropping the whole armour stack must bring the weight under 100 and burden back to
		// zero.
		var rock = Play.Give("ruby");
		Play.Do("frames 1");
		Assert.True(c.burden.Total() > 0);
		Assert.Contains("your load", Play.output.ToString());
		Assert.True(armour.DoAction("Drop"));
		Assert.True(c.inventory.weight < 100);
		Assert.Equal(0, c.burden.Total());
		Play.NoErrors();
	}
}
