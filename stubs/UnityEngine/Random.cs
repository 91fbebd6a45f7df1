// Stand-in for the Unity engine (UnityEngine): the maths value types, here Random. Written from the callers in src/; see README.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static int currentSeed = Environment.TickCount;
		private static System.Random generator = new System.Random(currentSeed);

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
