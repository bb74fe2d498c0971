// Stand-in for UnityEngine.Random (Unity engine): Range and value on a System.Random; InitState reseeds it.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }

		// A float in [0, 1], both ends included.
		public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }

		// Max included.
		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

		// Max excluded; with min > max the result lies in (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) { return minInclusive + (int)(s_Rng.NextInt64((long)maxExclusive - minInclusive)); }
			if (minInclusive > maxExclusive) { return minInclusive - (int)(s_Rng.NextInt64((long)minInclusive - maxExclusive)); }
			return minInclusive;
		}
	}
}
