// Stand-in for the Unity engine, which cannot run here: vectors, rects, colours and numbers.
namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = System.Math.Clamp (t, 0.0f, 1.0f);
			return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1.0f;
		}
	}

	public static class Mathf {
		public static int RoundToInt (float f) {
			return (int)System.Math.Round (f);
		}
		public static int FloorToInt (float f) {
			return (int)System.Math.Floor (f);
		}
		public static float Abs (float f) {
			return System.Math.Abs (f);
		}
	}

	public static class Random {
		private static System.Random random = new System.Random ();

		//The upper bound is excluded
		public static int Range (int min, int max) {
			return max > min ? random.Next (min, max) : min;
		}
	}
}
