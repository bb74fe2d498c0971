namespace Fentalia
{
	/// <summary>
	/// Left alone, or, when IsRange is set, a whole number from Left to Right, both included.
	/// </summary>
	[System.Serializable]
	public struct CondRangeInt
	{
		public int Left;
		[ConditionalHide("IsRange", true)]
		public int Right;
		public bool IsRange;

		public CondRangeInt(int left, int right, bool isRange)
		{
			Left = left;
			Right = right;
			IsRange = isRange;
		}

		public int Random { get { return IsRange ? UnityEngine.Random.Range(Left, Right + 1) : Left; } }
	}
}
