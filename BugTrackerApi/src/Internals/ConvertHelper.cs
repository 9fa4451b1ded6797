using System.Globalization;

namespace BugTrackerApi.Internals;

/// <summary>
/// Lenient conversions: null, empty or unparsable input gives the type's default (0, false,
/// DateTime.MinValue) instead of throwing. Text is read with the invariant culture.
/// </summary>
internal static class ConvertHelper
{
	public static string? ToString(object? o) => o == null ? null : Convert.ToString(o, CultureInfo.InvariantCulture);

	public static bool IsInt32(object? o) => o is int || int.TryParse(ToString(o)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _);

	public static int ToInt32(this object? o) => o is int i ? i : int.TryParse(ToString(o)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : 0;

	public static long ToInt64(object? o) => o is long l ? l : long.TryParse(ToString(o)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : 0;

	public static double ToDouble(object? o) => o is double d ? d : double.TryParse(ToString(o)?.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var r) ? r : 0;

	/// <summary>
	/// "true", "1", "yes", "y" and "on" in any casing count as true, their opposites as false; any
	/// other value gives the default.
	/// </summary>
	public static bool ToBoolean(this object? o, bool defaultValue = false) => o is bool b ? b : ToString(o)?.Trim().ToLowerInvariant() switch
	{
		"true" or "1" or "yes" or "y" or "on" => true,
		"false" or "0" or "no" or "n" or "off" => false,
		_ => defaultValue,
	};

	/// <summary>
	/// Accepts ISO-8601 text with or without an offset, also the "+0000" form that Jira sends.
	/// </summary>
	public static DateTime ToDateTime(this object? o)
	{
		if (o is DateTime d) return d;
		var s = ToString(o)?.Trim();
		if (string.IsNullOrEmpty(s)) return DateTime.MinValue;
		if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var r)) return r;
		return DateTimeOffset.TryParseExact(s, ["yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzz00"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto) ? dto.LocalDateTime : DateTime.MinValue;
	}
}
