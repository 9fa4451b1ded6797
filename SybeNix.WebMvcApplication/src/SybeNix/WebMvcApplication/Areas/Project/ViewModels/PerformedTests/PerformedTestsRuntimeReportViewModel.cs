/*
 * A report offered for a tree item, identified by Token, with a title and a project-report flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsRuntimeReportViewModel
{
	public string Token { get; set; } = string.Empty;

	public string Title { get; set; } = string.Empty;

	public bool IsProjectReport { get; set; }
}
