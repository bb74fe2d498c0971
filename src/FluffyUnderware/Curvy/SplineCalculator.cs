using UnityEngine;
using FluffyUnderware.Curvy.Utils;

namespace FluffyUnderware.Curvy
{
	public enum OrientationModeEnum
	{
		None = 0,     ///< Use static spline rotation
		Orientation,  ///< Use orientation vector as "up" direction
		Tangent       ///< Use tangent vector as "up" direction
	}

	/// <summary>
	/// Opposite axes share a pair: each even value and the odd value after it, e.g. Up 0 and Down
	/// 1.
	/// </summary>
	public enum OrientationAxisEnum
	{
		Up = 0,
		Down = 1,
		Forward = 2,
		Backward = 3,
		Left = 4,
		Right = 5
	}
}
