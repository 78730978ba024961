// Stand-in for the Unity engine: float maths.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		/// <summary>
		/// Float only; Unity's int overload is absent, so two ints give a float.
		/// </summary>
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Clamp(float f, float min, float max) { return Math.Max(min, Math.Min(max, f)); }
	}
}
