// Stand-in for UnityEngine.Component and Behaviour (headless engine): everything forwards to the owning GameObject.
using System;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject { get { return go; } }
	public Transform transform { get { return (object)go == null ? null : go.transform; } }
	public bool CompareTag(string tag) { return go.tag == tag; }

	public T GetComponent<T>() { return go.GetComponent<T>(); }
	public Component GetComponent(Type type) { return go.GetComponent(type); }
	public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
	public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type, false); }
	public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return go.GetComponentsInChildren(type, includeInactive); }
	public T GetComponentInParent<T>() { return (T)(object)go.GetComponentInParent(typeof(T)); }
	public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }

	/// <summary>
	/// Only this three-argument BroadcastMessage exists here, while Unity's Component also has
	/// shorter overloads, SendMessage and SendMessageUpwards.
	/// </summary>
	public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }
}

public class Behaviour : Component {
	internal bool enabledRaw = true;
	// OnEnable/OnDisable fire on change for scripts that are awake on an active object.
	public bool enabled {
		get { return enabledRaw; }
		set {
			if (enabledRaw == value) return;
			enabledRaw = value;
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb == null || !mb.awoken || destroyed || !go.live) return;
			if (value) EngineHost.Enable(mb); else EngineHost.Call(mb, "OnDisable", null, false);
		}
	}
}
}
