/*
 * Tile data: a serialized match group plus a runtime-only owning complex and desk row and column.
 */
using System;
using UnityEngine;

namespace Fentalia
{
	public class SimpleElement : MonoBehaviour
	{
		public int MatchGroup;

		[NonSerialized]
		public ComplexElement Complex;
		[NonSerialized]
		public int Row;
		[NonSerialized]
		public int Col;
	}
}
