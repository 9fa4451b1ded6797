/*
 * Pairs the list of report data source profiles with the edit form. Both default to empty
 * instances, so neither is null.
 */
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminReportDataSourcesViewModel
{
    public IReadOnlyList<ReportDataSourceProfileSummary> Profiles { get; init; }
        = Array.Empty<ReportDataSourceProfileSummary>();

    public AdminReportDataSourceEditViewModel Edit { get; init; }
        = new AdminReportDataSourceEditViewModel();
}
