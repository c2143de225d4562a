// Stand-in for Unity: UnityEngine.Random. A test may seed it with InitState.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>
		/// Seeding builds a System.Random, so a given seed yields other numbers here than the same
		/// seed does in Unity, which uses its own generator.
		/// </summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }

		// 0..1 inclusive, as in Unity.
		public static float value { get { return rng.Next(0x1000001) / (float)0x1000000; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			return min < max ? rng.Next(min, max) : min > max ? max + 1 + rng.Next(min - max) : min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 p;
				do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}

		public static Quaternion rotation
		{
			get
			{
				float u = value, a = value * 2f * Mathf.PI, b = value * 2f * Mathf.PI;
				float s = MathF.Sqrt(1f - u), t = MathF.Sqrt(u);
				return new Quaternion(s * MathF.Sin(a), s * MathF.Cos(a), t * MathF.Sin(b), t * MathF.Cos(b));
			}
		}
	}
}
