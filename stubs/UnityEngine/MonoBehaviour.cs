// Stand-in for UnityEngine.MonoBehaviour (headless engine): lifecycle flags and coroutine entry points.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class MonoBehaviour : Behaviour {
	internal bool awoken, started, startQueued;
	internal readonly List<Coroutine> coroutines = new List<Coroutine>();

	public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
	public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
	public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
	public Coroutine StartCoroutine(string methodName, object value) {
		MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value != null ? 1 : 2);
		IEnumerator e = m == null ? null : EngineHost.Invoke(this, m, value) as IEnumerator;
		if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
		return Scheduler.Start(this, e, methodName);
	}
	// Stops only coroutines started by name, as Unity does.
	public void StopCoroutine(string methodName) {
		foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) Scheduler.Stop(c);
	}
}
}
