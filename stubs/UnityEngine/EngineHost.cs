// Stand-in engine host (headless): the frame loop, scenes, object lifecycle and message dispatch.
//
// Prefab convention: GameObjects created (by `new GameObject` or Instantiate) while EngineHost.buildingPrefabs is true
// are prefabs. A prefab is never in the running scene: its scripts get no Awake/OnEnable/Start/Update/coroutines,
// GameObject.Find and All<T> skip it, and scene loads do not unload it (SendMessage still reaches an active prefab,
// like a Unity prefab asset). Instantiate makes an ordinary scene object from it, always active (Awake/OnEnable at
// once, Start on the next frame).
// Scene builds (RegisterScene's build) run with Awake/OnEnable held back until the build returns, so fields set
// after AddComponent are in place before Awake, like inspector values in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

public static class EngineHost {
	public static TextWriter output = Console.Out;   // E2 prints the GUI text here
	public static TextWriter log = Console.Error;    // Debug.* lines
	public static bool quitting;
	public static bool buildingPrefabs;
	public static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();   // for Resources.Load

	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
	internal static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
	internal static int level;
	internal static string levelName = string.Empty;
	static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>(), deferred = new List<MonoBehaviour>();
	static readonly List<KeyValuePair<int, AsyncOperation>> pendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
	static readonly HashSet<AsyncOperation> additive = new HashSet<AsyncOperation>();
	static int deferring;
	static bool quitDone;

	public static void RegisterScene(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }

	// Loads at once. Non-additive: destroys every root object that is not DontDestroyOnLoad and not a prefab.
	public static void LoadScene(int index, bool additive = false) {
		KeyValuePair<string, Action> s;
		if (!scenes.TryGetValue(index, out s)) { Debug.LogError("Level " + index + " couldn't be loaded because it has not been registered"); return; }
		if (!additive) {
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && (object)g.transform.parentRaw == null && !g.dontDestroy && !g.prefab) DestroyNow(g);
			level = index; levelName = s.Key; Time.levelLoad = Time.now;
		}
		deferring++;
		try { s.Value(); } finally { deferring--; }
		if (deferring > 0) return;
		MonoBehaviour[] held = deferred.ToArray();
		deferred.Clear();
		foreach (MonoBehaviour b in held) if (!b.destroyed && !b.awoken && b.go.live) Activate(b);
	}
	internal static AsyncOperation QueueLoad(int index, bool add, AsyncOperation op) {
		pendingLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
		if (add) additive.Add(op);
		return op;
	}
	static void RunLoads(bool async) {
		foreach (KeyValuePair<int, AsyncOperation> l in pendingLoads.ToArray()) {
			if ((l.Value != null) != async) continue;
			pendingLoads.Remove(l);
			LoadScene(l.Key, l.Value != null && additive.Remove(l.Value));
			if (l.Value != null) l.Value.done = true;
		}
	}

	public static void Frame() {
		if (quitting) { FinishQuit(); return; }
		Time.Advance();
		RunLoads(true);
		Input.BeginFrame();
		for (int i = 0; i < pendingStart.Count; i++) {
			MonoBehaviour b = pendingStart[i];
			b.startQueued = false;
			if (b.destroyed || b.started || !b.enabledRaw || !b.go.live) continue;
			b.started = true;
			Call(b, "Start", null, false);
		}
		pendingStart.Clear();
		CallAll("FixedUpdate");
		Physics.Step();
		CallAll("Update");
		Scheduler.ResumeAll();
		CallAll("LateUpdate");
		GUI.DoFrame(() => CallAll("OnGUI"));
		for (int pass = 0; pass < 100; pass++) {
			List<KeyValuePair<Object, float>> due = pendingDestroy.FindAll(p => p.Value <= Time.now + 1E-4f);
			if (due.Count == 0) break;
			pendingDestroy.RemoveAll(p => p.Value <= Time.now + 1E-4f);
			foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
		}
		RunLoads(false);
		objects.RemoveAll(g => g.destroyed);
		behaviours.RemoveAll(b => b.destroyed);
		Input.EndFrame();
		if (quitting) FinishQuit();
	}
	public static void Frames(int n) { for (int i = 0; i < n && !quitting; i++) Frame(); }

	// Each line goes to InputCommands.Apply, which returns how many frames to run, or < 0 to quit.
	public static void Run(TextReader commands) {
		string line;
		while (!quitting && (line = commands.ReadLine()) != null) {
			int n = InputCommands.Apply(line);
			if (n < 0) quitting = true; else Frames(n);
		}
		if (quitting) FinishQuit();
	}
	static void FinishQuit() {
		if (quitDone) return;
		quitDone = true;
		foreach (MonoBehaviour b in behaviours.ToArray())
			if (!b.destroyed && b.awoken && b.go.live) Call(b, "OnApplicationQuit", null, false);
		PlayerPrefs.Save();
	}

	// For tests: drops every object without callbacks and forgets scenes, resources, clocks and in-memory PlayerPrefs.
	public static void Reset() {
		foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
		objects.Clear(); behaviours.Clear(); pendingStart.Clear(); deferred.Clear(); pendingDestroy.Clear();
		pendingLoads.Clear(); additive.Clear(); scenes.Clear(); resources.Clear(); Scheduler.running.Clear();
		level = 0; levelName = string.Empty; deferring = 0;
		quitting = quitDone = buildingPrefabs = false;
		Time.Reset(); Random.Reset(); PlayerPrefs.Forget(); Input.Reset(); GUI.Reset(); Physics.Reset();
	}

	// Live components on objects active in the hierarchy, in creation order.
	internal static IEnumerable<T> All<T>() where T : Component {
		for (int i = 0; i < objects.Count; i++) {
			GameObject g = objects[i];
			if (!g.live) continue;
			for (int j = 0; j < g.components.Count; j++) {
				T c = g.components[j] as T;
				if ((object)c != null && !c.destroyed) yield return c;
			}
		}
	}

	static void CallAll(string message) {
		foreach (MonoBehaviour b in behaviours.ToArray())
			if (b.started && !b.destroyed && b.enabledRaw && b.go.live) Call(b, message, null, false);
	}

	// Lifecycle: Awake once when first active, then OnEnable if enabled; Start is queued for the next Start pass.
	internal static void Activate(MonoBehaviour b) {
		if (deferring > 0) { deferred.Add(b); return; }
		if (!b.awoken) {
			b.awoken = true;
			Call(b, "Awake", null, false);
			if (b.destroyed || !b.go.live) return;
		}
		if (b.enabledRaw) Enable(b);
	}
	internal static void Enable(MonoBehaviour b) {
		Call(b, "OnEnable", null, false);
		if (!b.started && !b.startQueued && !b.destroyed) { b.startQueued = true; pendingStart.Add(b); }
	}
	internal static void Activated(GameObject g) {
		foreach (Component c in g.components.ToArray())
			if (c is MonoBehaviour && !c.destroyed && g.live) Activate((MonoBehaviour)c);
		foreach (Transform t in g.transform.children.ToArray()) if (t.go.live) Activated(t.go);
	}
	internal static void Deactivated(GameObject g) {
		foreach (Component c in g.components.ToArray()) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed) continue;
			Scheduler.StopAll(mb);
			if (mb.awoken && mb.enabledRaw) Call(mb, "OnDisable", null, false);
		}
		foreach (Transform t in g.transform.children.ToArray()) if (t.go.activeSelfRaw && !t.go.prefab) Deactivated(t.go);
	}

	internal static void DestroyNow(Object o) {
		if ((object)o == null || o.destroyed) return;
		GameObject g = o as GameObject;
		if (g != null) {
			if (g.live) Deactivated(g);
			SendDestroy(g);
			Kill(g);
			g.transform.Link(null);
			return;
		}
		Component c = o as Component;
		if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead."); return; }
		MonoBehaviour mb = c as MonoBehaviour;
		if (mb != null) {
			Scheduler.StopAll(mb);
			if (mb.awoken && mb.enabledRaw && mb.go.live) Call(mb, "OnDisable", null, false);
			if (mb.awoken) Call(mb, "OnDestroy", null, false);
		}
		if (c != null) c.go.components.Remove(c);
		o.destroyed = true;
	}
	static void SendDestroy(GameObject g) {
		foreach (Component c in g.components.ToArray()) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.destroyed) { Scheduler.StopAll(mb); Call(mb, "OnDestroy", null, false); }
		}
		foreach (Transform t in g.transform.children.ToArray()) SendDestroy(t.go);
	}
	static void Kill(GameObject g) {
		foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour) Scheduler.StopAll((MonoBehaviour)c); }
		g.destroyed = true;
		foreach (Transform t in g.transform.children.ToArray()) Kill(t.go);
	}

	// Message methods are found by name: the most-derived declaration, any visibility.
	// pref 0: lifecycle (no parameter); 1: prefer one parameter; 2: prefer none (either may be used).
	static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
	internal static MethodInfo FindMethod(Type type, string name, int pref) {
		(Type, string, int) key = (type, name, pref);
		MethodInfo found;
		if (methods.TryGetValue(key, out found)) return found;
		for (Type k = type; found == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				int n = m.GetParameters().Length;
				if (m.Name != name || n > (pref == 0 ? 0 : 1) || m.IsGenericMethodDefinition) continue;
				if (found == null || n == (pref == 1 ? 1 : 0)) found = m;
			}
		methods[key] = found;
		return found;
	}
	internal static object Invoke(MonoBehaviour b, MethodInfo m, object arg) {
		ParameterInfo[] ps = m.GetParameters();
		object[] args = null;
		if (ps.Length == 1) {
			Type pt = ps[0].ParameterType;
			args = new object[] { arg != null && pt.IsInstanceOfType(arg) ? arg : pt.IsValueType ? Activator.CreateInstance(pt) : null };
		}
		try { return m.Invoke(b, args); }
		catch (TargetInvocationException e) { LogException(e.InnerException); }
		return null;
	}
	// Calls a message on one script; an IEnumerator result runs as a coroutine on it. False if it has no such method.
	internal static bool Call(MonoBehaviour b, string name, object arg, bool send) {
		MethodInfo m = FindMethod(b.GetType(), name, send ? (arg != null ? 1 : 2) : 0);
		if (m == null) return false;
		System.Collections.IEnumerator e = Invoke(b, m, arg) as System.Collections.IEnumerator;
		if (e != null && !b.destroyed && b.go.live) b.StartCoroutine(e);
		return true;
	}
	internal static void LogException(Exception e) {
		try { log.WriteLine("Exception: " + e); } catch (Exception) { }
	}
}
}
