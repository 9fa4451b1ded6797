/*
 * One report's Token, Title, Category and IsProjectReport flag, as settable values without logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

public sealed class ReportsRuntimeReportViewModel
{
    public string Token { get; set; }
    public string Title { get; set; }
    public string Category { get; set; }
    public bool IsProjectReport { get; set; }
}
