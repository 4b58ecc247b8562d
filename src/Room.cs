using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One room or passage of the map. x is its left edge and width its extent in world units; its
/// floor is at depth * spacing.y. Floor tiles are 2*spacing.x wide and start one spacing.x in from
/// each wall, so holes (up, down) sit at odd multiples of spacing.x. up and down always end with a
/// null entry. Rooms near the player are enabled; the rest are suspended and inactive.
/// </summary>
[Serializable]
public class Room : MonoBehaviour
{
	public static float creatureMinDoorDistance = 0.6f;

	public float x;
	public int depth;
	public float width;
	public Branch branch;
	public bool isPassage;
	// Prefab settings: allowed links, forced doors, a fixed ladder position (from x, -1 none).
	public bool allowUp = true, allowDown = true, allowLeft = true, allowRight = true;
	public bool forceDoorLeft, forceDoorRight, forceDoorLeftLocked, forceDoorRightLocked;
	public string rightDoorPrefab;
	public float forceLadderPos = -1;
	public bool allowInitialSpawns = true;
	/// <summary>Creatures a prebuilt room brings out when it is first filled, count of each.</summary>
	public CreatureSpawn[] creatureSpawns = new CreatureSpawn[0];
	public TeleportPrevention teleportPrevention;

	[NonSerialized] public int index = -1;
	[NonSerialized] public DungeonParts parts;
	[NonSerialized] public int knownSet;
	[NonSerialized] public RandomStream rnd;
	[NonSerialized] public RandomStream crnd;
	[NonSerialized] public RoomVerticalConnection[] up = new RoomVerticalConnection[1];
	[NonSerialized] public RoomVerticalConnection[] down = new RoomVerticalConnection[1];
	[NonSerialized] public bool suspended = true;
	[NonSerialized] public bool magicMapped;
	[NonSerialized] public bool teleportAllowed = true;
	[NonSerialized] public Visibility visibility;

	Room leftPath, rightPath;
	Door leftDoor, rightDoor;
	bool visited, everEnabled, lit = true;
	RoomPositionInfo positionInfo;
	List<SpecialWallsInfo> plannedWalls = new List<SpecialWallsInfo>();
	List<SpecialWalls> walls = new List<SpecialWalls>();
	List<TriggerEffect> triggers = new List<TriggerEffect>();
	List<Creature> suspendedObjects = new List<Creature>();
	List<string> extraCreatures = new List<string>(), extraItems = new List<string>();
	string extraAnim;
	string[] extraTags = new string[0];
	Collider[] colliders = new Collider[0];
	ClimbZone[] climbZones = new ClimbZone[0];
	FlickerLight[] lights = new FlickerLight[0];
	FlickerLightBasic[] basicLights = new FlickerLightBasic[0];
	AlternateMaterials[] alternates = new AlternateMaterials[0];
	/// <summary>Creatures other than the player registered here by Dungeon.SetCreatureAt.</summary>
	internal List<Creature> creatures = new List<Creature>();
	static List<Room> activeRooms = new List<Room>();
	/// <summary>The room the view belongs to: the one the player entered, or the one a location choice looks into.</summary>
	[NonSerialized] public static Room viewed;

	// --- links ---

	public virtual bool UpAllowed() { return allowUp; }
	public virtual bool DownAllowed() { return allowDown; }
	public virtual bool LeftAllowed() { return allowLeft && !HasLeftOnlySpecialWalls(); }
	public virtual bool RightAllowed() { return allowRight && !HasRightOnlySpecialWalls(); }
	public virtual bool HasPathLeft() { return leftPath; }
	public virtual bool HasPathRight() { return rightPath; }
	public virtual bool HasPathUp() { return up[0] != null; }
	public virtual bool HasPathDown() { return down[0] != null; }
	public virtual Room PathLeft() { return leftPath; }
	public virtual Room PathRight() { return rightPath; }
	public virtual void SetLeftPath(Room r) { leftPath = r; }
	public virtual void SetRightPath(Room r) { rightPath = r; }
	public virtual Door DoorLeft() { return leftDoor; }
	public virtual Door DoorRight() { return rightDoor; }
	public virtual bool ForceDoorLeft() { return forceDoorLeft; }
	public virtual bool ForceDoorRight() { return forceDoorRight; }
	public virtual bool ForceDoorLeftLocked() { return forceDoorLeftLocked; }
	public virtual bool ForceDoorRightLocked() { return forceDoorRightLocked; }

	public virtual float ForceLadderPos()
	{
		return forceLadderPos < 0 ? -1 : x + forceLadderPos;
	}

	/// <summary>This room is to the right of its left door.</summary>
	public virtual void SetLeftDoor(Door d)
	{
		leftDoor = d;
		if (d) { d.positionInfoR = Info(); d.UpdatePositionInfo(); }
	}

	public virtual void SetRightDoor(Door d)
	{
		rightDoor = d;
		if (d) { d.positionInfoL = Info(); d.UpdatePositionInfo(); }
	}

	public virtual void SetRightDoorExtra(bool force, bool locked, string doorPrefabName)
	{
		forceDoorRight = force;
		forceDoorRightLocked = locked;
		rightDoorPrefab = doorPrefabName;
	}

	public virtual void MarkHoleUp(float pos, Room other, bool ladder) { up = Append(up, new RoomVerticalConnection(other, (int)pos, ladder)); }
	public virtual void MarkHoleDown(float pos, Room other, bool ladder) { down = Append(down, new RoomVerticalConnection(other, (int)pos, ladder)); }
	public virtual void UnmarkHolesDown() { down = new RoomVerticalConnection[1]; }

	static RoomVerticalConnection[] Append(RoomVerticalConnection[] a, RoomVerticalConnection c)
	{
		var n = new RoomVerticalConnection[a.Length + 1];
		Array.Copy(a, n, a.Length - 1);
		n[a.Length - 1] = c;
		return n;
	}

	static float HoleWidth() { return 2 * Dungeon.instance.spacing.x; }

	public virtual bool HoleDownAt(float px)
	{
		for (int i = 0; down[i] != null; i++)
			if (px >= down[i].holePos && px < down[i].holePos + HoleWidth()) return true;
		return false;
	}

	public virtual bool HasLadderWithin(Vector3 pos, float distance)
	{
		foreach (var a in new[] { up, down })
			for (int i = 0; a[i] != null; i++)
				if (a[i].ladder && Mathf.Abs(a[i].holePos + HoleWidth() / 2 - pos.x) <= distance) return true;
		return false;
	}

	public virtual void DebugUnlinkRooms()
	{
		leftPath = rightPath = null;
		up = new RoomVerticalConnection[1];
		down = new RoomVerticalConnection[1];
	}

	// --- generation ---

	/// <summary>
	/// Gives the room its streams (rnd for building, crnd for the first spawns) and, for a room
	/// still to be built, decides its lighting and which special walls it will get. Deciding walls
	/// here lets branch placement test HasLeftOnlySpecialWalls before the rooms are built.
	/// </summary>
	public virtual void SetRandom(RandomStream r)
	{
		Dungeon d = Dungeon.instance;
		rnd = r;
		crnd = new RandomStream(r.Next());
		lit = rnd.NextDouble() >= 0.6 * depth / d.mapHeight;
		plannedWalls.Clear();
		SpecialWallsSettings s = branch == Branch.Main ? d.specialWalls : branch == Branch.GnomishMines ? d.gnomishMines.specialWallsTunnels : null;
		if (s == null || isPassage || depth < 0 || transform.childCount > 1) return;
		if (d.debugSpecialWallIndex > 0 && s == d.specialWalls)
		{
			plannedWalls.Add(s.specials[d.debugSpecialWallIndex - 1]);
			return;
		}
		while (plannedWalls.Count < 2 && rnd.NextDouble() < s.baseRate)
		{
			var ok = new List<SpecialWallsInfo>();
			foreach (SpecialWallsInfo w in s.specials)
				if (w.minDepth <= depth && (w.maxCount <= 0 || w.count < w.maxCount) && !plannedWalls.Contains(w)) ok.Add(w);
			if (ok.Count == 0) break;
			plannedWalls.Add(ok[rnd.Next(ok.Count)]);
		}
	}

	/// <summary>The special walls chosen in SetRandom, for Dungeon.GenerateRoomParts to build.</summary>
	internal List<SpecialWallsInfo> PlannedWalls() { return plannedWalls; }

	internal void AddSpecialWalls(SpecialWalls w)
	{
		w.room = this;
		walls.Add(w);
	}

	/// <summary>
	/// Links the room to its doors, sets whether teleporting in is allowed, and collects the
	/// structural colliders, climb zones, lights and materials its children hold.
	/// </summary>
	public virtual void CalculatePositionInfo()
	{
		if (leftDoor) SetLeftDoor(leftDoor);
		if (rightDoor) SetRightDoor(rightDoor);
		teleportAllowed = teleportPrevention == TeleportPrevention.None && this != Dungeon.instance.startRoom;
		// Items and creatures lying in the room are not part of its structure.
		colliders = Array.FindAll(GetComponentsInChildren<Collider>(true), c => !c.GetComponentInParent<Item>() && !c.GetComponentInParent<Creature>());
		climbZones = GetComponentsInChildren<ClimbZone>(true);
		lights = GetComponentsInChildren<FlickerLight>(true);
		basicLights = GetComponentsInChildren<FlickerLightBasic>(true);
		alternates = GetComponentsInChildren<AlternateMaterials>(true);
	}

	internal RoomPositionInfo Info()
	{
		if (positionInfo == null) positionInfo = new RoomPositionInfo(this);
		return positionInfo;
	}

	internal Collider[] Colliders() { return colliders; }

	/// <summary>A prebuilt special room: its own special walls are registered.</summary>
	public virtual void InitSpecialRoom()
	{
		foreach (SpecialWalls w in GetComponentsInChildren<SpecialWalls>(true))
			if (!walls.Contains(w)) AddSpecialWalls(w);
	}

	public virtual void AddCreatureExtra(string[] creatureNames, string anim, string[] tags)
	{
		extraCreatures.AddRange(creatureNames);
		extraAnim = anim;
		extraTags = tags;
	}

	public virtual void AddItemsExtra(string[] items)
	{
		extraItems.AddRange(items);
	}

	/// <summary>
	/// Lights the start room and stands a candidate of each player class in it, facing the camera.
	/// Unless Dungeon.prechooseClass names one, the player picks a class from a list and its
	/// candidate steps up; Player.DoCreateCharacter then takes the one that stepped up.
	/// </summary>
	public virtual IEnumerator StartRoom()
	{
		teleportAllowed = false;
		Enable();
		ApplyVisibility(Visibility.Light);
		if (!activeRooms.Contains(this)) activeRooms.Add(this);
		var d = Dungeon.instance;
		var candidates = new List<Creature>();
		foreach (MonsterType mt in d.monsterTypes)
		{
			if (mt.PlayerClassInfo() == null) continue;
			var c = mt.Generate(new Vector3(transform.position.x - 2 - 1.5f * candidates.Count, FloorY(), d.creatureZ + 1), new RandomStream(rnd.Next()), false);
			if (!c) continue;
			c.transform.parent = transform;
			c.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
			var ai = c.GetComponent<MonsterAI>();
			if (ai) ai.enabled = false;
			// Bystanders, not foes: the player and the pet must not fight a class candidate.
			c.peace.Set(true);
			c.StartCoroutine(c.StartRoomBehavior(new Vector3(d.spacing.x, 0, d.creatureZ), mt.name == Dungeon.prechooseClass, true));
			candidates.Add(c);
		}
		if (!string.IsNullOrEmpty(Dungeon.prechooseClass) || candidates.Count == 0) yield break;
		var labels = candidates.ConvertAll(c => c.monsterType.Label1()).ToArray();
		do yield return WI.DoList(labels, null, "Choose Your Class", string.Empty, new string[0]);
		while (WI.messageAnswer < 0 || WI.messageAnswer >= labels.Length);
		var chosen = candidates[WI.messageAnswer];
		chosen.startRoomMode = Creature.StartRoomMode.StepUp;
		while (chosen && chosen.startRoomForwardness < 1) yield return null;
	}

	public virtual void StartRoomBelow()
	{
		Enable();
		ApplyVisibility(lit ? Visibility.Light : Visibility.Dark);
		if (!activeRooms.Contains(this)) activeRooms.Add(this);
	}

	public virtual void SetEnabledForDebug()
	{
		bool spawn = Dungeon.instance.debugRoomSpawns;
		if (!spawn) everEnabled = true;
		Enable();
		ApplyVisibility(lit ? Visibility.Light : Visibility.Dark);
	}

	// --- special walls ---

	public virtual bool HasSpecialWalls() { return plannedWalls.Count > 0 || walls.Count > 0; }
	public virtual bool HasLeftOnlySpecialWalls() { return HasWallsAt(SpecialWallsInfo.Position.LeftOnly); }
	public virtual bool HasRightOnlySpecialWalls() { return HasWallsAt(SpecialWallsInfo.Position.RightOnly); }

	bool HasWallsAt(SpecialWallsInfo.Position p)
	{
		foreach (SpecialWallsInfo w in plannedWalls) if (w.position == p) return true;
		foreach (SpecialWalls w in walls) if (w.type != null && w.type.position == p) return true;
		return false;
	}

	public virtual SpecialWalls SpecialWallsAtIndex(int i) { return i >= 0 && i < walls.Count ? walls[i] : null; }
	public virtual int SpecialWallsIndex(SpecialWalls w) { return walls.IndexOf(w); }

	public virtual SpecialWalls SpecialWallsAt(float px)
	{
		foreach (SpecialWalls w in walls)
			if (w && px >= w.transform.position.x && px < w.transform.position.x + w.Width()) return w;
		return null;
	}

	// --- connectivity ---

	static bool Open(Door d) { return !d || d.isOpen; }

	public virtual bool IsDirectlyXConnectedTo(Room r) { return r == this || (r && (r == leftPath || r == rightPath)); }
	public virtual bool IsDirectlyYConnectedTo(Room r) { return r == this || Linked(up, r) || Linked(down, r); }
	public virtual bool IsDirectlyConnectedTo(Room r) { return IsDirectlyXConnectedTo(r) || IsDirectlyYConnectedTo(r); }
	public virtual bool IsDirectlyVisiblyXConnectedTo(Room r) { return r == this || (r && ((r == leftPath && Open(leftDoor)) || (r == rightPath && Open(rightDoor)))); }
	public virtual bool IsDirectlyVisiblyConnectedTo(Room r) { return IsDirectlyVisiblyXConnectedTo(r) || IsDirectlyYConnectedTo(r); }

	static bool Linked(RoomVerticalConnection[] a, Room r)
	{
		if (!r) return false;
		for (int i = 0; a[i] != null; i++) if (a[i].room == r) return true;
		return false;
	}

	/// <summary>Seen along the row: no closed door lies between the two rooms.</summary>
	public virtual bool IsVisiblyXConnectedTo(Room r)
	{
		if (!r || r.depth != depth) return false;
		for (Room c = this; c; c = Open(c.leftDoor) ? c.leftPath : null) if (c == r) return true;
		for (Room c = this; c; c = Open(c.rightDoor) ? c.rightPath : null) if (c == r) return true;
		return false;
	}

	/// <summary>
	/// The control to steer by to reach target within range links: a sideways step, or on reaching
	/// a hole a climb (0,1) or drop (0,-1). Flag bits in moveFlags allow moving up (1), down (2),
	/// left (4) and right (8). Closed doors are passed only with canPassDoors, and locked ones
	/// not even then. Zero when there is no way.
	/// </summary>
	public virtual Vector2 FindConnectedRoom(Room target, float px, int range, bool canPassDoors, int moveFlags)
	{
		if (!target || target == this) return Vector2.zero;
		var first = new Dictionary<Room, Vector3>();
		var queue = new Queue<Room>();
		var dist = new Dictionary<Room, int>();
		dist[this] = 0;
		queue.Enqueue(this);
		float hw = HoleWidth();
		while (queue.Count > 0)
		{
			Room r = queue.Dequeue();
			if (dist[r] >= range) continue;
			var steps = new List<KeyValuePair<Room, Vector3>>();
			// A step is stored as (dx, dy, hole centre x); dy 0 means sideways.
			if ((moveFlags & 4) != 0 && r.leftPath && Passable(r.leftDoor, canPassDoors)) steps.Add(new KeyValuePair<Room, Vector3>(r.leftPath, new Vector3(-1, 0)));
			if ((moveFlags & 8) != 0 && r.rightPath && Passable(r.rightDoor, canPassDoors)) steps.Add(new KeyValuePair<Room, Vector3>(r.rightPath, new Vector3(1, 0)));
			if ((moveFlags & 1) != 0) for (int i = 0; r.up[i] != null; i++) if (r.up[i].ladder) steps.Add(new KeyValuePair<Room, Vector3>(r.up[i].room, new Vector3(0, 1, r.up[i].holePos + hw / 2)));
			if ((moveFlags & 2) != 0) for (int i = 0; r.down[i] != null; i++) steps.Add(new KeyValuePair<Room, Vector3>(r.down[i].room, new Vector3(0, -1, r.down[i].holePos + hw / 2)));
			foreach (var s in steps)
			{
				if (!s.Key || dist.ContainsKey(s.Key)) continue;
				dist[s.Key] = dist[r] + 1;
				first[s.Key] = r == this ? s.Value : first[r];
				if (s.Key == target)
				{
					Vector3 f = first[target];
					if (f.y == 0) return new Vector2(f.x, 0);
					// Walk to the hole first; under or over it, climb or drop.
					if (Mathf.Abs(f.z - px) > 0.15f) return new Vector2(Mathf.Sign(f.z - px), 0);
					return new Vector2(0, f.y);
				}
				queue.Enqueue(s.Key);
			}
		}
		return Vector2.zero;
	}

	static bool Passable(Door d, bool canPassDoors)
	{
		return !d || d.isOpen || (canPassDoors && (!d.locked || d.lockBroken));
	}

	public virtual bool IsDeadEnd()
	{
		int exits = (leftPath ? 1 : 0) + (rightPath ? 1 : 0);
		for (int i = 0; up[i] != null; i++) exits++;
		for (int i = 0; down[i] != null; i++) exits++;
		return exits <= 1;
	}

	public virtual bool AllowInitialSpawns() { return allowInitialSpawns && !isPassage; }

	/// <summary>Shops stock their own goods, and passages get none.</summary>
	public virtual bool ItemsDesirable()
	{
		if (isPassage) return false;
		foreach (SpecialWalls w in walls) if (w is Shop) return false;
		return true;
	}

	public virtual float FloorY() { return Dungeon.instance.FloorY(this); }

	public virtual Vector3 Center()
	{
		return new Vector3(x + width / 2, FloorY() + 0.5f, Dungeon.instance.creatureZ);
	}

	// --- creatures ---

	/// <summary>The registered creatures plus the player if the player is in this room.</summary>
	internal List<Creature> Occupants()
	{
		creatures.RemoveAll(c => !c);
		var l = new List<Creature>(creatures);
		if (Player.creature && !l.Contains(Player.creature) && Player.creature.CurrentRoom() == this) l.Add(Player.creature);
		return l;
	}

	public virtual Creature CreatureNearest(Vector3 pos, Creature exclude, Func<Creature, bool> predicate)
	{
		Creature best = null;
		float bestD = float.PositiveInfinity;
		foreach (Creature c in Occupants())
		{
			if (c == exclude || (predicate != null && !predicate(c))) continue;
			float sd = (c.transform.position - pos).sqrMagnitude;
			if (sd < bestD) { bestD = sd; best = c; }
		}
		return best;
	}

	/// <summary>
	/// Sets the creature's climb fields from the ladder or climb zone it is in: the zone's centre
	/// x, whether it is at the top or bottom end, and the rooms the zone joins.
	/// </summary>
	public virtual void UpdateClimbZoneInfo(Creature c)
	{
		c.climbZone = c.climbZoneTop = c.climbZoneBottom = false;
		c.climbZoneRoomAbove = c.climbZoneRoomBelow = null;
		Vector3 p = c.transform.position;
		var zones = new List<ClimbZone>(climbZones);
		for (int i = 0; down[i] != null; i++) if (down[i].room) zones.AddRange(down[i].room.climbZones);
		foreach (ClimbZone z in zones)
		{
			Collider col = z ? z.GetComponent<Collider>() : null;
			if (!col) continue;
			Bounds b = col.bounds;
			if (p.x < b.min.x || p.x > b.max.x || p.y < b.min.y - 0.05f || p.y > b.max.y + 0.05f) continue;
			c.climbZone = true;
			c.climbZoneX = b.center.x;
			c.climbZoneTop = z.top && p.y >= b.max.y - 0.05f;
			c.climbZoneBottom = z.bottom && p.y <= b.min.y + 0.05f;
			c.climbZoneRoomAbove = Dungeon.instance.RoomAt(new Vector3(b.center.x, b.max.y + 0.1f, p.z));
			c.climbZoneRoomBelow = Dungeon.instance.RoomAt(new Vector3(b.center.x, b.min.y + 0.1f, p.z));
			return;
		}
	}

	public virtual void AddTrigger(TriggerEffect t) { if (!triggers.Contains(t)) triggers.Add(t); }
	public virtual void RemoveTrigger(TriggerEffect t) { triggers.Remove(t); }

	/// <summary>Lets this room's triggers see a creature that moved (players use physics triggers).</summary>
	internal void CheckTriggers(Creature c)
	{
		foreach (TriggerEffect t in triggers.ToArray()) if (t) t.CheckCreature(c);
	}

	// --- player, activity and light ---

	public virtual bool EverVisited() { return visited; }
	public virtual bool EverEnabled() { return everEnabled; }
	public virtual bool IsLit() { return lit; }

	public virtual void FadeInDark()
	{
		lit = false;
		if (visibility == Visibility.Light) ApplyVisibility(Visibility.Dark);
	}

	/// <summary>Keeps the room's lights faded to its visibility.</summary>
	public virtual void Update()
	{
		float dim = visibility == Visibility.Light ? 1 : visibility == Visibility.Dark ? 0.25f : 0;
		foreach (FlickerLight l in lights) if (l) l.Dim(dim);
		foreach (FlickerLightBasic l in basicLights) if (l) l.Dim(dim);
	}

	void ApplyVisibility(Visibility v)
	{
		visibility = v;
		foreach (AlternateMaterials a in alternates) if (a) a.SetVisibility(v);
	}

	/// <summary>
	/// The rooms kept running around the player: this one, its neighbours left and right (and the
	/// room beyond a passage) and the rooms joined by holes.
	/// </summary>
	List<Room> Neighbourhood()
	{
		var l = new List<Room> { this };
		foreach (Room side in new[] { leftPath, rightPath })
			if (side)
			{
				l.Add(side);
				Room beyond = side == leftPath ? side.leftPath : side.rightPath;
				if (side.isPassage && beyond && !l.Contains(beyond)) l.Add(beyond);
			}
		foreach (var a in new[] { up, down })
			for (int i = 0; a[i] != null; i++) if (a[i].room && !l.Contains(a[i].room)) l.Add(a[i].room);
		return l;
	}

	public virtual void PlayerEnter()
	{
		if (this != Dungeon.instance.startRoom) global::StartRoom.finished = true;
		visited = true;
		viewed = this;
		ActivateAround();
		if (Minimap.instance && Player.creature) Minimap.instance.ShowRoom(this, 0, 1, 0, 1);
	}

	/// <summary>Shows and runs the rooms around this one as if the player stood here.</summary>
	public virtual void FakePlayerReenter()
	{
		viewed = this;
		ActivateAround();
	}

	void ActivateAround()
	{
		List<Room> around = Neighbourhood();
		foreach (Room r in activeRooms.ToArray()) if (r && !around.Contains(r)) r.Suspend();
		foreach (Room r in around)
		{
			r.Enable();
			bool seen = r == this || IsVisiblyXConnectedTo(r) || IsDirectlyYConnectedTo(r);
			r.ApplyVisibility(!seen ? Visibility.Disabled : r.lit ? Visibility.Light : Visibility.Dark);
		}
		activeRooms = around;
	}

	public virtual void PlayerExit()
	{
		if (Player.instance && Player.instance.currentSpecialWalls && Player.instance.currentSpecialWalls.room == this)
			Player.instance.currentSpecialWalls = null;
	}

	/// <summary>Suspends this room and the rooms around it.</summary>
	public virtual void SuspendConnected()
	{
		foreach (Room r in Neighbourhood())
		{
			r.Suspend();
			activeRooms.Remove(r);
		}
	}

	/// <summary>A creature of a suspended room is switched off until the room runs again.</summary>
	public virtual void AddSuspendedObject(Creature c)
	{
		if (!suspendedObjects.Contains(c)) suspendedObjects.Add(c);
		c.gameObject.SetActive(false);
	}

	void Suspend()
	{
		if (suspended) return;
		suspended = true;
		ApplyVisibility(Visibility.Disabled);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the room. The first time (outside a load, which restores contents) it is filled: its
	/// random contents, the extra creatures and items generation asked for, its own creature
	/// spawns and its special walls.
	/// </summary>
	void Enable()
	{
		if (!gameObject.activeSelf) gameObject.SetActive(true);
		suspended = false;
		foreach (Creature c in suspendedObjects) if (c) c.gameObject.SetActive(true);
		suspendedObjects.Clear();
		if (everEnabled) return;
		everEnabled = true;
		if (Dungeon.loadingGame) return;
		Dungeon d = Dungeon.instance;
		d.StartCoroutine(d.SpawnInitialContents(this));
		foreach (string n in extraCreatures)
		{
			Creature c = d.GenerateMonster(RandomFloorPosition(), Dungeon.MonsterTypeNamed(n));
			if (!c) continue;
			foreach (string t in extraTags) c.AddTag(t);
			if (!string.IsNullOrEmpty(extraAnim)) c.CrossFadeAnimation(extraAnim);
		}
		foreach (CreatureSpawn s in creatureSpawns)
			for (int i = 0; i < s.count; i++) d.GenerateMonster(RandomFloorPosition(), Dungeon.MonsterTypeNamed(s.creature));
		foreach (string n in extraItems)
			foreach (Item it in Item.GenerateNamedItems(n, rnd, this)) if (it) it.DropNear(RandomFloorPosition(), rnd);
		foreach (SpecialWalls w in walls) if (w) w.Populate();
	}

	/// <summary>A point on a floor tile of this room that is not over a hole.</summary>
	internal Vector3 RandomFloorPosition()
	{
		Dungeon d = Dungeon.instance;
		float tile = HoleWidth();
		int tiles = Mathf.Max(1, (int)((d.RightFloorPos(this) - d.LeftFloorPos(this)) / tile) + 1);
		float px = x + width / 2;
		for (int tries = 0; tries < 10; tries++)
		{
			px = d.LeftFloorPos(this) + rnd.Next(tiles) * tile + rnd.NextSingle() * tile;
			if (!HoleDownAt(px)) break;
		}
		return new Vector3(px, FloorY() + 0.05f, d.creatureZ);
	}

	// --- save ---

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("visited", visited);
		t.Add("enabled", everEnabled);
		t.Add("magicMapped", magicMapped);
		t.Add("dark", !lit);
		if (leftDoor) leftDoor.SerializeTo(t.Add("doorL"));
		if (rightDoor) rightDoor.SerializeTo(t.Add("doorR"));
		for (int i = 0; i < walls.Count; i++) walls[i].SerializeTo(t.Add("wall" + i));
	}

	public virtual void DeserializeEarly(TextTree t)
	{
		if (t == null) return;
		visited = t.GetBoolean("visited");
		everEnabled = t.GetBoolean("enabled");
		magicMapped = t.GetBoolean("magicMapped");
		lit = !t.GetBoolean("dark");
		if (leftDoor && t.Subtree("doorL") != null) leftDoor.Deserialize(t.Subtree("doorL"));
		if (rightDoor && t.Subtree("doorR") != null) rightDoor.Deserialize(t.Subtree("doorR"));
		for (int i = 0; i < walls.Count; i++) if (t.Subtree("wall" + i) != null) walls[i].Deserialize(t.Subtree("wall" + i));
	}

	/// <summary>Links to creatures and items, which exist only after the early pass.</summary>
	public virtual void DeserializeLate(TextTree t)
	{
		if (t == null) return;
		for (int i = 0; i < walls.Count; i++) if (t.Subtree("wall" + i) != null) walls[i].DeserializeLate(t.Subtree("wall" + i));
	}
}
