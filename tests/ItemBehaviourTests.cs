/*
 * Checks items that change the world on their own as time passes: an egg hatching, mushrooms
 * combining, a thrown stone's field, traps springing, food rotting, and a landed mushroom keeping
 * its pose through a save. Tests move time forward with Creature.UseTime or by stepping frames
 * through Play.Do, then check creatures, items and logged text. A destroyed item is tested through
 * Unity's implicit bool, which is false once the object is destroyed. Shape turns bone transforms
 * into a string so that two mushrooms compare with a single equality.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Items that act by themselves: eggs (C-7), mushroom patches (C-8), attack stones (C-10), traps (B-21).</summary>
public class ItemBehaviourTests
{
	[Fact]
	public void TheWizardsEggHatchesACaveLizardWhileCarried()
	{
		Play.NewGame();
		var egg = (Egg)Player.creature.inventory.FindFirst(Dungeon.ItemTypeOnlyNamed("egg"));
		Assert.Equal("cave lizard", egg.FromMonster().name);
		// Runs up to 60 steps of 5 time units, 300 in all, and stops early once the egg is gone;
		// the frames afterwards let the hatchling appear.
		for (int i = 0; i < 60 && egg; i++) Player.creature.UseTime(5);
		Play.Do("frames 10");
		Assert.False(egg);
		Assert.Single(Creature.All(c => c.monsterType.name == "cave lizard" && c.IsAlive()));
		Play.NoErrors();
	}

	[Fact]
	public void ThreeRedMushroomsLandingTogetherMakeAMonster()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		var red = Dungeon.ItemTypeOnlyNamed("red mushroom");
		var newts = Creature.All(x => x.monsterType.name == "newt").Count();
		// Three mushrooms placed 2 units left of the player, half a unit up and 0.3 units apart
		// fall and land together; the newt count must rise by exactly one.
		for (int i = 0; i < 3; i++) red.Generate(c.transform.position + new Vector3(-2 - 0.3f * i, 0.5f, 0), Quaternion.identity, c.CurrentRoom());
		Play.Do("frames 30");
		Assert.Equal(newts + 1, Creature.All(x => x.monsterType.name == "newt").Count());
		Assert.Contains("appears in the huge mushroom patch!", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void AThrownForceStoneBlastsTheLivingInItsField()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		// Both sides get 100 hp, so a blast costing 20 or more shows as the gnome at 80 hp or
		// less.
		c.hp = c.hpMax = 100;
		var stone = Play.Give("force stone");
		stone.enchantment = 2;
		var gnome = Play.Spawn("gnome", 1);
		// Paralysis holds the gnome where it stands, inside the stone's field.
		gnome.paralysis.AddTime(1000);
		gnome.hp = gnome.hpMax = 100;
		// Its "pulses" message comes while the throw is aimed; the throw still goes.
		Play.Do("key I", "click A force stone", "click Throw", "frames 3");
		// Aims 5 units to the right of the player before the throw is confirmed.
		Play.MouseAt("mouse", c.transform.position + new Vector3(5, 0, 0));
		Play.Do("click Throw", "frames 10", "click OK", "frames 2");
		Assert.Null(stone.owner);
		// Advances half a time unit per step, for at most 20 steps, until the stone is destroyed.
		for (int i = 0; i < 20 && stone; i++) { c.UseTime(0.5f); Play.Do("frames 2"); }
		Assert.False(stone);
		Assert.True(gnome.hp <= 80, "gnome hp " + gnome.hp);
		Play.NoErrors();
	}

	[Fact]
	public void AMadeTrapWithAPotionSpringsOnTheMonsterThatStepsOnIt()
	{
		Play.NewGame("knight");
		// Every pet is frozen so none can reach the trap first.
		foreach (var pet in Creature.All(x => x.tame.On() && !x.IsPlayer())) pet.paralysis.AddTime(1000);
		Player.talents[(int)Talent.Trapping].SetInitial(1);
		Play.Give("long sword");
		Play.Give("long sword");
		var potion = Play.Give("sleeping");
		// Two rounds of Make Trap follow, the second ending on the sleeping potion; a single
		// compounded TrapPlaced must be left in the inventory.
		Play.Do("key I", "click A long sword", "click Make Trap", "frames 3", "click A long sword (in use)", "click A long sword", "click Make Trap", "frames 3", "click A " + potion.Label(1, false, false), "frames 3");
		var trap = Player.creature.inventory.items.OfType<TrapPlaced>().Single();
		Assert.True(trap.compoundedItem);
		Play.Do("hold LeftArrow 30", "key I", "click A trap", "click Drop", "frames 3", "hold LeftArrow 45");
		var newt = Play.Spawn("newt", 4.5f);
		// At 100 hp the newt cannot die to the slash before the potion's sleep can be checked.
		newt.hp = newt.hpMax = 100;
		Play.Do("click Rest", "frames 200");
		Assert.False(trap);
		Assert.True(newt.sleep.On());
		// Either trap result is accepted, because the slash may hit or miss.
		Assert.Matches("The newt sets off a trap!\\s+The trap (slashes|misses) the newt.\\s+The newt falls asleep.", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void APlayerWalkingOntoATrapOfTheMapSetsItOff()
	{
		Play.NewGame("knight");
		// Takes the first trap on any map layer; the player starts 1.5 units to its left and walks
		// right onto it.
		var trap = Enumerable.Range(0, Dungeon.instance.mapHeight).Select(Dungeon.GetMapLayer).Where(ml => ml != null).SelectMany(ml => ml.traps).First();
		Assert.True(Player.creature.TeleportTo(trap.transform.position + new Vector3(-1.5f, 0.1f, 0)));
		Play.Do("frames 30", "hold RightArrow 40");
		// A sprung map trap deactivates its game object.
		Assert.False(trap.gameObject.activeSelf);
		Assert.Contains("You set off a " + trap.trap.label + "!", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void BadlyRottenFoodHurtsMoreThanFoodJustGoneOff()
	{
		Play.NewGame();
		var c = Player.creature;
		c.hp = c.hpMax = 100;
		// Meat made to age as an egg does: at freshness -0.9 its first bite costs 2+0.9*4 hp.
		var meat = Dungeon.ItemTypeOnlyNamed("meat");
		// These settings change the shared meat item type, not only the item given below.
		meat.enchantStyle = EnchantStyle.Freshness;
		meat.enchantmentExpect = 100;
		var food = Play.Give("meat");
		food.enchantment = (float)c.time - 190;
		Play.Do("key I", "click " + food.LabelA(), "click Eat", "frames 60");
		Assert.Contains("Yuck! Rotten food!", Play.output.ToString());
		Assert.True(c.hp <= 100 - 5.6f, "hp " + c.hp);
		Play.NoErrors();
	}

	/// <summary>
	/// Joins the local rotation, position and scale of three nested bones into one string; a
	/// missing bone makes Find return null, and reading it throws.
	/// </summary>
	static string Shape(Item m)
	{
		return string.Join(" ", new[] { "1", "1/2", "1/2/3" }.Select(p => m.transform.Find("MushroomArmature/Bone/" + p))
			.Select(b => b.localRotation.eulerAngles + " " + b.localPosition + " " + b.localScale));
	}

	[Fact]
	public void ALandedMushroomFacesTheFloorAndKeepsItsShapeWhenLoaded()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		var m = Dungeon.ItemTypeOnlyNamed("red mushroom").Generate(c.transform.position + new Vector3(-2, 0.5f, 0), Quaternion.identity, c.CurrentRoom());
		Play.Do("frames 30");
		// The mushroom's forward axis must lie within one degree of world up.
		Assert.True(Vector3.Angle(m.transform.forward, Vector3.up) < 1, "forward " + m.transform.forward);
		var shape = Shape(m);
		var at = m.transform.position;
		Play.Do("key Escape", "click Save & Quit", "frames 3", "click Continue", "frames 90");
		// After the reload, the mushroom nearest the old spot is taken as the same one, and its
		// position and pose must match exactly.
		var loaded = Item.All(i => i is Mushroom).OrderBy(i => (i.transform.position - at).sqrMagnitude).First();
		Assert.Equal(at, loaded.transform.position);
		Assert.Equal(shape, Shape(loaded));
		Play.NoErrors();
	}
}
