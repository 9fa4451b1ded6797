/*
 * A single name and value pair shown in the dashboard summary.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsDashboardSummaryItemViewModel
{
	public string Name { get; set; } = string.Empty;

	public string Value { get; set; } = string.Empty;
}
