namespace ALVOTO.ZENMERA.TetraConnector.WELVENO;

internal static class StringExtensions
{
	/// <summary>Replaces the specified search string with a new string, if the search string is at the end of the input string.</summary>
	/// <param name="str">The input string.</param>
	/// <param name="search">The word which is searched.</param>
	/// <param name="replacement">The word to be replaced.</param>
	/// <returns>The modified string, if the search was found, otherwise the unmodified string.</returns>
	public static string ReplaceEnd(this string str, string search, string replacement)
	{
		// Only a match at the very end counts, and only once; "a.txt.txt" with ".txt" becomes
		// "a.txt".
		if (str.EndsWith(search))
		{
			// "file.txt" with ".txt" and ".bak" gives "file.bak".
			return string.Concat(str.AsSpan(0, str.Length - search.Length), replacement);
		}

		return str;
	}
}
