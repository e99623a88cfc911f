// Stand-in for UnityEngine.Random: a seeded generator (seed from UNITY_RANDOM_SEED, else 0; reseeded by InitState).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Generator = new System.Random(InitialSeed());

		static int InitialSeed()
		{
			int seed;
			string text = Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED");
			if (text != null && int.TryParse(text.Trim(), out seed))
			{
				return seed;
			}
			return 0;
		}

		public static void InitState(int seed)
		{
			s_Generator = new System.Random(seed);
		}

		// A float in 0..1, both ends included.
		public static float value
		{
			get { return (float)(s_Generator.Next(0, 16777217) / 16777216.0); }
		}

		// A float in min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int in min..max-1 (max excluded); min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return min + (int)(s_Generator.NextDouble() * ((long)max - min));
		}
	}
}
