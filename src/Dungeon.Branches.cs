/*
 * Builds the dungeon's room layout as Unity coroutines. They fill the shared mapLayer array row by
 * row and record every room and link in the GenerationState passed in. GenerateMainDungeon lays
 * out each layer's rooms, the start room and the dragon's lair. The Gnomish Mines and Fort Ludios
 * generators read those rows to find where their branch fits, then prepend or append their own
 * rooms to the same layers. Each room gets a sequential knownSet number and its own RandomStream
 * drawn from rnd, so the order of draws shapes the result, and failure is signalled by setting
 * generationBad before a yield break.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Dungeon : MonoBehaviour {
	/// <summary>
	/// Walks down mapHeight layers while the row anchor lastRoomX drifts left or right each layer.
	/// A row is redrawn up to ten times until it has at least one vertical link to the row above;
	/// after the tenth failure generationBad is set and the coroutine stops, leaving earlier layers
	/// in place.
	/// </summary>
	IEnumerator GenerateMainDungeon(GenerationState state) {
		dungeonParts.branch = Branch.Main;
		dungeonParts.SetCurrentParent(gameObject);

		// Integer division rounds both walk bounds down to multiples of 16; for mapWidth 400,
		// walkLeft is 160 and walkRight is 240, keeping the anchor in the middle fifth of the map.
		int walkLeft = mapWidth * 2 / 5 / 16 * 16;
		int walkRight = mapWidth * 3 / 5 / 16 * 16;
		float lastRoomX = ((walkLeft/4) + rnd.Next ((int)(mapWidth/2/spacing.x/4))*2) * spacing.x;
		for (int i = 0; i < mapHeight ; i++) {
			// The main pass reports progress only up to a quarter, and only while progress has not
			// already passed that mark.
			if (generationProgress < 0.25f) generationProgress = 0.25f * i / mapHeight;
			// Yields every third layer so the work spreads over frames, unless StartRoom.finished
			// or debugProfileDungeonBuild is set.
			if (i % 3 == 0 && !global::StartRoom.finished && !debugProfileDungeonBuild) yield return null;
			// A coin flip moves the anchor 0 to 8 spacing units left or right in even steps; the
			// right clamp snaps walkRight down to an even multiple of spacing.x so the anchor
			// stays on the even grid.
			if (rnd.Next (2) != 0) {
				lastRoomX -= (rnd.Next(5))*2 * spacing.x;
				if (lastRoomX < walkLeft) lastRoomX = walkLeft;
			} else {
				lastRoomX += (rnd.Next(5))*2 * spacing.x;
				if (lastRoomX > walkRight) lastRoomX = Mathf.FloorToInt(walkRight / spacing.x / 2)*2 * spacing.x;
			}
			Room[] layerRooms = null;
			UnityScript.Lang.Array connectionArrayL = null;
			// Success sets tries to 0, so the decrement below ends the loop at -1; a failure only
			// counts down, and a failure while tries is 1 aborts the whole generation.
			int tries = 10;
			while (tries > 0) {
				int x = (int)(lastRoomX + rnd.Next (5) * 2 * spacing.x);
				// Row width is 24 to 64 spacing units: 12 plus four dice of 0 to 5, doubled.
				int w = (int)((12+rnd.Next (6)+rnd.Next (6)+rnd.Next (6)+rnd.Next (6))*2 * spacing.x);
				// The clamp is measured from x, where the row starts, so that maxX stays by
				// mapWidth - 2.
				if (x+w > mapWidth - 2) w = (int)(mapWidth - 2 - x);
				int maxX = x + w;
				var layerRoomsL = new UnityScript.Lang.Array ();
				// Rooms are packed while more than six spacing units remain; each is 4 to 12 units
				// wide, with a gap of 0, 2 or 4 units after it.
				while (x+6*spacing.x < maxX) {
					float layerRoomW = (rnd.Next (2, 4) + rnd.Next (4))*2 * spacing.x;

					bool specialRoom = false;
					Room layerRoom = null;
					// On the last layer the dragon's lair replaces the next room once no more than
					// 28 plus 16 spacing units remain before maxX, and the row ends there.
					if (i == mapHeight-1 && !(x+28+16*spacing.x < maxX)) {
						specialRoom = true;
						layerRoom = dungeonParts.SpecialRoom(dragonsLairPrefab, x, i);
						// The deepest room keeps the Amulet of Zaw, which the player escapes with.
						layerRoom.AddItemsExtra(new[] {"Amulet of Zaw"});
					} else layerRoom = dungeonParts.NormalRoom(x, i, (int)layerRoomW);
					layerRoomsL.Add (layerRoom);
					if (specialRoom) break;
					float layerRoomsMid = (rnd.Next(2)+rnd.Next(2))*2 * spacing.x;
					x += (int)(layerRoomW+layerRoomsMid);
				}
				layerRooms = layerRoomsL.ToBuiltin(typeof(Room)) as Room[];
				if (i > 0) {
					Room[] aRooms = mapLayer[i-1].rooms;
					Room[] bRooms = layerRooms;
					int aIndex = 0;
					int bIndex = 0;
					int connections = 0;
					// This goes along the arrays rooms and bRooms
					// We move towards the right of the rooms in aRooms, and we create connections for level b rooms above
					//   level a rooms, as long as there is an intersection.
					//   Each time we encounter a connection, we move that array, because the next level/layer rooms would 
					//   not be able to intersect
					connectionArrayL = new UnityScript.Lang.Array();
					// A pair gets a link only if the upper room allows down and the lower room
					// allows up, with a weight in [0, 2). Both arrays run left to right, so this
					// single sweep finds every overlapping pair.
					while (aIndex < aRooms.Length && bIndex < bRooms.Length) {
						// If aIndex's room has no intersection with bIndex's room, then increment the index that minimizes RightFloorPos.
						while (aIndex < aRooms.Length && RightFloorPos(aRooms[aIndex]) < LeftFloorPos(bRooms[bIndex])) aIndex++;
						if (aIndex < aRooms.Length) {
							while (bIndex < bRooms.Length && RightFloorPos(bRooms [bIndex]) < LeftFloorPos(aRooms[aIndex])) bIndex++;
							if (bIndex < bRooms.Length) {
								if (Mathf.Max (LeftFloorPos (aRooms [aIndex]), LeftFloorPos (bRooms [bIndex])) <= Mathf.Min (RightFloorPos (aRooms [aIndex]), RightFloorPos (bRooms [bIndex]))) {
									if (aRooms [aIndex].DownAllowed () && bRooms [bIndex].UpAllowed ()) {
										connectionArrayL.Add (new RoomConnection (aRooms [aIndex], bRooms [bIndex], (float)(rnd.NextDouble () * 2f)));
										connections++;
									}
								}
								if (RightFloorPos (aRooms [aIndex]) <= RightFloorPos (bRooms [bIndex])) 
									aIndex++;
								else 
									bIndex++;
							}
						}
					}	
					if (connections != 0) tries = 0;
					else {
						Debug.LogError("No connections to previous layer - retry");
						// A row with no link is destroyed and redrawn; layer 0 skips this check
						// because it has no row above.
						foreach (Room r in layerRooms) Destroy (r.gameObject);
						if (tries == 1) {
							Debug.LogError("No connections to previous layer - restart");
							generationBad = true;
							yield break;
						}
					}
				} else tries = 0;
				
				tries--;
			}
			
			mapLayer[i] = new MapLayer(i, rnd);
			mapLayer[i].rooms = layerRooms;
			var layerConnections = connectionArrayL;
			// At the top of a section only one randomly chosen vertical link to the row above is
			// kept, so sections meet through a single passage; the null check covers layer 0,
			// which has no link array.
			if (i > 0 && mapLayer[i].isTopOfSection) {
				var connection = layerConnections[rnd.Next (layerConnections.length)];
				layerConnections = new UnityScript.Lang.Array ();
				layerConnections.Add (connection);
			}
			if (layerConnections != null) foreach (var connection in layerConnections) state.connectionsArray.Add (connection);

			Room prevRoom = null;
			foreach (Room room in layerRooms) {
				// Neighbours in a row are linked left to right with weights in [0, 1), half the
				// range of vertical links.
				room.SetRandom (new RandomStream (rnd.Next ()));
				room.knownSet = state.roomNumber++;
				state.allRoomsArray.Add (room);
				IndexRoom(room);
				if (prevRoom) state.connectionsArray.Add (new RoomConnection (prevRoom, room, (float)(rnd.NextDouble () * 1f)));
				prevRoom = room;
			}

			// Once layer 1 exists, the start room is placed over a random room of layer 0; any
			// earlier startRoomBelow is destroyed first.
			if (i == 1) {
				if (startRoomBelow) Destroy (startRoomBelow.gameObject);
				startRoomBelow = mapLayer[0].rooms[rnd.Next (mapLayer[0].rooms.Length)];
				// The hole x is an even multiple of spacing.x inside that room's floor, shifted by
				// one spacing unit onto the odd grid; the start room's own x sits 8 to the left of
				// it.
				var newStartX = (rnd.Next ((int)(LeftFloorPos(startRoomBelow) / 2 / spacing.x), (int)(1 + RightFloorPos (startRoomBelow) / 2 / spacing.x)) * 2 * spacing.x) + (1 * spacing.x);
				// An existing start room is moved and its old down holes cleared instead of being
				// recreated.
				if (startRoom) {
					startRoom.x = newStartX - 8;
					startRoom.transform.position = new Vector3 (newStartX, startRoom.transform.position.y, startRoom.transform.position.z);
					startRoom.UnmarkHolesDown (); startRoom.Update();
				} else {
					startRoom = dungeonParts.StartRoom (newStartX);
					startRoom.SetRandom (new RandomStream(rnd.Next ()));
				}

				// Holes are marked on both rooms so that each refers to the other at the shared x.
				startRoomBelow.MarkHoleUp (newStartX, startRoom, true);
				startRoom.MarkHoleDown (newStartX, startRoomBelow, true);
				startRoom.CalculatePositionInfo();
				IndexRoom (startRoom);
			}
		}
		
	}

    /// <summary>
    /// Looks for a run of gnomishMines.height layers, starting at gnomishMines.depth, where the
    /// mines can sit left of the main rooms. It then builds the entry shaft, town, throne room and
    /// wine cellar there and fills each layer up to entryX.
    /// </summary>
    IEnumerator GenerateGnomishMinesCoro(GenerationState state) {
        var customParts = gnomishMines.customParts;
        customParts.branch = Branch.GnomishMines;
        customParts.Fallback(dungeonParts);
        customParts.SetCurrentParent(gameObject);
        int gnomeLayers = gnomishMines.height;
        int mineWidth = gnomishMines.width;
        // generationBad starts true and is cleared only when a fitting run is found, so running
        // out of candidates ends the coroutine as a failure.
        generationBad = true;
        int entryX = default(int);
        int layerTop;
        for (layerTop = gnomishMines.depth; layerTop < mapHeight - gnomeLayers; layerTop++) {
            // A run fits only if no layer's leftmost room has left-only special walls or starts
            // more than 8 left of the leftmost room of the layer below the top; entryX becomes the
            // smallest leftmost x.
            var minLeftX = mapLayer[layerTop + 1].rooms[0].x - 8;
            bool levelLegit = true;
            entryX = mapWidth;
            for (int i = layerTop; i < layerTop + gnomeLayers; i++) {
                var layerRooms = mapLayer[i].rooms;
                var leftmost = layerRooms[0];
                if (leftmost.HasLeftOnlySpecialWalls() || leftmost.x < minLeftX) {
                    levelLegit = false; break;
                }
                if (leftmost.x < entryX) entryX = (int)leftmost.x;
            }
            if (levelLegit) {
                generationBad = false;
                break;
            }
        }
        if (generationBad) yield break;
        gnomishMines.top = layerTop;
        entryX -= 8;
        // The town sits at the top of the section that holds the middle layer of the run.
        gnomishMines.townDepth = MapLayer.TopOfSection(layerTop + gnomeLayers / 2);
        // After the shift by 8, entryX must exceed the mine width, otherwise mineLeft below would
        // be 4 or less.
        if (entryX <= mineWidth) {
            Debug.Log("Too narrow for Gnomish Mines: " + entryX);
            generationBad = true;
            yield break;
        }
        Room entryRoom = gnomishMines.SpecialRoomNamed("Entry");
        Room entryAboveRoom = gnomishMines.SpecialRoomNamed("EntryAbove");
        Room mineFaceRoom = gnomishMines.SpecialRoomNamed("MineFace");
        Room throneRoom = gnomishMines.SpecialRoomNamed("ThroneRoom");
        // Entry and its cavity share one column on the first two layers of the run, both placed
        // using the Entry room's width.
        var entry = customParts.SpecialRoom(entryRoom, (entryX - entryRoom.width), layerTop + 1);
        var entryCavity = customParts.SpecialRoom(entryAboveRoom, (entryX - entryRoom.width), layerTop);
        gnomishMines.mineShaftBeltMaterial = entryCavity.transform.Find("MineShaft/DriveBelt").GetComponent<Renderer>().material;
        entryCavity.SetRandom(new RandomStream(rnd.Next()));
        entryCavity.knownSet = state.roomNumber++;
        state.allRoomsArray.Add(entryCavity);
        IndexRoom(entryCavity);
        var layer = mapLayer[layerTop];
        state.connectionsArray.Add(new RoomConnection(entryCavity, entry, 1));
        // Prepending keeps mine rooms at the front of every layer, which the column indexing in
        // the town rows relies on.
        layer.rooms = (Room[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Room), new Room[] { entryCavity }, layer.rooms);
        entry.SetRandom(new RandomStream(rnd.Next()));
        entry.knownSet = state.roomNumber++;
        state.allRoomsArray.Add(entry);
        IndexRoom(entry);
        layer = mapLayer[layerTop + 1];
        // layer.rooms[0] is still the old leftmost main room here, because the
        // prepend comes after this line.
        state.connectionsArray.Add(new RoomConnection(entry, layer.rooms[0], 1));
        layer.rooms = (Room[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Room), new Room[] { entry }, layer.rooms);
        gnomishMines.lift = GameObject.Find("/MineLiftCage").transform;
        gnomishMines.mineShaftX = (int)(entry.x + 18);

        // The mine covers x from mineLeft up to entryX. For example, entryX 200 and width 60 give
        // 144.
        var mineLeft = entryX - mineWidth + 4;

        // From the third layer of the run down, each layer gets one of three layouts: town rows in
        // the town's section, the wine cellar on the last layer, or a mine face placed from
        // mineLeft at a random offset of 0 to 28 in steps of 4.
        for (int depth = layerTop + 2; depth < layerTop + gnomeLayers; depth++) {
            if (depth % 3 == 0 && !global::StartRoom.finished && !debugProfileDungeonBuild) yield return null;
            Room[] layerRooms = null;
            int x = default(int);
            var layerRoomsL = new UnityScript.Lang.Array();
            var addMineFace = true;
            if (MapLayer.SameSectionDepth(gnomishMines.townDepth, depth)) {
                var roomW = 16;
                var midW = 0;
                // The three 16-wide town rooms start 16 left of the throne room's right edge, so
                // on the throne row the two normal rooms sit exactly under columns 1 and 2 of the
                // town rows.
                x = (int)(mineLeft + throneRoom.width - roomW);
                // roomsAbove[j] is the same column in the layer above, because mine rooms are put at the
                // front of each layer.
                var roomsAbove = mapLayer[depth - 1].rooms;
                // The town's top row adds no vertical links; town rooms get dungeonParts as their
                // parts, which the horizontal link rule below compares.
                if (depth - gnomishMines.townDepth == 0) {
                    for (int j = 0; j < 3; j++) {
                        var layerRoom = customParts.NormalRoom(x, depth, roomW);
                        layerRoom.parts = dungeonParts;
                        layerRoomsL.Add(layerRoom);
                        x += roomW + midW;
                    }
                } else if (depth - gnomishMines.townDepth == 1) {
                    x = mineLeft;
                    var layerRoom = customParts.SpecialRoom(throneRoom, x, depth);
                    layerRoomsL.Add(layerRoom);
                    x += (int)layerRoom.width;
                    for (int j = 1; j < 3; j++) {
                        layerRoom = customParts.NormalRoom(x, depth, roomW);
                        layerRoom.parts = dungeonParts;
                        layerRoomsL.Add(layerRoom);
                        if (roomsAbove[j].DownAllowed() && layerRoom.UpAllowed())
                            state.connectionsArray.Add(new RoomConnection(roomsAbove[j], layerRoom,
                                (float)(rnd.NextDouble() * 2f)));
                        x += roomW + midW;
                    }
                    addMineFace = false;
                } else {
                    // Deeper town rows skip column 0, which lies under the throne room.
                    for (int j = 0; j < 3; j++) {
                        var layerRoom = customParts.NormalRoom(x, depth, roomW);
                        layerRoom.parts = dungeonParts;
                        layerRoomsL.Add(layerRoom);
                        if (j > 0 && roomsAbove[j].DownAllowed() && layerRoom.UpAllowed())
                            state.connectionsArray.Add(new RoomConnection(roomsAbove[j], layerRoom,
                                (float)(rnd.NextDouble() * 2f)));
                        x += roomW + midW;
                    }
                }
            } else if (depth == layerTop + gnomeLayers - 1) {
                x = mineLeft;
                var roomW = 12;
                var midW = 0;
                for (int j = 0; j <= 3; j++) {
                    var layerRoom = customParts.NormalRoom(x, depth, roomW);
                    layerRoom.parts = dungeonParts;
                    layerRoomsL.Add(layerRoom);
                    layerRoom.teleportPrevention = TeleportPrevention.This;
                    if (j < 3) {
                        layerRoom.AddCreatureExtra(new[] { "huge rat"}, string.Empty, new[] {
                            "winecellarbeast",
                        });
                        if (j == 0) layerRoom.AddItemsExtra(new[] {"wine cellar key", "2 blessed scrolls of teleportation"});
                    }
                    if (j == 3) {
                        layerRoom.SetRightDoorExtra(true, true, "DoorWineCellar");
                        gnomishMines.wineCellar = layerRoom;
                    }
                    x += roomW + midW;
                }
                addMineFace = false;
            } else {
                x = mineLeft + (rnd.Next(8) * 4);
            }
            if (addMineFace) {
                var layerRoom = customParts.SpecialRoom(mineFaceRoom, x, depth);
                layerRoomsL.Add(layerRoom);
                x += (int)(layerRoom.width + 4);
            }
            // Fill rooms stop once no more than 4 spacing units remain before entryX. A room that
            // would reach within 16 of entryX is stretched to end at entryX, unless that makes it
            // over 32 wide, when it becomes 16. With entryX 200, an 8-wide pick at x 180 gives 20,
            // and a 28-wide pick at x 160 would give 40, so it falls back to 16.
            while (x + 4 * spacing.x < entryX) {
                var roomW = (int)((2 + rnd.Next(6)) * 2 * spacing.x);
                if (x + roomW + 16 >= entryX) {
                    roomW = entryX - x;
                    if (roomW > 32) roomW = 16;
                }
                var layerRoom = customParts.NormalRoom(x, depth, roomW);
                layerRoomsL.Add(layerRoom);
                // Gaps are 2 to 6 spacing units, cut to 4 when the next room would start within 12
                // of entryX.
                var midW = (int)((1 + rnd.Next(3)) * 2 * spacing.x);
                if (x + roomW + midW + 12 >= entryX) midW = 4;
                x += roomW + midW;
            }
            layerRooms = layerRoomsL.ToBuiltin(typeof(Room)) as Room[];
            // Mine rooms go in front of the layer's main rooms; only the new rooms are linked to
            // each other below, with no link to the main room on their right.
            mapLayer[depth].rooms = (Room[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Room), layerRooms, mapLayer[depth].rooms);
            Room prevRoom = null;
            foreach (Room room in layerRooms) {
                room.SetRandom(new RandomStream(rnd.Next()));
                room.knownSet = state.roomNumber++;
                state.allRoomsArray.Add(room);
                IndexRoom(room);
                // Neighbours link only if both sides allow it and they share parts, except on the
                // wine cellar row and the throne row, where mixed parts still link.
                if (prevRoom && prevRoom.RightAllowed() && room.LeftAllowed()) 
                    // connections exist between customParts and not dungeonPart
                    if ((room.parts == prevRoom.parts || depth == layerTop + gnomeLayers - 1 || depth - gnomishMines.townDepth == 1)
                        ) state.connectionsArray.Add(new RoomConnection(prevRoom, room, (float)(rnd.NextDouble() * 1f)));
                prevRoom = room;
            }
        }
    }

	/// <summary>
	/// Mirrors the mines on the right side. It finds fortLudios.height layers, starting at
	/// fortLudios.depth, whose rightmost rooms lack right-only special walls, puts the Entry room
	/// past the rightmost edge on the run's last layer, and builds a grid of equal rooms to its
	/// right.
	/// </summary>
	IEnumerator GenerateFortLudios(GenerationState state) {
		var customParts = fortLudios.customParts;
		customParts.branch = Branch.FortLudios;
		customParts.Fallback (dungeonParts);
		customParts.SetCurrentParent (gameObject);
		int fortLayers = fortLudios.height;
		
		generationBad = true;
		int entryX = 0;
		int layerTop;
		for (layerTop = fortLudios.depth; layerTop < mapHeight-fortLayers; layerTop++) {
			bool levelLegit = true;
			entryX = 0;
			for (int i = layerTop; i < layerTop+fortLayers; i++) {
				var layerRooms = mapLayer[i].rooms;
				var rightmost = layerRooms[layerRooms.Length-1];
				if (rightmost.HasRightOnlySpecialWalls()) { levelLegit = false; break; }
				// entryX ends as the largest right edge over the run, so the entry clears every
				// layer's rooms.
				if (rightmost.x + rightmost.width > entryX) entryX = (int)(rightmost.x + rightmost.width);
			}
			if (levelLegit) {
				generationBad = false;
				break;
			}
		}
		if (generationBad) yield break;
		fortLudios.top = layerTop;
		Room entryRoom = fortLudios.SpecialRoomNamed("Entry");
		var entry = customParts.SpecialRoom(entryRoom, entryX, layerTop+fortLayers-1);
		entry.SetRandom (new RandomStream(rnd.Next ()));
		entry.knownSet = state.roomNumber++;
		state.allRoomsArray.Add(entry);
		IndexRoom(entry);
		var entryLayer = mapLayer[layerTop+fortLayers-1];
		// The entry is linked from the last layer's rightmost room before being appended after it.
		state.connectionsArray.Add (new RoomConnection (entryLayer.rooms[entryLayer.rooms.Length-1], entry, (float)(rnd.NextDouble () * 2f)));
		entryLayer.rooms = (Room[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Room), entryLayer.rooms, new Room[] { entry });
		entryX += (int)entry.width;
		Room bacchusRoom = fortLudios.SpecialRoomNamed("Bacchus");
		var lastRoomX = entryX;

		Room[] prevLayerRooms = null;

		for (int i = layerTop; i < layerTop + fortLayers ; i++) {
			if (i % 3 == 0 && !global::StartRoom.finished && !debugProfileDungeonBuild) yield return null;
			Room[] layerRooms = null;
			var layerRoomsL = new UnityScript.Lang.Array ();
			// Each layer spans 4 * roomW from lastRoomX in steps of roomW. For fortLudios.width
			// 64, roomW is 16 and the span is 64, so rooms start at offsets 0, 16 and 32, plus 48
			// if 6 spacing units are less than 16.
			var roomW = fortLudios.width/4; var midW = roomW*4;
			int maxX = lastRoomX + midW;
			var x = lastRoomX;
			while (x+6*spacing.x < maxX) {
				Room layerRoom = null;
				// Bacchus takes the third slot on the run's second layer; x still advances by
				// roomW, so every layer has the same number of rooms.
				if (i == layerTop+1 && x == lastRoomX+2*roomW) layerRoom = customParts.SpecialRoom(bacchusRoom, x, i);
				else layerRoom = customParts.NormalRoom(x, i, roomW);
				layerRoomsL.Add(layerRoom);
				x += roomW+(0);
			}
			layerRooms = layerRoomsL.ToBuiltin(typeof(Room)) as Room[];
			if (i > layerTop) {
				// Equal counts let column j link straight down to column j, with weight in [0, 2).
				for (int j = 0; j < prevLayerRooms.Length; j++) if (prevLayerRooms[j].DownAllowed() && layerRooms[j].UpAllowed()) state.connectionsArray.Add (new RoomConnection (prevLayerRooms[j], layerRooms[j], (float)(rnd.NextDouble () * 2f)));
			}


			prevLayerRooms = layerRooms;
			// On the last layer, which holds the entry, the entry is linked to the first fort
			// room, closing the path from the main dungeon.
			if (i == layerTop+fortLayers-1) state.connectionsArray.Add (new RoomConnection (entry, layerRooms[0], (float)(rnd.NextDouble () * 2f)));


			// Fort rooms are appended after the layer's main rooms, and after the entry on its
			// layer.
			mapLayer[i].rooms = (Room[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Room), mapLayer[i].rooms, layerRooms);
			Room prevRoom = null;
			foreach (Room room in layerRooms) {
				room.SetRandom (new RandomStream(rnd.Next ()));
				room.knownSet = state.roomNumber++;
				state.allRoomsArray.Add (room);
				IndexRoom(room);
				if (prevRoom && prevRoom.RightAllowed() && room.LeftAllowed()) state.connectionsArray.Add (new RoomConnection (prevRoom, room, (float)(rnd.NextDouble () * 1f)));
				prevRoom = room;
			}
		}
		
	}
}
