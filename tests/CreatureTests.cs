using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Creatures in the world: clock, AI, combat, hunger, gods, eggs, intrinsics, death.</summary>
public class CreatureTests
{
	[Fact]
	public void MonsterClockCatchesUpWithThePlayer()
	{
		Play.NewGame("knight");
		var newt = Play.Spawn("newt", 3);
		Assert.True(newt);
		// A peaceful newt, so that seeing it does not stop the rest.
		newt.peace.Set(true);
		Play.Do("click Rest", "frames 30");
		Assert.True(Player.creature.time > 0.5f);
		Assert.InRange(newt.time, Player.creature.time - 1, Player.creature.time + 1);
		Play.NoErrors();
	}

	[Fact]
	public void HostileMonsterComesAndAttacksThePlayer()
	{
		Play.NewGame("knight");
		var jackal = Play.Spawn("jackal", 4);
		jackal.sleep.Set(false);
		jackal.peace.Set(false);
		float hp = Player.creature.hp, x = jackal.transform.position.x;
		// A hostile in sight stops each rest, so the player rests again.
		for (var i = 0; i < 40; i++) Play.Do("key Period", "frames 5");
		Assert.True(jackal.transform.position.x < x);
		Assert.True(Player.creature.hp < hp);
		Play.NoErrors();
	}

	[Fact]
	public void AMonkeysClawStealsFromThePlayer()
	{
		Play.NewGame();
		var monkey = Play.Spawn("baby spider monkey", 1);
		monkey.sleep.Set(false);
		monkey.peace.Set(false);
		var carried = Player.creature.inventory.items.Length;
		Play.Do("click Rest");
		for (int i = 0; i < 20 && monkey.inventory.items.Length == 0; i++) Play.Do("frames 10");
		var stolen = monkey.inventory.items.Single();
		Assert.Equal(carried - 1, Player.creature.inventory.items.Length);
		Assert.Contains("The baby spider monkey steals " + stolen.LabelA() + "!", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void KillingAMonsterGivesXPAndLeavesItDead()
	{
		Play.NewGame("knight");
		var newt = Play.Spawn("newt", 2);
		var xp = Player.creature.xp;
		newt.LoseHP(1000, "test", Player.creature);
		Play.Do("frames 10");
		Assert.True(newt.IsDead());
		Assert.True(Player.creature.xp > xp);
		// A monster is worth its type's level: the level 2 rat more than the newt.
		var rat = Play.Spawn("huge rat", 2);
		Assert.Equal(2, rat.xpLevel);
		Assert.True(rat.XPValue() > newt.XPValue());
		Player.creature.AddHP(-1);
		var hp = Player.creature.hp;
		Player.creature.AddHP(100);
		Assert.Equal(Player.creature.hpMax, Player.creature.hp);
		Assert.True(Player.creature.hp > hp);
		Play.NoErrors();
	}

	[Fact]
	public void HungerGrowsWithTimeAndEatingFeeds()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		var n = c.nutrition;
		c.UseTime(100);
		Assert.True(c.nutrition < n);
		c.nutrition = 10;
		c.UseTime(1);
		Assert.Equal(Hunger.Weak, c.hungerStatus);
		Player.DoCommand("eat");
		Play.Do("frames 5", "click 2 apples", "frames 100");
		Assert.True(c.nutrition > 10);
		Assert.Contains("You only feel hungry now.", Play.output.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void PlayerDeathEndsTheGameWithATombstone()
	{
		Play.NewGame();
		Play.Do("hold LeftArrow 30", "hold RightArrow 40", "frames 30");
		Player.creature.LoseHP(1000, "a test");
		Play.Do("frames 100");
		Assert.True(Player.gameOver);
		Assert.True(Player.creature.IsDead());
		// Dead on the first level (depth 0), the body lies on its floor.
		Play.Do("frames 200", "click No", "frames 30");
		Assert.StartsWith("died from a test, 0\nfeet down", GameObject.Find("Tombstone/Description").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ThePetFollowsDownTheLadderAndAlongTheFloorBelow()
	{
		Play.NewGame("knight");
		var pet = Object.FindObjectsOfType(typeof(Creature)).Cast<Creature>().First(c => c.tame.On());
		// The player drops through the start room's hole and walks on; the pet climbs down the ladder.
		Play.Do("hold LeftArrow 30", "hold RightArrow 40", "frames 30", "hold RightArrow 200", "hold LeftArrow 60", "frames 150");
		Assert.Equal(Player.creature.CurrentRoom(), pet.CurrentRoom());
		Assert.InRange(pet.transform.position.x - Player.creature.transform.position.x, -1.5f, 1.5f);
		Play.NoErrors();
	}

	[Fact]
	public void EscapeWithoutTheAmuletIsRefused()
	{
		Play.NewGame("knight");
		Player.DoCommand("escape");
		Play.Do("frames 3");
		Assert.Contains("You cannot leave without the Amulet", Play.Screen());
		Assert.False(Player.gameOver);
	}

	[Fact]
	public void CarryingTheAmuletOutOfTheStartRoomWinsTheGame()
	{
		Play.NewGame("knight");
		Play.Give("Amulet of Zaw");
		// Down the hole, then back up the ladder: its top is the start room's way out.
		Play.Do("hold RightArrow 25", "frames 30", "hold UpArrow 200", "frames 400");
		Assert.True(Player.Won());
		Assert.Contains("escaped the dungeon with the Amulet of Zaw!", Play.Screen());
		Assert.True(Player.score >= 50000);
		Assert.True(Player.achieve.win.Achieved());
		Play.Do("mouseclick 100 100", "frames 200");
		Assert.Contains("Game Over", Play.Screen());
		Assert.Contains("won!", HackPrefs.GetString("HighScores"));
		Play.NoErrors();
	}

	[Fact]
	public void LevelUpOffersUpgrades()
	{
		Play.NewGame("knight");
		var level = Player.creature.xpLevel;
		Player.creature.GainXP(5000);
		Play.Do("frames 5");
		Assert.True(Player.creature.xpLevel > level);
		Assert.True(Player.skillUpgradesAvailable + Player.talentUpgradesAvailable > 0);
	}

	[Fact]
	public void CoopHoldsTheLocalPlayer()
	{
		Play.NewGame("knight");
		Assert.Single(PlayerInfo.all);
		Assert.Empty(PlayerInfo.AllOthers());
		Assert.False(PlayerInfo.AllDeadOrDying());
		Player.creature.hp = 0;
		Assert.True(PlayerInfo.AllDeadOrDying());
	}

	[Fact]
	public void TimedIntrinsicWearsOff()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		c.levitation.AddTime(3);
		Assert.True(c.levitation.On());
		c.UseTime(5);
		Assert.False(c.levitation.On());
		// An item cause removed while only the timer holds the effect on owes nothing to a later one.
		c.levitation.AddTime(3);
		c.levitation.RemoveCause(null);
		c.UseTime(5);
		c.levitation.AddCause(null);
		Assert.True(c.levitation.On());
	}

	[Fact]
	public void ACharmFromNoItemTamesOrIsResisted()
	{
		Play.NewGame("knight");
		var taming = Dungeon.ItemTypeOnlyNamed("taming").effects;
		// A newt is tamed; then a rare kind (a leprechaun), charmed before the tame newt, resists.
		var newt = Play.Spawn("newt", 1);
		newt.peace.Set(false);
		new EffectInput(Player.creature).ActivateOnce(taming);
		Assert.True(newt.tame.On());
		var lep = Play.Spawn("leprechaun", 1);
		lep.peace.Set(false);
		new EffectInput(Player.creature).ActivateOnce(taming);
		Assert.False(lep.tame.On());
		Play.NoErrors();
	}

	[Fact]
	public void CourageSpendsWhatManaThereIsOnAHeavyHit()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		Player.courage.valueBase = 1;
		float Hit(float mana)
		{
			c.hp = c.hpMax;
			c.mana = mana;
			c.LoseHP(c.hpMax * 0.9f, "a test");
			return c.hpMax - c.hp;
		}
		var bare = Hit(0);
		Assert.True(Hit(1) < bare);
		Assert.Equal(0, c.mana);
		Play.NoErrors();
	}

	[Fact]
	public void ClothCollidersTrackEachCreatureNearby()
	{
		Play.NewGame("knight");
		var c = Player.creature;
		var newt = Play.Spawn("newt", 1);
		newt.peace.Set(true);
		// Cloth between the player and the newt, with two colliders to place on creatures.
		var cloth = new GameObject("Cloth");
		cloth.transform.parent = c.CurrentRoom().transform;
		cloth.transform.position = c.transform.position + new Vector3(0.5f, 0, 0);
		for (var i = 0; i < 2; i++)
		{
			var col = new GameObject("Collider").AddComponent<CapsuleCollider>();
			col.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			col.transform.parent = cloth.transform;
		}
		cloth.AddComponent<ClothCreatureColliders>();
		Play.Do("frames 2");
		var at = cloth.GetComponentsInChildren<CapsuleCollider>(true).Select(x => x.transform.position.x).OrderBy(x => x).ToArray();
		Assert.Equal(c.transform.position.x, at[0], 2);
		Assert.Equal(newt.transform.position.x, at[1], 2);
		Play.NoErrors();
	}
}
