/*
 * Random draws a uniform float between Left and Right through UnityEngine.Random.Range.
 */
namespace Fentalia
{
	[System.Serializable]
	public struct RangeFloat
	{
		public float Left;
		public float Right;

		public RangeFloat(float left, float right)
		{
			Left = left;
			Right = right;
		}

		public float Random { get { return UnityEngine.Random.Range(Left, Right); } }
	}
}
