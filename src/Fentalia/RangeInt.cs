namespace Fentalia
{
	/// <summary>
	/// Whole numbers from Left to Right, both included: (5, 5) always gives 5.
	/// </summary>
	[System.Serializable]
	public struct RangeInt
	{
		public int Left;
		public int Right;

		public RangeInt(int left, int right)
		{
			Left = left;
			Right = right;
		}

		public int Random { get { return UnityEngine.Random.Range(Left, Right + 1); } }

		/// <summary>
		/// The mean of a uniform draw.
		/// </summary>
		public float Expectation { get { return (Left + Right) * 0.5f; } }
	}
}
