/*
 * Null-tolerant string helpers for splitting, formatting, case-insensitive search, replace and
 * compare, and length-limited substrings. Most NoCase helpers treat two nulls as equal or found,
 * and one null as not matching, before comparing with InvariantCultureIgnoreCase.
 */
using System.Text;

namespace BugTrackerApi.Internals;

 internal static class StringExtensions
{
	/// <summary>
	/// A null or empty input returns an empty array, rather than the single empty entry that Split
	/// would produce.
	/// </summary>
	public static string[] SplitRemoveEmpty(this string s, params string[] separator) => string.IsNullOrEmpty(s) ? [] : s.Split(separator, StringSplitOptions.RemoveEmptyEntries);

	public static string[] SplitRemoveNone(this string s, params string[] separator) => string.IsNullOrEmpty(s) ? [] : s.Split(separator, StringSplitOptions.None);

	/// <summary>
	/// Counts the pieces between Environment.NewLine separators, so an empty builder gives 1 and a
	/// trailing newline adds an empty final line.
	/// </summary>
	public static int GetLineCount(this StringBuilder sb) => sb == null ? 0 : sb.ToString().Split([Environment.NewLine], StringSplitOptions.None).Length;

	/// <summary>
	/// Here s is the composite format and the format parameter is its first argument, so
	/// "{0}:{1}".Fmt("id", 7) gives "id:7"; a null or empty s is returned unchanged.
	/// </summary>
	public static string Fmt(this string? s, string? format, object? arg0) => string.IsNullOrEmpty(s) ? s! : string.Format(s, format, arg0);

	public static string Fmt(this string? s, string? format, params object?[] args) => string.IsNullOrEmpty(s) ? s! : string.Format(s, format, args);

	public static string Fmt(this string? s, IFormatProvider? provider, string? format, params object?[] args) => string.IsNullOrEmpty(s) ? s! : string.Format(s, provider, format, args);

	public static string Fmt(this string? s, string? format, object? arg0, object? arg1) => string.IsNullOrEmpty(s) ? s! : string.Format(s, format, arg0, arg1);

	public static string Fmt(this string? s, string? format, object? arg0, object? arg1, object? arg2) => string.IsNullOrEmpty(s) ? s! : string.Format(s, format, arg0, arg1, arg2);

	/// <summary>
	/// A null source or a null search string gives null, and a null replacement becomes empty, so
	/// matches are deleted.
	/// </summary>
	public static string? ReplaceNoCase(this string? s1, string? s2, string? s3)
	{
		if (s1 == null && s2 == null)
		{
			return null;
		}

		if (s1 == null || s2 == null)
		{
			return null;
		}

		return Replace(s1, s2, s3 ?? string.Empty, StringComparison.InvariantCultureIgnoreCase);
	}

	/// <summary>
	/// Scans the original string left to right and resumes after each match, so replacements are
	/// never rescanned. An empty oldValue returns str as is, because IndexOf would keep finding it
	/// at the same spot and never advance.
	/// </summary>
	public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
	{
		if (string.IsNullOrEmpty(oldValue))
		{
			return str;
		}

		var sb = new StringBuilder();

		var previousIndex = 0;
		var index = str.IndexOf(oldValue, comparison);
		while (index != -1)
		{
			sb.Append(str.Substring(previousIndex, index - previousIndex));
			sb.Append(newValue);
			// Skipping the whole match means overlapping occurrences are not replaced: "aaa" with
			// "aa" replaced by "X" gives "Xa".
			index += oldValue.Length;

			previousIndex = index;
			index = str.IndexOf(oldValue, index, comparison);
		}

		sb.Append(str.Substring(previousIndex));

		return sb.ToString();
	}

	/// <summary>
	/// Two nulls give 0, as if an empty string were found at the start; a single null gives -1.
	/// </summary>
	public static int IndexOfNoCase(this string? s1, string? s2)
	{
		if (s1 == null && s2 == null)
		{
			return 0;
		}

		if (s1 == null || s2 == null)
		{
			return -1;
		}

		return s1.IndexOf(s2, StringComparison.InvariantCultureIgnoreCase);
	}

	public static int LastIndexOfNoCase(this string? s1, string? s2)
	{
		if (s1 == null && s2 == null)
		{
			return 0;
		}

		if (s1 == null || s2 == null)
		{
			return -1;
		}

		return s1.LastIndexOf(s2, StringComparison.InvariantCultureIgnoreCase);
	}

	public static bool EqualsNoCase(this string? s1, string? s2)
	{
		if (s1 == null && s2 == null)
		{
			return true;
		}

		if (s1 == null || s2 == null)
		{
			return false;
		}

		return string.Equals(s1, s2, StringComparison.InvariantCultureIgnoreCase);
	}

	public static bool StartsWithNoCase(this string? s1, string? s2)
	{
		if (s1 == null && s2 == null)
		{
			return true;
		}

		if (s1 == null || s2 == null)
		{
			return false;
		}

		return s1.StartsWith(s2, StringComparison.InvariantCultureIgnoreCase);
	}

	public static bool ContainsNoCase(this string? s1, string? s2)
	{
		if (s1 == null && s2 == null)
		{
			return true;
		}

		if (s1 == null || s2 == null)
		{
			return false;
		}

		return s1.IndexOf(s2, StringComparison.InvariantCultureIgnoreCase) >= 0;
	}

	public static bool ContainsNoCase(this string? s1, string? s2, int startIndex)
	{
		if (s1 == null && s2 == null)
		{
			return true;
		}

		if (s1 == null || s2 == null)
		{
			return false;
		}

		return s1.IndexOf(s2, startIndex, StringComparison.InvariantCultureIgnoreCase) >= 0;
	}

	public static bool EndsWithNoCase(this string? s1, string? s2)
	{
		if (s1 == null && s2 == null)
		{
			return true;
		}

		if (s1 == null || s2 == null)
		{
			return false;
		}

		return s1.EndsWith(s2, StringComparison.InvariantCultureIgnoreCase);
	}

	/// <summary>
	/// Nulls sort after any non-null string: CompareNoCase(null, "a") is 1 and CompareNoCase("a",
	/// null) is -1.
	/// </summary>
	public static int CompareNoCase(this string? s1, string? s2)
	{
		if (s1 == null)
		{
			return s2 == null ? 0 : 1;
		}

		if (s2 == null)
		{
			return -1;
		}

		return string.Compare(s1, s2, StringComparison.InvariantCultureIgnoreCase);
	}

	public static string? ToStringOrDefault(this object o, string? def = null) => o?.ToString() ?? def;

	public static bool EndsWithAnyNoCase(this string? s1, params string[]? s2)
	{
		if (s1 == null || s2 == null)
		{
			return false;
		}

		// Empty suffixes are skipped because every string ends with "", which would make any such
		// list match.
		return Array.Exists(s2, s22 => !string.IsNullOrEmpty(s22) && s1.EndsWithNoCase(s22));
	}

	/// <summary>
	/// Clamps instead of throwing. A negative start becomes 0, a start past the end gives "", and
	/// ("abc", 1, 10) gives "bc". A length of zero or less returns s whole.
	/// </summary>
	public static string? SubstringIntelligent(this string? s, int startIndex, int length)
	{
		if (startIndex < 0)
		{
			startIndex = 0;
		}

		if (string.IsNullOrEmpty(s) || length <= 0)
		{
			return s;
		}

		if (s.Length < startIndex)
		{
			return string.Empty;
		}

		return startIndex + length <= s.Length ? s.Substring(startIndex, length) : s.Substring(startIndex);
	}

	public static string? First(this string? s, int length, bool endEllipsis = false)
	{
		if (string.IsNullOrEmpty(s) || length <= 0)
		{
			return s;
		}

		// With the ellipsis, the result is one character longer than length: ("abcdef", 3, true)
		// gives "abc…". A string no longer than length is returned unchanged.
		return length < s.Length ? endEllipsis ? s.Substring(0, length) + '\u2026' : s.Substring(0, length) : s;
	}
}
