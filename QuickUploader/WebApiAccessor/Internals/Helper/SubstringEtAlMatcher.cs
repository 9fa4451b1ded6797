namespace QuickUploader.WebApiAccessor.Internals.Helper;

/// <summary>
/// A helper to support special syntax in strings to match, more powerful than string.Contains. 
/// </summary>
internal static class SubstringEtAlMatcher
{
	/// <summary>
	/// <see cref="Program.AccessComputeHashesFromFolder"/>.
	/// </summary>
	public static bool IsMatch(string searchIn, ICollection<string> subStrings)
	{
		// Empty element has special meaning, to use no exclusion.
		if (string.IsNullOrWhiteSpace(searchIn))
		{
			// A blank path always counts as a match. Callers using this for exclusion therefore
			// drop blank entries.
			return true;
		}

		// If there are no search strings given, don't match.
		if (subStrings == null || subStrings.Count <= 0)
		{
			// With no patterns nothing matches, so nothing is excluded.
			return false;
		}

		// A trailing separator is stripped so "dir/" and "dir" match the same anchored patterns.
		if (searchIn.EndsWith(Path.DirectorySeparatorChar))
		{
			searchIn = searchIn.TrimEnd(Path.DirectorySeparatorChar);
		}

		// The path is lowercased once up front; the regexes also ignore case, so the patterns may
		// use any case.
		searchIn = searchIn.ToLowerInvariant();

		foreach (string element in subStrings)
		{
			if (string.IsNullOrWhiteSpace(element))
			{
				continue;
			}

			// The prefix is case-insensitive, so "[rx]" works too. The regex is built anew for
			// each call, and an invalid pattern throws ArgumentException.
			if (element.StartsWith("[RX]", StringComparison.OrdinalIgnoreCase))
			{
				var regEx = new System.Text.RegularExpressions.Regex(element.Substring("[RX]".Length).Trim(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				if (regEx.IsMatch(searchIn))
				{
					return true;
				}
			}
			else if (element.StartsWith("[WC]", StringComparison.OrdinalIgnoreCase))
			{
				// [WC] anchors the whole path, so "*.log" matches "a.log" but not "a.log.bak".
				var regEx = new System.Text.RegularExpressions.Regex(convertWildcardToRegex(element.Substring("[WC]".Length).Trim()), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				if (regEx.IsMatch(searchIn))
				{
					return true;
				}
			}
			else if (element.StartsWith("[GL]", StringComparison.OrdinalIgnoreCase))
			{
				var regEx = new System.Text.RegularExpressions.Regex(convertGlobToRegex(element.Substring("[GL]".Length).Trim()), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				if (regEx.IsMatch(searchIn))
				{
					return true;
				}
			}
			else
			{
				// Entries with no prefix are plain case-insensitive substring tests, not anchored.
				if (searchIn.IndexOf(element, StringComparison.OrdinalIgnoreCase) > -1)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Escape first, then turn the escaped "\*" and "\?" back into wildcards, so every other
	/// character stays literal.
	/// </summary>
	private static string convertWildcardToRegex(string pattern) => "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";

	/// <summary>
	/// Converts a shell glob pattern (the kind understood by ls, find, grep -E …) to an equivalent
	/// regular-expression string suitable for use with .NET's <see cref="System.Text.RegularExpressions.Regex"/>.
	/// </summary>
	/// <param name="pattern">The glob pattern to convert.</param>
	/// <returns>An anchored regular-expression string (<c>^…$</c>).</returns>
	/// <remarks>
	/// <para>Supported glob metacharacters</para>
	/// <list type="table">
	///   <listheader><term>Glob</term><description>Equivalent regex</description></listheader>
	///   <item><term><c>*</c></term><description><c>.*</c> — any sequence of characters (greedy)</description></item>
	///   <item><term><c>?</c></term><description><c>.</c> — exactly one arbitrary character</description></item>
	///   <item><term><c>[abc]</c></term><description><c>[abc]</c> — character class (passed through verbatim)</description></item>
	///   <item><term><c>[^abc]</c></term><description><c>[^abc]</c> — negated character class</description></item>
	/// </list>
	/// <para>Any other character that is also a .NET regex metacharacter is escaped with a backslash
	/// so it is treated as a literal character in the resulting pattern.</para>
	/// <para>The returned pattern is anchored at both ends with <c>^</c> and <c>$</c> to match the
	/// semantics of shell glob matching (full-string match).</para>
	/// </remarks>
	private static string convertGlobToRegex(string pattern) => GlobToRegex(pattern);

	/// <summary>
	/// Converts a shell-style glob pattern to an equivalent .NET regex pattern.
	/// </summary>
	/// <param name="glob">The glob pattern to convert (e.g. <c>*.log</c>, <c>data??.bin</c>, <c>[abc]*.txt</c>).</param>
	/// <returns>
	/// A regex string anchored with <c>^…$</c> that matches the same set of strings as the glob pattern.
	/// </returns>
	private static string GlobToRegex(string glob)
	{
		var regex = new System.Text.StringBuilder();
		bool inCharacterClass = false;

		regex.Append('^');  // anchor start

		for (int i = 0; i < glob.Length; i++)
		{
			char c = glob[i];

			// Inside a class, characters are copied unescaped until the first ']'. This means
			// "[a]b]" closes after "a", and an unclosed '[' leaves the regex invalid.
			if (inCharacterClass)
			{
				if (c == ']')
				{
					inCharacterClass = false;
				}
				regex.Append(c);
				continue;
			}

			switch (c)
			{
				case '*':
					regex.Append(".*");
					break;
				case '?':
					regex.Append('.');
					break;
				case '[':
					inCharacterClass = true;
					regex.Append(c);
					break;
				default:
					// Escape regex special chars that may appear in glob literals
					if (RegexSpecialChars.Contains(c))
						regex.Append('\\');
					// '{' and '}' are in the escape set, so a literal "a{2}" in a glob stays
					// literal.
					regex.Append(c);
					break;
			}
		}

		regex.Append('$');  // anchor end
		return regex.ToString();
	}

	/// <summary>Characters that are special in .NET regex and must be escaped when they appear literally in a glob.</summary>
	private static readonly HashSet<char> RegexSpecialChars = new()
	{
		'[', '\\', '^', '$', '.', '|', '?', '*', '+', '(', ')', '{', '}'
	};
}
