/*
 * Builds a new dictionary that maps eight fixed placeholder names to strings for one report
 * action. Null string arguments become empty strings and the two integers are formatted with the
 * invariant culture, so every key holds a non-null value.
 */
using System.Collections.Generic;
using System.Globalization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>
/// The values a local bridge report action puts into the placeholders of its configured program.
/// </summary>
internal static class LocalBridgeReportActionValues
{
	/// <summary>
	/// Keys use the default ordinal, case-sensitive comparer; for example, an elementId of -42
	/// becomes "-42" in any culture.
	/// </summary>
	public static IReadOnlyDictionary<string, string> Create(
		string projectId,
		string projectName,
		string category,
		int elementId,
		string elementName,
		string resultName,
		int userId,
		string userName) =>
		new Dictionary<string, string>
		{
			["projectId"] = projectId ?? string.Empty,
			["projectName"] = projectName ?? string.Empty,
			["category"] = category ?? string.Empty,
			["elementId"] = elementId.ToString(CultureInfo.InvariantCulture),
			["elementName"] = elementName ?? string.Empty,
			["resultName"] = resultName ?? string.Empty,
			["userId"] = userId.ToString(CultureInfo.InvariantCulture),
			["userName"] = userName ?? string.Empty
		};
}
