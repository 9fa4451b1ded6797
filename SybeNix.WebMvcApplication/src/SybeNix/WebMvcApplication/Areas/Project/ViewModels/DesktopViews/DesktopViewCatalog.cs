using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.DesktopViews;

/// <summary>Maps desktop-view template paths and keys to the controller property whose name is their table-control suffix.</summary>
/// <remarks>View-only pages have no controller property and therefore intentionally map to the empty suffix.</remarks>
public static class DesktopViewCatalog {
    /// <summary>Table-control suffixes indexed by desktop-view key.</summary>
    private static readonly Dictionary<string, string> Tables = new(StringComparer.OrdinalIgnoreCase) {
        ["Empty-main-summary"] = "",
        ["Workbook-main-summary"] = "",
        ["ReqRoot-main-summary"] = "",
        ["TestPlanRoot-main-summary"] = "",
        ["TestUnitRoot-main-summary"] = "",
        ["TestUnitRoot-main-details"] = "",
        ["ReqFolder-main-summary"] = "ReqFolders",
        ["ReqDocument-main-summary"] = "ReqDocuments",
        ["ReqDocument-main-details"] = "ReqDocuments",
        ["ReqChapter-main-summary"] = "ReqChapters",
        ["TestContainer-main-summary"] = "TestContainers",
        ["TestContainer-main-details"] = "TestContainers",
        ["TestPlan-main-summary"] = "TestPlans",
        ["TestPlan-main-details"] = "TestPlans",
        ["TestTemplate-main-summary"] = "TestPlans",
        ["TestEnvironment-main-summary"] = "TestEnvironments",
        ["TestRun-main-summary"] = "TestRuns",
        ["PlannedTestUnit-main-summary"] = "RunnableTestSuits",
        ["PlannedTestCase-main-summary"] = "RunnableTestCases",
        ["PlannedTestCase-compact-summary"] = "RunnableTestCaseVariants",
        ["PlannedTestCaseVariant-main-summary"] = "RunnableTestCaseVariants",
        ["TestUnit-main-summary"] = "TestSuits",
        ["TestCase-main-summary"] = "TestCases",
        ["TestCase-main-details"] = "TestCases",
        ["TestCaseVariant-main-summary"] = "TestCaseVariants"
    };

    /// <summary>Infers the desktop-view key from a relative view path such as <c>ReqFolder/Summary.html</c>.</summary>
    /// <param name="relativePath">The backslash- or slash-separated path relative to the desktop-views folder.</param>
    /// <returns>The desktop-view key, or <see langword="null" /> when the path does not follow the project convention.</returns>
    public static string? FromTemplate(string? relativePath) {
        // A null path yields null rather than throwing, so callers get one "not a desktop view"
        // result for both missing and malformed paths.
        if (relativePath is null) {
            return null;
        }

        // Backslashes are normalised first so "ReqFolder\Summary.html" and
        // "ReqFolder/Summary.html" give the same key. Only one folder level is accepted, so nested
        // or bare file names return null.
        string[] parts = relativePath.Replace('\\', '/').Split('/');
        if (parts.Length != 2 || !parts[1].EndsWith(".html", StringComparison.OrdinalIgnoreCase)) {
            return null;
        }

        string page = parts[0], technique = parts[1];
        // Dropping the five characters of ".html" gives the key, e.g.
        // "ReqFolder/main-summary.html" becomes "ReqFolder-main-summary". The length check above
        // guarantees at least five characters, so the range cannot go negative.
        string candidate = page + "-" + technique[..^5];
        // The key is returned in the table's own casing rather than the caller's, so later
        // case-sensitive switches on it still match. An unknown combination gives null.
        return Tables.Keys.FirstOrDefault(key => string.Equals(key, candidate, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Attempts to return the table-control suffix for a desktop-view key.</summary>
    /// <param name="key">The desktop-view key to resolve.</param>
    /// <param name="table">The resulting suffix on success, or <see langword="null" /> on failure.</param>
    /// <returns><see langword="true" /> when the key is known.</returns>
    public static bool TryGetTable(string key, out string table) => Tables.TryGetValue(key, out table!);
}
