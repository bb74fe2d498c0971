/*
 * A group path attribute interface, plus value clamping modes none, min, max and range.
 */
using System;

namespace FluffyUnderware.DevTools
{
	public interface IDTGroupParsingAttribute
	{
		string Path { get; }
	}

	public enum DTValueClamping
	{
		None,
		Min,
		Max,
		Range
	}
}
