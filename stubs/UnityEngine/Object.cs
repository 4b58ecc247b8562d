// Stand-in for UnityEngine.Object (headless engine): fake null after destroy, names, Destroy and Instantiate (deep copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

/// <summary>
/// Only two of Unity's HideFlags values are declared in this stub.
/// </summary>
public enum HideFlags { None = 0, HideAndDontSave = 61 }

public class Object {
	internal bool destroyed;
	string _name = string.Empty;
	public HideFlags hideFlags { get; set; }

	public string name {
		get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.name : _name; }
		set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.name = value; else _name = value ?? string.Empty; }
	}

	static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
	public static implicit operator bool(Object o) { return !IsNull(o); }
	public static bool operator ==(Object a, Object b) {
		bool an = IsNull(a), bn = IsNull(b);
		return an || bn ? an && bn : ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
	public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
	public override string ToString() { return name + " (" + GetType().FullName + ")"; }

	// Destroy happens at the end of the frame (or after t seconds); the object stays alive until then, as in Unity.
	public static void Destroy(Object obj) { Destroy(obj, 0f); }
	public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineHost.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
	public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
	public static void DontDestroyOnLoad(Object target) {
		GameObject go = target as GameObject ?? (target is Component ? ((Component)target).go : null);
		// There is no check that go is a root object here, while Unity ignores a non-root object
		// in DontDestroyOnLoad and logs a warning.
		if ((object)go != null) go.dontDestroy = true;
	}

	// Live scene objects of a type: GameObjects, or components on active objects (prefabs excluded).
	public static Object[] FindObjectsOfType(Type type) {
		List<Object> l = new List<Object>();
		foreach (GameObject g in EngineHost.objects.ToArray()) {
			if (!g.live) continue;
			if (type.IsInstanceOfType(g)) l.Add(g);
			foreach (Component c in g.components) if (type.IsInstanceOfType(c)) l.Add(c);
		}
		return l.ToArray();
	}

	public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		Object clone = Instantiate(original);
		GameObject go = clone as GameObject ?? (clone is Component ? ((Component)clone).go : null);
		if ((object)go != null) { go.transform.position = position; go.transform.rotation = rotation; }
		return clone;
	}
	// A GameObject (or a component's object) is copied with its children, components and serialized fields;
	// references into the copied hierarchy point into the copy. Other objects are memberwise clones.
	public static Object Instantiate(Object original) {
		if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		Component comp = original as Component;
		GameObject src = original as GameObject ?? (comp != null ? comp.go : null);
		if ((object)src == null) {
			Object o = (Object)CloneMethod.Invoke(original, null);
			o.name = original.name + "(Clone)";
			return o;
		}
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		List<Component> from = new List<Component>();
		GameObject root = CloneTree(src, map, from);
		foreach (Component c in from) CopyFields(c, (Component)map[c], map);
		root.name = src.name + "(Clone)";
		root.transform.lp = src.transform.position; root.transform.lr = src.transform.rotation; root.transform.ls = src.transform.localScale;
		if (src.prefab) root.activeSelfRaw = true;
		if (root.live) EngineHost.Activated(root);
		return comp != null ? map[comp] : root;
	}

	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", All);

	static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> from) {
		GameObject g = new GameObject(src.name);
		g.activeSelfRaw = src.activeSelf; g.layer = src.layer; g.tag = src.tag; g.hideFlags = src.hideFlags;
		Transform st = src.transform, t = g.transform;
		t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
		map[src] = g; map[st] = t;
		foreach (Component c in src.components) {
			if (c is Transform || c.destroyed) continue;
			Component n = (Component)Activator.CreateInstance(c.GetType(), true);
			g.Attach(n);
			map[c] = n; from.Add(c);
		}
		foreach (Transform child in st.children.ToArray()) CloneTree(child.go, map, from).transform.Link(t);
		return g;
	}

	static readonly HashSet<Type> Bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

	// Game scripts: serialized fields only. Stand-in engine components (UnityEngine namespace): all fields.
	static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
		if (src is Behaviour) ((Behaviour)dst).enabledRaw = ((Behaviour)src).enabledRaw;
		for (Type k = src.GetType(); k != null && k != typeof(object); k = k.BaseType) {
			if (Bookkeeping.Contains(k)) continue;
			bool engine = k.Namespace == "UnityEngine";
			// Private fields marked [SerializeField], which Unity copies on Instantiate, are
			// skipped here, since Serialized accepts only public fields.
			foreach (FieldInfo f in k.GetFields(All | BindingFlags.DeclaredOnly))
				if (engine || Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}
	}

	// Unity's rule: public, not [NonSerialized] or readonly, of a serializable type.
	static bool Serialized(FieldInfo f) { return f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && SerializableType(f.FieldType); }
	static bool SerializableType(Type t) {
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
		if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
		if (IsList(t)) return Element(t.GetGenericArguments()[0]);
		if (t.Namespace == "UnityEngine") return true;
		return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
			&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
	}
	static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
	static bool Element(Type t) { return !t.IsArray && !IsList(t) && SerializableType(t); }

	// References into the copied hierarchy are remapped; arrays, lists and serializable data are copied.
	static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
		// A null value stays null in the copy, even for a field of a serializable class, where
		// Unity's serializer, having no null for such classes, would give a new instance.
		if (v == null) return null;
		Object o = v as Object;
		if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
		Type t = v.GetType();
		if (t.IsPrimitive || t.IsEnum || v is string) return v;
		Array a = v as Array;
		if (a != null) {
			if (a.Rank != 1) return v;
			Array n = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
			return n;
		}
		if (IsList(t)) {
			IList n = (IList)Activator.CreateInstance(t);
			foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth));
			return n;
		}
		bool engine = t.Namespace == "UnityEngine";
		if (engine && t.IsValueType || !engine && !SerializableType(t) || depth > 7) return v;
		object copy = !engine && !t.IsValueType && t.GetConstructor(All, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : CloneMethod.Invoke(v, null);
		for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
			foreach (FieldInfo f in k.GetFields(All | BindingFlags.DeclaredOnly))
				if (engine || Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
		return copy;
	}
}
}
