// Stand-in of the Unity engine API (plain, written from the callers in src/): Mathf (float maths,
// Unity's meaning: Lerp clamps t, Round and RoundToInt round halves to even) and Random (one shared
// System.Random, reseeded by InitState: value and Range(float, float) in [min, max], Range(int, int)
// in [min, max)).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }

		public static float Min(float a, float b) { return a < b ? a : b; }

		public static float Clamp(float value, float min, float max) {
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max) {
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		// Lerps by the shorter way round the circle, in degrees.
		public static float LerpAngle(float a, float b, float t) {
			float delta = (b - a) - (float)Math.Floor((b - a) / 360f) * 360f;
			if (delta > 180f) delta -= 360f;
			return a + delta * Clamp01(t);
		}

		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		static System.Random s_generator = new System.Random();

		public static void InitState(int seed) { s_generator = new System.Random(seed); }

		public static float value { get { return (float)s_generator.NextDouble(); } }

		public static int Range(int min, int max) {
			return max > min ? s_generator.Next(min, max) : min;
		}

		public static float Range(float min, float max) {
			return min + (float)s_generator.NextDouble() * (max - min);
		}

		// A point evenly spread over the unit disc.
		public static Vector2 insideUnitCircle {
			get {
				double angle = s_generator.NextDouble() * 2.0 * Math.PI;
				double radius = Math.Sqrt(s_generator.NextDouble());
				return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}
	}
}
