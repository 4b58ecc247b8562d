// Reads content/*.txt into the scene being built. "[Object.path]" starts an object: Object is a scene object
// (its first script; blocks for objects not in this scene are skipped), path a field of it, dots going deeper.
// An array field gets a new element ("[path N]" sets element N); a component element is a new blank prefab.
// "[prefab NAME]" starts a named blank prefab ("components = Types" adds its scripts), and in "[resources]"
// each "path = Type" line adds a blank asset for Resources.Load. Below a header, "field = value" lines set
// fields (or properties, as a GameObject's layer) by reflection: dots go into sub-objects, a number is an
// array element, and on a GameObject a step names a component; "Room/Child/... = Types" adds a child holding
// those components. A GameObject or component value names a prefab or lists component types (a blank prefab);
// other values are numbers, enum names, "x,y" or "x,y,z" vectors, blank materials or textures (by name),
// strings ("\n" a line break) and comma lists for arrays (of prefab names, for GameObjects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

static class Content {
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static Dictionary<string, GameObject> prefabs;

	public static void Load(string dir) {
		prefabs = new Dictionary<string, GameObject>();
		foreach (string file in Directory.GetFiles(dir, "*.txt")) {
			object target = null;
			int n = 0;
			foreach (string raw in File.ReadAllLines(file)) {
				n++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				try {
					if (line.StartsWith("[")) { target = Open(line.Trim('[', ']').Trim()); continue; }
					if (target == null) continue;
					int eq = line.IndexOf('=');
					string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
					if (key.Contains("/") && target != EngineHost.resources) Child((GameObject)Unwrap(target), key, value);
					else Set(target, key, value);
				} catch (Exception e) { Debug.LogError(file + ":" + n + ": " + e.Message); }
			}
		}
	}

	static object Open(string header) {
		string[] h = header.Split(' ');
		if (h[0] == "resources") return EngineHost.resources;
		if (h[0] == "prefab") return prefabs[header.Substring(7)] = Scenes.Prefab(header.Substring(7)).gameObject;
		string[] path = h[0].Split('.');
		GameObject root = GameObject.Find("/" + path[0]);
		object owner = root ? root.GetComponent<MonoBehaviour>() : null;
		if (owner == null || path.Length == 1) return owner;
		for (int i = 1; i < path.Length - 1; i++) owner = Step(owner, path[i]);
		FieldInfo f = owner.GetType().GetField(path[path.Length - 1], Fields);
		if (typeof(Component).IsAssignableFrom(f.FieldType)) { f.SetValue(owner, Scenes.Prefab(f.Name, f.FieldType)); return f.GetValue(owner); }
		if (!f.FieldType.IsArray) return Step(owner, f.Name);
		Type et = f.FieldType.GetElementType();
		Array a = (Array)f.GetValue(owner) ?? Array.CreateInstance(et, 0);
		object e = typeof(Component).IsAssignableFrom(et) ? Scenes.Prefab("", et) : Scenes.Blank(et, "", 0);
		int at = h.Length > 1 ? int.Parse(h[1]) : a.Length;
		if (at >= a.Length) {
			Array b = Array.CreateInstance(et, at + 1);
			a.CopyTo(b, 0);
			a = b;
		}
		a.SetValue(e, at);
		f.SetValue(owner, a);
		return e;
	}

	// A field's object, made blank if unset; on a GameObject the step names a component.
	static object Step(object o, string name, string next = null) {
		GameObject g = Unwrap(o) as GameObject;
		if (g != null && !(o is Component && o.GetType().GetField(name, Fields) != null)) return g.GetComponent(Type(name));
		int at;
		if (int.TryParse(name, out at)) {
			Array a = (Array)o;
			if (a.GetValue(at) == null) a.SetValue(Scenes.Blank(a.GetType().GetElementType(), name, 0), at);
			return a.GetValue(at);
		}
		FieldInfo f = o.GetType().GetField(name, Fields);
		object v = f.GetValue(o);
		if (v is Array && int.TryParse(next, out at) && at >= ((Array)v).Length) {
			Array b = Array.CreateInstance(f.FieldType.GetElementType(), at + 1);
			((Array)v).CopyTo(b, 0);
			f.SetValue(o, v = b);
		}
		if (v == null) f.SetValue(o, v = Scenes.Blank(f.FieldType, name, 0));
		return v;
	}
	static object Unwrap(object o) { return o is Component ? ((Component)o).gameObject : o; }

	static void Set(object o, string key, string value) {
		if (o == EngineHost.resources) {
			UnityEngine.Object r = (UnityEngine.Object)Activator.CreateInstance(Type(value));
			r.name = key.Substring(key.LastIndexOf('/') + 1);
			EngineHost.resources[key] = r;
			return;
		}
		string[] path = key.Split('.');
		for (int i = 0; i < path.Length - 1; i++) o = Step(o, path[i], path[i + 1]);
		if (o is GameObject && key == "components") { foreach (Type ct in Types(value)) Scenes.Add((GameObject)o, ct); return; }
		FieldInfo f = o.GetType().GetField(path[path.Length - 1], Fields);
		PropertyInfo pr = f == null ? o.GetType().GetProperty(path[path.Length - 1]) : null;
		if (pr != null && pr.CanWrite) { pr.SetValue(o, Parse(pr.PropertyType, value)); return; }
		if (f == null) throw new Exception("no field " + key + " in " + o.GetType().Name);
		Type t = f.FieldType;
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
			FieldInfo name = o.GetType().GetField("name") ?? o.GetType().GetField("identifiedName");
			GameObject g = prefabs.ContainsKey(value) ? prefabs[value] : Scenes.Prefab(name == null ? key : (string)name.GetValue(o), Types(value)).gameObject;
			f.SetValue(o, t == typeof(GameObject) ? (object)g : g.GetComponent(t));
		}
		else f.SetValue(o, Parse(t, value));
	}

	static void Child(GameObject g, string path, string value) {
		Transform t = g.transform;
		foreach (string part in path.Substring(path.IndexOf('/') + 1).Split('/')) {
			Transform c = t.Find(part);
			if (!c) {
				EngineHost.buildingPrefabs = true;
				c = new GameObject(part).transform;
				EngineHost.buildingPrefabs = false;
				c.parent = t;
			}
			t = c;
		}
		foreach (Type ct in Types(value)) Scenes.Add(t.gameObject, ct);
	}

	static Type[] Types(string list) { return Array.ConvertAll(list.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries), Type); }
	static Type Type(string name) {
		Type t = typeof(Dungeon).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
		if (t == null) throw new Exception("no type " + name);
		return t;
	}

	static object Parse(Type t, string s) {
		if (t.IsArray) {
			string[] parts = s.Length == 0 ? new string[0] : s.Split(',');
			Array a = Array.CreateInstance(t.GetElementType(), parts.Length);
			for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(t.GetElementType(), parts[i].Trim()), i);
			return a;
		}
		if (t == typeof(List<string>)) return new List<string>((string[])Parse(typeof(string[]), s));
		if (t == typeof(GameObject)) return prefabs[s];
		if (t == typeof(string)) return s.Replace("\\n", "\n");
		if (t == typeof(Material) || t == typeof(Texture) || t == typeof(Texture2D)) return Scenes.Blank(t, s, 0);
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(Vector2) || t == typeof(Vector3)) {
			float[] v = Array.ConvertAll(s.Split(','), float.Parse);
			return t == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v[2]);
		}
		return Convert.ChangeType(s, t);
	}
}
