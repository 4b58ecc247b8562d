// Stand-in for UnityEngine.GameObject (headless engine): components, activation, Find, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool activeSelfRaw = true, prefab, dontDestroy;
	Transform _transform;
	/// <summary>
	/// Any int is stored here and nothing reads it; Unity accepts only layers 0 to 31 and reports
	/// an error for others.
	/// </summary>
	public int layer { get; set; }
	internal string tag;

	public GameObject(string name) {
		this.name = name; tag = "Untagged";
		prefab = EngineHost.buildingPrefabs;
		EngineHost.objects.Add(this);
		_transform = new Transform();
		Attach(_transform);
	}

	public Transform transform { get { return _transform; } }
	public bool activeSelf { get { return activeSelfRaw; } }
	// Active through the whole parent chain, ignoring the prefab mark (GetComponent*InChildren on prefabs).
	internal bool activeChain { get { return activeSelfRaw && ((object)_transform.parentRaw == null || _transform.parentRaw.go.activeChain); } }
	public bool activeInHierarchy { get { return !destroyed && activeChain; } }
	// In the running scene: active and not a prefab. Only live objects get lifecycle calls.
	internal bool live { get { return !prefab && activeInHierarchy; } }

	public void SetActive(bool value) {
		if (activeSelfRaw == value) return;
		bool was = live;
		activeSelfRaw = value;
		ActiveChanged(was);
	}
	internal void ActiveChanged(bool was) {
		bool now = live;
		if (was == now) return;
		if (now) EngineHost.Activated(this); else EngineHost.Deactivated(this);
	}

	internal void Attach(Component c) {
		c.go = this;
		components.Add(c);
		if (c is MonoBehaviour) EngineHost.behaviours.Add((MonoBehaviour)c);
	}

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	public Component AddComponent(Type type) {
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			foreach (Type req in new Type[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				if (req != null && (object)GetComponent(req) == null) AddComponent(req);
		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		MonoBehaviour mb = c as MonoBehaviour;
		if (mb != null && live) EngineHost.Activate(mb);
		return c;
	}

	public T GetComponent<T>() {
		foreach (Component c in components) if (c is T) return (T)(object)c;
		return default(T);
	}
	public Component GetComponent(Type type) {
		foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
		return null;
	}
	public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
	public Component GetComponentInChildren(Type type) {
		if (!activeChain) return null;
		Component c = GetComponent(type);
		if ((object)c != null) return c;
		foreach (Transform t in _transform.children) {
			c = t.go.GetComponentInChildren(type);
			if ((object)c != null) return c;
		}
		return null;
	}
	public T[] GetComponentsInChildren<T>(bool includeInactive) {
		List<T> l = new List<T>();
		Collect(typeof(T), includeInactive, c => l.Add((T)(object)c));
		return l.ToArray();
	}
	public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
		List<Component> l = new List<Component>();
		Collect(type, includeInactive, l.Add);
		return l.ToArray();
	}
	void Collect(Type type, bool includeInactive, Action<Component> add) {
		if (!includeInactive && !activeChain) return;
		foreach (Component c in components) if (type.IsInstanceOfType(c)) add(c);
		foreach (Transform t in _transform.children) t.go.Collect(type, includeInactive, add);
	}
	public Component GetComponentInParent(Type type) {
		for (Transform t = _transform; (object)t != null; t = t.parentRaw) {
			if (!t.go.activeChain) continue;
			Component c = t.go.GetComponent(type);
			if ((object)c != null) return c;
		}
		return null;
	}

	public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string methodName, object value, SendMessageOptions options) {
		if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}
	public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
	public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
		if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
	}
	bool Broadcast(string methodName, object value) {
		bool any = Send(methodName, value);
		foreach (Transform t in _transform.children.ToArray()) any |= t.go.Broadcast(methodName, value);
		return any;
	}
	// Calls methodName on every script of this object (disabled ones too, as Unity does; active prefabs too); true if any had it.
	internal bool Send(string methodName, object value) {
		if (!activeInHierarchy) return false;
		bool any = false;
		foreach (Component c in components.ToArray()) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.destroyed && EngineHost.Call(mb, methodName, value, true)) any = true;
		}
		return any;
	}

	// GameObject.Find: an active object by name, or by path "a/b" (a leading "/" anchors the path at a root).
	public static GameObject Find(string name) {
		bool rooted = name.StartsWith("/");
		string[] parts = (rooted ? name.Substring(1) : name).Split('/');
		foreach (GameObject g in EngineHost.objects) {
			if (!g.live || g.name != parts[parts.Length - 1]) continue;
			Transform t = g._transform; int i = parts.Length - 1;
			while (i > 0 && (object)t.parentRaw != null && t.parentRaw.go.name == parts[i - 1]) { t = t.parentRaw; i--; }
			if (i == 0 && (!rooted || (object)t.parentRaw == null)) return g;
		}
		return null;
	}
}
}
