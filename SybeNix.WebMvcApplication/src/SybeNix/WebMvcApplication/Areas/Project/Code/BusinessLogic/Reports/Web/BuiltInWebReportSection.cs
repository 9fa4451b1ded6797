/*
 * A titled table: Columns gives the header titles, and each entry in Rows holds cell text in
 * column order.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

internal sealed record BuiltInWebReportSection(string Title, IReadOnlyList<BuiltInWebReportColumn> Columns, IReadOnlyList<IReadOnlyList<string>> Rows);
