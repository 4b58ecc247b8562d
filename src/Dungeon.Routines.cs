/*
 * Holds the Dungeon coroutines and helpers for starting a game, generating or loading a map,
 * saving, and preloading monster assets. StartGameRoutine picks a save ID or a seed, renders
 * icons, and then calls either Load or Generate. GenerateRoutine adjusts generation settings,
 * starts PrewarmContent(null) alongside, and retries GenerateRooms up to 20 times. LoadRoutine
 * parses the save text and deserializes its parts in a fixed order, and every failure path calls
 * RevertFailedLoad and WI.FatalError. The coroutines coordinate through shared fields such as
 * prewarmingProgress, loadingGame and savingForInsurance.
 */
#pragma warning disable 169

using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public partial class Dungeon : MonoBehaviour
{
    /// <summary>
    /// Spawns a copy of the prefab 10 units along world z from the camera position, keeps only what
    /// draws or animates, and destroys the copy after one second. A null or destroyed prefab does
    /// nothing, because of Unity's object-to-bool test.
    /// </summary>
    public virtual void ForceAwake(GameObject prefab)
    {
        if (prefab)
        {
            GameObject w = (GameObject) Instantiate(prefab, Camera.main.transform.position + new Vector3(0,0,10), Quaternion.identity);
            Component[] comps = w.GetComponentsInChildren(typeof(Component), true);
            foreach (Component c in comps)
            {
                // Transforms, renderers and mesh filters stay so the copy can still be drawn;
                // every other component except Animation is destroyed.
                if ( (c as Transform) || (c as Renderer) || (c as MeshFilter) )
                    continue;
                else if (c as Animation)
                {
                    Animation a = c as Animation;
                    // Each animation state is blended toward weight 0.1 over 0.1 seconds, so every
                    // clip on the copy gets sampled.
                    foreach (AnimationState s in a) a.Blend(s.name, .1f, .1f);
                }
                else
                {
                    Debug.Log("Destroy "+c);
                    Destroy(c);
                }
            }
            Destroy(w, 1);
        }
    }

    /// <summary>
    /// Issues one Graphics.DrawMesh per shared material, at the same point 10 units from the camera
    /// on layer 0. Particle renderers and any other renderer type draw nothing.
    /// </summary>
    public virtual void ForceAwake(Renderer r)
    {
        SkinnedMeshRenderer smr = r as SkinnedMeshRenderer;
        MeshRenderer mr = r as MeshRenderer;
        ParticleRenderer pr = r as ParticleRenderer;
        foreach (Material m in r.sharedMaterials)
            if (smr) Graphics.DrawMesh(smr.sharedMesh, Camera.main.transform.position + new Vector3(0,0,10), Quaternion.identity, m, 0);
            else if (mr)
            {
                MeshFilter mf = r.GetComponent(typeof(MeshFilter)) as MeshFilter;
                Graphics.DrawMesh(mf.sharedMesh, Camera.main.transform.position + new Vector3(0,0,10), Quaternion.identity, m, 0);
            }
            else if (pr) {}
    }

    public virtual void ForceAwake(Texture t)
    {
        if (!t) return;
        // Draws the texture in a 20x20 rectangle at the screen's top-left corner.
        Graphics.DrawTexture(new Rect(0,0,20,20), t);
    }

    public virtual void StartPrewarmContent(Room room) { StartCoroutine(PrewarmContent(room)); }

    public virtual IEnumerator PrewarmContent(Room room)
    {
        // Any value other than exactly 0 or 1 means a run is in progress, so a second call exits
        // at once; the small value set next marks this run as started.
        if (prewarmingProgress != 1 && prewarmingProgress != 0) yield break;
        prewarmingProgress = 0.005f;
        GameObject prefab = null;
        GameObject temp = null;
        MonsterType mt = null;

        if (room)
        {
            int max = 10;
            List<GameObject> temps = new List<GameObject>(max);
            if (WI.preloadAssets)
            {
                int[] likely = MonsterLikelySelection(room.branch, room.depth);
                for (int i = 0; i < likely.Length && temps.Count < max; i++)
                {
                    // Maps the index onto 0.005..0.955. With a single candidate the divisor is
                    // kept at 1, not zero.
                    prewarmingProgress = .95f * i / Mathf.Max(likely.Length-1, 1) +.005f;
                    mt = monsterTypes[likely[i]];
                    // Only types with kills at least equal to countGenerated are instantiated, and
                    // the two named types are always skipped.
                    if (mt.name!="winged gargoyle" && mt.name!="pixie" && mt.kills >= mt.countGenerated)
                    {
                        prefab = mt.GetPrefab();
                        if (prefab)
                        {
                            // Copies are placed at y=1000, away from play, and lose their Creature
                            // and MonsterAI components; at most 10 are kept.
                            temp = Instantiate(prefab, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;
                            Destroy(temp.GetComponent(typeof(Creature)));
                            Destroy(temp.GetComponent(typeof(MonsterAI)));
                            temps.Add(temp);
                            // One instance is created per frame, which spreads the cost.
                            yield return null;
                        }
                    }
                }
                // The copies are still alive while unused assets are unloaded and the collector
                // runs, so their assets are kept; they are destroyed only afterwards.
                yield return Resources.UnloadUnusedAssets();
            }
            System.GC.Collect();
            foreach (GameObject go in temps) Destroy(go);
        }
        else
        {
            int towarm = 0;
            // Types are counted first so each step can add an equal share; with 4 types each adds
            // .2475, reaching .995 before the final 1. With no matching types the loop body never
            // runs, so the zero divisor is never used.
            foreach (MonsterType m in monsterTypes) if (m.difficulty <= 3 && m.race != Race.Human) towarm++;
            foreach (MonsterType m in monsterTypes) if (m.difficulty <= 3 && m.race != Race.Human)
            {
                prewarmingProgress += .99f / towarm;
                prefab = m.GetPrefab();
                if (prefab)
                {
                    temp = Instantiate(prefab) as GameObject;
                    Destroy(temp);
                }
                yield return null;
            }
            System.GC.Collect();
        }
        // Reaching 1 marks the run as finished and lets a later call start again.
        prewarmingProgress = 1;
    }

    public virtual int TotalMonsters()
    {
        // Zero means not yet counted, so a count that really is zero is recomputed on every call.
        // Names starting with "_" and types with maxGenerated of 0 are not counted.
        if (tMonsters == 0) foreach (MonsterType mt in monsterTypes) if (!mt.name.StartsWith("_") && mt.maxGenerated > 0) tMonsters++;
        return tMonsters;
    }

    public virtual int TotalItems()
    {
        if (tItems == 0) foreach (ItemType it in itemTypes) if (!it.identifiedName.StartsWith("---") && !it.notImplemented) tItems++;
        return tItems;
    }

    /// <summary>
    /// Does a linear scan using squared distances, which keeps the same order without square roots.
    /// Inactive stones are skipped, ties keep the earlier stone, and the result is null when no
    /// stone is active.
    /// </summary>
    public virtual PortalStone NearestActivePortal(Vector3 pos)
    {
        PortalStone nearest = null;
        float minSqrDistance = float.PositiveInfinity;
        foreach (PortalStone ps in allPortalStones)
        {
            if (!ps.IsActive()) continue;
            float sqrDistance = (ps.transform.position - pos).sqrMagnitude;
            if (sqrDistance < minSqrDistance)
            {
                nearest = ps;
                minSqrDistance = sqrDistance;
            }
        }
        return nearest;
    }

    public virtual IEnumerator SaveRoutine()
    {
        // The flag stops a second save from queueing while one waits for idleness; it is cleared
        // before Save so later requests are accepted.
        if (savingForInsurance) yield break;
        savingForInsurance = true;
        yield return StartCoroutine(WaitForIdleness());
        savingForInsurance = false;
        Save();
        yield return null;
    }

    public virtual IEnumerator LoadRoutine(string str)
    {
        StringReader reader = new StringReader(str);
        // One frame passes before parsing starts.
        yield return null;

        TextTree t = TextTree.Read(reader);
        if (t == null)
        {
            RevertFailedLoad(str);
            WI.FatalError("Invalid Save File");
            loadingGame = false;
            yield break;
        }

        t = t.Subtree("WazHack");

        // A missing "WazHack" subtree leaves build unread and gives the corruption message below.
        string build = t != null ? t.Get("build") : null;
        // Build logging, the numbered log entries "0", "1" and so on, and lastLoadedUserID are
        // handled only in the editor.
        if (Application.isEditor && t != null)
        {
            Debug.Log("Loaded for build "+build);
            if (t.GetBoolean("logs"))
            {
                TextTree logs = t.Subtree("logs");
                // Reading stops at the first index whose key is not true.
                for (int i=0; logs.GetBoolean(i.ToString()); i++)
                    Debug.Log(logs.Get(i.ToString()));
            }
            lastLoadedUserID = t.GetString("user",string.Empty);
        }

        if (t == null)
        {
            RevertFailedLoad(str);
            WI.FatalError("Corrupted Save File");
            loadingGame = false;
            yield break;
        }

        TextTree dungeon;
        try
        {
            // A version mismatch is fatal, and any exception while reading the header counts as
            // corruption.
            int version = t.GetInt("version");
            if (version != saveVersion)
            {
                RevertFailedLoad(str);
                WI.FatalError("Wrong save file version");
                loadingGame = false;
                yield break;
            }
            dungeon = t.Subtree("dungeon");
        }
        catch (Exception e)
        {
            RevertFailedLoad(str);
            Debug.LogError(e);
            WI.FatalError("Corrupted Save File\n");
            loadingGame = false;
            yield break;
        }

        // This runs outside the try blocks because C# forbids yield return inside a try that has a
        // catch; failure is reported through failedDeserializeEarly instead.
        yield return StartCoroutine(DeserializeEarly(dungeon));
        if (failedDeserializeEarly)
        {
            RevertFailedLoad(str);
            WI.FatalError("Corrupted Save File");
            loadingGame = false;
            yield break;
        }

        TextTree creatures,player;
        try
        {
            // Creatures and the player get an early pass before items and a late pass after them,
            // and the dungeon's late pass runs before the player's. The player's current room is
            // entered last.
            creatures = t.Subtree("creatures");
            Creature.DeserializeAllEarly(creatures);
            player = t.Subtree("player");
            Player.DeserializeEarlyFrom(player);

            Item.DeserializeAll(t.Subtree("items"));

            Creature.DeserializeAllLate(creatures);
            Minimap.Deserialize(t.Subtree("minimap"));
            DeserializeLate(dungeon);
            Player.DeserializeLateFrom(player);
            Player.creature.CurrentRoom().PlayerEnter();
        }
        catch (Exception e)
        {
            RevertFailedLoad(str);
            Debug.LogError(e);
            // In the editor the exception is rethrown, so the fatal error and the loadingGame
            // reset below are skipped.
            if (Application.isEditor) throw e;
            WI.FatalError("Corrupted Save File");
            loadingGame = false;
            yield break;
        }

        // Only a complete load reaches this reset of UI mode and loading flags.
        WI.mode = UIMode.None;
        loadingGame = false;
        forceLoadPlayerAlive = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        yield return null;
    }

    public IEnumerator StartGameRoutine()
    {
        // On mobile in the game level, startup waits until generatedIcons is set.
        if (WI.mobile && Application.loadedLevel == Levels.Game)
            while (!generatedIcons) yield return null;

        // In menus without a file to load, the routine only sets testNoLoader and starts no game.
        if (!loadFromFile && WI.mode == UIMode.Menus)
        {
            testNoLoader = true;
            yield break;
        }
        else
        {
            // When loading without a save ID, the first saved game is used; with none, a new game
            // starts instead. Loading from file leaves the ID alone.
            if (loadingGame && string.IsNullOrEmpty(gameSaveID))
            {
                GameInfo[] games = SavedGames();
                if (!loadFromFile)
                {
                    if (games.Length == 0) loadingGame = false;
                    else gameSaveID = "Save"+games[0].id;
                }
            }
        }

        PlayerInfo.Init();
        yield return StartCoroutine(RenderIcons(true));

        if (loadingGame) Load();
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            if (reloadingGame) RestartGame();
            else if (loadGameSeed != 0)
            {
                seed = loadGameSeed;
                loadGameSeed = 0;
                StartCoroutine(WI.instance.CheckGameSharing());
            }
            else
            {
                // The seed is the hash of the name up to the first ';', or else the first ','; for
                // example, "Waz the Cheater;x" hashes "Waz the Cheater".
                if (WI.defaultPlayerName.StartsWith("Waz the Cheater"))
                {
                    string seedText = WI.defaultPlayerName;
                    int i = seedText.IndexOf(';');
                    if (i<0) i = seedText.IndexOf(',');
                    if (i>=0) seedText = seedText.Substring(0,i);
                    seed = seedText.GetHashCode();
                }
                else seed = UnityEngine.Random.Range(1,999999999);
                if (gameMode != GameMode.Single) StartCoroutine(WI.instance.InviteFriends(gameMode));
            }
            if (Debug.isDebugBuild) Debug.Log("seed="+seed);
            Generate();
        }
        yield return null;
    }

    public IEnumerator GenerateRoutine()
    {
        generationProgress = 0;

        // Depth thresholds are scaled to the editor map height: minDepth 40 with mapHeight 100 and
        // mapHeightInEditor 50 becomes 20.
        if (Application.isEditor && string.IsNullOrEmpty(loadFromString))
        {
            beeHives.minDepth = (int)(beeHives.minDepth * (1f*mapHeightInEditor/mapHeight));
            for (int i=0; i<specialWalls.specials.Length; i++)
                specialWalls.specials[i].minDepth = (int)(specialWalls.specials[i].minDepth * (1f*mapHeightInEditor/mapHeight));
            mapHeight = mapHeightInEditor;
        }

        specialWalls.baseRate *= debugRateMultiplier;
        beeHives.rate *= debugRateMultiplier;

        // The front collider spans the map plus a 200-unit margin and is centered on the map.
        BoxCollider col = transform.Find("FrontCollider").GetComponent(typeof(Collider)) as BoxCollider;
        col.size = new Vector3(mapWidth+200, mapHeight*-spacing.y+200, col.size.z);
        col.center = new Vector3(mapWidth/2, mapHeight*spacing.y/2, col.center.z);

        // Each subsystem gets its own stream drawn from rnd, so the order of these rnd.Next calls
        // decides the results for a given seed.
        ItemType.Init(new RandomStream(rnd.Next()));

        // eggMaterialsAll keeps the unshuffled list; shuffled materials go in order to hatchlings
        // without one, and materials already set on hatchlings are appended to eggMaterialsAll.
        eggMaterialsAll = eggMaterials.Clone() as Material[];
        UtilCS.Shuffle(eggMaterials, new RandomStream(rnd.Next()));

        int ei = 0;
        foreach (MonsterType m in eggHatchlingTypes)
            if (m.eggMaterial == null)
                if (ei >= eggMaterials.Length)
                    Debug.LogError("Need more eggMaterials in Dungeon!");
                else
                    m.eggMaterial = eggMaterials[ei++];
            else eggMaterialsAll = Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Material), eggMaterialsAll, new Material[] {m.eggMaterial}) as Material[];

        // Prewarming is started without waiting, so it runs alongside room generation.
        StartCoroutine(PrewarmContent(null));

        int tries;
        // Each attempt rebuilds the room index and map layers, and a failed attempt destroys the
        // rooms of every layer it built; tries equals 20 only when all attempts fail.
        for (tries=0; tries<20; tries++)
        {
            roomIndex = new Room[mapWidth * (mapHeight+2)];
            mapLayer = new MapLayer[mapHeight];

            if (startRoom) IndexRoom(startRoom);
            generationGood = false;
            yield return StartCoroutine(GenerateRooms());
            if (generationGood) break;
            else foreach (MapLayer ml in mapLayer) if (ml != null) ml.DestroyRooms();
        }

        keyItemType = ItemTypeNamed("skeleton key", ItemCategory.Tool);
        lockPickItemType = ItemTypeNamed("lock pick", ItemCategory.Tool);
        if (tries == 20) Debug.LogError("Map did not generate... is the algorithm OK?");

        yield return null;
    }

}
