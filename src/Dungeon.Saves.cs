/*
 * Reports on, saves and restores the generated dungeon, and answers lookups about monster types,
 * item types and map bounds. Saves live in HackPrefs slots "Save0" to "Save(maxSavedGames-1)",
 * each with a checksum under the slot name plus "C". Saving runs Save, CurrentGameSaveData,
 * SerializeToString and SerializeTo, then writes the text through SaveGameString. Loading runs
 * Load, which picks a source string, sets loadingGame and starts DeserializeFromString. That
 * coroutine checks the tree and version, regenerates the map in DeserializeEarly, then restores
 * creatures, player, items and the late dungeon state. The static savedGames cache is set back to
 * null whenever a slot changes, so the next SavedGames call rebuilds it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;

public partial class Dungeon : MonoBehaviour {

    /// <summary>
    /// Builds a text report with one line per special-wall kind (count/maxCount and prefab name),
    /// then totals for special walls, traps and rooms, then Item.DebugInfo. When mapLayer is null
    /// the special-wall lines are built but null is returned.
    /// </summary>
    public virtual string DebugInfo() {
        string s = string.Empty;
        int specialWallCount = 0;
        foreach (SpecialWallsInfo special in specialWalls.specials) {
            s += special.count + "/" + special.maxCount + " " + special.prefab.name + "\n";
            specialWallCount += special.count;
        }
        s += specialWallCount + " special walls out of target " + specialWalls.targetCount + "\n";
        int roomCount = 0;
        int trapCount = 0;
        if (mapLayer != null) {
            for (int i = 0; i < mapLayer.Length; i++) {
                MapLayer m = mapLayer[i];
                for (int j = 0; j < m.rooms.Length; j++) {
                    roomCount++;
                }
                trapCount += m.traps.Length;
            }
            s += trapCount + " traps\n";
            s += roomCount + " rooms\n";
            s += Item.DebugInfo();
            return s;
        } else
            return null;
    }

    /// <summary>
    /// Draws one pixel row per map layer, with x squeezed by debugImageXscale. Layer 0 goes on the
    /// top row because Texture2D rows count up from the bottom, so row = mapHeight-1-i. The texture
    /// is created on the first call and reused after that.
    /// </summary>
    public virtual Texture2D DebugImage() {
        if (!debugImage)
            debugImage = new Texture2D(mapWidth / debugImageXscale, mapHeight);
        if (mapLayer == null) return debugImage;

        Color specialWallColor = Color.green;
        Color[] blackRow = new Color[mapWidth / debugImageXscale];
        for (int i = 0; i < blackRow.Length; i++)
            blackRow[i] = Color.black;

        // Each row is painted black before anything is drawn on it, so pixels left from the
        // previous call do not linger.
        for (int i = 0; i < mapLayer.Length; i++) {
            int row = mapHeight-1-i;
            debugImage.SetPixels(0, row, mapWidth / debugImageXscale, 1, blackRow);
            MapLayer m = mapLayer[i];

            for (int j = 0; j < m.rooms.Length; j++) {
                Room r = m.rooms[j];
                float firstx = r.x / debugImageXscale;
                float rw = r.width / debugImageXscale;
                for (int dx = 0; dx < rw; dx++)
                    debugImage.SetPixel((int)(firstx + dx), row, Minimap.instance.roomColor);

                // Asks for special walls by increasing index until SpecialWallsAtIndex gives a
                // falsy value, and marks them green one pixel apiece, starting at the room's
                // scaled left edge.
                for (int wallIndex = 0; ; wallIndex++) {
                    SpecialWalls wall = r.SpecialWallsAtIndex(wallIndex);
                    if (!wall) break;
                    debugImage.SetPixel((int)(firstx+wallIndex), row, specialWallColor);
                }
            }

            // Traps are drawn in orange at their world x divided by the scale.
            for (int j = 0; j < m.traps.Length; j++) {
                float px = m.traps[j].transform.position.x / debugImageXscale;
                debugImage.SetPixel((int)px, row, new Color(1,0.5f,0,1));
            }
        }

        // The player is drawn last, in white, so it stays visible over rooms and traps. Its row
        // uses the same flip as the layers, based on the current room's depth.
        if (Player.creature && Player.creature.CurrentRoom()) {
            float px = Player.creature.transform.position.x / debugImageXscale;
            int depth = Player.creature.CurrentRoom().depth;
            debugImage.SetPixel((int)px, mapHeight-1-depth, Color.white);
        }

        // Apply sends the SetPixel changes to the GPU. Without it the returned texture would not
        // show them.
        debugImage.Apply();
        return debugImage;
    }

    /// <summary>
    /// Turns a point on the image back into map coordinates by multiplying x by the scale, and
    /// teleports the player to the room there. Nothing happens when no room is found.
    /// </summary>
    public virtual void DebugImageClick(Vector2 pos) {
        Room r = RoomAt((int)(pos.x*debugImageXscale), (int)pos.y);
        if (r)
            Player.creature.TeleportTo(r);
    }

    public virtual void UnlinkRooms() {
        for (int i = 0; i < mapLayer.Length; i++) {
            MapLayer m = mapLayer[i];
            for (int j = 0; j < m.rooms.Length; j++) {
                Room r = m.rooms[j];
                r.DebugUnlinkRooms();
            }
        }
    }

    // END OF DEBUG

    public virtual string GenerateGameSaveID() {
        // Returns the first free slot. When every slot is taken it cycles a stored counter
        // instead, overwriting older slots in turn. For example, with maxSavedGames 5 and a stored
        // value of 4, (4+1)%5 gives "Save0". An unset counter reads as 0, so the first overwrite
        // is "Save1".
        for ( int i = 0; i < maxSavedGames; i ++)
            if (!HackPrefs.HasKey("Save"+i))
                return "Save"+i;
        // all taken
        int lastSaveID = PlayerPrefs.GetInt("LastGeneratedSaveID");
        lastSaveID = (lastSaveID+1)%maxSavedGames;
        PlayerPrefs.SetInt("LastGeneratedSaveID", lastSaveID);
        return "Save"+lastSaveID;
    }

    /// <summary>
    /// Selects the slot that a later Load reads through LoadGameString, and records it as the last
    /// save.
    /// </summary>
    public static void SetGameToLoad(int id) {
        gameSaveID = "Save"+id;
        lastGameSave = gameSaveID;
    }

    /// <summary>
    /// A null gameSaveID makes the next Save pick a slot with GenerateGameSaveID.
    /// </summary>
    public static void ClearGameToLoad() {
        gameSaveID = null;
        lastGameSave = gameSaveID;
    }

    static int ByTimeStamp(GameInfo x, GameInfo y) {
        // Compares y to x, which reverses the order, so the newest saves sort first.
        return y.timeStamp.CompareTo(x.timeStamp);
    }

    public static void DeleteSavedGame(int id) {
        HackPrefs.DeleteKey("Save"+id);
        savedGames = null;
    }

    public static void ClearSavedGameCache() {
        savedGames = null;
    }

	/// <summary>
	/// Fills the cache lazily by parsing only the header of each occupied slot. A slot whose header
	/// fails to parse is deleted from storage. Each entry's id is set to its slot number, so the UI
	/// can pass it back to SetGameToLoad or DeleteSavedGame.
	/// </summary>
	public static GameInfo[] SavedGames() {
		if (savedGames == null) {
			savedGames = new GameInfo[0];
			for (int i = 0; i < maxSavedGames; i++) {
				if (HackPrefs.HasKey("Save"+i)) {
					GameInfo ginfo = DeserializeHeaderFromString(HackPrefs.GetString("Save"+i));
					if (ginfo != null) {
						ginfo.id = i;
						savedGames = savedGames.AddArray(ginfo);
					}
					else
						HackPrefs.DeleteKey("Save"+i);
				}
			}
			Array.Sort(savedGames, delegate (GameInfo x, GameInfo y) {
				return ByTimeStamp(x, y);
			});
		}
		return savedGames;
	}

    /// <summary>
    /// Removes the current slot, clears the cache and calls PlayerPrefs.Save so the deletion is
    /// flushed to disk at once.
    /// </summary>
    public virtual void DeleteSave() {
        if (!string.IsNullOrEmpty(gameSaveID)) {
            HackPrefs.DeleteKey(gameSaveID);
            savedGames = null;
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Stores the data and, unless cheat is already set, a checksum made from a fixed prefix plus
    /// the data. While cheat is set no new checksum is written, so the stored one no longer matches
    /// on later loads and cheat stays set.
    /// </summary>
    public static void SaveGameString(string id, string s) {
        HackPrefs.SetString(id, s);
        if (!cheat)
            HackPrefs.SetString(id + "C", (string) new MD5("<SAVE_CHECKSUM_SALT>" + s));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The data is always returned. A missing or mismatched checksum only sets cheat, and this
    /// method never clears it.
    /// </summary>
    public static string LoadGameString(string id) {
        string s = HackPrefs.GetString(id);
        string checksum = HackPrefs.GetString(id + "C");
        if (string.IsNullOrEmpty(checksum) || checksum != (string) new MD5("<SAVE_CHECKSUM_SALT>" + s))
            cheat = true;
        return s;
    }

	/// <summary>
	/// SaveAchievements is also called here because Save returns early for a dead player or a
	/// finished game, and achievements are still stored in that case.
	/// </summary>
	public virtual void OnApplicationQuit() {
		applicationIsQuitting = true;
		Save();
		Player.SaveAchievements();
	}

    /// <summary>
    /// Saves only when the app is paused. Resuming does nothing here.
    /// </summary>
    public virtual void OnApplicationPause(bool pause) {
        if (pause)
            Save();
    }

	/// <summary>
	/// Writes the dungeon subtree. Rooms, passages, traps and type entries are keyed by array
	/// index, so a restore works only if the regenerated map has the same layers in the same order.
	/// The gameMode default of 0 matches the GetInt default used when reading.
	/// </summary>
	public virtual void SerializeTo(TextTree t) {
		t.Add("seed", seed);
		t.Add("gameMode", (int) gameMode, 0);
		if (gameMode != GameMode.Single )
			PlayerInfo.SerializeTo(t);
		t.Add("rnd", rnd);
		WI.instance.SerializeTo(t.Add("ui"));

		// Each branch is keyed by its lowercased enum name. Branches without a BranchInfo are
		// skipped, and the reader skips them the same way.
		TextTree sub = t.Add("branches");
		for (int i = 0; i < nBranch; i ++) {
			Branch br = (Branch) i;
			BranchInfo bi = BranchInfoFor(br);
			if (bi != null) {
				TextTree subsub = sub.Add(br.ToString().ToLower());
				bi.SerializeTo(subsub);
			}
		}

		sub = t.Add("rooms");
		for (int i = 0; i < mapLayer.Length; i++) {
			TextTree subsub = sub.Add(i.ToString());
			MapLayer ml = mapLayer[i];
			for (int ri = 0; ri < ml.rooms.Length; ri++) {
				TextTree subsubsub = subsub.Add(ri.ToString());
				ml.rooms[ri].SerializeTo(subsubsub);
			}
		}

		sub = t.Add("passages");
		for (int i = 0; i < mapLayer.Length; i++) {
			TextTree subsub = sub.Add(i.ToString());
			MapLayer ml = mapLayer[i];
			for (int ri = 0; ri < ml.passages.Length; ri++) {
				TextTree subsubsub = subsub.Add(ri.ToString());
				ml.passages[ri].SerializeTo(subsubsub);
			}
		}

        sub = t.Add("traps");
        for (int i = 0; i < mapLayer.Length; i++) {
            TextTree subsub = sub.Add(i.ToString());
            MapLayer ml = mapLayer[i];
            for (int ri = 0; ri < ml.traps.Length; ri++) {
                TextTree subsubsub = subsub.Add(ri.ToString());
                ml.traps[ri].SerializeTo(subsubsub);
            }
        }

		sub = t.Add("itemTypes");
		for (int i = 0; i < itemTypes.Length; i++) {
			TextTree subsub = sub.Add(i.ToString());
			itemTypes[i].SerializeTo(subsub);
		}

		sub = t.Add("monsterTypes");
		for (int i = 0; i < monsterTypes.Length; i++) {
			TextTree subsub = sub.Add(i.ToString());
			monsterTypes[i].SerializeTo(subsub);
		}

		// Every index gets a child node, even a component that is not Interactive. This keeps
		// positions lined up with serializedComponents when DeserializeLate reads them back.
		sub = t.Add("serializedComponents");
		for (int i = 0; i < serializedComponents.Length; i++) {
			TextTree subsub = sub.Add(i.ToString());
			Interactive ia = serializedComponents[i] as Interactive;
			if (ia)
				ia.SerializeTo(subsub);
		}
	}

    /// <summary>
    /// Runs as a coroutine, so success is reported through failedDeserializeEarly. It is set to
    /// true at the start and cleared only at the very end, so any early yield break leaves it true
    /// for the caller. In the editor, exceptions are rethrown after logging.
    /// </summary>
    public virtual System.Collections.IEnumerator DeserializeEarly(TextTree t) {
        failedDeserializeEarly = true;
        try {
            seed = t.GetInt("seed");
            gameMode = (GameMode) t.GetInt("gameMode", 0);
            if (gameMode != GameMode.Single)
            	PlayerInfo.DeserializeFrom(t);
            WI.instance.Deserialize(t.Subtree("ui"));
            StartCoroutine(WI.instance.CheckGameSharing());
        } catch (Exception e) {
            Debug.LogError(e);
            if (Application.isEditor)
                throw e;
            yield break;
        }
		TextTree sub = t.Subtree("branches");
		for (int i = 0; i < nBranch; i ++) {
			Branch br = (Branch) i;
			BranchInfo bi = BranchInfoFor(br);
			if (bi != null) {
				TextTree subsub = sub.Subtree(br.ToString().ToLower());
				bi.Deserialize(subsub);
			}
		}

        // C# does not allow yield return inside a try that has a catch, so generation sits between
        // the two try blocks. Generate rebuilds mapLayer from the restored seed and branch info,
        // and yielding on generating waits for that to finish before per-room state is applied.
        Generate();
        yield return generating;

        // rnd is restored only after generation, so the saved stream state replaces whatever
        // generation left in rnd.
        rnd = t.GetRandomStream("rnd");
        try {
            sub = t.Subtree("rooms");
            for (int i = 0; i < mapLayer.Length; i++) {
                TextTree subsub = sub.Subtree(i.ToString());
                MapLayer ml = mapLayer[i];
                for (int ri = 0; ri < ml.rooms.Length; ri++) {
                    TextTree subsubsub = subsub.Subtree(ri.ToString());
                    ml.rooms[ri].DeserializeEarly(subsubsub);
                }
            }

            sub = t.Subtree("passages");
            for (int i = 0; i < mapLayer.Length; i++) {
                TextTree subsub = sub.Subtree(i.ToString());
                MapLayer ml = mapLayer[i];
                for (int ri = 0; ri < ml.passages.Length; ri++) {
                    TextTree subsubsub = subsub.Subtree(ri.ToString());
                    ml.passages[ri].DeserializeEarly(subsubsub);
                }
            }

            sub = t.Subtree("traps");
            for (int i = 0; i < mapLayer.Length; i++) {
                TextTree subsub = sub.Subtree(i.ToString());
                MapLayer ml = mapLayer[i];
                for (int ri = 0; ri < ml.traps.Length; ri++) {
                    TextTree subsubsub = subsub.Subtree(ri.ToString());
                    ml.traps[ri].Deserialize(subsubsub);
                }
            }

			// Item and monster type entries may be missing, in which case a null subtree is
			// skipped. A missing room, passage or trap node gets no such check.
			sub = t.Subtree("itemTypes");
			for (int i = 0; i < itemTypes.Length; i++) {
				TextTree subsub = sub.Subtree(i.ToString());
				if (subsub != null)
					itemTypes[i].Deserialize(subsub);
			}

			sub = t.Subtree("monsterTypes");
			for (int i = 0; i < monsterTypes.Length; i++) {
				TextTree subsub = sub.Subtree(i.ToString());
				if (subsub != null)
					monsterTypes[i].Deserialize(subsub);
			}
        } catch (Exception e) {
            Debug.LogError(e);
            if (Application.isEditor)
                throw e;
            yield break;
        }

        failedDeserializeEarly = false;
    }

    /// <summary>
    /// The second pass, which DeserializeFromString runs after items and creatures exist. It covers
    /// rooms, passages and serialized components only, since traps have no late step.
    /// </summary>
    public virtual void DeserializeLate(TextTree t) {
		TextTree sub = t.Subtree("rooms");
		for (int i = 0; i < mapLayer.Length; i++) {
			TextTree subsub = sub.Subtree(i.ToString());
			MapLayer ml = mapLayer[i];
			for (int ri = 0; ri < ml.rooms.Length; ri++) {
				TextTree subsubsub = subsub.Subtree(ri.ToString());
				ml.rooms[ri].DeserializeLate(subsubsub);
			}
		}

		sub = t.Subtree("passages");
		for (int i = 0; i < mapLayer.Length; i++) {
			TextTree subsub = sub.Subtree(i.ToString());
			MapLayer ml = mapLayer[i];
			for (int ri = 0; ri < ml.passages.Length; ri++) {
				TextTree subsubsub = subsub.Subtree(ri.ToString());
				ml.passages[ri].DeserializeLate(subsubsub);
			}
		}

		sub = t.Subtree("serializedComponents");
		for (int i = 0; i < serializedComponents.Length; i++) {
			TextTree subsub = sub.Subtree(i.ToString());
			Interactive ia = serializedComponents[i] as Interactive;
			if (ia)
				ia.Deserialize(subsub);
		}
	}

    /// <summary>
    /// Refuses to write when there is no player, the player is dead, the game is over or a load is
    /// in progress, so a half-restored or finished game is never saved over a slot.
    /// </summary>
    public virtual void Save() {
        if (!Player.creature || Player.creature.IsDead() || Player.gameOver || loadingGame)
            return;
        if (string.IsNullOrEmpty(gameSaveID))
            gameSaveID = GenerateGameSaveID();
        lastGameSave = gameSaveID;

        string saveData = CurrentGameSaveData();
        Player.SaveAchievements();
        SaveGameString(gameSaveID, saveData);
        // The cache is cleared so the save list shows this slot's new header.
        savedGames = null;
        Debug.Log("Saved " + saveData.Length + " to " + gameSaveID);
    }

    /// <summary>
    /// If serializing throws, an error record (a "WazHack" line, then "error" with the escaped
    /// exception) is written to the slot in place of the game. That record is returned, so Save
    /// writes it a second time.
    /// </summary>
    public virtual string CurrentGameSaveData() {
        string s = null;
        try {
            s = SerializeToString();
        } catch (Exception e) {
            s = "WazHack\n"+" error "+ TextTree.EscapeString(e.ToString())+"\n";
            SaveGameString(gameSaveID, s);
            Debug.LogError(e);
            WI.FatalError("Error Saving File\n");
        }
        return s;
    }

	/// <summary>
	/// Waits frame by frame while the player's control input is not zero, giving up about 3 seconds
	/// after it starts. It ends at once when there is no player or no input.
	/// </summary>
	public virtual IEnumerator WaitForIdleness() {
		float inactiveStart = Time.time;
		while (Player.creature && Player.creature.control != Vector2.zero) {
			if (Time.time - inactiveStart > 3)
				yield break;
			yield return null;
		}
	}

	public virtual void StartInsurance() {
	}

	public virtual void StartSaveSoonForInsurance() {
		StartCoroutine(SaveSoonForInsurance());
	}

	/// <summary>
	/// The savingForInsurance flag makes later calls exit while one is still waiting, so
	/// overlapping requests produce a single Save. The flag is cleared before saving.
	/// </summary>
	public virtual IEnumerator SaveSoonForInsurance() {
		if (savingForInsurance)
			yield break;
		savingForInsurance = true;
		yield return StartCoroutine(WaitForIdleness());
		savingForInsurance = false;
		Save();
	}

    /// <summary>
    /// Chooses a source in this order: the loadFromFile asset, then loadFromString (cleared here so
    /// it is used once), then the current slot. For a ".64z" asset the text is stored under
    /// "tmp.gz" and read back through HackPrefs as "tmp". Setting loadingGame blocks Save until
    /// loading ends.
    /// </summary>
    public virtual void Load() {
        string str = null;
        if (loadFromFile)
            if (loadFromFile.name.EndsWith(".64z")) {
                PlayerPrefs.SetString("tmp.gz", loadFromFile.text);
                str = HackPrefs.GetString("tmp");
            } else {
                str = loadFromFile.text;
            }
        else if (!string.IsNullOrEmpty(loadFromString)) {
            str = loadFromString;
            loadFromString = string.Empty;
        } else {
            str = LoadGameString(gameSaveID);
            savedGames = null;
        }
        loadingGame = true;
        StartCoroutine(DeserializeFromString(str));
    }

    /// <summary>
    /// Uses the same sources as Load but leaves loadFromString in place, and only reads the dungeon
    /// seed. No other state is restored here. It sets reloadingGame and clears loadingGame.
    /// </summary>
    public virtual void RestartGame() {
        string str = null;
        if (loadFromFile)
            if (loadFromFile.name.EndsWith(".64z")) {
                PlayerPrefs.SetString("tmp.gz", loadFromFile.text);
                str = HackPrefs.GetString("tmp");
            } else {
                str = loadFromFile.text;
            }
        else if (!string.IsNullOrEmpty(loadFromString)) {
            str = loadFromString;
        } else {
            str = LoadGameString(gameSaveID);
            savedGames = null;
        }
        loadingGame = false;
        reloadingGame = true;
        StringReader s = new StringReader(str);
        TextTree t = TextTree.Read(s);
        t = t.Subtree("WazHack");
        TextTree sub = t.Subtree("dungeon");
        seed = sub.GetInt("seed");
    }

    /// <summary>
    /// Queues text for the next Load and sets loadingGame at once, so Save refuses to write in the
    /// meantime.
    /// </summary>
    public static void SetStringToLoad(string s) {
        loadFromString = s;
        loadingGame = true;
    }

    public static Creature SavedCreature(int i) {
        return Creature.FindIndex(i);
    }

    public static Item SavedItem(int i) {
        return Item.FindIndex(i);
    }

    /// <summary>
    /// The "label" subtree is the header that DeserializeHeaderFromString reads for the save list.
    /// Depth falls back to 1 when the player is not in a room. Items, creatures, minimap and player
    /// are written after the dungeon.
    /// </summary>
    string SerializeToString() {
        TextTree root = new TextTree("WazHack");

        root.Add("version", saveVersion);
		root.Add("build", WI.instance.buildVersion.text);

        TextTree label = root.Add("label");
        label.Add("name", Player.creature.characterName);
        if (gameMode == GameMode.Single)
	        label.Add("info", Player.originalCreature.LabelWithLevel());
		else
			label.Add("info", PlayerInfo.GameInfoString());
        label.Add("timeStamp", System.DateTime.Now);
        label.Add("time", Player.creature.time);
        label.Add("depth", Player.creature.CurrentRoom() ? Player.creature.CurrentRoom().depth : 1);

        TextTree dungeon = root.Add("dungeon");
        SerializeTo(dungeon);
        
        Item.SerializeAllTo(root.Add("items"));
        Creature.SerializeAllTo(root.Add("creatures"));
        Minimap.SerializeTo(root.Add("minimap"));
        Player.SerializeTo(root.Add("player"));
        return root.ToString();
    }

    /// <summary>
    /// Reads only the header with TextTree.ReadHeader. Any missing node or exception gives null,
    /// which SavedGames treats as a bad slot and deletes.
    /// </summary>
    static GameInfo DeserializeHeaderFromString(string str) {
        try {
            GameInfo gameInfo = new GameInfo();
            StringReader s = new StringReader(str);
            TextTree t = TextTree.ReadHeader(s);
            if (t == null)
                return null;
            t = t.Subtree("WazHack");
            if (t == null)
                return null;
            gameInfo.version = t.GetInt("version");
            TextTree sub = t.Subtree("dungeon");
			gameInfo.seed = sub.GetInt("seed");
			gameInfo.gameMode = (GameMode) sub.GetInt("gameMode", 0);
			gameInfo.build = t.Get("build");
			sub = t.Subtree("label");
			gameInfo.name = sub.Get("name");
			gameInfo.info = sub.Get("info");
			gameInfo.timeStamp = sub.GetDateTime("timeStamp");
			gameInfo.time = sub.GetFloat("time");
			// Depth is read as a float and truncated to an int.
			gameInfo.depth = (int) sub.GetFloat("depth");
			return gameInfo;
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Goes through LoadGameString, so a bad checksum here also sets cheat.
    /// </summary>
    public static string LastGameSaveData() {
        return LoadGameString(lastGameSave);
    }

    /// <summary>
    /// Writes the raw text back to the slot, with a fresh checksum unless cheat is set. Outside
    /// debug mode it clears gameSaveID, so the next Save goes to a new slot rather than this one.
    /// </summary>
    void RevertFailedLoad(string str) {
        Debug.Log("RevertFailedLoad to " + gameSaveID);
        forceLoadPlayerAlive = false;
        lastGameSave = gameSaveID;
        SaveGameString(gameSaveID, str);
        if (!Player.InDebugMode())
            gameSaveID = null;
        savedGames = null;
    }

    IEnumerator DeserializeFromString(string str) {
        
        StringReader s = new StringReader(str);
        // Yields one frame before parsing begins.
        yield return null;

        // Every failure path below does the same things: revert the slot, show a fatal error,
        // clear loadingGame and stop.
        TextTree tree = TextTree.Read(s);
        if (tree == null) {
            RevertFailedLoad(str);
            WI.FatalError("Invalid Save File");
            loadingGame = false;
            yield break;
        }
		
        tree = tree.Subtree("WazHack");
        string build = tree != null ? tree.Get("build") : null;

        // Editor only: logs the build, replays embedded log lines keyed "0", "1" and so on until
        // one is missing, and records the "user" value.
        if (Application.isEditor && tree != null) {
            Debug.Log("Loaded for build " + build);
            if (tree.GetBoolean("logs")) {
                TextTree logsTree = tree.Subtree("logs");
                for (int ln = 0; logsTree.GetBoolean(ln.ToString()); ln++)
                    Debug.Log(logsTree.Get(ln.ToString()));
            }
            lastLoadedUserID = tree.GetString("user", string.Empty);
        }

        if (tree == null) {
            RevertFailedLoad(str);
            WI.FatalError("Corrupted Save File");
            loadingGame = false;
            yield break;
        }
        TextTree dungeon;
        try {
            // The version must equal saveVersion exactly. Any other version is rejected rather
            // than converted.
            int oldversion = tree.GetInt("version");
            if (oldversion != saveVersion) {
                RevertFailedLoad(str);
                WI.FatalError("Wrong save file version");
                loadingGame = false;
                yield break;
            }
            dungeon = tree.Subtree("dungeon");
        } catch (Exception e) {
            RevertFailedLoad(str);
            Debug.LogError(e);
            WI.FatalError("Corrupted Save File\n");
            loadingGame = false;
            yield break;
        }
        // DeserializeEarly waits for map generation, so this yield covers the whole rebuild.
        yield return StartCoroutine(DeserializeEarly(dungeon));

        if (failedDeserializeEarly) {
            RevertFailedLoad(str);
            WI.FatalError("Corrupted Save File");
            loadingGame = false;
            yield break;
        }
        // Creatures and player are created early, before items, so items and the late creature
        // pass can refer to them. Dungeon and player late passes then link the rest, and the
        // player enters its current room last.
        try {
            TextTree creatures = tree.Subtree("creatures");
            Creature.DeserializeAllEarly(creatures);
            TextTree player = tree.Subtree("player");
            Player.DeserializeEarlyFrom(player);

            Item.DeserializeAll(tree.Subtree("items"));
            Creature.DeserializeAllLate(creatures);
            Minimap.Deserialize(tree.Subtree("minimap"));
            DeserializeLate(dungeon);
            Player.DeserializeLateFrom(player);
            Player.creature.CurrentRoom().PlayerEnter();
        } catch (Exception e) {
            RevertFailedLoad(str);
            Debug.LogError(e);
            if (Application.isEditor)
            	throw e;
            WI.FatalError("Corrupted Save File");
            loadingGame = false;
            yield break;
        }
        // On success the UI mode is reset, loadingGame is cleared so saving works again, and
        // screen sleep goes back to the system setting.
        WI.mode = UIMode.None;
        loadingGame = false;
        forceLoadPlayerAlive = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    // STATS

    public static string DebugText() {
        return "P"+prefabGenCount;
    }

	/// <summary>
	/// Picks the first type, in a wrapped order from a random start set by the room's rnd, that has
	/// frequency above 0, has fewer generated than its maximum, and passes MonsterEasyEnoughForRoom
	/// with 5.
	/// </summary>
	public static MonsterType RandomHatchlingForRoom(Room r) {
		int count = instance.eggHatchlingTypes.Length;
		int start = r.rnd.Next(count);
		for (int i = 0; i < count; i++) {
			// The search starts at a random offset and wraps around, so every type is tried once.
			// For example, with 4 types and start = 2 the order is 2, 3, 0, 1. It returns null if
			// none qualify.
			MonsterType type = instance.eggHatchlingTypes[(i+start)%count];
            if (type.frequency > 0 && type.countGenerated < type.maxGenerated && MapLayer.MonsterEasyEnoughForRoom(type, r, 5))
				return type;
		}
		return null;
	}

    /// <summary>
    /// Makes two passes, one to count and one to fill, so the array is exactly as long as the
    /// number of types with kills. Entries look like "12 goblins" and are sorted by their leading
    /// number, largest first. The plural label is used when kills exceed 1.
    /// </summary>
    public static string[] PlayerMonsterKills() {
        int count = 0;
        foreach (MonsterType mt in instance.monsterTypes)
            if (mt.playerKills > 0)
                count ++;
        string[] killsAry = new string[count];
        count = 0;
        foreach (MonsterType mt in instance.monsterTypes)
            if (mt.playerKills > 0)
                killsAry[count++] = mt.playerKills + " " + mt.LabelPlural(mt.playerKills>1);
        Array.Sort(killsAry, Util.ByNumberPrefixDecreasing);
        return killsAry;
    }

    /// <summary>
    /// Adds up the player's kills over every monster type of race r.
    /// </summary>
    public static int PlayerRaceKills(Race r) {
        int kills = 0;
        foreach (MonsterType mt in instance.monsterTypes)
            if (mt.race == r)
                kills += mt.playerKills;
        return kills;
    }

    public static GUIContent[] BeliefList() {
        GUIContent[] glist = new GUIContent[Belief.beliefs.Length];
        for (int i = 0; i < Belief.beliefs.Length; i++)
            glist[i] = new GUIContent(Belief.beliefs[i].name);
        return glist;
    }

    public static ClassInfo Class(int i) {
        // Returns null when there is no instance or when i is at or past the end of classes.
        if (!instance || i >= instance.classes.Length)
            return null;
        return instance.classes[i];
    }

    public static GUIContent[] MonsterTypeGUIContents() {
        Dungeon d = instance;
        // When instance is unset, for example in editor tools, falls back to the "/Dungeon"
        // object. It returns an empty array if that is absent too.
        if (!d) {
            GameObject g = GameObject.Find("/Dungeon");
            if (!g) {
                Debug.LogWarning("Cannot find Dungeon in current scene");
                return new GUIContent[0];
            }
            d = g.GetComponent<Dungeon>();
        }
        GUIContent[] content = new GUIContent[d.monsterTypes.Length+1];

        // Entry 0 is blank, so entry i+1 stands for monsterTypes[i] and selecting 0 means none.
        content[0] = new GUIContent(string.Empty);
        for (int i = 0; i < d.monsterTypes.Length; i++)
            content[i+1] = new GUIContent(d.monsterTypes[i].LabelPlural(false));
        return content;
    }

    public static GUIContent[] ItemTypeGUIContents() {
        Dungeon d = instance;
        if (!d) {
            GameObject g = GameObject.Find("/Dungeon");
            if (!g) {
                Debug.LogWarning("Cannot find Dungeon in current scene");
                return new GUIContent[0];
            }
            d = g.GetComponent<Dungeon>();
        }
        GUIContent[] content = new GUIContent[1];
        content[0] = new GUIContent(string.Empty);
        // Item types whose identifiedName starts with "-" are category markers and are not listed.
        // They set the prefix, with dashes removed, for the items that follow, giving
        // "Category/Label" paths that start under "Misc/". Because markers are skipped, the list
        // positions do not match itemTypes indices.
        string prefix = "Misc/";
        for (int i = 0; i < d.itemTypes.Length; i++)
            if (d.itemTypes[i].identifiedName[0] == "-"[0])
                prefix = d.itemTypes[i].identifiedName.Replace("-", string.Empty)+"/";
            else
                content = content.AddArray(new GUIContent(prefix+d.itemTypes[i].Label(true, false, true)));
        return content;
    }

    public static MonsterType MonsterTypeNamed(string name) {
        MonsterType mt = null;
        // Returns null when the name is not in monsterTypeDict.
        if (instance.monsterTypeDict.TryGetValue(name, out mt))
            return mt;
        return null;
    }

    /// <summary>
    /// Compares the name with each type's singular label, and also its plural label when the name
    /// ends in "s", ignoring case and accents. Only types whose name shares the first character are
    /// checked, unless the input starts with "(", in which case every type is checked.
    /// </summary>
    public static MonsterType MonsterTypeNamedApprox(string name) {
        if (name.Length < 1) return null;
        bool plural = name[name.Length-1] == "s"[0];
	    bool checkFirstLetters = name[0] == "("[0];
        for (int i = 0; i < instance.monsterTypes.Length; i++) {
            MonsterType mt = instance.monsterTypes[i];
            if (mt.name[0] == name[0] || checkFirstLetters) {
                if (string.Compare(mt.Label1(), name, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0)
                    return mt;
                if (plural && string.Compare(mt.LabelPlural(), name, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0)
                    return mt;
            }
        }
        return null;
    }

    public virtual int ByMonsterTypeTempFrequency(int a, int b) {
        // Orders type indices by ascending tempFrequency.
        return monsterTypes[a].tempFrequency.CompareTo(monsterTypes[b].tempFrequency);
    }

    /// <summary>
    /// Layers are grouped in threes: depth 7 gives lfirst 6 and scans layers 6 to 8, stopping at
    /// the array end. It finds the smallest x and the largest right edge (x+width+1) over rooms and
    /// passages of branch b. When nothing matches, minx keeps mapWidth*10, an error is logged and
    /// the width comes out negative.
    /// </summary>
    public static Rect MapLayerSectionBounds(Branch b, int depth) {
        int lfirst = (depth/3)*3;
        int minx = instance.mapWidth*10;
        int maxx = 0;
        for (int i = 0; i < 3 && lfirst+i < instance.mapLayer.Length; i ++) {
            Room[] rs = instance.mapLayer[lfirst+i].rooms;
            foreach (Room r in rs)
                if (r.branch == b) {
                    if (r.x < minx)
                        minx = (int) r.x;
                    float right = r.x + r.width + 1;
                    if (right > maxx)
                        maxx = (int) right;
                }
            rs = instance.mapLayer[lfirst+i].passages;
            foreach (Room r in rs)
                if (r.branch == b) {
                    if (r.x < minx)
                        minx = (int) r.x;
                    float right = r.x + r.width + 1;
                    if (right > maxx)
                        maxx = (int) right;
                }
        }
        if (minx > maxx) Debug.LogError("No "+b+" at depth "+depth);
        return new Rect(minx, lfirst, maxx-minx, 2);
    }

    public static Rect MapLayerSectionBounds(Room r) {
        return MapLayerSectionBounds(r.branch, r.depth);
    }

    public static MapLayer GetMapLayer(int d) {
        // Returns null for a depth outside mapLayer.
        if (d < 0 || d >= instance.mapLayer.Length)
            return null;
        return instance.mapLayer[d];
    }
}
