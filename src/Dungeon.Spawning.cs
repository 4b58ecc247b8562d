/*
 * Builds the dungeon and fills rooms as coroutines. Three generation passes collect rooms and
 * connections, connections become horizontal passages or vertical holes, room interiors and doors
 * are built, and the start room is set up. SpawnInitialContents then rolls monster groups and
 * items for one room. Prewarm instantiates monster prefabs to load their assets.
 * generationProgress and prewarmingProgress hold progress as it goes, and Prewarm uses its own
 * value to refuse a second run while one is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class Dungeon : MonoBehaviour
{
    
    IEnumerator Start()
	{
		return StartGameRoutine();
	}

    /// <summary>
    /// Any pass may set generationBad, which ends the coroutine before later passes and without
    /// setting generationGood.
    /// </summary>
    IEnumerator GenerateRoomsOtherVersion()
	{
        var state = new GenerationState();
        state.allRoomsArray = new UnityScript.Lang.Array();
        state.connectionsArray = new UnityScript.Lang.Array();
		generationBad = false;
		generationProgress = 0.0f;
		yield return StartCoroutine(GenerateMainDungeon(state));
		if (generationBad) yield break;
		yield return StartCoroutine(GenerateGnomishMines(state));
		if (generationBad) yield break;
		yield return StartCoroutine(GenerateFortLudios(state));
		if (generationBad) yield break;
		
		generationProgress = 0.25f;
		
		var rooms = state.allRoomsArray.ToBuiltin(typeof(Room)) as Room[];
		var connections = state.connectionsArray.ToBuiltin(typeof(RoomConnection)) as RoomConnection[];
		// Connections are taken in sorted order and joined through room sets. A connection is used
		// when it links two different sets, as in Kruskal's algorithm, or by a 1 in 10 chance that
		// adds a loop.
		SortRoomConnections(connections);
		
        var parts = dungeonParts;
		var passages = new List<Room>();
		
		for (int i = 0; i < connections.Length; i++)
		{
			// Progress runs from 0.25 to 0.5 here, so connection 30 of 60 gives 0.375.
			generationProgress = 0.25f + 0.25f * i / connections.Length;
			// Yields every 15 connections, but only while the start room is unfinished and
			// profiling is off.
			if ((i % 15 == 0) && !global::StartRoom.finished && !debugProfileDungeonBuild)
				yield return null;
			
			var connection = connections[i];
			if (FindRoomSet(rooms, connection.a.knownSet) != FindRoomSet(rooms, connection.b.knownSet) || rnd.Next(10) == 0)
			{
				MergeRoomSets(rooms, connection.a.knownSet, connection.b.knownSet);
				connection.used = true;
				connection.horizontal = false;
				if (connection.a.depth == connection.b.depth)
				{
					connection.horizontal = true;
					
					// cgap is the space from a's right edge to b's x. Room a at x 10 with width 5
					// and room b at x 20 gives 5, and that gap is filled by a passage room; no gap
					// links the rooms directly.
					float cgap = connection.b.x - connection.a.x - connection.a.width;
					if (cgap > 0)
					{
						var cpos = RightFloorPos(connection.a) + 3*spacing.x;
						// Rooms with different part sets get a passage built from the default
						// dungeonParts.
						if (connection.a.parts != connection.b.parts) parts = dungeonParts; else parts = connection.a.parts;
						parts.SetCurrentParent(gameObject);
						var passage = parts.PassageRoom(cpos, connection.a.depth, (int) cgap);
						passage.parts = parts;
						parts.SetCurrentParent(passage.gameObject);
						passage.SetRandom(new RandomStream(rnd.Next()));
						// The layer's passages array is rebuilt with the new passage appended.
						mapLayer[connection.a.depth].passages = mapLayer[connection.a.depth].passages.Concat(new Room[] { passage }).ToArray();
						passage.SetLeftPath(connection.a);
						connection.a.SetRightPath(passage);
						passage.SetRightPath(connection.b);
						connection.b.SetLeftPath(passage);
						passages.Add(passage);
						IndexRoom(passage);
						passage.CalculatePositionInfo();
						if (!debugAllActive) passage.gameObject.SetActive(false);
					}
					else
					{
						connection.a.SetRightPath(connection.b);
						connection.b.SetLeftPath(connection.a);
					}
				}
				else
				{
					// A forced ladder position from either room wins. Otherwise k = rnd.Next(lo,
					// hi) is drawn over the overlap of both floors and gives pos (2k+1)*spacing.x.
					// With spacing.x 1, a larger left floor of 4 and a smaller right floor of 10,
					// this is rnd.Next(2, 6).
					float pos = connection.a.ForceLadderPos();
					if (pos < 0) pos = connection.b.ForceLadderPos();
					if (pos < 0) pos = rnd.Next(
						(int) (Mathf.Max(LeftFloorPos(connection.a), LeftFloorPos(connection.b)) /2 / spacing.x),
						(int) (1+Mathf.Min(RightFloorPos(connection.a), RightFloorPos(connection.b)) /2 / spacing.x)
						)*2*spacing.x + 1*spacing.x;
					// Both rooms record the same hole position, each pointing at the other.
					connection.a.MarkHoleDown(pos, connection.b, true);
					connection.b.MarkHoleUp(pos, connection.a, true);
				}
			}
		}
		
		for (int i = 0; i < rooms.Length; i++)
		{
			// Progress runs from 0.5 to 0.98 over the room loop.
			generationProgress = 0.5f + 0.48f * i / rooms.Length;
			if ((i % 6 == 0) && !global::StartRoom.finished && !debugProfileDungeonBuild)
				yield return null;
			
			Room r = rooms[i];
			parts = r.parts;
			parts.SetCurrentParent(r.gameObject);
			
			// A room with at most one child is generated from parts. A room with more children
			// only gains forced doors and runs InitSpecialRoom.
			if (r.transform.childCount <= 1)
			{
				GenerateRoomParts(parts, r, false);
				r.CalculatePositionInfo();
				// With debugBees, a hive is placed at depths 2 to 9. Otherwise a hive needs no
				// special walls, a depth of at least beeHives.minDepth and a draw below
				// beeHives.rate.
				if ((debugBees && r.depth < 10 && r.depth > 1 || !r.HasSpecialWalls() && beeHives.rate > 0 && r.depth >= beeHives.minDepth && r.rnd.NextDouble() < beeHives.rate)) GenerateBeeHive(r);
			}
			else
			{
				if (!r.DoorLeft() && r.HasPathLeft() && r.ForceDoorLeft())
				{
					// A left door sits one spacing left of the left floor position, and a right
					// door three spacings right of the right one, the same offset passages start
					// at.
					var door = parts.MakeBuiltDoor(LeftFloorPos(r) - 1*spacing.x, r.depth);
					door.SetLocked(r.ForceDoorLeftLocked() || RandomDoorLockAtDepth(r.depth));
					r.SetLeftDoor(door);
					r.PathLeft().SetRightDoor(door);
				}
				if (!r.DoorRight() && r.HasPathRight() && r.ForceDoorRight())
				{
					var door = parts.MakeBuiltDoor(RightFloorPos(r) + 3*spacing.x, r.depth);
					door.SetLocked(r.ForceDoorRightLocked() || RandomDoorLockAtDepth(r.depth));
					r.SetRightDoor(door);
					r.PathRight().SetLeftDoor(door);
				}
				r.InitSpecialRoom();
				r.CalculatePositionInfo();
			}
			if (!debugAllActive) r.gameObject.SetActive(false);
		}
		foreach (Room r in passages)
		{
			GenerateRoomParts(r.parts, r, false);
		}
		
        for (int i = 0; i < rooms.Length; i++) if (debugAllActive) rooms[i].SetEnabledForDebug();
        
		// Only a new game builds the start rooms and creates the character.
		if (!loadingGame)
		{
			startRoomBelow.StartRoomBelow();
			yield return StartCoroutine(startRoom.StartRoom());
			Player.DoCreateCharacter();
		}
		
		generationProgress = 1.0f;
		generationGood = true;
	}

	public IEnumerator SpawnInitialContents(Room room)
	{
		if (!room.AllowInitialSpawns() || room == startRoom) yield break;
		
		if (room != startRoomBelow)
		{
			float monsterRate = BranchInfoFor(room).monsterRate * debugMonsterMultiplier;
			// Each pass continues while crnd.Next(monsterRate*10) exceeds 70, and the rate drops
			// by a quarter each time. Rate 10 draws from 100, then 75, then 56, which can no
			// longer exceed 70, so at most two leaders spawn.
			while (monsterRate > 0 && room.crnd.Next((int) (monsterRate * 10)) > 70)
			{
				monsterRate *= 0.75f;
				// Once generation has finished, spawns are spread over short random delays.
				if (generationProgress >= 1)
					yield return new WaitForSeconds(Random.value * 0.2f);
				
				Creature creature = GenerateCreature(room, false, AllowSpecial);
				if (!creature) break;
				
				string[] groupWith = creature.monsterType.groupWith;
				if (creature.monsterType.groupSize > 1)
				{
					// groupCount is groupSize plus creature.rnd.Next(3) minus 2. Each member takes
					// a random groupWith type if the list is non-empty, otherwise the leader's
					// type.
					int groupCount = creature.monsterType.groupSize + creature.rnd.Next(3) - 2;
					MonsterType groupType = creature.monsterType;
					for (int i = 0; i < groupCount; i++)
					{
						if (groupWith.Length > 0)
							groupType = MonsterTypeNamed(creature.rnd.Next<string>(groupWith));
						GenerateMonster(creature.transform.position, groupType);
					}
				}
				else if (groupWith.Length > 0)
				{
					for (int i = 0; i < groupWith.Length; i++)
						GenerateMonster(creature.transform.position, MonsterTypeNamed(groupWith[i]));
				}
			}
		}
		
		// In co-op the room's stream is reseeded from Unity's global Random before items are
		// rolled.
		if (gameMode == GameMode.CoOp)
			room.rnd = new RandomStream(Random.Range(1, 999999999));
		
		if (room.ItemsDesirable())
		{
			// Depth uses integer division, so depth 25 gives 2 + 16 = 18 before the multiplier.
			float itemRate = (room.depth / 10 + 16) * debugItemMultiplier;
			bool deadEnd = room.IsDeadEnd();
			// A dead end always gets one item without a draw. After that a pass runs while
			// crnd.Next(itemRate) exceeds 6, and the rate shrinks by 30%: from 18 the draws use
			// 18, 12 and 8, then 6 cannot exceed 6.
			while (deadEnd || room.crnd.Next((int) itemRate) > 6)
			{
				deadEnd = false;
				itemRate *= 0.7f;
				if (generationProgress >= 1)
					yield return new WaitForSeconds(Random.value * 0.2f);
				
				GenerateItem(room);
			}
			if (room.crnd.NextSingle() <= mushrooms.rate)
				Mushroom.MakePatch(room);
		}
	}

	public IEnumerator Prewarm(Room room)
	{
		// Progress 0 or 1 means idle, and any other value makes this call return at once.
		if (prewarmingProgress != 1 && prewarmingProgress != 0) yield break;
		prewarmingProgress = 0.005f;
		
		if (room)
		{
			int maxInstances = 10;
			var instances = new List<GameObject>(maxInstances);
			if (WI.preloadAssets)
			{
				int[] selection = MonsterLikelySelection(room.branch, room.depth);
				for (int i = 0; i < selection.Length && instances.Count < maxInstances; i++)
				{
					// With one selection entry the divisor is kept at 1, not zero.
					prewarmingProgress = 0.95f * i / Mathf.Max(selection.Length - 1, 1) + 0.005f;
					MonsterType type = monsterTypes[selection[i]];
					// Two named types are skipped, as are types whose countGenerated exceeds
					// kills.
					if (type.name != "winged gargoyle" && type.name != "pixie" && type.kills >= type.countGenerated)
					{
						GameObject prefab = type.GetPrefab();
						if (prefab)
						{
							GameObject instance = Instantiate(prefab, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;
							// Removing these components leaves a copy with no creature or AI
							// behaviour, placed at y 1000 and kept for one frame.
							Destroy(instance.GetComponent<Creature>());
							Destroy(instance.GetComponent<MonsterAI>());
							instances.Add(instance);
							yield return null;
						}
					}
				}
				yield return Resources.UnloadUnusedAssets();
			}
			
			System.GC.Collect();
			foreach (GameObject instance in instances)
				Destroy(instance);
		}
		else
		{
			// Without a room, every non-human type of difficulty 3 or less is instantiated and
			// destroyed one per frame. Counting them first lets progress climb in equal steps to
			// 0.995, and a count of zero skips the loop so no division happens.
			int easyCount = 0;
			foreach (MonsterType type in monsterTypes)
				if (type.difficulty <= 3 && type.race != Race.Human)
					easyCount++;
			
			foreach (MonsterType type in monsterTypes)
			{
				if (type.difficulty <= 3 && type.race != Race.Human)
				{
					prewarmingProgress += 0.99f / easyCount;
					GameObject prefab = type.GetPrefab();
					if (prefab)
					{
						GameObject instance = Instantiate<GameObject>(prefab);
						Destroy(instance);
					}
					yield return null;
				}
			}
			System.GC.Collect();
		}
		
		prewarmingProgress = 1;
	}
}
