// The two scenes the code loads, built as Unity would load them: objects, inspector fields and blank art.
// The content (types, prefabs, Dungeon settings, help pages) comes from content/*.txt (Content.cs).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	public static string contentDir = Path.Combine(AppContext.BaseDirectory, "content");

	public static void BuildLoader() {
		// The project's layer collision matrix: creatures (layer 8) pass through each other and through loose
		// items (layer 19), so that they walk over what lies on the floor.
		Physics.IgnoreLayerCollision(8, 8);
		Physics.IgnoreLayerCollision(8, 19);
		Camera();
		UIRoot();
		Add<StartRoomDummy>(new GameObject("StartRoomDummy"));
		Add<HelpTexts>(new GameObject("HtmlTexts"));
		Content.Load(contentDir);
	}

	public static void BuildGame() {
		Camera();
		WI wi = UIRoot();
		wi.tombstone = Tombstone("Tombstone");
		wi.tombstoneMobile = Tombstone("TombstoneMobile");
		GameObject d = new GameObject("Dungeon");
		Add<BoxCollider>(Child(d, "FrontCollider"));
		Add<Dungeon>(d);
		Add<Player>(new GameObject("Player"));
		Add<Minimap>(new GameObject("Minimap"));
		MineLiftCage();
		Add<HelpTexts>(new GameObject("HtmlTexts"));
		Add<GeneratedIcons>(new GameObject("GeneratedIcons"));
		Content.Load(contentDir);
	}

	// The Mines lift cage (placed in the shaft by the generator) and its down and up buttons, trigger boxes inside it.
	static void MineLiftCage() {
		GameObject cage = new GameObject("MineLiftCage");
		foreach (bool up in new[] { false, true }) {
			GameObject b = Child(cage, up ? "Up" : "Down");
			b.transform.localPosition = new Vector3(up ? 1 : -1, 0.5f, 0);
			BoxCollider box = Add<BoxCollider>(b);
			box.isTrigger = true;
			box.size = new Vector3(0.5f, 1, 1);
			LiftControl lc = Add<LiftControl>(b);
			lc.up = up;
			lc.lift = cage;
		}
	}

	static void Camera() { Add<Camera>(new GameObject("Main Camera")); }

	static WI UIRoot() {
		WI wi = Add<WI>(new GameObject("WI"));
		wi.skin = new GUISkin();
		wi.buildVersion = new TextAsset("headless");
		wi.versionNews = new TextAsset("Headless build: the game runs on an engine stand-in.");
		wi.oldNews = new TextAsset(string.Empty);
		wi.deleteGameColor = new Color(1, 0.5f, 0.5f);
		wi.mapColor = Color.white;
		wi.quickMessageRect = new Rect(10, 60, 600, 240);
		wi.creatureGuiPrefab = Prefab("CreatureGUI", typeof(CreatureGUI)).gameObject;
		wi.playerInfoPrefab = Prefab("PlayerInfo", typeof(NetworkView), typeof(PlayerInfo)).gameObject;
		return wi;
	}

	static GameObject Tombstone(string name) {
		GameObject t = new GameObject(name);
		foreach (string c in new[] { "Name", "Description" }) { GameObject g = Child(t, c); Add<TextMesh>(g); Add<TextMeshFolder>(g); }
		t.SetActive(false);
		return t;
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	// A blank prefab holding the given components; returns the first (or the transform).
	public static Component Prefab(string name, params Type[] types) {
		EngineHost.buildingPrefabs = true;
		try {
			GameObject g = new GameObject(name);
			Component first = g.transform;
			for (int i = 0; i < types.Length; i++) { Component c = Add(g, types[i]); if (i == 0) first = c; }
			return first;
		} finally { EngineHost.buildingPrefabs = false; }
	}

	// AddComponent with the inspector's defaults: what Unity's serializer never leaves null (styles, arrays,
	// serializable classes, strings, also inside those set by initialisers), and blank art for textures and materials.
	static T Add<T>(GameObject g) where T : Component { return (T)Add(g, typeof(T)); }
	// An item's prefab lies on the loose items' layer 19 (Layers.AllItems).
	public static Component Add(GameObject g, Type t) { Component c = g.GetComponent(t) ?? g.AddComponent(t); Fill(c, 0); if (c is Item) g.layer = 19; return c; }
	static void Fill(object o, int depth) {
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (f.IsNotSerialized || f.IsInitOnly) continue;
			object v = f.GetValue(o);
			if (v == null) f.SetValue(o, v = Blank(f.FieldType, f.Name, depth));
			else if (depth < 3 && !(v is string || v is UnityEngine.Object) && v.GetType().IsDefined(typeof(SerializableAttribute), false)) Fill(v, depth + 1);
			Array a = v as Array;
			if (a != null) for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Blank(f.FieldType.GetElementType(), f.Name, depth), i);
		}
	}
	public static object Blank(Type t, string name, int depth) {
		if (t == typeof(string)) return string.Empty;
		if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
		if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
		if (t == typeof(Material)) return new Material((Shader)null) { name = name };
		if (t == typeof(GUIStyle)) return new GUIStyle { name = name };
		if (typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || depth > 3) return null;
		if (typeof(IList).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false)) {
			ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
			if (ctor == null) return null;
			object v = ctor.Invoke(null);
			Fill(v, depth + 1);
			return v;
		}
		return null;
	}
}
