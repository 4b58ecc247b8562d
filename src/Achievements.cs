using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's achievements across games, kept in PlayerPrefs: best values and sets of names.
/// </summary>
public class Achievements
{
	/// <summary>
	/// One achievement: the best value reached and the names collected (kinds killed, classes won with).
	/// </summary>
	public class Achievement
	{
		public string key, label;
		public float best;
		public List<string> names = new List<string>();

		public Achievement(string key, string label) { this.key = key; this.label = label; }

		public virtual void Add(float v) { if (v > best) best = v; }
		public virtual void Add(string name) { if (!string.IsNullOrEmpty(name) && !names.Contains(name)) names.Add(name); }

		public virtual bool Achieved() { return best > 0 || names.Count > 0; }

		public virtual void Save()
		{
			PlayerPrefs.SetFloat("achieve-" + key, best);
			PlayerPrefs.SetString("achieveNames-" + key, string.Join("|", names.ToArray()));
		}

		public virtual void Load()
		{
			best = PlayerPrefs.GetFloat("achieve-" + key, 0);
			names.Clear();
			foreach (var n in PlayerPrefs.GetString("achieveNames-" + key, string.Empty).Split('|')) Add(n);
		}
	}

	public Achievement killCreatures = new Achievement("killCreatures", "Kinds of creature killed");
	public Achievement level10s = new Achievement("level10s", "Classes taken to level 10");
	public Achievement win = new Achievement("win", "Escaped with the Amulet of Zaw");
	public Achievement winCharacters = new Achievement("winCharacters", "Classes that won");
	public Achievement winNightmare = new Achievement("winNightmare", "Won in nightmare mode");
	public Achievement naked = new Achievement("naked", "Won naked");
	public Achievement carnivore = new Achievement("carnivore", "Won eating only meat");
	public Achievement vegetarian = new Achievement("vegetarian", "Won without eating meat");

	bool loaded;

	Achievement[] All() { return new[] { killCreatures, level10s, win, winCharacters, winNightmare, naked, carnivore, vegetarian }; }

	/// <summary>
	/// Saving before the stored values were read would overwrite them, so both read them first.
	/// </summary>
	public virtual void Save()
	{
		if (!loaded) Load();
		foreach (var a in All()) a.Save();
		PlayerPrefs.Save();
	}

	public virtual void Load()
	{
		loaded = true;
		foreach (var a in All()) a.Load();
	}

	public virtual void Reset()
	{
		loaded = true;
		foreach (var a in All()) { a.best = 0; a.names.Clear(); }
		Save();
	}

	/// <summary>
	/// One line per achievement, with a count for the collected names.
	/// </summary>
	public virtual void DoGUI()
	{
		if (!loaded) Load();
		foreach (var a in All())
			GUILayout.Label((a.Achieved() ? "* " : "- ") + a.label + (a.names.Count > 0 ? ": " + a.names.Count : string.Empty), WI.labelWrapStyle);
	}
}
