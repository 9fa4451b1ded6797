/*
 * Immutable record for one report entry, with a flag marking project reports.
 */
namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

public sealed record ProjectReportDesignerItem(
    string Token,
    string DisplayName,
    string Category,
    bool IsProjectReport);
