/*
 * Builds the player character from the start room, ends the game, works out the score, reads score
 * lists and saves and restores the player's static state. It shares static state with the other
 * Player parts, such as creature, originalCreature, skills, talents and deepest. DoCreateCharacter
 * and DeserializeEarlyFrom both make sure a Player component exists and reset the stats first.
 * Loading takes two calls: DeserializeEarlyFrom restores numbers and skills, and
 * DeserializeLateFrom comes after creatures and items exist and rebinds creature references.
 * CalculateScore reads deepest, the kill counts and Won, so it gives the final figure only once
 * the game has ended.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Making the character, the end of the game (death, giving up, winning), the score and the
/// saved player state.
/// </summary>
public partial class Player : MonoBehaviour
{
	/// <summary>
	/// One of these is picked at random as the starting pet; a name that MonsterTypeNamed cannot
	/// resolve means no pet.
	/// </summary>
	static string[] startingPets = { "kitten", "little dog", "baby spider monkey", "wolf pup" };
	/// <summary>
	/// OnRoomChange raises this, and each level is worth 50 score points.
	/// </summary>
	[NonSerialized] public static int deepest;

	/// <summary>
	/// The start room's chosen class becomes the player: the candidate that stepped up, else the
	/// one of Dungeon.prechooseClass, else a random candidate or player class. A fresh creature of
	/// that class replaces the candidate, the others walk away, and a pet comes along.
	/// </summary>
	public static void DoCreateCharacter()
	{
		// Awake sets instance and creates the equip sets, so the Player object must exist before
		// any of that state is touched.
		if (!instance) new GameObject("Player").AddComponent<Player>();
		ResetCharacterStats();
		achieve.Load();
		var d = Dungeon.instance;
		var start = d.startRoom;
		var pos = start ? start.Center() : d.transform.position;
		if (start) pos.y = start.FloorY();
		var candidates = start ? start.GetComponentsInChildren<Creature>(true) : new Creature[0];
		Creature c = null;
		// The loop never breaks, so if several candidates step up, the last one wins.
		foreach (var k in candidates) if (k.startRoomMode == Creature.StartRoomMode.StepUp) c = k;
		// This fallback also keeps the last match when more than one candidate has the prechosen
		// class.
		if (!c) foreach (var k in candidates) if (k.monsterType != null && k.monsterType.name == Dungeon.prechooseClass) c = k;
		if (!c && candidates.Length > 0) c = candidates[UnityEngine.Random.Range(0, candidates.Length)];
		// With no candidate in the room, the type comes from the prechosen name, and stays null
		// when that name is empty.
		MonsterType mt = c ? c.monsterType : string.IsNullOrEmpty(Dungeon.prechooseClass) ? null : Dungeon.MonsterTypeNamed(Dungeon.prechooseClass);
		foreach (var k in candidates) if (k != c) k.startRoomMode = Creature.StartRoomMode.WalkAway;
		// The candidate's object is thrown away; a freshly generated creature of the same type
		// takes its place.
		if (c) Destroy(c.gameObject);
		if (mt == null)
		{
			// Types with player class info are preferred; if there are none, any monster type may
			// be picked.
			var classes = Array.FindAll(d.monsterTypes, m => m.PlayerClassInfo() != null);
			if (classes.Length == 0) classes = d.monsterTypes;
			mt = classes[UnityEngine.Random.Range(0, classes.Length)];
		}
		// Random.Range with ints excludes the upper bound, so the seed falls between 1 and
		// int.MaxValue - 1.
		c = mt.Generate(pos, new RandomStream(UnityEngine.Random.Range(1, int.MaxValue)), true);
		// Storing the class name makes the name lookup above prefer the same class next time.
		Dungeon.prechooseClass = c.monsterType.name;
		c.BecomePlayerBody();
		c.peace.Set(false);
		c.tame.Set(false);
		c.alert.Set(true);
		c.sleep.Set(false);
		c.characterName = string.IsNullOrEmpty(WI.defaultPlayerName) ? c.monsterType.Label1() : WI.defaultPlayerName;
		if (c.monsterType.alignments != null && c.monsterType.alignments.Length > 0)
			c.alignment = c.monsterType.alignments[UnityEngine.Random.Range(0, c.monsterType.alignments.Length)];
		c.nutrition = 900;
		creature = originalCreature = c;
		c.Start();
		// Any skill needed by a starting item or spell starts at Basic instead of Unskilled.
		foreach (var it in c.inventory.items)
			if (it.type.skillRequired != Skill.None) skills[(int)it.type.skillRequired].SetInitial((float)SkillLevel.Basic);
		foreach (var s in c.spells)
			if (s.type.skillRequired != Skill.None) skills[(int)s.type.skillRequired].SetInitial((float)SkillLevel.Basic);
		// currentRoom is cleared so that SetNewPlayerRoom starts from no room.
		c.currentRoom = null;
		c.SetNewPlayerRoom(d.RoomAt(pos));
		deepest = c.currentRoom ? c.currentRoom.depth : 0;
		var petName = startingPets[UnityEngine.Random.Range(0, startingPets.Length)];
		var petType = Dungeon.MonsterTypeNamed(petName);
		// The pet appears one unit behind the player: at x + 1 when facing left, and at x - 1
		// otherwise.
		var pet = petType != null ? d.GenerateMonster(pos + new Vector3(c.IsFacingLeft() ? 1 : -1, 0, 0), petType, false) : null;
		if (pet)
		{
			pet.tame.Set(true);
			pet.peace.Set(false);
			string name;
			// The default pet name is used only when an entry exists for this pet and is not
			// empty.
			if (WI.defaultPetName.TryGetValue(petName, out name) && !string.IsNullOrEmpty(name)) pet.characterName = name;
		}
		WI.gameStarted = true;
	}

	// --- the end ---

	public static void GameOver(string cause)
	{
		// The gameOver flag and the missing instance both stop the end-of-game UI from starting
		// twice or with no Player.
		if (gameOver || !instance) return;
		Interrupt();
		instance.StartCoroutine_Auto(instance.DoGameOverUI(cause));
	}

	public static bool Won() { return instance && instance.escapedWithAmulet; }

	/// <summary>
	/// Leaving the dungeon: with the Amulet of Zaw the game is won, without it the player is told so.
	/// </summary>
	public static void Escape()
	{
		if (gameOver || !instance) return;
		// Escaping needs the Amulet somewhere in the current body's inventory, not merely
		// equipped.
		if (!ZawInInventory())
		{
			WI.DoMessage("The Way Out", "You cannot leave without the Amulet of Zaw.");
			return;
		}
		instance.StartCoroutine_Auto(new EscapeGenerator(instance).GetEnumerator());
	}

	public static Item ZawInInventory()
	{
		if (!creature) return null;
		return creature.FirstInventoryItem(Dungeon.ItemTypeNamed("Amulet of Zaw", ItemCategory.Amulet));
	}

	public virtual string WinMessage()
	{
		return (string.IsNullOrEmpty(creature.characterName) ? "You" : creature.characterName) + " escaped the dungeon with the Amulet of Zaw!\n\n" +
			"You scored " + score + " points in " + Util.TimeString((float)creature.time) + " of game time.";
	}

	/// <summary>
	/// Points for gold carried, experience, depth reached, the kills by how hard they were, and
	/// winning, all raised by the nightmare mode level.
	/// </summary>
	public static void CalculateScore()
	{
		if (!creature) return;
		// The higher xp of the original and the current body is counted, so changing body does not
		// lose experience.
		var orig = originalCreature ? originalCreature : creature;
		int gold = creature.inventory.TotalCoins();
		int xp = Mathf.Max(orig.xp, creature.xp);
		int depthPoints = 50 * Mathf.Max(0, deepest);
		int killPoints = 0;
		// Each kill counts its difficulty plus one, so 3 kills of difficulty 4 give 15 points.
		foreach (var mt in Dungeon.instance.monsterTypes) killPoints += mt.playerKills * (mt.difficulty + 1);
		int winPoints = Won() ? 50000 : 0;
		float mult = Dungeon.nightmareModeXP[(int)nightmareMode.Value()];
		// For example, 100 gold, 200 xp, deepest 3 (150), 15 kill points and no win make 465; with
		// a multiplier of 2 the score is 930.
		score = Mathf.RoundToInt((gold + xp + depthPoints + killPoints + winPoints) * mult);
		// The win and multiplier lines appear only when they change the total.
		scoreText = "Gold: " + gold + "\nExperience: " + xp + "\nDepth: " + depthPoints + "\nKills: " + killPoints
			+ (winPoints > 0 ? "\nEscaped with the Amulet: " + winPoints : string.Empty)
			+ (mult != 1 ? "\nNightmare multiplier: " + mult : string.Empty);
	}

	/// <summary>
	/// The character line of a score entry.
	/// </summary>
	public virtual void AddStateInfo(TextTree t)
	{
		// Race and level come from the original body, while the name and the time come from the
		// current one.
		var orig = originalCreature ? originalCreature : creature;
		t.Add("character", creature.characterName);
		t.Add("race", orig.monsterType.Label1());
		t.Add("level", orig.xpLevel);
		t.Add("score", score);
		t.Add("time", (float)creature.time);
		t.Add("seed", Dungeon.instance.seed);
		t.AddText("scoreDetail", scoreText);
	}

	/// <summary>
	/// Reads a score list. The server's simple format is one tab-separated line per score (score,
	/// character, level, race, depth, end, user); the local one is the HighScores tree, whose
	/// single top entry holds the ranks.
	/// </summary>
	public static HighScore[] ParseHighScores(string text, bool simple)
	{
		var list = new List<HighScore>();
		if (string.IsNullOrEmpty(text)) return list.ToArray();
		if (simple)
		{
			foreach (var line in text.Split('\n'))
			{
				var f = line.TrimEnd('\r').Split('\t');
				// Lines with fewer than six fields, such as a trailing empty line, are skipped;
				// fields that fail to parse leave their numbers at 0.
				if (f.Length < 6) continue;
				var h = new HighScore();
				int.TryParse(f[0], out h.score);
				h.character = f[1];
				int.TryParse(f[2], out h.level);
				h.race = f[3];
				int.TryParse(f[4], out h.depth);
				h.end = f[5];
				h.user = f.Length > 6 ? f[6] : null;
				list.Add(h);
			}
		}
		else
		{
			var tree = TextTree.Read(new StringReader(text));
			TextTree root = null;
			// Only the first top-level entry is read; each of its children is one score.
			if (tree != null) foreach (var top in tree) { root = top.Value; break; }
			if (root != null)
				foreach (var kv in root)
				{
					var e = kv.Value;
					// Missing keys fall back to defaults, and level defaults to 1; this format
					// sets no user.
					list.Add(new HighScore { score = e.GetInt("score", 0), character = e.GetString("character", string.Empty), level = e.GetInt("level", 1), race = e.GetString("race", string.Empty), depth = e.GetInt("depth", 0), end = e.GetString("end", string.Empty) });
				}
		}
		// Scores are sorted highest first in both formats.
		list.Sort((a, b) => b.score.CompareTo(a.score));
		return list.ToArray();
	}

	public static void SaveAchievements() { achieve.Save(); }
	public static void DoAchievementsGUI() { achieve.DoGUI(); }

	// --- saving ---

	public static void SerializeTo(TextTree t)
	{
		t.Add("creature", creature);
		t.Add("originalCreature", originalCreature);
		t.Add("waz", waz);
		t.Add("deepest", deepest);
		t.Add("manaSpentTotal", manaSpentTotal);
		t.Add("damageInTotal", damageInTotal);
		t.Add("damageOutTotal", damageOutTotal);
		t.Add("skillUpgradesAvailable", skillUpgradesAvailable);
		t.Add("talentUpgradesAvailable", talentUpgradesAvailable);
		var u = t.Add("skills");
		for (int i = 0; i < skills.Length; i++) skills[i].SerializeTo(u.Add(i.ToString()));
		u = t.Add("talents");
		for (int i = 0; i < talents.Length; i++) talents[i].SerializeTo(u.Add(i.ToString()));
		// The static part above is saved even without an instance; fields held on the instance
		// need a live Player.
		if (!instance) return;
		t.Add("greenBottlesDrunk", instance.greenBottlesDrunk);
		u = t.Add("equipSets");
		for (int i = 0; i < instance.equipSets.Length; i++)
		{
			var s = u.Add(i.ToString());
			var items = instance.equipSets[i].items;
			for (int j = 0; j < items.Length; j++) s.Add(j.ToString(), items[j]);
		}
	}

	/// <summary>
	/// Restores skills, talents and totals before the items exist.
	/// </summary>
	public static void DeserializeEarlyFrom(TextTree t)
	{
		// This opening matches DoCreateCharacter's, so a load starts from the same fresh stats and
		// achievements.
		if (!instance) new GameObject("Player").AddComponent<Player>();
		ResetCharacterStats();
		achieve.Load();
		// A null tree leaves every value at its reset default.
		if (t == null) return;
		deepest = t.GetInt("deepest", 0);
		manaSpentTotal = t.GetFloat("manaSpentTotal", 0);
		damageInTotal = t.GetFloat("damageInTotal", 0);
		damageOutTotal = t.GetFloat("damageOutTotal", 0);
		skillUpgradesAvailable = t.GetInt("skillUpgradesAvailable", 0);
		talentUpgradesAvailable = t.GetInt("talentUpgradesAvailable", 0);
		var u = t.Subtree("skills");
		// A skill or talent index with no saved subtree keeps its reset value.
		if (u != null) for (int i = 0; i < skills.Length; i++) { var s = u.Subtree(i.ToString()); if (s != null) skills[i].Deserialize(s); }
		u = t.Subtree("talents");
		if (u != null) for (int i = 0; i < talents.Length; i++) { var s = u.Subtree(i.ToString()); if (s != null) talents[i].Deserialize(s); }
		instance.greenBottlesDrunk = t.GetInt("greenBottlesDrunk", 0);
	}

	/// <summary>
	/// Takes over the saved player creature once every creature and item is back.
	/// </summary>
	public static void DeserializeLateFrom(TextTree t)
	{
		if (t != null)
		{
			// creature stays null while the saved body takes over, and remains null if that body
			// cannot be found.
			creature = null;
			var body = t.GetCreature("creature");
			if (body) body.BecomePlayerBody();
			creature = body;
			originalCreature = t.GetCreature("originalCreature");
			waz = t.GetCreature("waz");
			var u = t.Subtree("equipSets");
			if (u != null && instance)
				for (int i = 0; i < instance.equipSets.Length; i++)
				{
					var s = u.Subtree(i.ToString());
					var items = new List<Item>();
					// Saved items that cannot be resolved are left out, so a restored set can be
					// shorter than it was when saved.
					if (s != null) foreach (var kv in s) { var it = s.GetItem(kv.Key); if (it) items.Add(it); }
					instance.equipSets[i].items = items.ToArray();
				}
		}
		// EndLoading runs even when the tree is null.
		Creature.EndLoading();
		if (!originalCreature) originalCreature = creature;
		if (!creature) return;
		// The room is worked out again from the restored position, not read from the save.
		creature.currentRoom = Dungeon.instance.RoomAt(creature.transform.position);
		gameOver = false;
		WI.gameStarted = true;
	}
}
