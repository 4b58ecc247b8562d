// Stand-in for Unity's legacy Animation (headless): clips are known by name, every clip lasts 1 second,
// and states keep their time on the frame clock; nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

public class TrackedReference {
	public static implicit operator bool(TrackedReference r) { return (object)r != null; }
}

public class AnimationClip : Object { }

public sealed class AnimationState : TrackedReference {
	public string name;
	public AnimationClip clip;
	public int layer;
	public float weight;
	public WrapMode wrapMode;
	internal WrapMode playMode;   // the wrap mode in force since the last Play
	float t, stamp, rate = 1;
	bool on;
	readonly List<Transform> mixing = new List<Transform>();

	public float length { get { return 1; } }
	public float time { get { Advance(); return t; } set { Advance(); t = value; } }
	public float normalizedTime { get { return time / length; } set { time = value * length; } }
	public float speed { get { return rate; } set { Advance(); rate = value; } }
	public bool enabled { get { Advance(); return on; } set { Advance(); on = value; } }
	public void AddMixingTransform(Transform mix) { mixing.Add(mix); }

	// Time runs while enabled; a Once clip that runs off either end stops and rewinds, as in Unity.
	void Advance() {
		if (on) t += (Time.time - stamp) * rate;
		stamp = Time.time;
		if (on && (playMode == WrapMode.Default || playMode == WrapMode.Once) && (t >= length || t < 0)) { on = false; t = 0; }
	}
}

// clips lists the names of the clips it has (set with the prefab, or by AddClip); the first is the default.
public class Animation : Behaviour, IEnumerable {
	public List<string> clips = new List<string>();
	public WrapMode wrapMode;
	public AnimationCullingType cullingType;
	List<AnimationState> states = new List<AnimationState>();

	public AnimationState this[string name] {
		get {
			if (!clips.Contains(name)) return null;
			foreach (AnimationState s in states) if (s.name == name) return s;
			AnimationState n = new AnimationState { name = name, clip = new AnimationClip { name = name } };
			states.Add(n);
			return n;
		}
	}
	public AnimationClip clip { get { return clips.Count > 0 ? this[clips[0]].clip : null; } }
	public int GetClipCount() { return clips.Count; }
	public void AddClip(AnimationClip clip, string newName) {
		if (!clips.Contains(newName)) clips.Add(newName);
		this[newName].clip = clip;
	}
	public IEnumerator GetEnumerator() {
		List<AnimationState> l = new List<AnimationState>();
		foreach (string c in clips.ToArray()) l.Add(this[c]);
		return l.GetEnumerator();
	}

	public bool Play() { return clips.Count > 0 && Play(clips[0]); }
	// Stops the other states of its layer; a state already playing goes on from where it is.
	public bool Play(string animation) {
		AnimationState s = this[animation];
		if (s == null) return false;
		foreach (AnimationState o in states) if (!ReferenceEquals(o, s) && o.layer == s.layer) { o.enabled = false; o.time = 0; o.weight = 0; }
		if (!s.enabled) { s.time = 0; s.playMode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode; }
		s.enabled = true;
		s.weight = 1;
		return true;
	}
	// Fading is not modelled: the new state takes over at once.
	public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
	public void Blend(string animation, float targetWeight, float fadeLength) {
		AnimationState s = this[animation];
		if (s == null) return;
		if (!s.enabled) { s.playMode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode; s.enabled = true; }
		s.weight = targetWeight;
	}
	public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
	public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
	public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
	// Headless there is no pose to apply; states already follow the frame clock.
	public void Sample() { }
}
}
