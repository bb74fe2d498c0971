/*
 * Float constants plus fuzzy float comparison and a power-series sum.
 */
using UnityEngine;
using System;

namespace Fentalia {
	public class MathTools {
		public const float M_E = (float)Math.E;// 2.7182817f;
		public const float M_LOG2E = 1.442695f;
		public const float M_LOG10E = 0.4342945f;
		public const float M_LN2 = 0.6931472f;
		public const float M_LN10 = 2.3025851f;
		public const float M_PI = (float)Math.PI; // 3.1415927f;
		public const float M_2PI = (float)(2.0f * Math.PI);
		public const float M_PI_2 = 1.5707964f;
		public const float M_PI_4 = 0.7853982f;
		public const float M_1_PI = 0.31830987f;
		public const float M_2_PI = 0.63661975f;
		public const float M_2_SQRTPI = 1.1283792f;
		public const float M_SQRT2 = 1.4142135f;
		public const float M_SQRT1_2 = 0.70710677f;

		public const float FloatCompareEpsilon = 0.00001f;

		#region Float
		/// <summary>
		/// Relative tolerance: 1000 and 1000.005 differ by 0.005, under 0.00001 * 1000 = 0.01, so
		/// equal; if either is zero the bound is zero and the result is false, so use FuzzyIsZero
		/// there.
		/// </summary>
		public static bool FuzzyIsEqual(float x, float y) {
			return Math.Abs(x - y) < FloatCompareEpsilon * Math.Min(Math.Abs(x), Math.Abs(y));
		}

		public static bool FuzzyIsZero(float x) {
			return Math.Abs(x) < FloatCompareEpsilon;
		}
		#endregion Float

		#region Integer
		// iterative version
		// return (k^0 + k^1 + k^2 + ... + k^pow)
		public static float PowerSeries(int pow, float k) {
			// Adds k^i for i from 0 to pow: pow 2, k 3 gives 1 + 3 + 9 = 13; a negative pow
			// returns 0.
			float sum = 0.0f;
			for (int i = 0; i <= pow; i++) {
				sum += Mathf.Pow(k, i);
			}
			return sum;
		}
		#endregion Integer
	}
}
