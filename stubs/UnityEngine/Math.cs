// A plain stand-in for the Unity engine: vectors, rotations, colours, bounds and the math helpers the scripts call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public void Set (float x, float y) { this.x = x; this.y = y; }
		public float magnitude => (float)Math.Sqrt (x * x + y * y);
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2 (x / m, y / m) : new Vector2 (); } }
		internal static float Dot (Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static float Distance (Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float Angle (Vector2 a, Vector2 b)
		{
			float d = (float)Math.Sqrt ((double)(a.x * a.x + a.y * a.y) * (b.x * b.x + b.y * b.y));
			if (d < 1e-15f) return 0;
			return (float)(Math.Acos (Mathf.Clamp (Dot (a, b) / d, -1, 1)) * Mathf.Rad2Deg);
		}
		public static Vector2 Reflect (Vector2 d, Vector2 n) => d - 2 * Dot (n, d) * n;
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator - (Vector2 a) => new Vector2 (-a.x, -a.y);
		public static Vector2 operator * (Vector2 a, float f) => new Vector2 (a.x * f, a.y * f);
		public static Vector2 operator * (float f, Vector2 a) => a * f;
		public static Vector2 operator / (Vector2 a, float f) => new Vector2 (a.x / f, a.y / f);
		public static bool operator == (Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
		public static bool operator != (Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		/// <summary>
		/// Equals uses the same 1e-5 tolerance as ==, unlike Unity, where Equals compares the
		/// components exactly.
		/// </summary>
		public override bool Equals (object o) => o is Vector2 v && this == v;
		public override int GetHashCode () => x.GetHashCode () ^ y.GetHashCode ();
		public override string ToString () => $"({x:F2}, {y:F2})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) { this.x = x; this.y = y; z = 0; }
		public void Set (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 back => new Vector3 (0, 0, -1);
		public static Vector3 left => new Vector3 (-1, 0, 0);
		internal static Vector3 right => new Vector3 (1, 0, 0);
		public float magnitude => (float)Math.Sqrt (x * x + y * y + z * z);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		internal static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		internal static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public static Vector3 operator * (float f, Vector3 a) => a * f;
		public static Vector3 operator / (Vector3 a, float f) => new Vector3 (a.x / f, a.y / f, a.z / f);
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		/// <summary>
		/// Equals here also uses the 1e-5 tolerance of ==, while Unity's Equals needs exactly equal
		/// components.
		/// </summary>
		public override bool Equals (object o) => o is Vector3 v && this == v;
		public override int GetHashCode () => x.GetHashCode () ^ y.GetHashCode () ^ z.GetHashCode ();
		public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		static Quaternion Axis (Vector3 a, float deg)
		{
			double h = deg * Mathf.Deg2Rad * 0.5, s = Math.Sin (h);
			return new Quaternion ((float)(a.x * s), (float)(a.y * s), (float)(a.z * s), (float)Math.Cos (h));
		}

		// Unity's order: z first, then x, then y
		public static Quaternion Euler (float x, float y, float z) => Axis (Vector3.up, y) * Axis (Vector3.right, x) * Axis (Vector3.forward, z);
		public static Quaternion Euler (Vector3 v) => Euler (v.x, v.y, v.z);

		public Vector3 eulerAngles {
			get {
				float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
				float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
				double ex = Math.Asin (Math.Clamp (-m12, -1, 1)), ey, ez;
				if (Math.Abs (m12) < 0.99999f) {
					ey = Math.Atan2 (m02, m22);
					ez = Math.Atan2 (m10, m11);
				} else {
					ey = Math.Atan2 (-m20, m00);
					ez = 0;
				}
				return new Vector3 (Wrap (ex), Wrap (ey), Wrap (ez));
			}
		}

		static float Wrap (double rad)
		{
			float d = (float)(rad * Mathf.Rad2Deg) % 360f;
			if (d < 0) d += 360f;
			return d >= 359.9999f ? 0 : d;
		}

		internal static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01 (t);
			float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			Quaternion r = new Quaternion (a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
			float m = (float)Math.Sqrt (r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion (r.x / m, r.y / m, r.z / m, r.w / m);
		}

		public static Quaternion LookRotation (Vector3 forward) => LookRotation (forward, Vector3.up);

		public static Quaternion LookRotation (Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized;
			// A zero forward gives identity with nothing logged; Unity also gives identity but
			// logs that the look rotation viewing vector is zero.
			if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross (up, f);
			if (r.magnitude < 1e-5f) r = Vector3.Cross (Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross (f, r);
			// rotation matrix with columns r, u, f
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22;
			if (tr > 0) {
				float s = (float)Math.Sqrt (tr + 1) * 2;
				return new Quaternion ((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			if (m00 > m11 && m00 > m22) {
				float s = (float)Math.Sqrt (1 + m00 - m11 - m22) * 2;
				return new Quaternion (0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			if (m11 > m22) {
				float s = (float)Math.Sqrt (1 + m11 - m00 - m22) * 2;
				return new Quaternion ((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			float s2 = (float)Math.Sqrt (1 + m22 - m00 - m11) * 2;
			return new Quaternion ((m02 + m20) / s2, (m12 + m21) / s2, 0.25f * s2, (m10 - m01) / s2);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }
		public static Color white => new Color (1, 1, 1, 1);
		public static Color red => new Color (1, 0, 0, 1);
		internal static Color clear => new Color (0, 0, 0, 0);
		public static Color Lerp (Color x, Color y, float t)
		{
			t = Mathf.Clamp01 (t);
			return new Color (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		public override string ToString () => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		internal Vector3 extents => size * 0.5f;
		internal Vector3 min => center - extents;
		internal Vector3 max => center + extents;
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 57.29578f;
		internal const float Deg2Rad = PI / 180f;
		public const float Infinity = float.PositiveInfinity;
		public static float Abs (float f) => Math.Abs (f);
		public static float Max (float a, float b) => Math.Max (a, b);
		public static float Sin (float f) => (float)Math.Sin (f);
		public static float Cos (float f) => (float)Math.Cos (f);
		public static float Atan2 (float y, float x) => (float)Math.Atan2 (y, x);
		public static float Clamp (float v, float min, float max) => v < min ? min : v > max ? max : v;
		internal static float Clamp01 (float v) => Clamp (v, 0, 1);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
		public static float MoveTowards (float current, float target, float maxDelta) =>
			Math.Abs (target - current) <= maxDelta ? target : current + Math.Sign (target - current) * maxDelta;
		public static float PingPong (float t, float length)
		{
			float m = t % (length * 2);
			if (m < 0) m += length * 2;
			return length - Math.Abs (m - length);
		}
	}

	public static class Random
	{
		/// <summary>
		/// The numbers come from System.Random, so a seed gives other values than the same seed
		/// gives in Unity's generator.
		/// </summary>
		static System.Random rng = new System.Random (0);
		public static void InitState (int seed) { rng = new System.Random (seed); }
		// float: both ends included
		public static float Range (float min, float max) => min + (max - min) * (rng.Next (0, (1 << 24) + 1) / (float)(1 << 24));
		// int: max excluded
		public static int Range (int min, int max)
		{
			if (min == max) return min;
			return min < max ? rng.Next (min, max) : rng.Next (max + 1, min + 1);
		}
	}
}
