using UnityEngine;

/// <summary>
/// One depth of the map: its rooms left to right, the passages between them and its traps.
/// Layers are grouped in threes into sections; each section has its own minimap page.
/// </summary>
public class MapLayer
{
	public Room[] rooms = new Room[0];
	public Room[] passages = new Room[0];
	public TrapPlaced[] traps = new TrapPlaced[0];
	public bool isTopOfSection;
	/// <summary>The layer's own stream, drawn once from the dungeon stream (trap placement).</summary>
	public RandomStream rnd;

	public MapLayer(int depth, RandomStream dungeonRnd)
	{
		isTopOfSection = TopOfSection(depth) == depth;
		rnd = new RandomStream(dungeonRnd.Next());
	}

	/// <summary>Removes everything a failed generation attempt built on this layer.</summary>
	public virtual void DestroyRooms()
	{
		foreach (Room r in rooms) if (r) Object.Destroy(r.gameObject);
		foreach (Room r in passages) if (r) Object.Destroy(r.gameObject);
		foreach (TrapPlaced t in traps) if (t) Object.Destroy(t.gameObject);
		rooms = new Room[0];
		passages = new Room[0];
		traps = new TrapPlaced[0];
	}

	public static int TopOfSection(int depth)
	{
		return depth / 3 * 3;
	}

	public static bool SameSectionDepth(int a, int b)
	{
		return TopOfSection(a) == TopOfSection(b);
	}

	public static bool SameSection(Room a, Room b)
	{
		return a && b && a.branch == b.branch && SameSectionDepth(a.depth, b.depth);
	}

	/// <summary>
	/// The hardest monster difficulty a depth calls for: it climbs evenly from 1 at the top to the
	/// hardest type in the table at the bottom layer.
	/// </summary>
	internal static int DifficultyAt(int depth)
	{
		Dungeon d = Dungeon.instance;
		int maxDifficulty = 1;
		foreach (MonsterType m in d.monsterTypes) maxDifficulty = Mathf.Max(maxDifficulty, m.difficulty);
		return 1 + Mathf.Max(0, depth) * maxDifficulty / Mathf.Max(1, d.mapHeight - 1);
	}

	public static bool MonsterEasyEnoughForRoom(MonsterType m, Room r, int slack)
	{
		return m.difficulty <= DifficultyAt(r.depth) + slack;
	}
}
