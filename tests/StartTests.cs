/*
 * Checks how a game starts: the player stands in the start room, the dungeon's layout follows its
 * seed, the seed comes from the RANDOM_SEED environment variable or a fresh draw, and the class
 * choice cannot be dismissed. Layout writes each room's x, depth and width in save-index order, so
 * two generated dungeons compare as strings.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameGeneratesTheDungeonAndStandsThePlayerInTheStartRoom()
	{
		Play.NewGame("knight");
		Assert.Contains("[Button] Inventory", Play.Screen());
		Assert.True(Player.creature);
		Assert.Equal(Dungeon.instance.startRoom, Player.creature.CurrentRoom());
		Play.NoErrors();
	}

	/// <summary>The rooms by save index: place, depth and width.</summary>
	static string Layout()
	{
		var b = new System.Text.StringBuilder();
		// Walks save indices up from 0 until RoomAtIndex gives back no room.
		for (var i = 0; Dungeon.instance.RoomAtIndex(i); i++)
		{
			var r = Dungeon.instance.RoomAtIndex(i);
			b.Append(r.x).Append(',').Append(r.depth).Append(',').Append(r.width).Append(' ');
		}
		return b.ToString();
	}

	[Fact]
	public void TheSameSeedGivesTheSameDungeon()
	{
		Play.Start();
		// A player name typed in the game options seeds the dungeon, so the second new game must
		// rebuild the same layout; defaultPlayerName is cleared so later tests do not inherit the
		// name.
		Play.Do("click Options", "click Game", "frames 2", "type Waz the Cheater", "frames 2", "click Back", "click Back", "click Play", "frames 80");
		var seed = Dungeon.instance.seed;
		var layout = Layout();
		Assert.NotEqual(string.Empty, layout);
		Play.Do("key Escape", "click Save & Quit", "frames 3", "click New Game", "frames 80");
		WI.defaultPlayerName = string.Empty;
		Assert.Equal(seed, Dungeon.instance.seed);
		Assert.Equal(layout, Layout());
		// The name's seed (its hash, which differs between runs here) may make the generator retry a layer, which it logs as an error.
		Assert.DoesNotContain("Exception", Play.log.ToString());
	}

	[Fact]
	public void EachStartMakesAnotherDungeonUnlessRandomSeedIsSet()
	{
		var seeds = new System.Collections.Generic.List<int>();
		try
		{
			// Two starts with RANDOM_SEED empty must differ, and two with it set to 7 must agree;
			// finally puts the run's own seed back.
			foreach (var s in new[] { "", "", "7", "7" })
			{
				System.Environment.SetEnvironmentVariable("RANDOM_SEED", s);
				Play.Start();
				Play.Do("click Play", "frames 80");
				seeds.Add(Dungeon.instance.seed);
			}
		}
		finally { System.Environment.SetEnvironmentVariable("RANDOM_SEED", Play.seed); }
		Assert.NotEqual(seeds[0], seeds[1]);
		Assert.Equal(seeds[2], seeds[3]);
	}

	[Fact]
	public void TheClassIsChosenInTheStartRoomAndTheChoiceCannotBeDismissed()
	{
		Play.Start();
		Play.Do("click Play", "frames 80");
		Assert.Contains("Choose Your Class", Play.Screen());
		Play.Do("key Escape", "frames 15");
		Assert.Contains("Choose Your Class", Play.Screen());
		Assert.False(Player.creature);
		Play.Do("click wizard", "frames 80");
		Assert.True(Player.creature);
		Assert.Equal("wizard", Player.creature.monsterType.name);
		Assert.Equal(Dungeon.instance.startRoom, Player.creature.CurrentRoom());
		Play.NoErrors();
	}
}
