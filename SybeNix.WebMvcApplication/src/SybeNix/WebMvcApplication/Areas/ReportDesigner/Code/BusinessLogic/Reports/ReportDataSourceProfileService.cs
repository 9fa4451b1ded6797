/*
 * Immutable records describe a data source profile and the shape of its tables, each table holding
 * its columns as a read-only list.
 */
namespace SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;

/// <summary>
/// Carries only a flag for the connection string, not the string itself.
/// </summary>
public sealed record ReportDataSourceProfileSummary(
    string Id,
    string Name,
    string Provider,
    bool IsEnabled,
    int CommandTimeoutSeconds,
    bool HasConnectionString);

public sealed record ReportDataSourceColumnSchema(
    string Name,
    string DataType);

public sealed record ReportDataSourceTableSchema(
    string Schema,
    string Name,
    IReadOnlyList<ReportDataSourceColumnSchema> Columns);
