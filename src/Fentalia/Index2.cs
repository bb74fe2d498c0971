namespace Fentalia
{
	/// <summary>
	/// A board position: X is the row, Y the column.
	/// </summary>
	public struct Index2
	{
		/// <summary>
		/// Fails every board's IsValid.
		/// </summary>
		public static readonly Index2 Invalid = new Index2(int.MinValue, int.MinValue);

		public int X;
		public int Y;

		public Index2(int row, int col)
		{
			X = row;
			Y = col;
		}
	}
}
