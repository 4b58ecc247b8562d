using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Start-up, the room index, map geometry, the union-find of room sets, and the lookups of monster
/// and item types by name.
/// </summary>
public partial class Dungeon : MonoBehaviour
{
	List<Room> roomList = new List<Room>();
	Room[] roomListFor;
	Dictionary<int, MonFreq> likelyCache = new Dictionary<int, MonFreq>();

	public virtual void Awake()
	{
		instance = this;
		dungeonBranchInfo = new BranchInfo { theName = "the Dungeons", customParts = dungeonParts };
		branchArray = new BranchInfo[nBranch];
		branchArray[(int)Branch.Main] = dungeonBranchInfo;
		branchArray[(int)Branch.GnomishMines] = gnomishMines;
		branchArray[(int)Branch.FortLudios] = fortLudios;
		monsterTypeDict = new Dictionary<string, MonsterType>();
		for (int i = 0; i < monsterTypes.Length; i++)
		{
			monsterTypes[i].index = i;
			if (!monsterTypeDict.ContainsKey(monsterTypes[i].name)) monsterTypeDict[monsterTypes[i].name] = monsterTypes[i];
		}
		// Eggs hold the youngest form of each egg-laying species.
		var hatchlings = new List<MonsterType>();
		foreach (MonsterType m in monsterTypes)
			if (m.reproduction == Sprog.Egg && !hatchlings.Contains(m.YoungestForm())) hatchlings.Add(m.YoungestForm());
		eggHatchlingTypes = hatchlings.ToArray();
		for (int i = 0; i < itemTypes.Length; i++) itemTypes[i].index = i;
		rnd = new RandomStream(seed);
		mapLayer = new MapLayer[mapHeight];
		roomIndex = new Room[mapWidth * (mapHeight + 2)];
	}

	/// <summary>
	/// Builds the dungeon from seed. The same seed always gives the same dungeon, which is how a
	/// save is reloaded; callers wait on generating.
	/// </summary>
	public virtual void Generate()
	{
		rnd = new RandomStream(seed);
		generating = StartCoroutine(GenerateRoutine());
	}

	// --- room index ---

	/// <summary>
	/// Gives the room its save index (in order of indexing, which is fixed by the seed) and marks
	/// its cells in the index. Row 0 is depth -1, the start room's layer.
	/// </summary>
	public virtual void IndexRoom(Room r)
	{
		if (roomListFor != roomIndex)
		{
			roomList = new List<Room>();
			roomListFor = roomIndex;
			serializedComponents = new Component[0];
		}
		if (!roomList.Contains(r))
		{
			r.index = roomList.Count;
			roomList.Add(r);
			var list = new List<Component>(serializedComponents);
			list.AddRange(r.GetComponentsInChildren<Interactive>(true));
			serializedComponents = list.ToArray();
		}
		int row = r.depth + 1;
		if (row < 0 || (row + 1) * mapWidth > roomIndex.Length) return;
		for (int cx = 0; cx < mapWidth; cx++) if (roomIndex[row * mapWidth + cx] == r) roomIndex[row * mapWidth + cx] = null;
		for (int cx = Mathf.Max(0, Mathf.FloorToInt(r.x)); cx < Mathf.Min(mapWidth, Mathf.CeilToInt(r.x + r.width)); cx++)
			roomIndex[row * mapWidth + cx] = r;
	}

	/// <summary>The room covering map cell x at depth y. Cells past the index are searched for.</summary>
	public virtual Room RoomAt(int x, int y)
	{
		if (x >= 0 && x < mapWidth && roomIndex != null)
		{
			int i = (y + 1) * mapWidth + x;
			return i >= 0 && i < roomIndex.Length ? roomIndex[i] : null;
		}
		MapLayer ml = GetMapLayer(y);
		if (ml == null) return null;
		foreach (Room[] rs in new[] { ml.rooms, ml.passages })
			foreach (Room r in rs) if (r && x >= r.x && x < r.x + r.width) return r;
		return null;
	}

	/// <summary>A point belongs to the room whose floor is at or just below it.</summary>
	public virtual Room RoomAt(Vector3 pos)
	{
		return RoomAt(Mathf.FloorToInt(pos.x), Mathf.CeilToInt(pos.y / spacing.y - 0.02f));
	}

	public virtual Room RoomAtIndex(int i)
	{
		return i >= 0 && i < roomList.Count ? roomList[i] : null;
	}

	// --- geometry: floor tiles are 2*spacing.x wide, one spacing.x in from each end wall ---

	public virtual float FloorY(Room r) { return r.depth * spacing.y; }
	public virtual float LeftFloorPos(Room r) { return r.x + spacing.x; }
	public virtual float RightFloorPos(Room r) { return r.x + r.width - 3 * spacing.x; }

	// --- room sets: knownSet is the parent link of a union-find over the rooms array ---

	public virtual int FindRoomSet(Room[] rooms, int set)
	{
		int root = set;
		while (rooms[root].knownSet != root) root = rooms[root].knownSet;
		// Path compression keeps later finds short.
		while (rooms[set].knownSet != root)
		{
			int next = rooms[set].knownSet;
			rooms[set].knownSet = root;
			set = next;
		}
		return root;
	}

	public virtual void MergeRoomSets(Room[] rooms, int a, int b)
	{
		int ra = FindRoomSet(rooms, a), rb = FindRoomSet(rooms, b);
		if (ra == rb) return;
		if (ra < rb) rooms[rb].knownSet = ra;
		else rooms[ra].knownSet = rb;
	}

	/// <summary>Lowest weight first; equal weights keep generation order, so the result is fixed.</summary>
	public virtual void SortRoomConnections(RoomConnection[] connections)
	{
		var order = new Dictionary<RoomConnection, int>();
		for (int i = 0; i < connections.Length; i++) order[connections[i]] = i;
		Array.Sort(connections, (p, q) => p.weight != q.weight ? p.weight.CompareTo(q.weight) : order[p].CompareTo(order[q]));
	}

	/// <summary>Doors are locked more often deeper down: 10% at the top, 40% at the bottom.</summary>
	public virtual bool RandomDoorLockAtDepth(int depth)
	{
		return rnd.NextDouble() < 0.1 + 0.3 * depth / mapHeight;
	}

	// --- monster choice ---

	/// <summary>
	/// Indices of the monster types likely at this depth, most frequent first: those whose
	/// difficulty is within 8 below the depth's level (or any easier one if none are). freq holds
	/// the matching frequencies for weighted picks. The branch only keys the cache.
	/// </summary>
	public virtual int[] MonsterLikelySelection(Branch b, int depth)
	{
		return LikelyAt(b, depth).likely;
	}

	MonFreq LikelyAt(Branch b, int depth)
	{
		int key = (int)b * 100000 + depth;
		MonFreq mf;
		if (likelyCache.TryGetValue(key, out mf)) return mf;
		int level = MapLayer.DifficultyAt(depth);
		var l = new List<int>();
		foreach (int window in new[] { 8, int.MaxValue / 2 })
		{
			if (l.Count > 0) break;
			for (int i = 0; i < monsterTypes.Length; i++)
				if (monsterTypes[i].frequency > 0 && monsterTypes[i].difficulty <= level && monsterTypes[i].difficulty > level - window) l.Add(i);
		}
		l.Sort((p, q) => monsterTypes[p].frequency != monsterTypes[q].frequency ? monsterTypes[q].frequency.CompareTo(monsterTypes[p].frequency) : p.CompareTo(q));
		mf.likely = l.ToArray();
		mf.freq = new int[mf.likely.Length];
		for (int i = 0; i < mf.likely.Length; i++) mf.freq[i] = monsterTypes[mf.likely[i]].frequency;
		likelyCache[key] = mf;
		return mf;
	}

	/// <summary>Room spawns may include special monsters, though never hidden ("_") types.</summary>
	public static bool AllowSpecial(MonsterType m)
	{
		return !m.name.StartsWith("_");
	}

	/// <summary>
	/// True for ordinary monsters: not hidden, not unique (at most one generated) and not a
	/// player class.
	/// </summary>
	public static bool NotAllowSpecial(MonsterType m)
	{
		return AllowSpecial(m) && m.maxGenerated != 1 && m.PlayerClassInfo() == null;
	}

	// --- item types by name ---

	static ItemType[] TypesCalled(string name)
	{
		Dungeon d = instance;
		if (d.itemTypeNameHash == null)
		{
			d.itemTypeNameHash = new Hashtable();
			foreach (ItemType it in d.itemTypes)
			{
				var l = d.itemTypeNameHash[it.identifiedName] as List<ItemType>;
				if (l == null) d.itemTypeNameHash[it.identifiedName] = l = new List<ItemType>();
				l.Add(it);
			}
		}
		var found = d.itemTypeNameHash[name] as List<ItemType>;
		return found == null ? new ItemType[0] : found.ToArray();
	}

	/// <summary>The type with this exact name in this category.</summary>
	public static ItemType ItemTypeNamed(string name, ItemCategory category)
	{
		foreach (ItemType it in TypesCalled(name)) if (it.category == category) return it;
		Debug.LogError("No item type " + name + " (" + category + ")");
		return null;
	}

	/// <summary>One of the types with this name, or failing that of the types ending in it.</summary>
	public static ItemType ItemTypeNamed(string name, RandomStream r)
	{
		ItemType[] types = TypesCalled(name);
		if (types.Length == 0) types = ItemTypesNamed(name);
		return types.Length == 0 ? null : r.Next(types);
	}

	public static ItemType ItemTypeOnlyNamed(string name)
	{
		ItemType[] types = TypesCalled(name);
		if (types.Length == 0) Debug.LogError("No item type " + name);
		return types.Length == 0 ? null : types[0];
	}

	/// <summary>Every type named name or "... name", e.g. "mushroom" gives red and blue mushrooms.</summary>
	public static ItemType[] ItemTypesNamed(string name)
	{
		var l = new List<ItemType>();
		foreach (ItemType it in instance.itemTypes)
			if (it.identifiedName == name || it.identifiedName.EndsWith(" " + name)) l.Add(it);
		return l.ToArray();
	}

	// --- effects, icons and progress ---

	/// <summary>A scene copy of an effect prefab, kept under the dungeon so each user owns one.</summary>
	public static GameObject InstantiateEffect(GameObject effect)
	{
		if (!effect) return null;
		GameObject g = (GameObject)Instantiate(effect);
		if (instance) g.transform.parent = instance.transform;
		return g;
	}

	/// <summary>
	/// The icon of an appearance in one of its variants (e.g. an egg colour), cached on the
	/// appearance. Without a prerendered icon for that variant the broken icon stands in.
	/// </summary>
	public static Texture AppearanceIcon(Appearance a, ItemCategory category, int variant, GameObject model)
	{
		if (a == null) return instance.brokenIcon;
		if (a.icons == null || a.icons.Length <= variant) Array.Resize(ref a.icons, variant + 1);
		if (!a.icons[variant])
			a.icons[variant] = a.prerenderedIcons != null && variant < a.prerenderedIcons.Length && a.prerenderedIcons[variant] ? a.prerenderedIcons[variant] : instance.brokenIcon;
		return a.icons[variant];
	}

	/// <summary>
	/// Prepares every item type's icon, a few per frame, then marks the icons as made with the
	/// persistent /GeneratedIcons object. With all false, icons already made are kept.
	/// </summary>
	public virtual IEnumerator RenderIcons(bool all)
	{
		if (generatedIcons && !all && !rerenderIcons) yield break;
		renderingIcon = true;
		for (int i = 0; i < itemTypes.Length; i++)
		{
			itemTypes[i].Icon();
			if (i % 20 == 19) yield return null;
		}
		renderingIcon = false;
		if (!generatedIcons)
		{
			GameObject g = GameObject.Find("/GeneratedIcons");
			if (!g) g = new GameObject("GeneratedIcons");
			generatedIcons = g.GetComponent<GeneratedIcons>();
			if (!generatedIcons) generatedIcons = g.AddComponent<GeneratedIcons>();
		}
	}

	public static float PrewarmProgress()
	{
		return prewarmingProgress;
	}

	/// <summary>Editor check colour: red outside every room, yellow inside a wall, green in a room.</summary>
	public virtual Color IsWallQuickDebug(Vector3 pos)
	{
		Room r = RoomAt(pos);
		if (!r) return Color.red;
		foreach (Collider c in r.Colliders())
			if (c && !c.isTrigger && c.bounds.Contains(pos)) return Color.yellow;
		return Color.green;
	}
}
