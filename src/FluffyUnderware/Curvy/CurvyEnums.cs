using System;
using FluffyUnderware.DevTools;

namespace FluffyUnderware.Curvy
{
	/// <summary>
	/// Minus and Plus are -1 and 1, so the value works as a sign; Auto is 2 and outside that pair.
	/// </summary>
	public enum ConnectionHeadingEnum
	{
		Minus = -1,
		Sharp = 0,
		Plus = 1,
		Auto = 2
	}

	/// <summary>
	/// Combine stays 8 to match CurvyBezierModeEnum, which also has Connections at 4.
	/// </summary>
	public enum CurvyAdvBezierModeEnum
	{
		None = 0,
		Direction = 1,
		Length = 2,
		Combine = 8
	}

	/// <summary>
	/// Values are distinct bits 1, 2, 4, 8, though the type has no Flags attribute.
	/// </summary>
	public enum CurvyBezierModeEnum
	{
		None = 0,
		Direction = 1,
		Length = 2,
		Connections = 4,
		Combine = 8
	}

	public enum CurvyClamping
	{
		Clamp = 0,
		Loop = 1,
		PingPong = 2
	}

	/// <summary>
	/// Explicit values keep stored settings stable if members are reordered.
	/// </summary>
	public enum CurvyInterpolation
	{
		Linear = 0,
		CatmullRom = 1,
		TCB = 2,
		Bezier = 3
	}
	/// <summary>
	/// rotation method used to align an object at a point on a curvy spline
	/// </summary>
	public enum CurvyOrientation
	{
		None = 0, //!<  no orientation
		Dynamic = 1, //!<  use default orientation + spline tangent
		Static = 2 //!<  use orientation from source spline
	}

	public enum CurvyOrientationSwirl
	{
		None = 0,
		Segment = 1,
		AnchorGroup = 2,
		AnchorGroupAbs = 3
	}
	public enum CurvyPlane
	{
		XY = 0,
		XZ = 1,
		YZ = 2
	}
	/// <summary>
	/// position mode
	/// </summary>
	public enum CurvyPositionMode
	{
		Relative = 0,
		//!<  Position is in 0-1 range
		WorldUnits = 1
		//!<  Position is in world units range 
	}
	/// <summary>
	/// How to order for CurvyRepeating
	/// </summary>
	public enum CurvyRepeatingOrderEnum
	{
		Random = 0,
		Row = 1
	}

	/// <summary>
	/// Defines how a CurvySpline updates itself and its subscriber
	/// </summary>
	public enum CurvyUpdateMethod
	{
		Update = 0,
		//!<  use Unity's Update()
		LateUpdate = 1,
		//!<  use Unity's LateUpdate()
		FixedUpdate = 2
		//!<  use Unity's FixedUpdate() 
	}
}
