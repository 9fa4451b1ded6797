/*
 * Defines the fixed catalogue of columns a web report can show for cumulated performed-test rows.
 * Each column pairs a lookup key with a display title and an optional accessor that reads one
 * string from a row view model. All holds the ten columns in display order, Defaults names eight
 * of their keys (leaving out description and bugTrackerId), and Find resolves a key to its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

/// <summary>
/// GetValue defaults to null, but every entry in All supplies one.
/// </summary>
internal sealed record BuiltInWebReportColumn(string Key, string Title, Func<PerformedTestsDashboardCumulatedRowViewModel, string>? GetValue = null);

internal static class BuiltInWebReportColumns
{
    public static readonly IReadOnlyList<BuiltInWebReportColumn> All =
    [
        new("date", BuiltInWebReportText.Date, x => x.Date),
        new("result", BuiltInWebReportText.Result, x => x.Result),
        new("environment", BuiltInWebReportText.Environment, x => x.Environment),
        new("path", BuiltInWebReportText.Path, x => x.Path),
        new("testCase", BuiltInWebReportText.TestCase, x => x.TestCase),
        new("variant", BuiltInWebReportText.Variant, x => x.Variant),
        new("description", BuiltInWebReportText.Description, x => x.Description),
        new("bugTrackerId", BuiltInWebReportText.BugTrackerId, x => x.BugTrackerId),
        new("duration", BuiltInWebReportText.Duration, x => x.Duration),
        new("tester", BuiltInWebReportText.Tester, x => x.Tester)
    ];

    /// <summary>
    /// Expression-bodied, so each read builds a fresh list; every key here must also appear in All
    /// for Find to resolve it.
    /// </summary>
    public static IReadOnlyList<string> Defaults =>
    [
        "date", "result", "environment", "path", "testCase", "variant", "duration", "tester"
    ];

    public static BuiltInWebReportColumn? Find(string key)
    {
        // Key matching ignores case, so "TESTCASE" finds the testCase column; an unknown or null
        // key returns null.
        return All.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
    }
}
