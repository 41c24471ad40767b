// A plain stand-in for the Unity engine: axis-aligned box colliders, ray and line casts, bodies moved by their
// velocity, and the contact messages (Enter, Stay, Exit) of boxes that overlap or touch. No forces push bodies apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds => new Bounds (transform.position, Vector3.zero);

		internal Rigidbody body {
			get {
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody> () is Rigidbody rb) return rb;
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale, v = Vector3.Scale (size, s);
				// The box keeps the world axes and ignores the transform's rotation, unlike Unity,
				// whose collider bounds enclose the rotated box.
				return new Bounds (transform.position + Vector3.Scale (center, s), new Vector3 (Math.Abs (v.x), Math.Abs (v.y), Math.Abs (v.z)));
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		internal float mass = 1;

		public void AddRelativeForce (Vector3 force) => velocity += transform.rotation * force / mass * 0.02f;
	}

	public struct ContactPoint
	{
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		static List<Collider> Colliders () => Engine.Live<Collider> ().Where (c => c.enabled).ToList ();

		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1) =>
			Raycast (origin, direction, out _, maxDistance, layerMask);

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			float best = maxDistance;
			bool found = false;
			// The default mask of -1 keeps every layer in this stub, unlike Unity's default mask,
			// which leaves out the Ignore Raycast layer.
			foreach (var c in Colliders ().Where (c => (layerMask & (1 << c.gameObject.layer)) != 0)) {
				if (Enter (c.bounds, origin, d, out float t, out Vector3 n) && t <= best) {
					best = t;
					found = true;
					hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
				}
			}
			return found;
		}

		public static bool Linecast (Vector3 start, Vector3 end, int layerMask = -1) =>
			Raycast (start, end - start, (end - start).magnitude, layerMask);

		// where a ray enters a box; a ray that starts inside the box does not hit it
		static bool Enter (Bounds b, Vector3 o, Vector3 d, out float tEnter, out Vector3 normal)
		{
			float[] org = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, min = { b.min.x, b.min.y, b.min.z }, max = { b.max.x, b.max.y, b.max.z };
			tEnter = float.NegativeInfinity;
			normal = Vector3.zero;
			float tExit = float.PositiveInfinity;
			bool inside = true;
			for (int i = 0; i < 3; i++) {
				if (org [i] < min [i] || org [i] > max [i]) inside = false;
				if (Math.Abs (dir [i]) < 1e-9f) {
					if (org [i] < min [i] || org [i] > max [i]) return false;
					continue;
				}
				float t1 = (min [i] - org [i]) / dir [i], t2 = (max [i] - org [i]) / dir [i];
				float near = Math.Min (t1, t2), far = Math.Max (t1, t2);
				if (near > tEnter) {
					tEnter = near;
					var n = new float[3];
					n [i] = dir [i] > 0 ? -1 : 1;
					normal = new Vector3 (n [0], n [1], n [2]);
				}
				tExit = Math.Min (tExit, far);
			}
			return !inside && tEnter <= tExit && tEnter >= 0;
		}

		public static void IgnoreCollision (Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 is null || collider2 is null) return;
			if (ignore) { Engine.ignored.Add ((collider1, collider2)); Engine.ignored.Add ((collider2, collider1)); }
			else { Engine.ignored.Remove ((collider1, collider2)); Engine.ignored.Remove ((collider2, collider1)); }
		}

		// one fixed step: move the bodies, then send the contact messages
		internal static void Simulate ()
		{
			float dt = 0.02f * Time.timeScale;
			// Velocity alone moves a body and nothing adds gravity, unlike Unity, where a
			// Rigidbody uses gravity by default.
			foreach (var rb in Engine.Live<Rigidbody> ().Where (r => !r.isKinematic))
				rb.transform.position += rb.velocity * dt;

			var cols = Colliders ();
			var now = new Dictionary<(Collider, Collider), (bool trigger, Vector3 normal)> ();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++) {
					Collider a = cols [i], b = cols [j];
					Rigidbody ra = a.body, rb = b.body;
					if ((ra == null && rb == null) || (ra != null && ra == rb) || Engine.ignored.Contains ((a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))) continue;
					if (Touching (a.bounds, b.bounds, out Vector3 normal))
						now [(a, b)] = (trigger, normal);
				}

			var last = Engine.contacts;
			Engine.contacts = now;
			foreach (var pair in last.Where (p => !now.TryGetValue (p.Key, out var v) || v.trigger != p.Value.trigger).ToList ())
				if (!pair.Key.Item1.destroyed && !pair.Key.Item2.destroyed)
					Send (pair.Key, pair.Value, "Exit");
			foreach (var pair in now)
				Send (pair.Key, pair.Value, last.TryGetValue (pair.Key, out var v) && v.trigger == pair.Value.trigger ? "Stay" : "Enter");
		}

		static void Send ((Collider a, Collider b) pair, (bool trigger, Vector3 normal) c, string phase)
		{
			if (c.trigger) {
				Engine.Broadcast (pair.a.gameObject, "OnTrigger" + phase, pair.b);
				Engine.Broadcast (pair.b.gameObject, "OnTrigger" + phase, pair.a);
			} else {
				// the normal is the face of the other box that was touched
				Engine.Broadcast (pair.a.gameObject, "OnCollision" + phase, new Collision { collider = pair.b, contacts = new[] { new ContactPoint { normal = c.normal } } });
				Engine.Broadcast (pair.b.gameObject, "OnCollision" + phase, new Collision { collider = pair.a, contacts = new[] { new ContactPoint { normal = -c.normal } } });
			}
		}

		// boxes that overlap or touch (within 0.01); normal points from b's face towards a
		static bool Touching (Bounds a, Bounds b, out Vector3 normal)
		{
			normal = Vector3.zero;
			float[] amin = { a.min.x, a.min.y, a.min.z }, amax = { a.max.x, a.max.y, a.max.z };
			float[] bmin = { b.min.x, b.min.y, b.min.z }, bmax = { b.max.x, b.max.y, b.max.z };
			float least = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (amax [i] + 0.01f < bmin [i] || bmax [i] + 0.01f < amin [i]) return false;
				float up = bmax [i] - amin [i], down = amax [i] - bmin [i];
				float depth = Math.Min (up, down);
				if (depth < least) {
					least = depth;
					var n = new float[3];
					n [i] = up < down ? 1 : -1;
					normal = new Vector3 (n [0], n [1], n [2]);
				}
			}
			return true;
		}
	}
}
