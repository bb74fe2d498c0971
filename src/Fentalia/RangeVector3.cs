using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Each axis is drawn on its own between Left and Right.
	/// </summary>
	[System.Serializable]
	public struct RangeVector3
	{
		public Vector3 Left;
		public Vector3 Right;

		public Vector3 Random
		{
			get
			{
				return new Vector3(UnityEngine.Random.Range(Left.x, Right.x), UnityEngine.Random.Range(Left.y, Right.y),
					UnityEngine.Random.Range(Left.z, Right.z));
			}
		}
	}
}
