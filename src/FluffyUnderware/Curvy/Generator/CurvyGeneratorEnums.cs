/*
 * Option enums for generator modules: collider kind, aspect scaling by U or V, reference mode, UV
 * axis, and a yes/no/auto choice.
 */
using FluffyUnderware.DevTools;

namespace FluffyUnderware.Curvy.Generator
{
	public enum CGColliderEnum
	{
		None, Mesh, Box, Sphere
	}

	public enum CGKeepAspectMode
	{
		Off = 0,
		ScaleU = 1,
		ScaleV = 2
	}

	public enum CGReferenceMode
	{
		Source,
		Self
	}

	public enum CGUVEnum
	{
		U = 0,
		V = 1
	}

	/// <summary>
	/// enums for CGYesNoAutoSimpleProperty
	/// </summary>
	public enum CGYesNoAuto
	{
		Yes,
		No,
		Auto
	}
}
