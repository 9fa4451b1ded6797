/*
 * One row of a cumulated dashboard table of performed tests, already formatted as text: date,
 * environment, path, case, variant, description, result with its colors, duration, tester, and ids
 * linking back to the tree item. Result and its two colors default to empty strings, and every
 * other member may be null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsDashboardCumulatedRowViewModel
{
	public string? Date { get; set; }

	public string? Environment { get; set; }

	public string? Path { get; set; }

	public string? TestCase { get; set; }

	public string? Variant { get; set; }

	public string? Description { get; set; }

	public string? BugTrackerId { get; set; }

	public string Result { get; set; } = string.Empty;

	public string? Duration { get; set; }

	public string? Tester { get; set; }

	public string ResultTextColor { get; set; } = string.Empty;

	public string ResultChartColor { get; set; } = string.Empty;

	public int? ResultItemId { get; set; }

	public int? PlannedTestCaseId { get; set; }

	public int? PlannedTestCaseVariantId { get; set; }

	public string? TreeItemKind { get; set; }

	public int? TreeItemId { get; set; }
}
