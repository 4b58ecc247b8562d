// Stand-in for UnityEngine.Transform (headless engine): local pose composed up the parent chain, children, Find.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component, IEnumerable {
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform parentRaw;
	internal readonly List<Transform> children = new List<Transform>();

	public Vector3 localPosition { get { return lp; } set { lp = value; } }
	public Quaternion localRotation { get { return lr; } set { lr = value; } }
	public Vector3 localScale { get { return ls; } set { ls = value; } }

	public Vector3 position {
		get { return (object)parentRaw == null ? lp : parentRaw.TransformPoint(lp); }
		set { lp = (object)parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return (object)parentRaw == null ? lr : parentRaw.rotation * lr; }
		set { lr = (object)parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
	}
	internal Vector3 lossyScale { get { return (object)parentRaw == null ? ls : Vector3.Scale(parentRaw.lossyScale, ls); } }
	public Vector3 up { get { return rotation * Vector3.up; } }
	public Vector3 forward { get { return rotation * Vector3.forward; } }

	public Vector3 TransformPoint(Vector3 p) {
		p = lr * Vector3.Scale(ls, p) + lp;
		return (object)parentRaw == null ? p : parentRaw.TransformPoint(p);
	}
	internal Vector3 InverseTransformPoint(Vector3 p) {
		if ((object)parentRaw != null) p = parentRaw.InverseTransformPoint(p);
		return Vector3.Scale(Quaternion.Inverse(lr) * (p - lp), Inv(ls));
	}
	static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }
	public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
	public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
	public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

	// Setting parent keeps the world pose, like Unity's `parent =`.
	public Transform parent {
		get { return parentRaw; }
		set {
			if (ReferenceEquals(value, parentRaw)) return;
			for (Transform t = value; (object)t != null; t = t.parentRaw)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of itself"); return; }
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool was = go.live;
			Link(value);
			position = wp; rotation = wr;
			ls = (object)value == null ? ws : Vector3.Scale(ws, Inv(value.lossyScale));
			go.ActiveChanged(was);
		}
	}
	// Re-links without touching the local pose or activation.
	internal void Link(Transform value) {
		if ((object)parentRaw != null) parentRaw.children.Remove(this);
		parentRaw = value;
		if ((object)value != null) value.children.Add(this);
	}

	public bool IsChildOf(Transform parent) {
		for (Transform t = this; (object)t != null; t = t.parentRaw) if (ReferenceEquals(t, parent)) return true;
		return false;
	}
	public int childCount { get { return children.Count; } }
	public Transform Find(string name) {
		Transform t = this;
		foreach (string part in name.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
			if ((object)next == null) return null;
			t = next;
		}
		return t;
	}
	/// <summary>
	/// Enumerates a copy of the child list taken at the start, so reparenting during a foreach
	/// neither skips nor throws; Unity's enumerator reads each child by index as it goes.
	/// </summary>
	public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
}
}
