/*
 * Returns a copy of a colour with its alpha replaced.
 */
using UnityEngine;

namespace Fentalia
{
	public static class ColorTools
	{
		public static Color SetAlpha(this Color color, float alpha)
		{
			color.a = alpha;
			return color;
		}
	}
}
