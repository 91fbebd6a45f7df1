// Stand-in for the Unity engine (UnityEngine): the maths value types, here Random. Written from the callers in src/; see README.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static int currentSeed = Environment.TickCount;
		private static System.Random generator = new System.Random(currentSeed);

		// Setting the seed restarts the sequence, so the same seed gives the same numbers.
		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				generator = new System.Random(value);
			}
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1: the maximum is never returned; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
		}
	}
}
