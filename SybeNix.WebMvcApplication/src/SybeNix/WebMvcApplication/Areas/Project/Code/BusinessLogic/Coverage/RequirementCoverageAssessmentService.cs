
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;

/// <summary>
/// List filters for the coverage view; All applies no filter.
/// </summary>
public enum CoverageFilter
{
	All,
	WithoutTest,
	WithoutResult,
	Failed
}

/// <summary>
/// The order runs from having no data up to a mixed outcome.
/// </summary>
public enum CoverageStatus
{
	/// <summary>No result row at all.</summary>
	NoResult,

	/// <summary>Result rows exist, but none carries a passed/failed value (comment or document only).</summary>
	NotAssessable,

	Passed,
	Failed,

	/// <summary>Tested both successfully and with failures.</summary>
	Partial
}
