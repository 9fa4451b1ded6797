/*
 * Normalizes a relative path: it trims the value, turns backslashes into slashes, collapses
 * repeated slashes and drops empty segments, so " src\lib//x.cs/ " becomes "src/lib/x.cs".
 * Absolute paths fail with an empty result, as do paths with colons, control characters, "." or
 * ".." segments, more than 500 characters, or wildcards when wildcards are not allowed.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

public static class ProjectChangeIntelligencePathPolicy
{
	public static bool TryNormalizePath(string value, bool allowWildcards, out string normalized)
	{
		normalized = (value ?? string.Empty).Trim().Replace('\\', '/');
		while (normalized.Contains("//", StringComparison.Ordinal))
			normalized = normalized.Replace("//", "/", StringComparison.Ordinal);
		if (normalized.Length < 1 || normalized.Length > 500 || normalized.StartsWith("/", StringComparison.Ordinal) ||
			normalized.Contains("://", StringComparison.Ordinal) || normalized.Contains(':') ||
			normalized.Any(char.IsControl) || !allowWildcards && normalized.IndexOfAny(['*', '?']) >= 0)
		{
			normalized = string.Empty;
			return false;
		}
		var segments = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries);
		if (segments.Length == 0 || segments.Any(segment => segment == "." || segment == ".."))
		{
			normalized = string.Empty;
			return false;
		}
		normalized = string.Join('/', segments);
		return true;
	}
}
