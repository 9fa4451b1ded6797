/*
 * One slice of the result distribution: the result label, its colors, a percent share and a count.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsDashboardResultDistributionItemViewModel
{
	public string Result { get; set; } = string.Empty;

	public string ResultTextColor { get; set; } = string.Empty;

	public string ResultChartColor { get; set; } = string.Empty;

	public double Percent { get; set; }

	public int Count { get; set; }
}
