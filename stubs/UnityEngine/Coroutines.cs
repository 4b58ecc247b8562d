// Stand-in for Unity's coroutine types and scheduler (headless engine): yield null, WaitForSeconds, Coroutine, IEnumerator, IAsyncDone.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction {
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

// Anything a coroutine can wait on until it is done (AsyncOperation, WWW).
public interface IAsyncDone { bool isDone { get; } }

public class AsyncOperation : YieldInstruction, IAsyncDone {
	internal bool done;
	public bool isDone { get { return done; } }
	public int priority { get; set; }
}

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal string methodName;
	internal bool done, stepping;
	internal int frame;                       // frame of the last yield; resumes on a later frame
	internal float until = float.NegativeInfinity;
	internal Coroutine child;                 // waiting until this one ends
	internal IAsyncDone async;
	internal readonly List<Coroutine> waiters = new List<Coroutine>();
}

internal static class Scheduler {
	internal static readonly List<Coroutine> running = new List<Coroutine>();

	// Runs the first segment at once, like Unity's StartCoroutine.
	internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name) {
		if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
		if (!owner.go.live) {
			Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
			return null;
		}
		Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
		running.Add(c);
		owner.coroutines.Add(c);
		Step(c);
		return c;
	}

	static void Step(Coroutine c) {
		if (c.done || c.stepping) return;
		c.stepping = true;
		bool more;
		try { more = c.routine.MoveNext(); } catch (Exception e) { EngineHost.LogException(e); more = false; }
		c.stepping = false;
		if (c.done) return;
		if (!more) { Finish(c, true); return; }
		c.frame = Time.frameCount; c.until = float.NegativeInfinity; c.child = null; c.async = null;
		object y = c.routine.Current;
		if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
		else if (y is IAsyncDone) c.async = (IAsyncDone)y;
		else if (y is IEnumerator) y = Start(c.owner, (IEnumerator)y, null);
		Coroutine ch = y as Coroutine;
		if (ch != null && !ch.done) { c.child = ch; ch.waiters.Add(c); }
	}

	// A finished coroutine resumes its waiters at once; a stopped one lets them go on the next frame.
	static void Finish(Coroutine c, bool natural) {
		c.done = true;
		c.owner.coroutines.Remove(c);
		foreach (Coroutine w in c.waiters.ToArray()) {
			if (w.done || w.child != c) continue;
			w.child = null;
			if (natural) Step(w); else w.frame = Time.frameCount;
		}
		c.waiters.Clear();
	}

	internal static void Stop(Coroutine c) { if (!c.done) Finish(c, false); }
	internal static void StopAll(MonoBehaviour b) { foreach (Coroutine c in b.coroutines.ToArray()) Stop(c); }

	internal static void ResumeAll() {
		foreach (Coroutine c in running.ToArray()) {
			if (c.done) continue;
			if (c.owner.destroyed || !c.owner.go.live) { Stop(c); continue; }
			if ((object)c.child == null && Time.frameCount > c.frame && Time.time + 1E-4f >= c.until && (c.async == null || c.async.isDone)) Step(c);
		}
		running.RemoveAll(c => c.done);
	}
}
}
