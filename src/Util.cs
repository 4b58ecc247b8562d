using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static helpers: transform searches, sort comparisons, English wording of numbers and lists, and
/// the key tests that answer dialogs.
/// </summary>
public static class Util {
	private static readonly string[] numberWords = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve" };

	public static Transform FindRecursively(Transform t, string childName) {
		if (t.name == childName) return t;
		foreach (Transform child in t) {
			var found = FindRecursively(child, childName);
			if (found) return found;
		}
		return null;
	}

	/// <summary>
	/// The first component of the type on c's object or on one of its parents.
	/// </summary>
	public static Component GetComponentInParent(Component c, Type type) {
		for (var t = c ? c.transform : null; t; t = t.parent) {
			var found = t.GetComponent(type);
			if (found) return found;
		}
		return null;
	}

	/// <summary>
	/// The names from below root down to t, joined with '/'.
	/// </summary>
	public static string TransformPath(Transform root, Transform t) {
		var path = t.name;
		for (t = t.parent; t && t != root; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	/// <summary>
	/// Both arrays' elements without repeats, the first array's first.
	/// </summary>
	public static T[] Combine<T>(T[] a, T[] b) {
		var list = new List<T>(a);
		foreach (var x in b) if (!list.Contains(x)) list.Add(x);
		return list.ToArray();
	}

	public static void Shuffle<T>(T[] a, RandomStream rnd) {
		UtilCS.Shuffle(a, rnd);
	}

	public static int ByDistance(RaycastHit a, RaycastHit b) {
		return a.distance.CompareTo(b.distance);
	}

	/// <summary>
	/// The number a text starts with, such as 3 for "3 rats"; 0 when there is none.
	/// </summary>
	public static int NumberPrefix(string s) {
		var n = 0;
		foreach (var c in s) {
			if (c < '0' || c > '9') break;
			n = n * 10 + (c - '0');
		}
		return n;
	}

	public static int ByNumberPrefixDecreasing(string a, string b) {
		return NumberPrefix(b).CompareTo(NumberPrefix(a));
	}

	public static string NumberAsWords(int n) {
		return n >= 0 && n < numberWords.Length ? numberWords[n] : n.ToString();
	}

	/// <summary>
	/// n rounded to two significant figures, e.g. 1234 gives 1200.
	/// </summary>
	public static int NumberApproximate(int n) {
		var scale = 1;
		while (Mathf.Abs(n) / scale >= 100) scale *= 10;
		return Mathf.RoundToInt((float)n / scale) * scale;
	}

	/// <summary>
	/// "1 red mushroom", "3 red mushrooms".
	/// </summary>
	public static string PluralNumber(int n, string noun) {
		// The noun is the last word: "2 red mushrooms".
		var sp = noun.LastIndexOf(' ') + 1;
		return n + " " + (n == 1 ? noun : noun.Substring(0, sp) + Plural(noun.Substring(sp), true));
	}

	/// <summary>
	/// With plural, the first word gets its plural (or third-person) ending: "bite something"
	/// gives "bites something", "mushroom" gives "mushrooms".
	/// </summary>
	public static string Plural(string s, bool plural) {
		if (!plural || string.IsNullOrEmpty(s)) return s;
		var end = s.IndexOf(' ');
		if (end < 0) end = s.Length;
		var w = s.Substring(0, end);
		if (w.EndsWith("s") || w.EndsWith("x") || w.EndsWith("ch") || w.EndsWith("sh")) w += "es";
		else if (w.EndsWith("y") && w.Length > 1 && "aeiou".IndexOf(w[w.Length - 2]) < 0) w = w.Substring(0, w.Length - 1) + "ies";
		else w += "s";
		return w + s.Substring(end);
	}

	public static string ListAsWords(string[] words) {
		return ListAsWords(words, string.Empty, ", ", "and");
	}

	/// <summary>
	/// Joins words as a sentence: "a, then b and c" for (words, "then", ", ", "and").
	/// </summary>
	public static string ListAsWords(string[] words, string middlePrefix, string separator, string lastJoin) {
		var s = string.Empty;
		for (var i = 0; i < words.Length; i++) {
			if (i == 0) s = words[i];
			else if (i == words.Length - 1) s += " " + lastJoin + " " + words[i];
			else s += separator + (string.IsNullOrEmpty(middlePrefix) ? string.Empty : middlePrefix + " ") + words[i];
		}
		return s;
	}

	/// <summary>
	/// How likely something is, as the words before a verb: "will", "might", "probably won't"...
	/// </summary>
	public static string ChanceAsWords(float p) {
		if (p >= 0.95f) return "will";
		if (p >= 0.7f) return "will probably";
		if (p >= 0.4f) return "might";
		if (p > 0) return "probably won't";
		return "won't";
	}

	/// <summary>
	/// Game time as words, e.g. "2 hours 5 minutes" or "40 seconds".
	/// </summary>
	public static string TimeString(float seconds) {
		var s = Mathf.RoundToInt(seconds);
		if (s < 60) return PluralNumber(s, "second");
		var m = s / 60;
		if (m < 60) return PluralNumber(m, "minute");
		return PluralNumber(m / 60, "hour") + (m % 60 == 0 ? string.Empty : " " + PluralNumber(m % 60, "minute"));
	}

	/// <summary>
	/// A height in the dungeon as a depth in the chosen units: each map row is 20 feet.
	/// </summary>
	public static string DepthString(float y) {
		var rowHeight = Dungeon.instance ? Dungeon.instance.spacing.y : -1;
		var feet = Mathf.Max(0, Mathf.RoundToInt(y / (rowHeight == 0 ? -1 : rowHeight) * 20));
		if (WI.unitsOfMeasure == Units.Metric) return Mathf.RoundToInt(feet * 0.3048f) + "m down";
		if (WI.unitsOfMeasure == Units.YeOlde) return PluralNumber(Mathf.RoundToInt(feet / 6f), "fathom") + " down";
		return feet + " feet down";
	}

	/// <summary>
	/// "YeOlde" gives "Ye Olde".
	/// </summary>
	public static string Uncamel(string s) {
		var r = string.Empty;
		for (var i = 0; i < s.Length; i++) {
			if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) r += " ";
			r += s[i];
		}
		return r;
	}

	public static string ResolutionLabel(Resolution r) {
		return r.width + " x " + r.height + (r.refreshRate > 0 ? " " + r.refreshRate + "Hz" : string.Empty);
	}

	/// <summary>
	/// Sends the message to every object of the scene that has a method of that name.
	/// </summary>
	public static void BroadcastMessageAll(string message) {
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (!go.transform.parent) go.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// True in the GUI pass of the release of the named button: "Cancel" is Escape, "Confirm" is
	/// Return or keypad Enter.
	/// </summary>
	public static bool GetGUIButtonUp(string button) {
		var e = Event.current;
		if (e == null || e.type != EventType.KeyUp) return false;
		if (button == "Cancel") return e.keyCode == KeyCode.Escape;
		if (button == "Confirm") return e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter;
		return false;
	}

	/// <summary>
	/// The digit 1 to 9 pressed in this GUI pass (top row or keypad), or 0.
	/// </summary>
	public static int GetGUINumberButtonDown() {
		var e = Event.current;
		if (e == null || e.type != EventType.KeyDown) return 0;
		if (e.keyCode >= KeyCode.Alpha1 && e.keyCode <= KeyCode.Alpha9) return e.keyCode - KeyCode.Alpha0;
		if (e.keyCode >= KeyCode.Keypad1 && e.keyCode <= KeyCode.Keypad9) return e.keyCode - KeyCode.Keypad0;
		return 0;
	}

	/// <summary>
	/// True in the GUI pass of the release of the letter's key, in either case.
	/// </summary>
	public static bool GetGUILetterButtonUp(char letter) {
		var e = Event.current;
		letter = char.ToLowerInvariant(letter);
		return e != null && e.type == EventType.KeyUp && letter >= 'a' && letter <= 'z' && e.keyCode == KeyCode.A + (letter - 'a');
	}
}
