namespace Fentalia
{
	public static class StringTools
	{
		/// <summary>
		/// Replaces only the first occurrence; text without it comes back unchanged.
		/// </summary>
		public static string ReplaceFirst(string text, string search, string replacement)
		{
			int position = text.IndexOf(search, System.StringComparison.Ordinal);
			if (position < 0)
			{
				return text;
			}
			return text.Substring(0, position) + replacement + text.Substring(position + search.Length);
		}

		/// <summary>
		/// Substring clamped to the string: out-of-range parts are dropped instead of throwing.
		/// </summary>
		public static string SafeSubstring(this string text, int startIndex, int length)
		{
			if (startIndex < 0)
			{
				length += startIndex;
				startIndex = 0;
			}
			if (startIndex >= text.Length || length <= 0)
			{
				return string.Empty;
			}
			return text.Substring(startIndex, System.Math.Min(length, text.Length - startIndex));
		}
	}
}
