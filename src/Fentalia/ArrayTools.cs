namespace Fentalia
{
	/// <summary>
	/// Fixed arrays used as lists: count holds the number of used slots at the front.
	/// </summary>
	public static class ArrayTools
	{
		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		public static void AddLast<T>(this T[] array, ref int count, T item)
		{
			array[count++] = item;
		}

		/// <summary>
		/// Shifts the used slots one to the right.
		/// </summary>
		public static void AddFirst<T>(this T[] array, ref int count, T item)
		{
			System.Array.Copy(array, 0, array, 1, count);
			array[0] = item;
			count++;
		}

		/// <summary>
		/// Shifts the used slots one to the left and clears the freed one.
		/// </summary>
		public static void RemoveFirst<T>(this T[] array, ref int count)
		{
			count--;
			System.Array.Copy(array, 1, array, 0, count);
			array[count] = default(T);
		}
	}
}
