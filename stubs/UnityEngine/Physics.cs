// Stand-in for Unity's physics (headless): every collider is a world-space box (a capsule or character
// controller by its bounds), queries are plain sweeps of those boxes, bodies are pushed out of still
// colliders they were put into, fall and stop on colliders, and trigger and collision messages are sent
// by name. Layer pairs set to ignore each other (the project's layer collision matrix, set by the host)
// neither block nor touch; raycasts go by their masks only.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
public enum ForceMode { Force = 0, VelocityChange = 2 }
public enum ConfigurableJointMotion { Locked = 0, Limited = 1 }

public class PhysicMaterial : Object { }

public struct RaycastHit {
	public Vector3 point, normal;
	public float distance;
	internal Collider c;
	public Collider collider { get { return c; } }
}

public struct ContactPoint {
	public Vector3 point { get; internal set; }
	public Vector3 normal { get; internal set; }
}

public class Collision {
	public Vector3 relativeVelocity { get; internal set; }
	public Collider collider { get; internal set; }
	public GameObject gameObject { get { return collider.gameObject; } }
	public ContactPoint[] contacts { get; internal set; }
}

public class Collider : Component {
	public bool enabled = true, isTrigger;
	public PhysicMaterial material;
	// The box in the collider's own transform space.
	internal virtual Vector3 Center { get { return Vector3.zero; } }
	internal virtual Vector3 Size { get { return Vector3.zero; } }
	public Bounds bounds { get { return Physics.WorldBox(transform, Center, Size); } }
}

public class BoxCollider : Collider {
	public Vector3 center, size = Vector3.one;
	internal override Vector3 Center { get { return center; } }
	internal override Vector3 Size { get { return size; } }
}

public class CapsuleCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f, height = 2;
	public int direction = 1;
	internal override Vector3 Center { get { return center; } }
	internal override Vector3 Size { get { return Physics.CapsuleSize(radius, height, direction); } }
}

public class CharacterController : Collider {
	public Vector3 center;
	public float radius = 0.5f, height = 2, stepOffset = 0.3f;
	public bool isGrounded { get; private set; }
	internal override Vector3 Center { get { return center; } }
	internal override Vector3 Size { get { return Physics.CapsuleSize(radius, height, 1); } }

	// Up first, then sideways (stepping up onto ledges lower than stepOffset), then down, each axis
	// stopping at solid colliders outside this object's own hierarchy. Landed, it stands with its
	// upright foot on what it stopped on, as anything set down there does, however it came there.
	public CollisionFlags Move(Vector3 motion) {
		Bounds b = bounds;
		Vector3 lo = b.min, hi = b.max, start = lo;
		List<Physics.Shape> obs = Physics.Solids(Physics.Shapes(Physics.AllLayers), transform, gameObject.layer, lo, hi, motion);
		CollisionFlags f = CollisionFlags.None;
		float floor = 0;
		foreach (int k in motion.y > 0 ? new[] { 1, 0, 2 } : new[] { 0, 2, 1 }) {
			float d = Physics.Ax(motion, k);
			Vector3 l = lo, h = hi;
			int hit, side, none;
			float m = Physics.Push(ref l, ref h, k, d, obs, out hit);
			if (hit >= 0 && k == 1 && d < 0) floor = obs[hit].hi.y;
			if (hit >= 0 && k != 1 && isGrounded) {
				// A blocked side move is tried again lifted by up to stepOffset, then set down.
				Vector3 sl = lo, sh = hi;
				Physics.Push(ref sl, ref sh, 1, stepOffset, obs, out none);
				float m2 = Physics.Push(ref sl, ref sh, k, d, obs, out side);
				Physics.Push(ref sl, ref sh, 1, -stepOffset, obs, out none);
				if (Mathf.Abs(m2) > Mathf.Abs(m)) { l = sl; h = sh; hit = side; }
			}
			if (hit >= 0) f |= k != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
			lo = l; hi = h;
		}
		Vector3 p = transform.position + (lo - start);
		isGrounded = (f & CollisionFlags.Below) != 0;
		if (isGrounded) p.y = floor - transform.lossyScale.y * (center.y - Size.y / 2);
		transform.position = p;
		return f;
	}
}

// Moves by itself only when not kinematic, not held by a Joint and not under another moving body;
// anything else rides along with its parents. Once at rest it sleeps, and stays put until its velocity,
// position or kinematic state is set.
public class Rigidbody : Component {
	public float mass = 1;
	public bool detectCollisions = true;
	public Vector3 centerOfMass, angularVelocity;   // bodies do not turn here
	Vector3 v;
	bool kinematic, sleeping;
	int[] touching = new int[0];

	public bool isKinematic { get { return kinematic; } set { kinematic = value; sleeping = false; } }
	public Vector3 velocity { get { return v; } set { v = value; sleeping = false; } }
	public bool IsSleeping() { return sleeping; }
	public void Sleep() { sleeping = true; }
	public void MovePosition(Vector3 position) { transform.position = position; sleeping = false; }
	public void AddForce(Vector3 force, ForceMode mode) {
		velocity += mode == ForceMode.VelocityChange ? force : force * (Time.deltaTime / mass);
	}
	// Pushes away from a point below position by upwardsModifier, fading to nothing at radius.
	public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
		Vector3 c = transform.position;
		float dist = (c - explosionPosition).magnitude;
		if (explosionRadius > 0 && dist > explosionRadius) return;
		Vector3 dir = (c - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
		AddForce(dir * explosionForce * (explosionRadius > 0 ? 1 - dist / explosionRadius : 1), ForceMode.Force);
	}

	internal bool Free() {
		if (isKinematic || (object)GetComponent<Joint>() != null) return false;
		for (Transform t = transform.parent; (object)t != null; t = t.parent) {
			Rigidbody b = t.GetComponent<Rigidbody>();
			if ((object)b != null && !b.isKinematic) return false;
		}
		return true;
	}

	// One frame: gravity, out of what it was put into, then y, x and z moves that stop at solid colliders
	// (no bounce), sliding friction while on the ground; first touches are queued as OnCollisionEnter for
	// both sides. Returns whether it moved.
	internal bool Step(float dt, List<Physics.Shape> shapes, List<Action> messages) {
		if (!Free()) { sleeping = true; touching = new int[0]; return false; }
		if (sleeping) return false;
		Transform tr = transform;
		Vector3 lo = tr.position, hi = lo, start;
		Collider own = null;
		foreach (Collider c in GetComponentsInChildren<Collider>())
			if (c.enabled && !c.isTrigger) {
				Bounds b = c.bounds;
				if ((object)own == null) { lo = b.min; hi = b.max; own = c; }
				else { lo = Physics.Min(lo, b.min); hi = Physics.Max(hi, b.max); }
			}
		v += Physics.gravity * dt;
		List<Physics.Shape> obs = (object)own == null || !detectCollisions ? new List<Physics.Shape>() : Physics.Solids(shapes, tr, own.gameObject.layer, lo, hi, v * dt);
		start = lo;
		Physics.PushOut(ref lo, ref hi, obs);
		bool ground = false;
		List<int> now = new List<int>();
		foreach (int k in new[] { 1, 0, 2 }) {
			int hit;
			float d = Physics.Ax(v, k) * dt;
			Physics.Push(ref lo, ref hi, k, d, obs, out hit);
			if (hit >= 0) {
				Physics.Shape o = obs[hit];
				int id = RuntimeHelpers.GetHashCode(o.c);
				now.Add(id);
				if (Array.IndexOf(touching, id) < 0) messages.Add(Physics.Contact(own, o, v, lo, hi, k, d));
				ground |= k == 1 && d < 0;
				v = Physics.Add(v, k, -Physics.Ax(v, k));
			}
		}
		if (ground) {
			float h = Mathf.Sqrt(v.x * v.x + v.z * v.z), drop = 0.6f * Physics.gravity.magnitude * dt;
			float f = h > drop ? (h - drop) / h : 0;
			v.x *= f; v.z *= f;
		}
		tr.position += lo - start;
		touching = now.ToArray();
		sleeping = ground && v.sqrMagnitude < 0.01f;
		return true;
	}
}

public class Joint : Component {
	public Rigidbody connectedBody;
	public Vector3 axis = Vector3.right, anchor;
}

public struct SoftJointLimit { public float limit, bounciness; }
public struct SoftJointLimitSpring { public float spring, damper; }

public class CharacterJoint : Joint {
	public SoftJointLimit swing1Limit, swing2Limit, lowTwistLimit, highTwistLimit;
	public SoftJointLimitSpring swingLimitSpring, twistLimitSpring;
}

public class ConfigurableJoint : Joint {
	public SoftJointLimit linearLimit, lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
	public SoftJointLimitSpring linearLimitSpring;
	public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
}

public static class Physics {
	public const int AllLayers = -1, DefaultRaycastLayers = -5;
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	const float skin = 0.001f;

	internal struct Shape { internal Collider c; internal Rigidbody body; internal Vector3 lo, hi; }

	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
		hitInfo = new RaycastHit();
		bool any = false;
		foreach (RaycastHit h in Cast(origin, origin, 0, direction, maxDistance, layerMask))
			if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
		return any;
	}
	public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
		return Cast(origin, origin, 0, direction, maxDistance, layerMask);
	}
	public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
		return Cast(origin, origin, radius, direction, maxDistance, layerMask);
	}
	public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
		return Cast(point1, point2, radius, direction, maxDistance, layerMask);
	}
	public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) {
		List<Collider> l = new List<Collider>();
		foreach (Shape s in Shapes(layerMask))
			if ((Max(s.lo, Min(s.hi, position)) - position).sqrMagnitude <= radius * radius) l.Add(s.c);
		return l.ToArray();
	}

	// Sweeps the segment a..b, fattened by r, along direction. Rays skip colliders they start in, as in
	// Unity; a fat sweep reports those at distance 0 with normal -direction.
	static RaycastHit[] Cast(Vector3 a, Vector3 b, float r, Vector3 direction, float max, int mask) {
		List<RaycastHit> hits = new List<RaycastHit>();
		Vector3 dir = direction.normalized;
		if (dir == Vector3.zero) return hits.ToArray();
		max = Mathf.Min(max, 1e6f);
		Vector3 pad = Vector3.one * r, end = dir * max;
		Vector3 slo = Min(Min(a, b), Min(a, b) + end) - pad, shi = Max(Max(a, b), Max(a, b) + end) + pad;
		foreach (Shape s in Shapes(mask)) {
			if (!Overlap(slo, shi, s.lo, s.hi, -1, -skin)) continue;
			float t; Vector3 p;
			if (!Sweep(a, b - a, r, dir, max, s.lo, s.hi, out t, out p) || (r == 0 && t <= 0)) continue;
			Vector3 q = Max(s.lo, Min(s.hi, p)), n = p - q;
			if (t <= 0) n = -dir;
			else if (n.sqrMagnitude < 1e-10f)
				for (int k = 0; k < 3; k++) {
					float lo = Ax(s.lo, k), hi = Ax(s.hi, k), pk = Ax(p, k), dk = Ax(dir, k);
					if (dk > 0 && pk - lo < 1e-4f * (1 + Mathf.Abs(lo))) { n = Add(Vector3.zero, k, -1); break; }
					if (dk < 0 && hi - pk < 1e-4f * (1 + Mathf.Abs(hi))) { n = Add(Vector3.zero, k, 1); break; }
				}
			hits.Add(new RaycastHit { point = q, normal = n == Vector3.zero ? -dir : n.normalized, distance = t, c = s.c });
		}
		return hits.ToArray();
	}

	// Least t in [0, max] (then least s) at which a + s*e + t*dir (s in [0, 1]) lies in lo..hi grown by r.
	// The feasible (s, t) set is a convex polygon, so that is at a corner where two of its edges meet.
	static bool Sweep(Vector3 a, Vector3 e, float r, Vector3 dir, float max, Vector3 lo, Vector3 hi, out float best, out Vector3 at) {
		double[] A = { a.x, a.y, a.z }, E = { e.x, e.y, e.z }, D = { dir.x, dir.y, dir.z };
		double[] L = { lo.x - r, lo.y - r, lo.z - r }, H = { hi.x + r, hi.y + r, hi.z + r };
		double[,] ln = new double[10, 3];   // edges: ln0 * s + ln1 * t = ln2
		double[] fixedLines = { 1, 0, 0, 1, 0, 1, 0, 1, 0, 0, 1, max };
		for (int i = 0; i < 12; i++) ln[i / 3, i % 3] = fixedLines[i];
		for (int k = 0; k < 3; k++) {
			ln[4 + 2 * k, 0] = ln[5 + 2 * k, 0] = E[k]; ln[4 + 2 * k, 1] = ln[5 + 2 * k, 1] = D[k];
			ln[4 + 2 * k, 2] = L[k] - A[k]; ln[5 + 2 * k, 2] = H[k] - A[k];
		}
		double bt = double.MaxValue, bs = 0, eps = 1e-6 * (1 + Math.Abs(A[0]) + Math.Abs(A[1]) + Math.Abs(A[2]) + max);
		for (int i = 0; i < 10; i++)
			for (int j = i + 1; j < 10; j++) {
				double det = ln[i, 0] * ln[j, 1] - ln[j, 0] * ln[i, 1];
				if (Math.Abs(det) < 1e-12) continue;
				double s = (ln[i, 2] * ln[j, 1] - ln[j, 2] * ln[i, 1]) / det, t = (ln[i, 0] * ln[j, 2] - ln[j, 0] * ln[i, 2]) / det;
				if (t > bt + eps || (t > bt - eps && s >= bs) || s < -1e-6 || s > 1 + 1e-6 || t < -eps || t > max + eps) continue;
				bool ok = true;
				for (int k = 0; k < 3 && ok; k++) { double x = A[k] + s * E[k] + t * D[k]; ok = x >= L[k] - eps && x <= H[k] + eps; }
				if (ok) { bt = t; bs = s; }
			}
		best = (float)Math.Max(0, bt);
		at = a + e * (float)bs + dir * best;
		return bt != double.MaxValue;
	}

	// Enabled colliders on active objects in layers of mask, with their world boxes and bodies.
	internal static List<Shape> Shapes(int mask) {
		List<Shape> l = new List<Shape>();
		foreach (Collider c in EngineHost.All<Collider>()) {
			if (!c.enabled || (mask & 1 << (c.gameObject.layer & 31)) == 0) continue;
			Bounds b = c.bounds;
			l.Add(new Shape { c = c, body = c.GetComponentInParent<Rigidbody>(), lo = b.min, hi = b.max });
		}
		return l;
	}
	// What mover (box lo..hi) can bump into moving by up to motion: solid colliders near its path and
	// outside its own hierarchy.
	internal static List<Shape> Solids(List<Shape> shapes, Transform mover, int layer, Vector3 lo, Vector3 hi, Vector3 motion) {
		Vector3 reach = Abs(motion) + Vector3.one * (1 + skin), rlo = lo - reach, rhi = hi + reach;
		return shapes.FindAll(s => !s.c.isTrigger && Overlap(rlo, rhi, s.lo, s.hi, -1, 0) && !GetIgnoreLayerCollision(layer, s.c.gameObject.layer)
			&& !Under(s.c.transform, mover) && ((object)s.body == null || s.body.detectCollisions));
	}
	internal static bool Under(Transform t, Transform root) {
		for (; (object)t != null; t = t.parent) if (ReferenceEquals(t, root)) return true;
		return false;
	}

	// Moves box lo..hi by d along axis k, stopping a skin away from the first of obs in the way (hit is
	// its index, or -1); returns the distance moved. Within a skin counts as touching; shapes it already
	// overlaps deeper do not stop it, so nothing stays stuck.
	internal static float Push(ref Vector3 lo, ref Vector3 hi, int k, float d, List<Shape> obs, out int hit) {
		hit = -1;
		if (d == 0) return 0;
		for (int i = 0; i < obs.Count; i++) {
			Shape s = obs[i];
			if (!Overlap(lo, hi, s.lo, s.hi, k, skin)) continue;
			float gap = d > 0 ? Ax(s.lo, k) - Ax(hi, k) : Ax(lo, k) - Ax(s.hi, k);
			if (gap < -skin || gap - skin >= Mathf.Abs(d)) continue;
			d = d > 0 ? Mathf.Max(0, gap - skin) : -Mathf.Max(0, gap - skin);
			hit = i;
		}
		lo = Add(lo, k, d); hi = Add(hi, k, d);
		return d;
	}
	// As Unity does, moves a body's box lo..hi out of each still collider of obs that it overlaps deeper
	// than a skin (an item placed partly in the floor, say), the shortest way, to lie against it.
	internal static void PushOut(ref Vector3 lo, ref Vector3 hi, List<Shape> obs) {
		foreach (Shape s in obs) {
			if (((object)s.body != null && s.body.Free()) || !Overlap(lo, hi, s.lo, s.hi, -1, skin)) continue;
			Vector3 m = Vector3.zero;
			for (int k = 0; k < 3; k++)
				foreach (float e in new[] { Ax(s.hi, k) - Ax(lo, k), Ax(s.lo, k) - Ax(hi, k) })
					if (m == Vector3.zero || Mathf.Abs(e) < m.magnitude) m = Add(Vector3.zero, k, e);
			lo += m; hi += m;
		}
	}
	// Whether the boxes overlap by more than slack on every axis but skip.
	static bool Overlap(Vector3 alo, Vector3 ahi, Vector3 blo, Vector3 bhi, int skip, float slack) {
		for (int k = 0; k < 3; k++)
			if (k != skip && (Ax(alo, k) >= Ax(bhi, k) - slack || Ax(blo, k) >= Ax(ahi, k) - slack)) return false;
		return true;
	}

	// OnCollisionEnter for a body (box lo..hi, collider own, velocity v) that moved by d along k into o.
	internal static Action Contact(Collider own, Shape o, Vector3 v, Vector3 lo, Vector3 hi, int k, float d) {
		Vector3 p = (Max(lo, o.lo) + Min(hi, o.hi)) * 0.5f, n = Add(Vector3.zero, k, d < 0 ? 1 : -1);
		p = Add(p, k, (d < 0 ? Ax(o.hi, k) : Ax(o.lo, k)) - Ax(p, k));
		Vector3 rel = v - ((object)o.body != null ? o.body.velocity : Vector3.zero);
		Collision mine = new Collision { collider = o.c, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = p, normal = n } } };
		Collision theirs = new Collision { collider = own, relativeVelocity = -rel, contacts = new[] { new ContactPoint { point = p, normal = -n } } };
		return () => { Notify(own, "OnCollisionEnter", mine); Notify(o.c, "OnCollisionEnter", theirs); };
	}
	// Sent to the collider's object and, when elsewhere, to its body's object.
	static void Notify(Collider c, string message, object arg) {
		if (!c) return;
		c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		Rigidbody b = c.GetComponentInParent<Rigidbody>();
		if (b && !ReferenceEquals(b.gameObject, c.gameObject)) b.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static Dictionary<long, Collider[]> inside = new Dictionary<long, Collider[]>();
	static int[] ignored = new int[32];   // bit j of ignored[i]: layers i and j do not collide
	internal static void Reset() { inside.Clear(); ignored = new int[32]; }

	public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
		int a = layer1 & 31, b = layer2 & 31;
		if (ignore) { ignored[a] |= 1 << b; ignored[b] |= 1 << a; }
		else { ignored[a] &= ~(1 << b); ignored[b] &= ~(1 << a); }
	}
	public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignored[layer1 & 31] & 1 << (layer2 & 31)) != 0; }

	// Called by the frame loop after FixedUpdate: moves the bodies, then reports trigger overlaps that
	// began or ended (a body or character controller must be on one side), then sends the messages.
	internal static void Step() {
		List<Action> messages = new List<Action>();
		List<Shape> shapes = Shapes(AllLayers);
		bool moved = false;
		foreach (Rigidbody rb in new List<Rigidbody>(EngineHost.All<Rigidbody>())) moved |= rb.Step(Time.deltaTime, shapes, messages);
		if (moved) shapes = Shapes(AllLayers);
		Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
		List<Shape> movers = shapes.FindAll(s => (object)s.body != null || s.c is CharacterController);
		foreach (Shape t in shapes) {
			if (!t.c.isTrigger) continue;
			foreach (Shape o in (object)t.body != null || t.c is CharacterController ? shapes : movers) {
				if (ReferenceEquals(o.c.gameObject, t.c.gameObject) || ((object)o.body != null && ReferenceEquals(o.body, t.body))) continue;
				if (GetIgnoreLayerCollision(t.c.gameObject.layer, o.c.gameObject.layer)) continue;
				if (!Overlap(t.lo, t.hi, o.lo, o.hi, -1, 0)) continue;
				int ht = RuntimeHelpers.GetHashCode(t.c), ho = RuntimeHelpers.GetHashCode(o.c);
				now[ht < ho ? (long)ht << 32 | (uint)ho : (long)ho << 32 | (uint)ht] = new[] { t.c, o.c };
			}
		}
		foreach (KeyValuePair<long, Collider[]> p in now) if (!inside.ContainsKey(p.Key)) messages.Add(Trigger("OnTriggerEnter", p.Value));
		foreach (KeyValuePair<long, Collider[]> p in inside) if (!now.ContainsKey(p.Key)) messages.Add(Trigger("OnTriggerExit", p.Value));
		inside = now;
		foreach (Action m in messages) m();
	}
	// As in Unity, a collider that was destroyed, disabled or deactivated gets no exit.
	static Action Trigger(string message, Collider[] p) {
		return () => {
			foreach (Collider c in p) if (!c || !c.enabled || !c.gameObject.activeInHierarchy) return;
			Notify(p[0], message, p[1]); Notify(p[1], message, p[0]);
		};
	}

	internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size) {
		Quaternion r = t.rotation;
		Vector3 h = Vector3.Scale(t.lossyScale, size) * 0.5f;
		Vector3 e = Abs(r * new Vector3(h.x, 0, 0)) + Abs(r * new Vector3(0, h.y, 0)) + Abs(r * new Vector3(0, 0, h.z));
		return new Bounds(t.TransformPoint(center), e * 2);
	}
	internal static Vector3 CapsuleSize(float radius, float height, int direction) {
		float d = 2 * radius, h = Mathf.Max(height, d);
		return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
	}

	internal static float Ax(Vector3 v, int k) { return k == 0 ? v.x : k == 1 ? v.y : v.z; }
	internal static Vector3 Add(Vector3 v, int k, float d) { if (k == 0) v.x += d; else if (k == 1) v.y += d; else v.z += d; return v; }
	internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
	internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
	static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
}
}
