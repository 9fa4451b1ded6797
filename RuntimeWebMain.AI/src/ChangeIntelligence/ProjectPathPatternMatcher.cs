using System.Text.RegularExpressions;

namespace RuntimeWebMain.AI.ChangeIntelligence;

/// <summary>
/// Matches a changed path against a mapping's pattern, ignoring case: "**" spans folders, "*" and
/// "?" stay within one path segment, and backslashes count as slashes.
/// </summary>
public sealed class ProjectPathPatternMatcher
{
	public bool IsMatch(string pattern, string path)
	{
		if (string.IsNullOrWhiteSpace(pattern) || string.IsNullOrWhiteSpace(path))
			return false;
		var expression = "^" + Regex.Escape(Normalize(pattern))
			.Replace(@"\*\*/", "(.*/)?")
			.Replace(@"\*\*", ".*")
			.Replace(@"\*", "[^/]*")
			.Replace(@"\?", "[^/]") + "$";
		return Regex.IsMatch(Normalize(path), expression, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
	}

	private static string Normalize(string value) => value.Trim().Replace('\\', '/');
}
