/*
 * Immutable report content shared by the HTML and XLSX exporters: a title, a context line, ordered
 * summary pairs and table sections.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

internal sealed record BuiltInWebReportDocument(string Title, string ContextTitle, IReadOnlyList<KeyValuePair<string, string>> Summary, IReadOnlyList<BuiltInWebReportSection> Sections);
