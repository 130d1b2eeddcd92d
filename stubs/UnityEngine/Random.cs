// Stand-in for the Unity engine API: UnityEngine.Random.
using System;

namespace UnityEngine
{
	// One shared generator; setting seed restarts it, so the same seed gives the same sequence.
	public static class Random
	{
		static int currentSeed = Environment.TickCount;
		static System.Random rng = new System.Random(currentSeed);

		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				rng = new System.Random(value);
			}
		}

		// Max-exclusive; returns min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return rng.Next(min, max);
		}

		// Both ends inclusive.
		public static float Range(float min, float max)
		{
			float t = rng.Next(0, 0x1000001) / (float)0x1000000;
			return min + (max - min) * t;
		}
	}
}
