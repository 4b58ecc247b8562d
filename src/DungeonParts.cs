using UnityEngine;
using System;

/// <summary>
/// The room factory of one branch. It makes the Room objects (under the current parent) and
/// doors; Dungeon.GenerateRoomParts then gives a room its floor, ceiling, walls and ladders as box
/// colliders. The art is blank: only colliders and components are built. Heights follow the layer
/// spacing: rooms are 0.7 of it high, doorways and passages 0.35, and the floor slab fills the rest
/// down to the ceiling of the room below.
/// </summary>
[Serializable]
public class DungeonParts
{
	[NonSerialized] public Branch branch;
	public AudioReverbPreset reverbRoom = AudioReverbPreset.Room;
	public AudioReverbPreset reverbPassage = AudioReverbPreset.Hallway;
	public GameObject doorPrefab;
	/// <summary>Prefabs asked for by name, such as a special room's door ("DoorWineCellar").</summary>
	public GameObject[] namedPrefabs = new GameObject[0];
	/// <summary>Laid into the start room, from its origin at the hole: where the player leaves the dungeon.</summary>
	public GameObject startRoomWayOut;
	[NonSerialized] GameObject currentParent;

	internal static float LayerHeight() { return Mathf.Abs(Dungeon.instance.spacing.y); }
	internal static float RoomHeight() { return 0.7f * LayerHeight(); }
	internal static float DoorwayHeight() { return 0.35f * LayerHeight(); }
	internal const float zCenter = 0.85f, zSize = 6f;

	public virtual void SetCurrentParent(GameObject parent)
	{
		currentParent = parent;
	}

	/// <summary>A branch's own parts use the main parts for whatever they leave unset.</summary>
	public virtual void Fallback(DungeonParts defaults)
	{
		if (defaults == null || defaults == this) return;
		if (!doorPrefab) doorPrefab = defaults.doorPrefab;
		if (namedPrefabs == null || namedPrefabs.Length == 0) namedPrefabs = defaults.namedPrefabs;
		if (reverbRoom == AudioReverbPreset.Off) reverbRoom = defaults.reverbRoom;
		if (reverbPassage == AudioReverbPreset.Off) reverbPassage = defaults.reverbPassage;
	}

	public virtual Room NormalRoom(float x, int depth, int width)
	{
		return MakeRoom("Room", x, depth, width);
	}

	public virtual Room PassageRoom(float x, int depth, int width)
	{
		Room r = MakeRoom("Passage", x, depth, width);
		r.isPassage = true;
		return r;
	}

	/// <summary>A copy of a prebuilt room; it keeps the prefab's width, links and contents.</summary>
	public virtual Room SpecialRoom(Room prefab, float x, int depth)
	{
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(prefab.gameObject, new Vector3(x, depth * Dungeon.instance.spacing.y, 0), Quaternion.identity);
		g.name = prefab.name;
		Place(g, new Vector3(x, depth * Dungeon.instance.spacing.y, 0));
		return Setup(g.GetComponent<Room>(), x, depth, prefab.width);
	}

	/// <summary>
	/// The room above layer 0 where the class is chosen: 16 wide, centred on the hole at holeX that
	/// leads down, built at once because it is never in the generated room list.
	/// </summary>
	public virtual Room StartRoom(float holeX)
	{
		Room r = MakeRoom("StartRoom", holeX - 8, -1, 16);
		r.transform.position = new Vector3(holeX, r.transform.position.y, 0);
		float hole = 2 * Dungeon.instance.spacing.x, slab = LayerHeight() - RoomHeight(), h = RoomHeight();
		Box(r.gameObject, "FloorL", new Vector3(-4, -slab / 2, zCenter), new Vector3(8, slab, zSize), Layers.Wall, false);
		Box(r.gameObject, "FloorR", new Vector3((hole + 8) / 2, -slab / 2, zCenter), new Vector3(8 - hole, slab, zSize), Layers.Wall, false);
		Box(r.gameObject, "Ceiling", new Vector3(0, h + 0.25f, zCenter), new Vector3(16, 0.5f, zSize), Layers.Wall, false);
		Box(r.gameObject, "WallL", new Vector3(-8.5f, h / 2, zCenter), new Vector3(1, h, zSize), Layers.Wall, false);
		Box(r.gameObject, "WallR", new Vector3(8.5f, h / 2, zCenter), new Vector3(1, h, zSize), Layers.Wall, false);
		((GameObject)UnityEngine.Object.Instantiate(startRoomWayOut, r.transform.position, Quaternion.identity)).transform.parent = r.transform;
		return r;
	}

	/// <summary>A closed door at x on the floor of depth; prefabName picks a named prefab instead.</summary>
	public virtual Door MakeBuiltDoor(float x, int depth, string prefabName = null)
	{
		GameObject prefab = doorPrefab;
		if (!string.IsNullOrEmpty(prefabName))
			foreach (GameObject p in namedPrefabs) if (p && p.name == prefabName) prefab = p;
		GameObject g = prefab ? (GameObject)UnityEngine.Object.Instantiate(prefab) : new GameObject("Door");
		Place(g, new Vector3(x, depth * Dungeon.instance.spacing.y, 0));
		Door d = g.GetComponent<Door>();
		if (!d) d = g.AddComponent<Door>();
		if (!d.built)
		{
			float h = DoorwayHeight();
			d.door = Box(g, "door", new Vector3(0, h / 2, 0), new Vector3(0.3f, h, 2.5f), Layers.Door, false);
			d.door.transform.localPosition = new Vector3(0, 0, zCenter);
			GameObject lockObject = new GameObject("lock");
			lockObject.transform.parent = d.door.transform;
			lockObject.transform.localPosition = new Vector3(0, h / 2, -0.2f);
			d.lockRenderer = lockObject.AddComponent<MeshRenderer>();
			d.lockRenderer.enabled = false;
			d.built = true;
		}
		return d;
	}

	Room MakeRoom(string name, float x, int depth, float width)
	{
		GameObject g = new GameObject(name);
		Place(g, new Vector3(x, depth * Dungeon.instance.spacing.y, 0));
		return Setup(g.AddComponent<Room>(), x, depth, width);
	}

	Room Setup(Room r, float x, int depth, float width)
	{
		r.x = x;
		r.depth = depth;
		r.width = width;
		r.branch = branch;
		r.parts = this;
		return r;
	}

	void Place(GameObject g, Vector3 position)
	{
		if (currentParent) g.transform.parent = currentParent.transform;
		g.transform.position = position;
	}

	/// <summary>A child with one box collider; center is local to the parent.</summary>
	internal static GameObject Box(GameObject parent, string name, Vector3 center, Vector3 size, int layer, bool trigger)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.transform.localPosition = Vector3.zero;
		g.layer = layer;
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.center = center;
		b.size = size;
		b.isTrigger = trigger;
		return g;
	}
}
