/*
 * Holds a plain array of elements; only the float subclass is marked Serializable, so only that
 * version can be saved by Unity.
 */
using System;

namespace Fentalia
{
	public class EnumArray<TElement>
	{
		public TElement[]	Data;
	}


	[Serializable]
	public class EnumArrayFloat : EnumArray<float>
	{
	}
}
