/*
 * Names one HTML template report by its kind, template file name and title so a page can list it.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class ReportsHtmlTemplateReportViewModel
{
    public string ReportKind { get; set; } = string.Empty;

    public string TemplateFileName { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;
}
