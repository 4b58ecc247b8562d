/*
 * Builds the dungeon's room layout as Unity coroutines that share one GenerationState.
 * GenerateRooms runs the main dungeon, Gnomish Mines and Fort Ludios generators in turn, and it
 * stops as soon as generationBad is set. It then turns the collected connections into passages,
 * direct links or ladder holes, and fills each room with parts, doors and sometimes a bee hive.
 * GenerateGnomishMines finds a band of layers, places the entry rooms and the lift, then lays out
 * each layer up to a right-hand bound. The smaller helpers map branches to parts and reverb
 * presets, resize colliders and check wall position rules.
 */
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

public partial class Dungeon : MonoBehaviour
{
    /// <summary>
    /// Adds the mines rooms and their connections to state and to mapLayer, prepending them so they
    /// become the first entries of each layer. It exits with generationBad set when no band fits or
    /// the band is too narrow.
    /// </summary>
    public virtual IEnumerator GenerateGnomishMines(GenerationState state)
    {
        // The mines parts get the mines branch and the main dungeon parts as fallback before any
        // mines room is built from them.
        DungeonParts parts = gnomishMines.customParts;
        parts.branch = Branch.GnomishMines;
        parts.Fallback(dungeonParts);
        parts.SetCurrentParent(gameObject);

        int height = gnomishMines.height;
        int width = gnomishMines.width;

        // Set before the search so that, if no band fits before the map bottom, the coroutine ends
        // with the failure flag set.
        generationBad = true;
        int maxX = 0;
        int top = gnomishMines.depth;

        while (top < mapHeight - height)
        {
            // Every layer in a candidate band must have its first room at or right of this bound.
            // The bound is taken from the first room of the layer below the band's top.
            float minMaxX = mapLayer[top + 1].rooms[0].x - 8;
            bool good = true;
            maxX = mapWidth;
            for (int depth = top; good && depth < top + height; depth ++)
            {
                Room[] rooms = mapLayer[depth].rooms;
                Room r = rooms[0];
                // Any layer whose first room has left-only special walls, or lies too far left,
                // rejects the whole candidate.
                if (r.HasLeftOnlySpecialWalls() || r.x < minMaxX)
                {
                    good = false;
                    break;
                }
                if (r.x < maxX)
                    maxX = (int) r.x;
            }
            if (good) 
            {
                generationBad = false;
                break;
            }
            // Slides the band down one layer and tries again.
            top ++;
        }

        if (generationBad) yield break;
        gnomishMines.top = top;
        maxX -= 8;
        // Town rows sit in the section that holds the band's middle layer. For height 10, that is
        // the section containing top + 5.
        gnomishMines.townDepth = MapLayer.TopOfSection(top + height / 2);

        // The mines need their full width left of maxX. For a width of 40, a maxX of 40 or less
        // fails.
        if (maxX <= width)
        {
            Debug.Log("Too narrow for Gnomish Mines: " + maxX);
            generationBad = true;
            yield break;
        }

        Room entry = gnomishMines.SpecialRoomNamed("Entry");
        Room entryAbove = gnomishMines.SpecialRoomNamed("EntryAbove");
        Room mineFace = gnomishMines.SpecialRoomNamed("MineFace");
        Room throneRoom = gnomishMines.SpecialRoomNamed("ThroneRoom");

        // Entry is right-aligned to maxX on the layer below the top. EntryAbove uses the same x,
        // computed from Entry's width, so the two stack.
        Room entryRoom = parts .SpecialRoom(entry, maxX - entry.width, top + 1);

        Room entryAboveRoom = parts .SpecialRoom(entryAbove, maxX - entry.width, top);

        // Requires the EntryAbove room to contain a MineShaft/DriveBelt child that has a Renderer.
        gnomishMines.mineShaftBeltMaterial = entryAboveRoom.transform.Find("MineShaft/DriveBelt").GetComponent<Renderer>().material;

        entryAboveRoom.SetRandom(new RandomStream(rnd.Next()));
        // Each room starts in its own numbered set, and GenerateRooms later merges these sets.
        entryAboveRoom.knownSet = state.roomNumber++;
        state.allRoomsArray.Add(entryAboveRoom);
        IndexRoom(entryAboveRoom);
        MapLayer ml = mapLayer[top];
        state.connectionsArray.Add(new RoomConnection(entryAboveRoom, entryRoom, 1)); 
        ml.rooms = (Room[]) RuntimeServices.AddArrays(typeof(Room), new Room[] { entryAboveRoom }, ml.rooms);

        entryRoom.SetRandom(new RandomStream(rnd.Next()));
        entryRoom.knownSet = state.roomNumber++;
        state.allRoomsArray.Add(entryRoom);
        IndexRoom(entryRoom);
        ml = mapLayer[top + 1];
        // ml.rooms[0] is still the main dungeon's first room here, because entryRoom is prepended
        // only on the next line. This links the mines entry to the main dungeon.
        state.connectionsArray.Add(new RoomConnection(entryRoom, ml.rooms[0], 1)); 
        ml.rooms = (Room[]) RuntimeServices.AddArrays(typeof(Room), new Room[] { entryRoom }, ml.rooms);

        gnomishMines.lift = GameObject.Find("/MineLiftCage").transform;
        // The shaft is 18 units right of the entry room's left edge.
        gnomishMines.mineShaftX = (int)(entryRoom.x + 18);
        // The cage waits in the shaft on the entry floor, the lift's top stop.
        gnomishMines.lift.position = new Vector3(gnomishMines.mineShaftX, FloorY(entryRoom), gnomishMines.lift.position.z);

        // For maxX 50 and width 40, rows start from x = 14.
        int left = maxX - width + 4;
        Room[] prevLayerRooms = null;

        for (int y = top + 2; y < top + height; y ++)
        {
            // Hands the frame back every third layer while the start room isn't finished.
            if (y % 3 == 0 && !global::StartRoom.finished && !debugProfileDungeonBuild)
                yield return null;

            Room[] layerRooms = null;
            int x = 0;
            Array layerRoomsArray = new Array();
            bool addMineFace = true;
            int roomWidth;
            int passageWidth;
            int tr;
            Room room;
            
            if (MapLayer.SameSectionDepth(gnomishMines.townDepth, y))
            {
                roomWidth = 16;
                passageWidth = 0;
                // On the town row, the three rooms start 16 units before the throne room's right
                // edge. On later town rows, the rooms at index 1 and 2 then stand exactly above
                // those at index 1 and 2.
                x = (int) (left + throneRoom.width - roomWidth);
                Room[] roomsAbove = mapLayer[y - 1].rooms;
                // The first town row has no rooms above in the mines to link up to.
                if (y - gnomishMines.townDepth == 0)
                {
                    for (tr = 0; tr < 3; tr ++)
                    {
                        room = parts .NormalRoom(x, y, roomWidth);
                        room.parts = dungeonParts;
                        layerRoomsArray.Add(room);
                        x += roomWidth + passageWidth;
                    }
                }
                else if (y - gnomishMines.townDepth == 1)
                {
                    x = left;
                    // The throne room fills the left of this row, so no mine face is added here.
                    room = parts .SpecialRoom(throneRoom, x, y);
                    layerRoomsArray.Add(room);
                    x = (int) (x + room.width);
                    for (tr = 1; tr < 3; tr ++)
                    {
                        room = parts .NormalRoom(x, y, roomWidth);
                        room.parts = dungeonParts;
                        layerRoomsArray.Add(room);
                        // roomsAbove[tr] is the matching town room of the previous row, because
                        // each row's rooms were prepended to its layer.
                        if (roomsAbove[tr].DownAllowed() && room.UpAllowed())
                            state.connectionsArray.Add(new RoomConnection(roomsAbove[tr], room, (float) (rnd.NextDouble() * 2)));
                        x += roomWidth + passageWidth;
                    }
                    addMineFace = false;
                }
                else
                {
                    for (tr = 0; tr < 3; tr ++)
                    {
                        room = parts .NormalRoom(x, y, roomWidth);
                        room.parts = dungeonParts;
                        layerRoomsArray.Add(room);
                        // The index 0 room is not linked upward.
                        if (tr > 0 && roomsAbove[tr].DownAllowed() && room.UpAllowed())
                            state.connectionsArray.Add(new RoomConnection(roomsAbove[tr], room, (float) (rnd.NextDouble() * 2)));
                        x += roomWidth + passageWidth;
                    }
                }
            }
            else if (y == top + height - 1)
            {
                x = left;
                roomWidth = 12;
                passageWidth = 0;
                for (tr = 0; tr <= 3; tr ++)
                {
                    room = parts .NormalRoom(x, y, roomWidth);
                    room.parts = dungeonParts;
                    layerRoomsArray.Add(room);
                    room.teleportPrevention = TeleportPrevention.This;
                    if (tr < 3)
                    {
                        room.AddCreatureExtra(new string[] { "huge rat" }, string.Empty, new string[] { "winecellarbeast" });
                        if (tr == 0)
                            room.AddItemsExtra(new string[] { "wine cellar key", "2 blessed scrolls of teleportation" });
                    }
                    if (tr == 3)
                    {
                        room.SetRightDoorExtra(true, true, "DoorWineCellar");
                        gnomishMines.wineCellar = room;
                    }
                    x += roomWidth + passageWidth;
                }
                addMineFace = false;
            }
            else
            {
                // Other rows start at a random offset of 0 to 28 in steps of 4.
                x = left + rnd.Next(8) * 4;
            }

            if (addMineFace)
            {
                Room mineFaceRoom = parts .SpecialRoom(mineFace, x, y);
                layerRoomsArray.Add(mineFaceRoom);
                x = (int)(x + (mineFaceRoom.width + 4));
            }

            // Fills the row while at least four spacing.x units remain before maxX.
            while (x + 4 * spacing.x < maxX)
            {
                // Width is 2 to 7 times 2 * spacing.x.
                roomWidth = (int) ((2 + rnd.Next(6)) * 2 * spacing.x);
                // If the room would end within 16 of maxX, it is stretched to reach maxX, but a
                // gap over 32 gets a 16-wide room instead. If spacing.x were 2, then at x = 30
                // with maxX = 50 a roll of 5 gives 28, which becomes 20.
                if (x + roomWidth + 16 >= maxX)
                {
                    roomWidth = maxX - x;
                    if (roomWidth > 32)
                        roomWidth = 16;
                }
                room = parts .NormalRoom(x, y, roomWidth);
                layerRoomsArray.Add(room);
                passageWidth = (int) ((1 + rnd.Next(3)) * 2 * spacing.x);
                // The last gap before maxX shrinks to 4.
                if (x + roomWidth + passageWidth + 12 >= maxX)
                    passageWidth = 4;
                x += roomWidth + passageWidth;
            }

            layerRooms = layerRoomsArray.ToBuiltin(typeof(Room)) as Room[];

            prevLayerRooms = layerRooms;
            // Prepended, so next row's roomsAbove indices 0 to 2 are this row's first rooms.
            mapLayer[y].rooms = (Room[]) RuntimeServices.AddArrays(typeof(Room), layerRooms, mapLayer[y].rooms);

            Room prev = null;
            foreach (Room layerRoom  in layerRooms)
            {
                layerRoom.SetRandom(new RandomStream(rnd.Next()));
                layerRoom.knownSet = state.roomNumber++;
                state.allRoomsArray.Add(layerRoom);
                IndexRoom(layerRoom);
                // Neighbours link sideways only when their walls allow it and they share parts.
                // The wine cellar and throne rows link regardless of parts.
                if (prev != null  && prev.RightAllowed() && layerRoom.LeftAllowed() 
                    && (RuntimeServices.EqualityOperator(layerRoom.parts, prev.parts)   || y == top + height - 1 || y - gnomishMines.townDepth == 1))
                    state.connectionsArray.Add(new RoomConnection(prev, layerRoom, (float) (rnd.NextDouble() * 1))); 
                prev = layerRoom;
            }
        }
        yield break;
    }

    DungeonParts PartsFor(Branch b)
    {
        if (b == Branch.FortLudios)
            return fortLudios.customParts;
        else if (b == Branch.GnomishMines)
            return gnomishMines.customParts;
        else return dungeonParts;
    }

    static public BranchInfo BranchInfoFor(Room r)
    {
        return BranchInfoFor(r.branch);
    }

    /// <summary>
    /// branchArray is indexed by the Branch enum's integer value.
    /// </summary>
    static public BranchInfo BranchInfoFor(Branch b)
    {
        return branchArray[(int) b];
    }

    static public AudioReverbPreset ReverbAt(Room r)
    {
        // Gives Off when there is no room or no live Dungeon instance.
        if (r == null  || instance == null )
            return AudioReverbPreset.Off;
        DungeonParts parts = instance.PartsFor(r.branch);
        return r.isPassage ? parts.reverbPassage : parts.reverbRoom;
    }

    static public AudioReverbPreset ReverbAt(Vector3 pos)
    {
        return ReverbAt(instance ? instance.RoomAt(pos) : null);
    }

    /// <summary>
    /// Drives all generation. Connections are sorted, then rooms are merged through them, then
    /// rooms are built and set inactive, and passages are built last. generationGood is set only if
    /// every stage finishes.
    /// </summary>
    public virtual IEnumerator GenerateRooms()
    {
        GenerationState state = new GenerationState();

        state.allRoomsArray = new Array();
        state.connectionsArray = new Array();

        generationBad = false;
        generationProgress = 0;
        yield return StartCoroutine(GenerateMainDungeon(state));

        // A failed stage ends the coroutine without setting generationGood.
        if (generationBad) yield break;
        yield return StartCoroutine(GenerateGnomishMines(state));

        if (generationBad) yield break;
        yield return StartCoroutine(GenerateFortLudios(state));

        if (generationBad) yield break;

        generationProgress = 0.25f;
        Room[] rooms = state.allRoomsArray.ToBuiltin(typeof(Room)) as Room[];
        RoomConnection[] connections = state.connectionsArray.ToBuiltin(typeof(RoomConnection)) as RoomConnection[];

        SortRoomConnections(connections);
         

        DungeonParts parts = dungeonParts;
        List<Room> passages = new List<Room>();

        for (int ci = 0; ci < connections.Length; ci ++)
        {
            generationProgress = 0.25f + 0.25f * ci / connections.Length;
            if (ci % 15 == 0 && !global::StartRoom.finished && !debugProfileDungeonBuild)
                yield return null;

            RoomConnection c = connections[ci];
            // A connection is used when its rooms are in different sets. One connection in ten is
            // also used at random, which adds loops beyond a spanning tree.
            if (FindRoomSet(rooms, c.a.knownSet) != FindRoomSet(rooms, c.b.knownSet) || rnd.Next(10) == 0)
            {
                MergeRoomSets(rooms, c.a.knownSet, c.b.knownSet);
                c.used = true;
                c.horizontal = false;

                if (c.a.depth == c.b.depth)
                {
                    c.horizontal = true;
                    // pwidth is the gap between a's right edge and b's left edge. A gap of zero or
                    // less means the rooms touch and get linked directly.
                    float pwidth = c.b.x - c.a.x - c.a.width;
                    if (pwidth > 0)
                    {
                        float px = RightFloorPos(c.a) + 3 * spacing.x;
                        // A passage takes its rooms' parts only when both rooms share them, and
                        // otherwise uses the main dungeon parts.
                        if ( RuntimeServices.EqualityOperator( c.a.parts, c.b.parts))
                            parts = c.a.parts;
                        else
                            parts = dungeonParts;
                        // The parent is set to the dungeon before the passage is made, then to the
                        // passage so later pieces go under it.
                        parts.SetCurrentParent(gameObject);
                        Room passage = parts .PassageRoom(px, c.a.depth, (int) pwidth);
                        passage.parts = parts;
                        parts.SetCurrentParent(passage.gameObject);

                        passage.SetRandom(new RandomStream(rnd.Next()));
                        mapLayer[c.a.depth].passages = (Room[]) RuntimeServices.AddArrays(typeof(Room), mapLayer[c.a.depth].passages, new Room[] { passage });
                        // The passage is linked to both rooms in both directions.
                        passage.SetLeftPath(c.a);
                        c.a.SetRightPath(passage);
                        passage.SetRightPath(c.b);
                        c.b.SetLeftPath(passage);
                        passages.Add(passage);
                        IndexRoom(passage);
                        passage.CalculatePositionInfo();
                        if (debugAllActive == false)
                            passage.gameObject.SetActive(false);
                    }
                    else
                    {
                        c.a.SetRightPath(c.b);
                        c.b.SetLeftPath(c.a);
                    }
                }
                else
                {
                    // A ladder position forced by either room wins, a first, then b.
                    float lx = c.a.ForceLadderPos();
                    if (lx < 0)
                        lx = c.b.ForceLadderPos();
                    if (lx < 0)
                        lx = rnd.Next((int) (Mathf.Max(LeftFloorPos(c.a), LeftFloorPos(c.b)) / 2 / spacing.x), (int) (1 + Mathf.Min(RightFloorPos(c.a), RightFloorPos(c.b)) / 2 / spacing.x)) * 2 * spacing.x + 1 * spacing.x;
                    c.a.MarkHoleDown(lx, c.b, true);
                    c.b.MarkHoleUp(lx, c.a, true);
                }
            }
        }

        for (int i = 0; i < rooms.Length; i ++)
        {
            generationProgress = 0.5f + 0.48f * i / rooms.Length;
            if (i % 6 == 0 && !global::StartRoom.finished && !debugProfileDungeonBuild)
                yield return null;

            Room r = rooms[i];
            parts = r.parts;
            parts.SetCurrentParent(r.gameObject);
            // A room with at most one child is generated from parts. Anything else is a prebuilt
            // special room that only needs doors and initialising.
            if (r.transform.childCount <= 1)
            {
                GenerateRoomParts(parts, r, false);
                r.CalculatePositionInfo();
                // With debugBees on, hives go in every room at depths 2 to 9. Otherwise hives go
                // in rooms without special walls, at or below minDepth, with probability rate
                // taken from the room's own stream.
                if ((debugBees && r.depth < 10 && r.depth > 1) 
                    || (!r.HasSpecialWalls() && beeHives.rate > 0 
                   && r.depth >= beeHives.minDepth && !(r.rnd.NextDouble() >= beeHives.rate)))
                    GenerateBeeHive(r);
            }
            else
            {
                Door door;
                // A forced door is added only where no door exists and a path leads that way. The
                // door is shared with the neighbouring room.
                if (r.DoorLeft() == null  && r.HasPathLeft() && r.ForceDoorLeft())
                {
                    door = parts .MakeBuiltDoor(LeftFloorPos(r) - 1 * spacing.x, r.depth);
                    // It is locked when forced, and otherwise by depth-based chance.
                    door.SetLocked(r.ForceDoorLeftLocked() ? true : RandomDoorLockAtDepth(r.depth));
                    r.SetLeftDoor(door);
                    r.PathLeft().SetRightDoor(door);
                }
                if (r.DoorRight() == null  && r.HasPathRight() && r.ForceDoorRight())
                {
                    door = parts .MakeBuiltDoor(RightFloorPos(r) + 3 * spacing.x, r.depth);
                    door.SetLocked(r.ForceDoorRightLocked() ? true : RandomDoorLockAtDepth(r.depth));
                    r.SetRightDoor(door);
                    r.PathRight().SetLeftDoor(door);
                }
                r.InitSpecialRoom();
                r.CalculatePositionInfo();
            }
            // Rooms stay inactive unless debugAllActive is on.
            if (true != debugAllActive) r.gameObject.SetActive(false);
        }

        foreach (Room room  in passages)
        {
            GenerateRoomParts(room.parts, room, false);
        }

        for (int i = 0; i < rooms.Length; i ++) if ( debugAllActive) rooms[i].SetEnabledForDebug();

        // For a new game only, it prepares the start rooms and creates the character.
        if (!loadingGame)
        {
            startRoomBelow.StartRoomBelow();
            yield return StartCoroutine(startRoom.StartRoom());
            Player.DoCreateCharacter();
            // The new game's loading screen ends: the player acts in the start room.
            WI.mode = UIMode.None;
        }

        generationProgress = 1;
        generationGood = true;
    }

    void SetRoomColliderExtent(BoxCollider box, float width, float overflow)
    {
        // The collider's left edge stays fixed, and the extra overflow is split evenly on both
        // sides. For a left edge of 0, width 10 and overflow 2, the collider spans -1 to 11.
        float startx = box.center.x - box.size.x / 2;
        box.center = new Vector3((startx + width / 2), box.center.y, box.center.z);
        box.size = new Vector3((width + overflow), box.size.y, box.size.z);
    }

    public virtual bool PositionOk(Room r, SpecialWallsInfo.Position pos)
    {
        // Any and unlisted positions pass. LeftOnly and RightOnly need no path on that side, and
        // LeftAndRightOnly needs paths on both sides.
        if (pos == SpecialWallsInfo.Position.Any )
            return true;
        else if (pos == SpecialWallsInfo.Position.LeftOnly)
            return !r.HasPathLeft();
        else if (pos == SpecialWallsInfo.Position.RightOnly)
            return !r.HasPathRight();
        else if (pos == SpecialWallsInfo.Position.LeftAndRightOnly)
            return r.HasPathLeft() && r.HasPathRight();
        return true;
    }
}
