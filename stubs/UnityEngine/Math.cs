// Stand-in for Unity's vectors, rotations, colours, random numbers and ray casts, as Blindsight's scripts use them.
using System;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

		public static float Dot (Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static float Distance (Vector3 a, Vector3 b) {
			return (float)Math.Sqrt(Dot(a - b, a - b));
		}

		public override string ToString () {
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Angles in radians, turned about z, then x, then y, as Unity does.
		public static Quaternion EulerAngles (float x, float y, float z) {
			return Turn(0f, 1f, 0f, y) * Turn(1f, 0f, 0f, x) * Turn(0f, 0f, 1f, z);
		}

		static Quaternion Turn (float ax, float ay, float az, float angle) {
			float s = (float)Math.Sin(angle / 2f);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(angle / 2f));
		}

		public static Quaternion Inverse (Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var turned = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
			return new Vector3(turned.x, turned.y, turned.z);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }

		public static Color operator + (Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator * (Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
		/// <summary>
		/// Compares every channel exactly, while Unity's Color equality allows a tiny difference.
		/// </summary>
		public static bool operator == (Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator != (Color a, Color b) { return !(a == b); }

		public override string ToString () {
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;

		public static float Clamp (float value, float min, float max) {
			return Math.Min(Math.Max(value, min), max);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int Range (int min, int max) {
			return random.Next(min, max);
		}

		public static float Range (float min, float max) {
			// Never returns max, while Unity's float Random.Range can return either end.
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public struct Ray {
		public Vector3 origin, direction;
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public static class Physics {
		// Each collider is a sphere at its transform, as wide as its scale; a ray that starts inside one passes through it.
		public static bool Raycast (Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			float length = (float)Math.Sqrt(Vector3.Dot(ray.direction, ray.direction)), nearest = float.PositiveInfinity;
			if (length == 0f) {
				return false;
			}
			var direction = ray.direction * (1f / length);
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider))) {
				var to = c.transform.position - ray.origin;
				float radius = c.transform.localScale.x / 2f, along = Vector3.Dot(to, direction), outside = Vector3.Dot(to, to) - radius * radius;
				float entry = along - (float)Math.Sqrt(along * along - outside);
				if (c.enabled && outside > 0f && along > 0f && entry < nearest) {
					nearest = entry;
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}
	}
}
