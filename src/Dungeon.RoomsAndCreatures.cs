using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Building a room's parts, placing creatures and items, and moving creatures through the rooms'
/// colliders and each other.
/// </summary>
public partial class Dungeon : MonoBehaviour
{
	/// <summary>Chance that an open side of an ordinary room gets a door.</summary>
	const float doorRate = 0.4f;
	/// <summary>The room each creature is registered in by SetCreatureAt.</summary>
	Dictionary<Creature, Room> creatureRooms = new Dictionary<Creature, Room>();

	/// <summary>
	/// Gives a generated room its colliders (floor slab with its holes, ceiling with its holes,
	/// end walls with doorways where it has paths, ladders up), its doors, its planned special
	/// walls and its traps. With clearFirst, parts built before are removed first.
	/// </summary>
	public virtual void GenerateRoomParts(DungeonParts parts, Room r, bool clearFirst)
	{
		if (clearFirst)
			foreach (Transform child in r.transform) Destroy(child.gameObject);
		float sx = spacing.x, hole = 2 * sx, h = r.isPassage ? DungeonParts.DoorwayHeight() : DungeonParts.RoomHeight();
		float slab = DungeonParts.LayerHeight() - DungeonParts.RoomHeight(), ox = r.transform.position.x;
		float zc = DungeonParts.zCenter, zs = DungeonParts.zSize;
		GameObject g = r.gameObject;
		foreach (var seg in Segments(r.x, r.x + r.width, r.down, hole))
			DungeonParts.Box(g, "Floor", new Vector3((seg.x + seg.y) / 2 - ox, -slab / 2, zc), new Vector3(seg.y - seg.x, slab, zs), Layers.Wall, false);
		foreach (var seg in Segments(r.x, r.x + r.width, r.up, hole))
			DungeonParts.Box(g, "Ceiling", new Vector3((seg.x + seg.y) / 2 - ox, h + 0.25f, zc), new Vector3(seg.y - seg.x, 0.5f, zs), Layers.Wall, false);
		if (!r.isPassage)
		{
			float door = DungeonParts.DoorwayHeight();
			float lowL = r.HasPathLeft() ? door : 0, lowR = r.HasPathRight() ? door : 0;
			DungeonParts.Box(g, "WallL", new Vector3(r.x + sx / 2 - ox, (lowL + h) / 2, zc), new Vector3(sx, h - lowL, zs), Layers.Wall, false);
			DungeonParts.Box(g, "WallR", new Vector3(r.x + r.width - sx / 2 - ox, (lowR + h) / 2, zc), new Vector3(sx, h - lowR, zs), Layers.Wall, false);
		}
		for (int i = 0; r.up[i] != null; i++)
			if (r.up[i].ladder)
			{
				GameObject ladder = DungeonParts.Box(g, "Ladder", new Vector3(r.up[i].holePos + sx - ox, DungeonParts.LayerHeight() / 2, zc), new Vector3(1, DungeonParts.LayerHeight(), 1), 0, true);
				ClimbZone z = ladder.AddComponent<ClimbZone>();
				z.top = z.bottom = true;
			}
		if (!r.isPassage)
		{
			if (r.HasPathLeft() && !r.DoorLeft() && (r.ForceDoorLeft() || r.rnd.NextDouble() < doorRate))
			{
				Door d = parts.MakeBuiltDoor(LeftFloorPos(r) - sx, r.depth);
				d.SetLocked(r.ForceDoorLeftLocked() || RandomDoorLockAtDepth(r.depth));
				r.SetLeftDoor(d);
				r.PathLeft().SetRightDoor(d);
			}
			if (r.HasPathRight() && !r.DoorRight() && (r.ForceDoorRight() || r.rnd.NextDouble() < doorRate))
			{
				Door d = parts.MakeBuiltDoor(RightFloorPos(r) + 3 * sx, r.depth, r.rightDoorPrefab);
				d.SetLocked(r.ForceDoorRightLocked() || RandomDoorLockAtDepth(r.depth));
				r.SetRightDoor(d);
				r.PathRight().SetLeftDoor(d);
			}
			BuildSpecialWalls(r, hole);
			PlaceTraps(r, hole);
		}
		r.CalculatePositionInfo();
	}

	/// <summary>The stretches of [from, to) left between the holes of one side, as (start, end).</summary>
	static List<Vector2> Segments(float from, float to, RoomVerticalConnection[] holes, float hole)
	{
		var cuts = new List<float>();
		for (int i = 0; holes[i] != null; i++) cuts.Add(holes[i].holePos);
		cuts.Sort();
		var l = new List<Vector2>();
		float start = from;
		foreach (float c in cuts)
		{
			if (c > start) l.Add(new Vector2(start, Mathf.Min(c, to)));
			start = Mathf.Max(start, c + hole);
		}
		if (start < to) l.Add(new Vector2(start, to));
		return l;
	}

	/// <summary>
	/// Builds the special walls planned for the room on its back wall, on floor tiles clear of
	/// holes. A left-only wall goes to the left end, a right-only one to the right end; a wall whose
	/// position the room's paths rule out (PositionOk), or that has reached its count, is dropped.
	/// </summary>
	void BuildSpecialWalls(Room r, float hole)
	{
		var used = new List<int>();
		int tiles = (int)((RightFloorPos(r) - LeftFloorPos(r)) / hole) + 1;
		foreach (SpecialWallsInfo info in r.PlannedWalls())
		{
			int w = Mathf.Max(1, info.widthInWalls);
			if (!info.prefab || !PositionOk(r, info.position) || (info.maxCount > 0 && info.count >= info.maxCount) || w > tiles) continue;
			int first = info.position == SpecialWallsInfo.Position.LeftOnly ? 0 : info.position == SpecialWallsInfo.Position.RightOnly ? tiles - w : r.rnd.Next(tiles - w + 1);
			bool clear = true;
			for (int t = first; t < first + w; t++)
				if (used.Contains(t) || r.HoleDownAt(LeftFloorPos(r) + t * hole + hole / 2)) clear = false;
			if (!clear) continue;
			for (int t = first; t < first + w; t++) used.Add(t);
			GameObject g = (GameObject)Instantiate(info.prefab, new Vector3(LeftFloorPos(r) + first * hole, FloorY(r), 1.9f), Quaternion.identity);
			g.transform.parent = r.transform;
			SpecialWalls sw = g.GetComponent<SpecialWalls>();
			if (!sw) sw = g.AddComponent<SpecialWalls>();
			sw.type = info;
			info.count++;
			r.AddSpecialWalls(sw);
		}
		r.PlannedWalls().Clear();
	}

	/// <summary>
	/// trapRate traps per unit of floor: each tile clear of holes may get a trap item, its kind
	/// drawn from the first TrapWall's list (or forced by debugTrapIndex). Traps join the layer's
	/// list, which is how they are saved.
	/// </summary>
	void PlaceTraps(Room r, float hole)
	{
		TrapWall kinds = null;
		foreach (SpecialWallsInfo w in specialWalls.specials)
			if (w.prefab && (kinds = w.prefab.GetComponent<TrapWall>())) break;
		MapLayer ml = GetMapLayer(r.depth);
		if (!kinds || ml == null) return;
		for (float px = LeftFloorPos(r); px <= RightFloorPos(r); px += hole)
		{
			if (ml.rnd.NextDouble() >= trapRate * hole || r.HoleDownAt(px + hole / 2)) continue;
			var allowed = new List<TrapSpec>();
			foreach (TrapSpec s in kinds.traps) if (s.AllowedIn(r)) allowed.Add(s);
			if (debugTrapIndex > 0) allowed = new List<TrapSpec> { kinds.traps[debugTrapIndex - 1] };
			ItemType trapType = allowed.Count > 0 ? ItemTypeOnlyNamed("trap") : null;
			if (trapType == null) return;
			TrapPlaced t = trapType.Generate(new Vector3(px + hole / 2, FloorY(r), 0.5f), Quaternion.identity, r) as TrapPlaced;
			if (!t) continue;
			t.trap = allowed[ml.rnd.Next(allowed.Count)].trap;
			var traps = new List<TrapPlaced>(ml.traps) { t };
			ml.traps = traps.ToArray();
		}
	}

	/// <summary>Fills an ordinary room with a swarm of bees (any types named "... bee").</summary>
	public virtual void GenerateBeeHive(Room r)
	{
		var bees = new List<string>();
		foreach (MonsterType m in monsterTypes) if (m.name.EndsWith(" bee")) bees.Add(m.name);
		if (bees.Count == 0) return;
		var swarm = new string[3 + r.rnd.Next(4)];
		for (int i = 0; i < swarm.Length; i++) swarm[i] = bees[r.rnd.Next(bees.Count)];
		r.AddCreatureExtra(swarm, string.Empty, new[] { "beehive" });
	}

	// --- creatures and items ---

	/// <summary>A random monster for the room, from the types likely at its depth, weighted by frequency.</summary>
	public virtual Creature GenerateCreature(Room room, bool asleep)
	{
		return GenerateCreature(room, asleep, NotAllowSpecial);
	}

	public virtual Creature GenerateCreature(Room room, bool asleep, EvaluateMonsterType allow)
	{
		MonsterType type = null;
		if (debugCreature > 0) type = monsterTypes[debugCreature - 1];
		else
		{
			MonFreq mf = LikelyAt(room.branch, room.depth);
			int total = 0;
			var weights = new int[mf.likely.Length];
			for (int i = 0; i < weights.Length; i++)
			{
				MonsterType m = monsterTypes[mf.likely[i]];
				if (allow(m) && m.countGenerated < m.maxGenerated) weights[i] = mf.freq[i];
				total += weights[i];
			}
			int pick = room.rnd.Next(total);
			for (int i = 0; i < weights.Length && type == null; i++)
				if ((pick -= weights[i]) < 0) type = monsterTypes[mf.likely[i]];
		}
		if (type == null) return null;
		return GenerateCreature(room.RandomFloorPosition(), type, room.rnd, asleep, true, true, null, room.width / 2);
	}

	/// <summary>
	/// Makes a creature of type at the free spot nearest pos within searchRange (none: no
	/// creature), registers it in its room and rolls its starting state. equip gives it its
	/// inventory; withRider gives a type that needs a rider one of the types that can ride it.
	/// </summary>
	public virtual Creature GenerateCreature(Vector3 pos, MonsterType type, RandomStream r, bool asleep, bool equip, bool withRider, string[] tags, float searchRange)
	{
		if (type == null) return null;
		Vector3 spot = pos;
		bool found = false;
		for (float d = 0; d <= searchRange && !found; d += 0.5f)
			foreach (float side in new[] { 1f, -1f })
				if (!found && RoomAt(pos + new Vector3(d * side, 0, 0)) && !BoxBlocked(type, pos + new Vector3(d * side, 0, 0), null).hit)
				{
					spot = pos + new Vector3(d * side, 0, 0);
					found = true;
				}
		if (!found) return null;
		Creature c = type.Generate(spot, r, equip);
		if (!c) return null;
		type.countGenerated++;
		SetCreatureAt(spot, c);
		if (tags != null) foreach (string t in tags) c.AddTag(t);
		if (withRider && type.riderRequirement == RiderRequirement.InactiveWithout)
		{
			var riders = new List<MonsterType>();
			foreach (MonsterType m in monsterTypes) if (m.CanRide(type)) riders.Add(m);
			if (riders.Count > 0) riders[r.Next(riders.Count)].GenerateRider(c);
		}
		MonsterAI ai = c.GetComponent<MonsterAI>();
		if (ai) ai.InitNewCreature();
		if (asleep) c.sleep.Set(true);
		return c;
	}

	public virtual Creature GenerateMonster(Vector3 pos, MonsterType type)
	{
		return GenerateMonster(pos, type, true);
	}

	public virtual Creature GenerateMonster(Vector3 pos, MonsterType type, bool equip)
	{
		return GenerateCreature(pos, type, new RandomStream(rnd.Next()), false, equip, false, null, 4);
	}

	/// <summary>A random item (or the debug choice) dropped on the room's floor.</summary>
	public virtual Item GenerateItem(Room room)
	{
		ItemType type = null;
		if (debugGenerateItemType > 0) type = itemTypes[debugGenerateItemType - 1];
		else
		{
			var ok = new List<ItemType>();
			foreach (ItemType it in itemTypes)
				if (!it.identifiedName.StartsWith("-") && !it.notImplemented && !it.unique) ok.Add(it);
			if (ok.Count == 0) return null;
			type = ok[room.rnd.Next(ok.Count)];
		}
		return type.Generate(room.RandomFloorPosition() + new Vector3(0, 0.3f, 0), Quaternion.Euler(0, room.rnd.Next(360), 0), room);
	}

	// --- movement ---

	/// <summary>Registers a creature (not the player) in the room at pos, its current room.</summary>
	public virtual void SetCreatureAt(Vector3 pos, Creature c)
	{
		if (c.IsPlayer()) return;
		Room r = RoomAt(pos), old;
		if (creatureRooms.TryGetValue(c, out old) && old && old != r) old.creatures.Remove(c);
		creatureRooms[c] = r;
		c.currentRoom = r;
		if (r && !r.creatures.Contains(c)) r.creatures.Add(c);
	}

	/// <summary>Takes a creature out of the rooms: it no longer blocks or has a room.</summary>
	public virtual void RemoveCreatureAt(Vector3 pos, Creature c)
	{
		if (c.IsPlayer()) return;
		Room r = RoomAt(pos), old;
		if (r) r.creatures.Remove(c);
		if (creatureRooms.TryGetValue(c, out old) && old) old.creatures.Remove(c);
		creatureRooms.Remove(c);
		c.currentRoom = null;
	}

	/// <summary>Whether the creature could move by delta, without moving it.</summary>
	public virtual ObstacleInfo IfMoveCreature(Vector3 delta, Creature c)
	{
		return BoxBlocked(c.monsterType, c.transform.position + delta, c);
	}

	/// <summary>
	/// Moves the creature from from to to unless a wall, a closed door or another creature is in
	/// the way. A fall that is stopped lands it on what it hit, still reported as a hit. The rooms'
	/// triggers see every completed move.
	/// </summary>
	public virtual ObstacleInfo TryMoveCreatureAt(Vector3 from, Vector3 to, Creature c)
	{
		ObstacleInfo o = BoxBlocked(c.monsterType, to, c);
		if (!o.hit)
		{
			MoveCreature(c, to);
			return o;
		}
		if (!o.creature && to.y < from.y)
		{
			float land = LandingHeight(c.monsterType, to, from.y);
			Vector3 landed = new Vector3(to.x, land, to.z);
			if (land > to.y && land <= from.y && !BoxBlocked(c.monsterType, landed, c).hit) MoveCreature(c, landed);
		}
		return o;
	}

	void MoveCreature(Creature c, Vector3 to)
	{
		c.transform.position = to;
		if (c.IsPlayer()) return;
		Room r = RoomAt(to), old;
		creatureRooms.TryGetValue(c, out old);
		if (r != old || !creatureRooms.ContainsKey(c)) SetCreatureAt(to, c);
		if (old && old != r) old.CheckTriggers(c);
		if (r) r.CheckTriggers(c);
	}

	static Bounds BodyAt(MonsterType t, Vector3 pos)
	{
		Vector3 size = t != null ? new Vector3(t.xSize, t.ySize, t.zSize) : new Vector3(0.5f, 1, 0.5f);
		return new Bounds(pos + new Vector3(0, size.y / 2, 0), size);
	}

	static bool Overlap(Bounds a, Bounds b)
	{
		const float e = 0.001f;
		return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e
			&& a.min.z < b.max.z - e && a.max.z > b.min.z + e;
	}

	/// <summary>The rooms a body may touch: those at its corners, widened by half a unit for doors on the edge.</summary>
	List<Room> RoomsAround(Bounds body)
	{
		var l = new List<Room>();
		foreach (float cx in new[] { body.min.x - 0.5f, body.center.x, body.max.x + 0.5f })
			foreach (float cy in new[] { body.min.y + 0.05f, body.max.y - 0.05f })
			{
				Room r = RoomAt(new Vector3(cx, cy, body.center.z));
				if (r && !l.Contains(r)) l.Add(r);
			}
		return l;
	}

	/// <summary>
	/// What a body of type t at pos would overlap: a solid collider (outside every room counts as
	/// rock) or a living creature. Overlaps that mover already has where it stands do not count,
	/// so it can always move out of them.
	/// </summary>
	ObstacleInfo BoxBlocked(MonsterType t, Vector3 pos, Creature mover)
	{
		var o = new ObstacleInfo();
		Bounds body = BodyAt(t, pos);
		Bounds now = mover ? BodyAt(t, mover.transform.position) : new Bounds(Vector3.one * -1e6f, Vector3.zero);
		List<Room> rooms = RoomsAround(body);
		if (rooms.Count == 0 || !RoomAt(pos + new Vector3(0, 0.05f, 0))) { o.hit = true; return o; }
		foreach (Room r in rooms)
			foreach (Collider col in r.Colliders())
			{
				if (!col || col.isTrigger || !col.enabled || (mover && col.transform.IsChildOf(mover.transform))) continue;
				Bounds b = col.bounds;
				if (Overlap(body, b) && !Overlap(now, b)) { o.hit = true; return o; }
			}
		foreach (Room r in rooms)
			foreach (Creature other in r.Occupants())
			{
				if (other == mover || !other.IsAlive() || (mover && (other == mover.mount || other == mover.rider))) continue;
				Bounds ob = BodyAt(other.monsterType, other.transform.position);
				if (Overlap(body, ob) && !Overlap(now, ob))
				{
					o.hit = true;
					o.creature = other;
					return o;
				}
			}
		return o;
	}

	/// <summary>The top of the highest solid surface under a body at pos, no higher than fromY.</summary>
	float LandingHeight(MonsterType t, Vector3 pos, float fromY)
	{
		Bounds body = BodyAt(t, pos);
		float best = pos.y;
		foreach (Room r in RoomsAround(body))
			foreach (Collider col in r.Colliders())
			{
				if (!col || col.isTrigger || !col.enabled) continue;
				Bounds b = col.bounds;
				bool under = body.min.x < b.max.x && body.max.x > b.min.x && body.min.z < b.max.z && body.max.z > b.min.z;
				if (under && b.max.y <= fromY + 0.001f && b.max.y > best) best = b.max.y;
			}
		return best;
	}
}
