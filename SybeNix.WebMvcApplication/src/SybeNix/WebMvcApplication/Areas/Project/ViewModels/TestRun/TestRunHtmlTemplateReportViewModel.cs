/*
 * Pairs a report template file name with its display title for a test run.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class TestRunHtmlTemplateReportViewModel
{
    public string TemplateFileName { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;
}
