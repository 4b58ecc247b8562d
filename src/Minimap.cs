/*
 * Keeps a pixel map of the dungeon split into sections of three depth rows per branch, each
 * section with its own Texture2D in sectionMaps. StartSection makes one section current by setting
 * texture, offset and the used size. ShowRoom paints a room's full 14-row block, while
 * ShowRoomWallsMagically overlays outer walls, doors and unexplored shading onto what the texture
 * already holds. Pixel writes only set needApply, and the coroutine started in Start uploads the
 * current texture every 0.2 seconds. Static helpers decode section keys, convert between world and
 * map coordinates, and save or load every section as base64 PNG text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class Minimap : MonoBehaviour {
    /// <summary>
    /// Set in Awake; every static member reads its state through it, so none of them can run before
    /// a Minimap has woken.
    /// </summary>
    [NonSerialized]
    public static Minimap instance;

    /// <summary>
    /// Colours used when painting; ShowRoomWallsMagically skips painting a door edge whose chosen
    /// colour equals roomColor.
    /// </summary>
    public Color wallColor = Color.black;
    public Color roomColor = new Color(0.2f, 0.2f, 0.2f, 0.25f);
    public Color roomUnexploredColor = new Color(0, 0, 0, 0.7f);
    public Color doorColor = new Color(0.3f, 0.3f, 0.3f, 0.25f);
    public Color doorEdgeColor = new Color(0.3f, 0.3f, 0.3f, 0.25f);
    public Color doorBrokenColor = new Color(0.2f, 0.2f, 0.2f, 0.25f);
    public Color doorLockedColor = new Color(0.8f, 0.1f, 0.1f, 0.25f);
    public Color passageColor = new Color(0, 0, 0, 0.25f);
    public Color ladderColor = new Color(0.3f, 0.3f, 0.9f);
    /// <summary>
    /// Each world x unit becomes three pixel columns and each depth row fourteen pixel rows;
    /// ShowRoom's fixed row layout, with walls at rows 2 and 11 and margins beyond, fills exactly
    /// 14 rows.
    /// </summary>
    readonly int pixelsPerUnit = 3;
    readonly int rowHeight = 14;
    /// <summary>
    /// Fully transparent; used for the margins above and below each room and to fill new section
    /// textures.
    /// </summary>
    readonly Color blank = new Color(0, 0, 0, 0);
    /// <summary>
    /// Section textures by MapKey; each keeps its drawn pixels while another section is current.
    /// </summary>
    Dictionary<int, Texture2D> sectionMaps = new Dictionary<int, Texture2D>();
    [NonSerialized]
    public Texture2D texture;
    /// <summary>
    /// World x of the current section's left edge and its first depth, subtracted before scaling so
    /// rooms land at their place in the texture.
    /// </summary>
    Vector2 offset = Vector2.zero;
    /// <summary>
    /// Pixel size actually covered by the current section; the texture itself may be larger after
    /// power-of-two rounding.
    /// </summary>
    int usedWidth, usedHeight;
    /// <summary>
    /// Any room of the current section, compared with MapLayer.SameSection to skip redundant
    /// switches.
    /// </summary>
    Room mapSectionRoom = null;
    [NonSerialized]
    public SpecialWalls[] specialWalls = new SpecialWalls[0];
    /// <summary>
    /// Set after pixel writes and cleared once KeepEventuallyApplying uploads the texture.
    /// </summary>
    bool needApply;
    /// <summary>
    /// Reusable pixel buffer for ShowRoom.
    /// </summary>
    Color[] lastRoomPix = null;
    Room lastRoom = null;

    /// <summary>
    /// Packs branch and depth group into one int: depth 7 in branch 2 gives 7 / 3 = 2, plus 2000,
    /// so key 2002, and depths 6 to 8 share it. MapDepth and MapBranch decode it correctly only
    /// while depth / 3 stays below 1000.
    /// </summary>
    public static int MapKey (Room r) {
        int branch = (int) r.branch;
        return r.depth / 3 + branch * 1000;
    }

    /// <summary>
    /// Snapshot of the section keys in the dictionary's enumeration order.
    /// </summary>
    public static int[] MapKeys () {
        int[] keys = new int[instance.sectionMaps.Count];
        int i = 0;
        foreach (int k in instance.sectionMaps.Keys) keys [i++] = k;
        return keys;
    }

    /// <summary>
    /// Unites the world bounds of every stored section and scales x by pixelsPerUnit and y by
    /// rowHeight; with no sections the minimums stay at +Infinity and the maximums at -Infinity.
    /// </summary>
    public static Rect MapBounds () {
        float x1 = Mathf.Infinity;
        float y1 = Mathf.Infinity;
        float x2 = -Mathf.Infinity;
        float y2 = -Mathf.Infinity;

        foreach (KeyValuePair<int, Texture2D> kp in instance.sectionMaps) {
            // Same decoding as MapDepth: key 2002 gives branch 2 and subdepth 6, the first depth
            // of its group.
            int branch = kp.Key / 1000;
            int subdepth = (kp.Key - branch * 1000) * 3;

            Rect r = Dungeon.MapLayerSectionBounds ((Branch)branch, subdepth);

            if (r.xMin < x1) x1 = r.xMin;
            if (r.xMax > x2) x2 = r.xMax;

            if (r.yMin < y1) y1 = r.yMin;
            if (r.yMax > y2) y2 = r.yMax;
        }

        return Rect.MinMaxRect (x1 * instance.pixelsPerUnit,
            y1 * instance.rowHeight, x2 * instance.pixelsPerUnit, y2 * instance.rowHeight);
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a key that has no section.
    /// </summary>
    public static Texture2D MapTexture (int key) {
        return instance.sectionMaps [key];
    }

    /// <summary>
    /// Returns the first depth of the key's group, not the room's own depth: key 2002 gives 6
    /// whether the room was at depth 6, 7 or 8.
    /// </summary>
    public static int MapDepth (int key) {
        int branch = key / 1000;
        return (key - branch * 1000) * 3;
    }

    public static Branch MapBranch (int key) {
        int branch = key / 1000;
        return (Branch)branch;
    }

    /// <summary>
    /// Key 2002 gives y = 6 × 14 = 84 pixels, and x is the section's left edge times three.
    /// </summary>
    public static Vector2 MapOffset (int key) {
        int branch = key / 1000;
        int subdepth = (key - branch * 1000) * 3;

        // Y is subdepth * rowHeight, not the section's yMin, so this offset lines up with how
        // WorldToMapPoint scales world depth.
        return new Vector2( 
            Dungeon.MapLayerSectionBounds ((Branch)branch, subdepth).xMin * instance.pixelsPerUnit,
            subdepth * instance.rowHeight);
    }

    /// <summary>
    /// Writes one entry per section, named by the decimal key and holding the texture's PNG bytes
    /// as base64; Deserialize reads the same shape back.
    /// </summary>
    public static void SerializeTo (TextTree t) {
        foreach (KeyValuePair<int, Texture2D> kp in instance.sectionMaps) {
            t.Add (kp.Key.ToString (), Convert.ToBase64String (kp.Value.EncodeToPNG ()));
        }
    }

    /// <summary>
    /// Replaces every stored section; the 2x3 size is a placeholder because LoadImage resizes the
    /// texture to the PNG it reads. Clearing texture makes StartSection take the loaded section.
    /// </summary>
    public static void Deserialize (TextTree t) {
        // Destroy frees the old textures, which clearing the dictionary alone would leave behind.
        foreach (Texture2D old in instance.sectionMaps.Values) Destroy (old);
        instance.sectionMaps.Clear ();
        instance.texture = null;
        // With texture null, a leftover flag would make KeepEventuallyApplying call Apply on
        // nothing.
        instance.needApply = false;
        foreach (KeyValuePair<string, TextTree> entry in t) {
            string i = entry.Key;
            // int.Parse throws on an entry name that is not an integer, leaving in place the
            // sections loaded before it.
            int key = int.Parse (i);
            Texture2D val = MakeMapTexture (2, 3);
            val.LoadImage (Convert.FromBase64String (t.Get (i)));
            instance.sectionMaps [key] = val;
        }
    }

    public virtual void Awake () {
        instance = this;
    }

    public virtual void Start () {
        // Runs for as long as the application plays and is the only place where needApply turns
        // into an actual upload.
        StartCoroutine (KeepEventuallyApplying ());
    }

    public virtual Vector2 TextureUsedSize () {
        return new Vector2 (usedWidth, usedHeight);
    }

    /// <summary>
    /// Rounds both sides up to powers of two, so 123 × 42 becomes 128 × 64; Clamp keeps sampling at
    /// the edges from wrapping to the far side.
    /// </summary>
    static Texture2D MakeMapTexture (int w, int h) {
        Texture2D tex = new Texture2D (
            Mathf.NextPowerOfTwo (w),
            Mathf.NextPowerOfTwo (h),
            TextureFormat.ARGB32,
            false);
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.anisoLevel = 2;
        return tex;
    }

    public virtual void StartSection (Room r) {
        // Nothing to do when a texture exists and r lies in the section that is already current.
        if (texture && mapSectionRoom && MapLayer.SameSection (r, mapSectionRoom))
            return;

        mapSectionRoom = r;

        Rect b = Dungeon.MapLayerSectionBounds (r);

        int key = MapKey (r);

        float rMinX = b.xMin, rMaxX = b.xMax;

        // Uploads the outgoing texture's pending writes now, because the coroutine only ever
        // applies whichever texture is current.
        if (texture)
            texture.Apply ();

        offset = new Vector2 (rMinX, b.yMin);

        // Bounds are inclusive room coordinates: xMin 0 and xMax 40 give 41 units, so usedWidth =
        // 3 × 41 = 123 pixels.
        float widthInRooms = rMaxX - rMinX + 1;

        usedWidth = (int)(pixelsPerUnit * widthInRooms);
        // A section always spans three depth rows of rowHeight pixels each, matching the three layers in
        // MapKey.
        usedHeight = 3 * rowHeight;
        // A stored section is reused with everything already drawn on it, so the map survives
        // moving away and back.
        if (sectionMaps.ContainsKey (key)) {
            texture = sectionMaps [key];
        } else {
            texture = MakeMapTexture (usedWidth, usedHeight);
            sectionMaps [key] = texture;
            // New textures are filled row by row with the transparent blank, so undrawn areas show
            // nothing.
            Color[] blankRow = new Color[texture.width];
            for (int x = 0; x < texture.width; x++)
                blankRow [x] = blank;
            for (int y = 0; y < texture.height; y++)
                texture.SetPixels (0, y, texture.width, 1, blankRow);
            texture.Apply ();
        }
        // Rebuilt on every switch so the list belongs to the new section.
        UpdateSpecialWalls ();
    }

    public virtual void UpdateSpecialWalls () {
        // Starts empty on each call; with no section room the list stays empty.
        specialWalls = new SpecialWalls[0];
        if (!mapSectionRoom)
            return;

        for (int i = 0; i < 3; i++) {
            // Reads the three depth layers starting at the section's first depth, the same three
            // rows a MapKey groups.
            MapLayer mapLayer = Dungeon.GetMapLayer ((int)(offset.y + i));
            if (mapLayer == null)
                continue;
            foreach (Room room in mapLayer.rooms) {
                if (room.branch != mapSectionRoom.branch)
                    continue;
                // Only rooms the player has visited or that were magic mapped contribute their
                // walls.
                if (!room.EverVisited () && !room.magicMapped)
                    continue;
                int index = 0;
                // SpecialWallsAtIndex is probed with rising indices until it returns a falsy
                // value; walls that ShowOnMap rejects are skipped but do not end the scan.
                for (; ; ) {
                    SpecialWalls sw = room.SpecialWallsAtIndex (index++);
                    if (!sw)
                        break;
                    if (!sw.ShowOnMap ())
                        continue;
                    specialWalls = specialWalls.Concat (new SpecialWalls[] { sw }).ToArray ();
                }
            }
        }
    }
    /// <summary>
    /// Scales world x against the current section's left edge and world height, in units of
    /// spacing.y, against its first depth, then shifts by 0.8 of a row: depth 7 in a section
    /// starting at 6 gives y = (7 − 6 + 0.8) × 14 = 25.2.
    /// </summary>
    public virtual Vector2 WorldToCurrentMapPoint (Vector3 w) {
        float off = 0.8f;
        return new Vector2 (
            (w.x - offset.x) * pixelsPerUnit,
            (w.y / Dungeon.instance.spacing.y - offset.y + off) * rowHeight);
    }

    /// <summary>
    /// Same mapping, but against the offset of the section named by key instead of the current one,
    /// so a point can be placed on any stored section texture.
    /// </summary>
    public virtual Vector2 WorldToMapPoint (Vector3 w, int key) {
        float off = 0.8f;
        Vector2 o = MapOffset (key);
        return new Vector2 (
            w.x * pixelsPerUnit - o.x,
            (w.y / Dungeon.instance.spacing.y + off) * rowHeight - o.y);
    }

    /// <summary>
    /// Inverts WorldToMapPoint using the minimum corner of MapBounds as the offset, so m is a point
    /// on the combined map of all sections rather than on one texture.
    /// </summary>
    public static Vector3 MapToWorldPoint (Vector2 m) {
        Rect b = MapBounds ();
        float off = 0.8f;
        return new Vector3 (
            (m.x + b.xMin) / instance.pixelsPerUnit,
            ((m.y + b.yMin) / instance.rowHeight - off) * Dungeon.instance.spacing.y);
    }

    /// <summary>
    /// Requires Player.creature; the section switches only when the player's room lies outside the
    /// current one.
    /// </summary>
    public virtual void UpdatePlayerSection () {
        Room r = Player.creature.CurrentRoom ();
        StartSection (r);
    }

    public static void ForgetCurrentWalls () {
        Room current = Player.creature.CurrentRoom ();
        // Nulling texture defeats StartSection's early return and keeps it from applying the
        // texture destroyed below, so UpdatePlayerSection builds a fresh blank texture.
        instance.texture = null;
        Texture2D old;
        if (instance.sectionMaps.TryGetValue (MapKey (current), out old)) Destroy (old);
        instance.sectionMaps.Remove (MapKey (current));
        instance.UpdatePlayerSection ();
    }

    /// <summary>
    /// Draws into the current texture with its offset and never calls StartSection per room, so it
    /// relies on the active section being the player's; every depth from yMin to yMax inclusive is
    /// covered.
    /// </summary>
    public static void RevealCurrentWalls () {
        Room current = Player.creature.CurrentRoom ();
        Rect r = Dungeon.MapLayerSectionBounds (current);
        for (float depth = r.yMin; depth <= r.yMax; depth += 1f) {
            MapLayer mapLayer = Dungeon.GetMapLayer ((int)depth);

            foreach (Room room in mapLayer.rooms)
                if (room.branch == current.branch)
                    instance.ShowRoomWallsMagically (room);
            foreach (Room room in mapLayer.passages)
                if (room.branch == current.branch)
                    instance.ShowRoomWallsMagically (room);
        }

        instance.UpdateSpecialWalls ();
        instance.UpdatePlayerSection ();
    }

    public static void RevealAllWalls () {
        // Calling StartSection before each room sends that room to its own section's texture, and
        // StartSection applies the previous texture whenever the section changes. The final
        // UpdatePlayerSection returns to the player's section.
        for (int depth = 0; depth < Dungeon.instance.mapHeight; depth++) {
            MapLayer mapLayer = Dungeon.GetMapLayer (depth);

            foreach (Room room in mapLayer.rooms) {
                instance.StartSection (room);
                instance.ShowRoomWallsMagically (room);
            }
            foreach (Room room in mapLayer.passages) {
                instance.StartSection (room);
                instance.ShowRoomWallsMagically (room);
            }
        }

        instance.UpdateSpecialWalls ();
        instance.UpdatePlayerSection ();
    }


    public virtual void ShowRoom (Room r, 
                                   float x1f, float x2f, float y1f, float y2f) {
        if (r.depth < 0 || !(Player.creature && MapLayer.SameSection (r, Player.creature.CurrentRoom ())))
            //Don't show any tunnel stuff until you're playing;
            return;
        // An empty or inverted fraction range draws nothing.
        if (x2f <= x1f)
            return;
        if (y2f <= y1f)
            return;

        // Makes texture and offset those of the player's section, which the check above guarantees
        // contains r.
        UpdatePlayerSection ();

        // A room four units wide is 12 pixels across; pix holds 14 such rows, with row y starting
        // at index width × y.
        float width = r.width * pixelsPerUnit;

        Color[] pix = null;
        // A repeat call for the same room comes when a door or neighbour changed, so the room's
        // pixel block is rebuilt each call; only its buffer is kept.
        bool recalculate = true;

        // The buffer only grows, and a narrower room uses the front part of a larger array.
        if (r != lastRoom || lastRoomPix == null) {
            if (lastRoomPix == null || lastRoomPix.Length < width * rowHeight)
                lastRoomPix = new Color[(int)(width * rowHeight)];
            //store last
            lastRoom = r;

            recalculate = true;
        }

        pix = lastRoomPix;

        if (recalculate) {
            // Door colour precedence is locked, then broken, then open or leading to a visited
            // room, and otherwise the plain edge colour; with no door, an open path shows
            // roomColor and a closed side wallColor.
            Color leftDoor =
                    r.DoorLeft () ? 
                        (r.DoorLeft ().locked ? 
                            doorLockedColor 
                            : (r.DoorLeft ().broken ?
                                doorBrokenColor
                                : (r.DoorLeft ().isOpen || r.PathLeft ().EverVisited () ?
                                    doorColor 
                                    : doorEdgeColor
                                    )
                                )
                        )
                        : (r.HasPathLeft () ? 
                            roomColor 
                            : wallColor);
            Color rightDoor =
                    r.DoorRight () ?
                        (r.DoorRight ().locked ? 
                            doorLockedColor 
                            : (r.DoorRight ().broken ?
                                doorBrokenColor
                                : (r.DoorRight ().isOpen || r.PathRight ().EverVisited () ?
                                    doorColor 
                                    : doorEdgeColor
                                    )
                                )
                        )
                        : (r.HasPathRight () ? 
                            roomColor 
                            : wallColor);
            // Passage rows are 0–6 blank, 7 wall, 8–10 corridor, 11 wall and 12–13 blank, with
            // two-pixel door columns at each end on rows 8–10.
            if (r.isPassage) {
                for (int y = 0; y <= 6; y++) {
                    for (int x = 0; x < width; x++) {
                        pix [(int)(x + width * y)] = blank;
                    }
                }
                for (int y = 8; y <= 10; y++) {
                    for (int x = 1; x < width - 1; x++) {
                        pix [(int)(x + width * y)] = passageColor;

                    }
                    if (r.HasPathLeft ()) {
                        pix [(int)(0 + width * y)] = leftDoor;
                        pix [(int)(1 + width * y)] = leftDoor;
                    }
                    if (r.HasPathRight ()) {
                        pix [(int)(width - 1 + width * y)] = rightDoor;
                        pix [(int)(width - 2 + width * y)] = rightDoor;
                    }
                }
                for (int x = 0; x < width; x++) {
                    pix [(int)(x + width * 7)] = wallColor;
                    pix [(int)(x + width * 11)] = wallColor;
                }
                for (int y = 12; y <= 13; y++) {
                    for (int x = 0; x < width; x++) {
                        pix [(int)(x + width * y)] = blank;
                    }
                }
            } else {
                // Room rows are 0–1 blank, 2 wall, 3–10 floor, 11 wall and 12–13 blank; the side
                // columns are then walled from row 2 to row 11.
                for (int x = 0; x < width; x++) {
                    pix [x] = blank;
                    pix [(int)(x + width * 1)] = blank;
                    pix [(int)(x + width * 12)] = blank;
                    pix [(int)(x + width * 13)] = blank;
                    pix [(int)(x + width * 2)] = wallColor;
                    pix [(int)(x + width * 11)] = wallColor;
                    for (int y = 3; y <= 10; y++)
                        pix [(int)(x + width * y)] = roomColor;
                }
                for (int y = 2; y <= 11; y++) {
                    pix [(int)(0 + width * y)] = wallColor;
                    pix [(int)(width - 1 + width * y)] = wallColor;
                }
                // Doors replace two wall columns on rows 8 to 10, the same rows a passage's
                // corridor uses, so neighbouring blocks line up.
                if (r.HasPathLeft ()) {
                    for (int y = 8; y <= 10; y++) {
                        pix [(int)(0 + width * y)] = leftDoor;
                        pix [(int)(1 + width * y)] = leftDoor;
                    }
                }
                if (r.HasPathRight ()) {
                    for (int y = 8; y <= 10; y++) {
                        pix [(int)(width - 1 + width * y)] = rightDoor;
                        pix [(int)(width - 2 + width * y)] = rightDoor;
                    }
                }
                int td = 0;
                // up and down are scanned up to the first null entry, so each array must hold a
                // null after its last exit or indexing runs past its end.
                while (r.up [td] != null) {
                    // find the up-exit
                    int ex = (int)((r.up [td].holePos - r.x) * pixelsPerUnit + 5);
                    for (int y = 0; y <= 2; y++) {
                        pix [(int)(ex + width * y)] = passageColor;
                        pix [(int)(ex + 2 + width * y)] = passageColor;
                    }
                    // A ladder runs from the top margin down to row 9, inside the floor; without
                    // one, the centre fills only the three top rows.
                    if (r.up [td].ladder) {
                        for (int y = 0; y <= 9; y++) {
                            pix [(int)(ex + 1 + width * y)] = ladderColor;
                        }
                    } else {
                        for (int y = 0; y <= 2; y++) {
                            pix [(int)(ex + 1 + width * y)] = passageColor;
                        }
                    }
                    td++;
                }
                td = 0;
                while (r.down [td] != null) {
                    // find the down-exit
                    int ex = (int)((r.down [td].holePos - r.x) * pixelsPerUnit + 5);
                    // Row 11 is reopened at the shaft sides so the bottom wall shows a gap, and
                    // rows 12–13 carry the shaft into the bottom margin.
                    pix [(int)(ex + width * 11)] = roomColor;
                    pix [(int)(ex + 2 + width * 11)] = roomColor;
                    pix [(int)(ex + width * 12)] = passageColor;
                    pix [(int)(ex + 2 + width * 12)] = passageColor;
                    pix [(int)(ex + width * 13)] = passageColor;
                    pix [(int)(ex + 2 + width * 13)] = passageColor;
                    if (r.down [td].ladder) {
                        for (int y = 8; y <= 13; y++) {
                            pix [(int)(ex + 1 + width * y)] = ladderColor;
                        }
                    } else {
                        pix [(int)(ex + 1 + width * 11)] = roomColor;
                        pix [(int)(ex + 1 + width * 12)] = passageColor;
                        pix [(int)(ex + 1 + width * 13)] = passageColor;
                    }
                    td++;
                }
            }
        }

        // When the fractions cover 0 to 1 on both axes, the whole block is written at the room's
        // place in the section.
        if (x1f >= 0 && y1f >= 0 && x2f <= 1 && y2f <= 1)
            texture.SetPixels ((int)((r.x - offset.x) * pixelsPerUnit),
                               (int)((r.depth - offset.y) * rowHeight),
                               (int)width, rowHeight, pix);
        else {
            //trim
            int x1 = (int)(width * -x1f / (x2f - x1f));
            // With width 12, x1f −0.5 and x2f 1, x1 = 12 × 0.5 / 1.5 = 4 and x2 = 4 + 8 = 12,
            // which is clamped to 11, so columns 4–11 are written.
            int x2 = (int)(x1 + width / (x2f - x1f));
            int y1 = (int)(rowHeight * -y1f / (y2f - y1f));
            int y2 = (int)(y1 + rowHeight / (y2f - y1f));

            if (x1 < 0)
                x1 = 0;
            if (y1 < 0)
                y1 = 0;
            if (x2 >= width)
                x2 = (int)width - 1;
            if (y2 >= rowHeight)
                y2 = rowHeight - 1;

            int w = x2 - x1 + 1;
            int height = y2 - y1 + 1;
            
            // The row range is mirrored, with row r becoming rowHeight − 1 − r, so rows 0–7 become
            // 6–13 and the y fractions count from the opposite end of pix's row order.
            int flippedY1 = rowHeight - y2 - 1;
            y2 = rowHeight - y1 - 1;
            y1 = flippedY1;

            // A negative size logs the inputs and writes nothing.
            if (w < 0 || height < 0) {
                Debug.Log ("x1f=" + x1f + " x2f=" + x2f + " y1f=" + y1f + " y2f=" + y2f);
                Debug.Log ("x1=" + x1 + " x2=" + x2 + " y1=" + y1 + " y2=" + y2);
                return;
            }
            
            Color[] trimmedPix = new Color[w * height];
            for (int x = 0; x <= x2 - x1; x++)
                for (int y = 0; y <= y2 - y1; y++) {
                    trimmedPix [x + w * y] = pix [(int)(x + x1 + width * (y + y1))];
                }

            // Only the trimmed window is written, shifted by x1 and y1 from the room's origin, so
            // pixels outside it keep what the texture already held.
            texture.SetPixels ((int)((r.x - offset.x) * pixelsPerUnit + x1),
                               (int)((r.depth - offset.y) * rowHeight + y1),
                               w,
                               height,
                               trimmedPix);
        }
        // The upload waits for the coroutine, so many rooms drawn in a burst cost a single Apply.
        needApply = true;

    }

    public virtual void ShowRoomWalls (Room r) {
        StartSection (r);
        ShowRoomWallsMagically (r);
        UpdatePlayerSection ();
    }

    /*
     * Display the outside walls of a room and outside doors
     * Note that this does not take care of StartSection();
     * in general, use ShowRoomWalls(r) unless you're doing something time-sensitive
     */

    void ShowRoomWallsMagically (Room r) {
        // UpdateSpecialWalls includes rooms carrying this flag even when they were never visited.
        r.magicMapped = true;

        float width = r.width * pixelsPerUnit;
        // Starts from the texture's current pixels, so floors already painted by ShowRoom stay,
        // and only walls, door edges, ladders and unexplored shading are overwritten.
        Color[] pix = texture.GetPixels ((int)((r.x - offset.x) * pixelsPerUnit),
                                         (int)((r.depth - offset.y) * rowHeight),
                                         (int)width, rowHeight);

        // Unlike ShowRoom, an unlocked and unbroken door always uses doorColor here.
        Color leftDoor =
                r.DoorLeft () ? 
                        (r.DoorLeft ().locked ? 
                            doorLockedColor 
                            : (r.DoorLeft ().broken ?
                                doorBrokenColor
                                : doorColor))
                        : (r.HasPathLeft () ? 
                            roomColor
                            : wallColor);
        Color rightDoor =
                r.DoorRight () ?
                        (r.DoorRight ().locked ? 
                            doorLockedColor 
                            : (r.DoorRight ().broken ?
                                doorBrokenColor
                                : doorColor))
                        : (r.HasPathRight () ? 
                            roomColor
                            : wallColor);


        if (r.isPassage) {
            if (!r.EverVisited ()) {
                for (int y = 8; y <= 10; y++) {
                    for (int x = 1; x < width - 1; x++)
                        pix [(int)(x + width * y)] = roomUnexploredColor;
                }
            }
            // An open path without a door yields roomColor, and its edge pixels are left as
            // already drawn; doors here paint only the outermost column.
            if (leftDoor != roomColor) {
                for (int y = 8; y <= 10; y++)
                    pix [(int)(0 + width * y)] = leftDoor;
            }
            if (rightDoor != roomColor) {
                for (int y = 8; y <= 10; y++)
                    pix [(int)(width - 1 + width * y)] = rightDoor;
            }
            for (int x = 0; x < width; x++) {
                pix [(int)(x + width * 7)] = wallColor;
                pix [(int)(x + width * 11)] = wallColor;
            }
        } else {
            for (int x = 0; x < width; x++) {
                pix [(int)(x + width * 2)] = wallColor;
                pix [(int)(x + width * 11)] = wallColor;
                // Unvisited rooms get the dark unexplored fill on rows 3–10, while visited ones
                // keep their floor.
                if (!r.EverVisited ()) {
                    for (int y = 3; y <= 10; y++)
                        pix [(int)(x + width * y)] = roomUnexploredColor;
                }
            }
            for (int y = 2; y <= 11; y++) {
                // Rows 8–10 are the door rows, and the rest of each side is walled.
                if (y >= 8 && y <= 10) {
                    if (leftDoor != roomColor)
                        pix [(int)(0 + width * y)] = leftDoor;
                    if (rightDoor != roomColor)
                        pix [(int)(width - 1 + width * y)] = rightDoor;
                } else {
                    pix [(int)(0 + width * y)] = wallColor;
                    pix [(int)(width - 1 + width * y)] = wallColor;
                }
            }
            int td = 0;
            while (r.up [td] != null) {
                // find the up-exit
                int ex = (int)((r.up [td].holePos - r.x) * pixelsPerUnit + 5);
                // Only ladders are added here; shaft sides are drawn by ShowRoom alone.
                if (r.up [td].ladder) {
                    for (int y = 0; y <= 9; y++) {
                        pix [(int)(ex + 1 + width * y)] = ladderColor; 
                    }
                }
                td++;
            }
            td = 0;
            while (r.down [td] != null) {
                // find the down-exit
                int ex = (int)((r.down [td].holePos - r.x) * pixelsPerUnit + 5);
                if (r.down [td].ladder) {
                    for (int y = 8; y <= 13; y++) {
                        pix [(int)(ex + 1 + width * y)] = ladderColor;
                    }
                }
                td++;
            }
        }

        texture.SetPixels ((int)((r.x - offset.x) * pixelsPerUnit),
                           (int)((r.depth - offset.y) * rowHeight),
                           (int)width, rowHeight, pix);
        needApply = true;
        
        // Each of the room's special walls is magic mapped as well, probed by index until a falsy
        // value.
        int i = 0;
        for (; ; ) {
            SpecialWalls walls = r.SpecialWallsAtIndex (i++);
            if (!walls)
                break;
            walls.MagicMap ();
        }
        
    }

    //this is run in the Start Coroutine
    public virtual IEnumerator KeepEventuallyApplying () {
        // Checks five times a second, so needApply stays set across several draws until the next
        // tick.
        while (Application.isPlaying) {
            yield return new WaitForSeconds (0.2f);
            if (needApply) {
                texture.Apply ();
                needApply = false;
            }
        }
    }

    public virtual void Main () {
    }
}
