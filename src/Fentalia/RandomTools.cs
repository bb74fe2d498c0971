using System.Collections.Generic;

namespace Fentalia
{
	public static class RandomTools
	{
		public static T RandomElement<T>(this IList<T> list)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Draws among the first count elements only.
		/// </summary>
		public static T RandomElement<T>(this IList<T> list, int count)
		{
			return list[UnityEngine.Random.Range(0, count)];
		}
	}
}
