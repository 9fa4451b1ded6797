/*
 * An HTML template report offered for an item: template file name and title.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsHtmlTemplateReportViewModel
{
	public string TemplateFileName { get; set; } = string.Empty;

	public string Title { get; set; } = string.Empty;
}
