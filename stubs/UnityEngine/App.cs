// Stand-in for Unity's Application, Time, Random, PlayerPrefs, Debug and Resources (headless engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

/// <summary>
/// Only Low is defined in this stub, while Unity's ThreadPriority also has BelowNormal, Normal and
/// High.
/// </summary>
public enum ThreadPriority { Low = 0 }

public sealed class Application {
	/// <summary>
	/// Fixed values here: isEditor is always false and isPlaying always true, whereas in Unity's
	/// editor outside play mode they are true and false.
	/// </summary>
	public static bool isEditor { get { return false; } }
	public static bool isPlaying { get { return true; } }
	public static bool isWebPlayer { get { return false; } }
	public static int loadedLevel { get { return EngineHost.level; } }
	public static string loadedLevelName { get { return EngineHost.levelName; } }
	public static bool runInBackground { get; set; }
	public static int targetFrameRate { get; set; }
	public static ThreadPriority backgroundLoadingPriority { get; set; }
	// LoadLevel happens at the end of the frame; the async forms load on the next frame.
	public static void LoadLevel(int index) { EngineHost.QueueLoad(index, false, null); }
	public static AsyncOperation LoadLevelAsync(int index) { return EngineHost.QueueLoad(index, false, new AsyncOperation()); }
	public static AsyncOperation LoadLevelAdditiveAsync(int index) { return EngineHost.QueueLoad(index, true, new AsyncOperation()); }
	public static bool CanStreamedLevelBeLoaded(int index) { return EngineHost.scenes.ContainsKey(index); }
	/// <summary>
	/// Gives only 0 or 1, never the partial progress Unity reports while a streamed level is still
	/// downloading.
	/// </summary>
	public static float GetStreamProgressForLevel(int index) { return CanStreamedLevelBeLoaded(index) ? 1f : 0f; }
	public static void Quit() { EngineHost.quitting = true; }
	// Headless: there is no browser, so the URL is logged.
	public static void OpenURL(string url) { EngineHost.log.WriteLine("OpenURL: " + url); }
}

// A fixed-step clock: every frame lasts 1/30 s of real time, scaled by timeScale for game time.
public sealed class Time {
	internal const float step = 1f / 30f;
	internal static float now, delta, real, levelLoad;
	internal static int frameCount;
	static float scale = 1;
	public static float time { get { return now; } }
	public static float deltaTime { get { return delta; } }
	public static float timeScale { get { return scale; } set { scale = value; } }
	public static float realtimeSinceStartup { get { return real; } }
	public static float timeSinceLevelLoad { get { return now - levelLoad; } }
	internal static void Advance() { frameCount++; delta = step * scale; now += delta; real += step; }
	internal static void Reset() { now = delta = real = levelLoad = 0; frameCount = 0; scale = 1; }
}

// Seeded anew at each start, as in Unity; the setting RANDOM_SEED fixes the seed (the same games each run).
public sealed class Random {
	static System.Random rng = New();
	internal static void Reset() { rng = New(); }
	static System.Random New() {
		string seed = Environment.GetEnvironmentVariable("RANDOM_SEED");
		return string.IsNullOrEmpty(seed) ? new System.Random() : new System.Random(int.Parse(seed, CultureInfo.InvariantCulture));
	}
	// Unity's value and float Range include both ends.
	public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }
	public static float Range(float min, float max) { return min + (max - min) * value; }
	public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
}

// Key/value store kept in the file `path` (PLAYERPREFS_FILE, else PlayerPrefs.txt); read lazily, written by Save and on quit.
public sealed class PlayerPrefs {
	public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";
	static Dictionary<string, object> prefs;

	static Dictionary<string, object> Prefs {
		get {
			if (prefs != null) return prefs;
			prefs = new Dictionary<string, object>();
			try {
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string k = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") prefs[k] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") prefs[k] = float.Parse(v, CultureInfo.InvariantCulture);
						else prefs[k] = v;
					}
			} catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message); }
			return prefs;
		}
	}
	internal static void Forget() { prefs = null; }

	static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
	public static void SetString(string key, string value) { Prefs[key] = value ?? string.Empty; }
	public static string GetString(string key) { return Get(key, string.Empty); }
	public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
	public static void SetInt(string key, int value) { Prefs[key] = value; }
	public static int GetInt(string key) { return Get(key, 0); }
	public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
	public static void SetFloat(string key, float value) { Prefs[key] = value; }
	/// <summary>
	/// Unity also has GetFloat(key), which defaults to 0, but this stub only has the two-argument
	/// form.
	/// </summary>
	public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
	public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
	public static void DeleteKey(string key) { Prefs.Remove(key); }
	public static void Save() {
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, object> kv in Prefs) {
			string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
			string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
			sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
		}
		try { File.WriteAllText(path, sb.ToString()); } catch (Exception e) { Debug.LogError("PlayerPrefs: cannot write " + path + ": " + e.Message); }
	}
	static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t"); }
	static string Unescape(string s) {
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length) { c = s[++i]; c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c; }
			sb.Append(c);
		}
		return sb.ToString();
	}
}

// Each call writes one line to EngineHost.log; nothing here throws.
public sealed class Debug {
	/// <summary>
	/// Always false in this stub, while Unity returns true in the editor and in development builds.
	/// </summary>
	public static bool isDebugBuild { get { return false; } }
	public static void Log(object message) { Write("Log", message, null); }
	public static void Log(object message, Object context) { Write("Log", message, context); }
	public static void LogWarning(object message) { Write("Warning", message, null); }
	public static void LogWarning(object message, Object context) { Write("Warning", message, context); }
	public static void LogError(object message) { Write("Error", message, null); }
	public static void LogError(object message, Object context) { Write("Error", message, context); }
	static void Write(string kind, object message, Object context) {
		try { EngineHost.log.WriteLine(kind + ": " + message + (context ? " [" + context.name + "]" : string.Empty)); }
		catch (Exception) { }
	}
}

// Resources.Load finds what the host registered in EngineHost.resources under the path (no file assets headless).
public sealed class Resources {
	public static Object Load(string path) { Object o; return EngineHost.resources.TryGetValue(path, out o) ? o : null; }
	/// <summary>
	/// Returns an operation that is already done and unloads nothing, whereas Unity unloads unused
	/// assets asynchronously.
	/// </summary>
	public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
}
}
