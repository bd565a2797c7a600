// Stand-in for the Unity engine's value types and static helpers (UnityEngine): vectors, quaternions,
// colours, rects, Mathf, Random, Debug, the attributes the game uses and SystemLanguage.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2 (0, 0);

		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);

		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);

		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);

		public static Vector2 operator / (Vector2 a, float d) => new Vector2 (a.x / d, a.y / d);

		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);

		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);

		public override string ToString () => $"({x:0.##}, {y:0.##})";
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt (sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

		public void Normalize () => this = normalized;

		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);

		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);

		public static Vector3 operator * (float d, Vector3 a) => a * d;

		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);

		public override string ToString () => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		static Quaternion Axis (float ax, float ay, float az, float degrees)
		{
			float h = degrees * Mathf.Deg2Rad / 2, s = (float)Math.Sin (h);
			return new Quaternion (ax * s, ay * s, az * s, (float)Math.Cos (h));
		}

		/// <summary>Rotates about z, then x, then y, as the engine does.</summary>
		public static Quaternion Euler (float x, float y, float z) => Axis (0, 1, 0, y) * Axis (1, 0, 0, x) * Axis (0, 0, 1, z);

		public static Quaternion LookRotation (Vector3 forward, Vector3 up)
		{
			if (forward.sqrMagnitude < 1e-10f) {
				return identity;
			}
			Vector3 f = forward.normalized, r = Vector3.Cross (up, f).normalized, u = Vector3.Cross (f, r);
			float trace = r.x + u.y + f.z, s;
			if (trace > 0) {
				s = (float)Math.Sqrt (trace + 1) * 2;
				return new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if (r.x > u.y && r.x > f.z) {
				s = (float)Math.Sqrt (1 + r.x - u.y - f.z) * 2;
				return new Quaternion (s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z) {
				s = (float)Math.Sqrt (1 + u.y - r.x - f.z) * 2;
				return new Quaternion ((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			s = (float)Math.Sqrt (1 + f.z - r.x - u.y) * 2;
			return new Quaternion ((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
		}

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp (t, 0, 1);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, sign = dot < 0 ? -1 : 1, wa, wb;
			dot *= sign;
			if (dot > 0.9995f) {
				wa = 1 - t;
				wb = t;
			} else {
				double theta = Math.Acos (dot), sin = Math.Sin (theta);
				wa = (float)(Math.Sin ((1 - t) * theta) / sin);
				wb = (float)(Math.Sin (t * theta) / sin);
			}
			wb *= sign;
			var q = new Quaternion (wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
			float n = (float)Math.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion (q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color (1, 1, 1);

		public static Color LerpUnclamped (Color x, Color y, float t) => new Color (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}

	/// <summary>The edge setters keep the opposite edge, as the engine's do.</summary>
	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2 size => new Vector2 (width, height);
		public float xMin { get => x; set { width += x - value; x = value; } }
		public float yMin { get => y; set { height += y - value; y = value; } }
		public float xMax { get => x + width; set => width = value - x; }
		public float yMax { get => y + height; set => height = value - y; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);

		public static float Min (float a, float b) => Math.Min (a, b);

		public static int Min (int a, int b) => Math.Min (a, b);

		public static float Max (float a, float b) => Math.Max (a, b);

		public static int Max (int a, int b) => Math.Max (a, b);

		public static float Abs (float f) => Math.Abs (f);

		public static float Clamp (float value, float min, float max) => value < min ? min : value > max ? max : value;

		public static int CeilToInt (float f) => (int)Math.Ceiling (f);

		public static int RoundToInt (float f) => (int)Math.Round (f);

		public static float Atan2 (float y, float x) => (float)Math.Atan2 (y, x);

		public static bool Approximately (float a, float b) => Math.Abs (b - a) < Math.Max (1e-6f * Math.Max (Math.Abs (a), Math.Abs (b)), 1e-44f);
	}

	public static class Random
	{
		static System.Random _random = new System.Random ();

		/// <summary>
		/// The same seed gives a sequence other than Unity's.
		/// </summary>
		public static void InitState (int seed) => _random = new System.Random (seed);

		/// <summary>
		/// Never reaches 1 here, while Unity's Random.value includes 1.
		/// </summary>
		public static float value => (float)_random.NextDouble ();

		/// <summary>The maximum is excluded.</summary>
		public static int Range (int min, int max) => min >= max ? min : _random.Next (min, max);

		/// <summary>
		/// The maximum is excluded, since value stays below 1, unlike Unity's float Range, which
		/// includes it.
		/// </summary>
		public static float Range (float min, float max) => min + value * (max - min);

		public static Vector3 onUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3 (Range (-1f, 1f), Range (-1f, 1f), Range (-1f, 1f));
				} while (v.sqrMagnitude > 1 || v.sqrMagnitude < 1e-4f);
				return v.normalized;
			}
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Writes to the console, with a text prefix for warnings, errors and exceptions, instead
		/// of Unity's log.
		/// </summary>
		public static void Log (object message) => Console.WriteLine (message);

		public static void LogFormat (string format, params object [] args) => Log (string.Format (format, args));

		public static void LogWarning (object message) => Log ("Warning: " + message);

		public static void LogError (object message) => Log ("Error: " + message);

		public static void LogException (Exception e) => Log ("Exception: " + e);
	}

	public enum SystemLanguage
	{
		/// <summary>
		/// Holds only Unknown, unlike Unity's full list of languages.
		/// </summary>
		Unknown
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute (float min, float max)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored: AddComponent does not add the required component, as Unity does.
		/// </summary>
		public RequireComponent (Type type)
		{
		}
	}
}
