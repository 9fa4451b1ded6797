/*
 * Pairs a DevExpress XtraReport instance with its project name, title and category, plus a flag
 * marking it as a project report.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;

public sealed class ReportsRuntimeViewerViewModel
{
    public string ProjectName { get; set; }
    public string Title { get; set; }
    public string Category { get; set; }
    public bool IsProjectReport { get; set; }
    public DevExpress.XtraReports.UI.XtraReport Report { get; set; }
}
