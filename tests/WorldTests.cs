/*
 * These tests check world rules outside any one room: repeatable random numbers, room lookup by
 * position and index, initial room population, and the minimap's record of visited rooms.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The world's rules: random streams, the room index, room population and the minimap.</summary>
public class WorldTests
{
	[Fact]
	public void RandomStreamRepeatsFromSeedAndStateAndStaysInRange()
	{
		var a = new RandomStream(42);
		var b = new RandomStream(42);
		for (int i = 0; i < 20; i++) Assert.Equal(a.Next(), b.Next());
		// A stream restored from another's state must go on with the very same numbers.
		var c = RandomStream.FromState(a.State());
		for (int i = 0; i < 20; i++) Assert.Equal(a.Next(1000), c.Next(1000));
		bool sawLow = false;
		for (int i = 0; i < 500; i++)
		{
			int n = a.Next(3, 6);
			// The upper bound is exclusive, so Next(3, 6) gives 3 to 5, and the low end must
			// actually appear.
			Assert.InRange(n, 3, 5);
			sawLow |= n == 3;
			Assert.InRange(a.Dice("2d6"), 2, 12);
			Assert.InRange(a.Dice("d4+1"), 2, 5);
		}
		Assert.True(sawLow);
		// When both bounds are equal, that value is returned.
		Assert.Equal(5, a.Next(5, 5));
	}

	[Fact]
	public void RoomAtFindsEveryIndexedRoom()
	{
		Play.NewGame("knight");
		var d = Dungeon.instance;
		var rooms = Enumerable.Range(0, d.mapHeight).Select(Dungeon.GetMapLayer).Where(ml => ml != null).SelectMany(ml => ml.rooms).Where(r => r).ToArray();
		Assert.True(rooms.Length > 5);
		foreach (var r in rooms)
		{
			// Each room must be found from its middle column and depth, as well as from its index.
			Assert.Same(r, d.RoomAt(Mathf.FloorToInt(r.x + r.width / 2), r.depth));
			Assert.Same(r, d.RoomAtIndex(r.index));
		}
		Assert.Same(d.startRoom, d.RoomAt(Player.creature.transform.position));
	}

	[Fact]
	public void RoomsFillWithMonstersAndTheMinimapLearnsVisitedRooms()
	{
		Play.NewGame("knight");
		var d = Dungeon.instance;
		// Layers 2 to 11 are filled, passages excepted, and the generated monster total must grow.
		var rooms = Enumerable.Range(2, 10).SelectMany(i => Dungeon.GetMapLayer(i).rooms).Where(r => r && !r.isPassage).ToArray();
		var generated = d.monsterTypes.Sum(m => m.countGenerated);
		foreach (var r in rooms) d.StartCoroutine(d.SpawnInitialContents(r));
		Play.Do("frames 20");
		Assert.True(d.monsterTypes.Sum(m => m.countGenerated) > generated);
		var room = Dungeon.GetMapLayer(3).rooms.First(r => r && r.width > 10);
		Assert.True(Player.creature.TeleportTo(room));
		Play.Do("frames 10");
		Assert.Contains(Minimap.MapKey(room), Minimap.MapKeys());
		Play.NoErrors();
	}
}
