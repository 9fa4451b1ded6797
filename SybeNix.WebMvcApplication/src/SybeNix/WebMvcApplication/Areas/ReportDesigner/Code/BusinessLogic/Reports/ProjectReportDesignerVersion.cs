/*
 * Immutable record pairing an identifier, creation time, reason text and length.
 */
namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

public sealed record ProjectReportDesignerVersion(
    string Id,
    DateTime CreatedAt,
    string Reason,
    long Length);
