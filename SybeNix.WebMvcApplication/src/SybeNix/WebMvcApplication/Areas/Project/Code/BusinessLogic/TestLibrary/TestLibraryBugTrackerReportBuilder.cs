/*
 * Builds a DataTable that lists test cases with their bug tracker links: one row per linked item,
 * or a single row for a case that has none. The public entry points choose the scope (every root
 * unit, one unit, or one case) and a localized title. For unit scopes, the unit tree is walked
 * with view checks, units are deduplicated by ID, and their visible cases are collected. All
 * scopes then reach CreateReport, which checks visibility again, fetches and sorts each case's
 * items, fills rows through a column record built once per table, and returns the table with its
 * tallies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed class TestLibraryBugTrackerReportBuilder
{
    private readonly BugTrackerModule _bugTrackerModule;
    private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.Project _project;
    private readonly TestUnitTreeController _unitTreeController;
    private readonly TestCaseTreeController _caseTreeController;

    public TestLibraryBugTrackerReportBuilder(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        _project = project;
        // The module receives a factory rather than a user, so the lambda captures the user given
        // to this constructor; the two tree controllers get the same user, so every view check
        // reflects that one user.
        _bugTrackerModule = new BugTrackerModule(_project, () => user);
        _unitTreeController = new TestUnitTreeController(_project, user);
        _caseTreeController = new TestCaseTreeController(_project, user);
    }

    public TestLibraryBugTrackerReportResult CreateForRoot(bool includeChildUnits)
    {
        // Root units are sorted by their own default ordering before the walk, so units appear in
        // the report in that order.
        return CreateForUnits(
            _project.TestUnitManager.GetRootTestUnits().OrderBy(x => x),
            includeChildUnits,
            WebUiRes.UiBugTrackerLinksForTestLibrary_094B07B1);
    }

    public TestLibraryBugTrackerReportResult CreateForUnit(TestUnit rootUnit, bool includeChildUnits)
    {
        return CreateForUnits(
            new[] { rootUnit },
            includeChildUnits,
            string.Format(System.Globalization.CultureInfo.CurrentCulture, WebUiRes.UiBugTrackerLinksFor0_098B7284, rootUnit.TitleIntelligent));
    }

    public TestLibraryBugTrackerReportResult CreateForCase(TestCase testCase)
    {
        var title = string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            WebUiRes.UiBugTrackerLinksFor0_098B7284,
            testCase.TitleIntelligent);

        // The unit count is 1 whenever the case has a unit, without checking whether that unit may
        // be viewed.
        var unitCount = testCase.TestUnit is null ? 0 : 1;
        return CreateReport(new[] { testCase }, unitCount, title);
    }

    private TestLibraryBugTrackerReportResult CreateForUnits(IEnumerable<TestUnit> rootUnits, bool includeChildUnits, string title)
    {
        // Grouping by ID and keeping the first of each group drops a unit reached more than once.
        // For example, passing the same unit twice yields one entry and a unit count of 1.
        var visibleUnits = rootUnits
            .SelectMany(unit => EnumerateVisibleUnits(unit, includeChildUnits))
            .GroupBy(unit => unit.ID)
            .Select(group => group.First())
            .ToList();

        // Cases are filtered here and again in CreateReport; the second check is what protects
        // CreateForCase, which skips this method.
        var visibleCases = visibleUnits
            .SelectMany(unit => unit.ChildTestCases.OrderBy(x => x))
            .Where(testCase => _caseTreeController.CanViewTestCase(testCase))
            .ToList();

        return CreateReport(visibleCases, visibleUnits.Count, title);
    }

    private TestLibraryBugTrackerReportResult CreateReport(IEnumerable<TestCase> testCases, int testUnitCount, string title)
    {
        var table = CreateTable();
        var columns = CreateColumns(table);

        // Only rows backed by a bug tracker item add to generatedRows. For example, three visible
        // cases with 2, 0 and 1 items give 4 table rows, generatedRows 3,
        // testCasesWithBugTrackerItems 2, and 1 case without links.
        var visibleTestCaseCount = 0;
        var testCasesWithBugTrackerItems = 0;
        var generatedRows = 0;

        // Sorting here replaces the per-unit case order from CreateForUnits with one ordering over
        // all cases.
        foreach (var testCase in testCases.OrderBy(x => x))
        {
            if (!_caseTreeController.CanViewTestCase(testCase))
            {
                continue;
            }

            visibleTestCaseCount++;

            // Ordering by display ID and then by ID gives a fixed row order even when two items
            // share a display ID.
            var bugTrackerItems = _bugTrackerModule.BugTrackerItemManager.GetBugTrackerItemsForObject(testCase)
                .OrderBy(x => x.AlternativeIssueIDIntelligent)
                .ThenBy(x => x.ID)
                .ToList();

            // A case with no items still gets one row, so every visible case appears in the table
            // at least once.
            if (bugTrackerItems.Count == 0)
            {
                var row = table.NewRow();
                FillRow(row, columns, testCase, null);
                table.Rows.Add(row);
                continue;
            }

            testCasesWithBugTrackerItems++;

            foreach (var bugTrackerItem in bugTrackerItems)
            {
                var row = table.NewRow();
                FillRow(row, columns, testCase, bugTrackerItem);
                table.Rows.Add(row);
                generatedRows++;
            }
        }

        // The last argument is the number of visible cases with no items, derived from the two
        // counters.
        return new TestLibraryBugTrackerReportResult(
            table,
            title,
            testUnitCount,
            visibleTestCaseCount,
            testCasesWithBugTrackerItems,
            generatedRows,
            visibleTestCaseCount - testCasesWithBugTrackerItems);
    }

    /// <summary>
    /// A unit that cannot be viewed ends the walk for its whole subtree, so a viewable child under
    /// a hidden parent never appears. Children recurse with true, so the flag only decides whether
    /// the first level is left.
    /// </summary>
    private IEnumerable<TestUnit> EnumerateVisibleUnits(TestUnit unit, bool includeChildUnits)
    {
        if (!_unitTreeController.CanViewTestUnit(unit))
        {
            yield break;
        }

        yield return unit;

        if (!includeChildUnits)
        {
            yield break;
        }

        foreach (var child in unit.ChildTestUnits.OrderBy(x => x))
        {
            foreach (var visibleChild in EnumerateVisibleUnits(child, true))
            {
                yield return visibleChild;
            }
        }
    }

    private static DataTable CreateTable()
    {
        // The table is named with a localized caption, and its locale follows the current culture,
        // so sorting and formatting done on the table use that culture.
        return new DataTable(WebUiRes.UiBugTrackerLinks_0E096A6E)
        {
            Locale = System.Globalization.CultureInfo.CurrentCulture
        };
    }

    private static BugTrackerReportColumns CreateColumns(DataTable table)
    {
        // The argument order here must match the positional order of BugTrackerReportColumns.
        // Column names are localized captions, so two resources with the same text would collide
        // when added.
        return new BugTrackerReportColumns(
            AddColumn(table, WebUiRes.UiTestUnit_1F225811, typeof(string)),
            AddColumn(table, WebUiRes.UiTestUnitPath_95E4240A, typeof(string)),
            AddColumn(table, WebUiRes.UiTestCaseId_7B4A3C25, typeof(int)),
            AddColumn(table, WebUiRes.UiTestCase_926CE325, typeof(string)),
            AddColumn(table, WebUiRes.UiTestCasePath_348C94BC, typeof(string)),
            AddColumn(table, WebUiRes.UiQuickTestCase_10C4686E, typeof(bool)),
            AddColumn(table, WebUiRes.UiHasBugTrackerLink_BF435B37, typeof(bool)),
            AddColumn(table, WebUiRes.UiBugTrackerItemId_FE7AFEE5, typeof(int)),
            AddColumn(table, WebUiRes.UiIssueId_35B02840, typeof(int)),
            AddColumn(table, WebUiRes.UiIssueDisplayId_24D6A4A2, typeof(string)),
            AddColumn(table, WebUiRes.UiIssueStatus_4DA22061, typeof(string)),
            AddColumn(table, WebUiRes.UiTicketUrl_32D3BC68, typeof(string)),
            AddColumn(table, WebUiRes.UiLinkedOn_7CFC8EB6, typeof(DateTime)),
            AddColumn(table, WebUiRes.UiLinkedBy_CD0CC2A5, typeof(string)));
    }

    private static DataColumn AddColumn(DataTable table, string caption, Type type)
    {
        return table.Columns.Add(caption, type);
    }

    /// <summary>
    /// Passing a null item produces a row without a link: int and date columns get DBNull, and text
    /// columns get empty strings.
    /// </summary>
    private void FillRow(DataRow row, BugTrackerReportColumns columns, TestCase testCase, BugTrackerItem? bugTrackerItem)
    {
        var testUnit = testCase.TestUnit;
        var hasBugTrackerItem = bugTrackerItem is not null;

        // The unit may be null, and then both candidates are null, so DecideText yields an empty
        // string.
        row[columns.TestUnit] = DecideText(testUnit?.TitleIntelligent, testUnit?.Title);
        row[columns.TestUnitPath] = DecideText(
            testUnit?.NumberedFullVisualPath,
            testUnit?.FullVisualPath);
        row[columns.TestCaseId] = testCase.ID;
        row[columns.TestCase] = DecideText(testCase.TitleIntelligent, testCase.Title);
        row[columns.TestCasePath] = DecideText(
            testCase.NumberedFullVisualPath,
            testCase.FullVisualPath);
        row[columns.IsQuick] = testCase.IsQuick;
        row[columns.HasBugTrackerItem] = hasBugTrackerItem;
        row[columns.BugTrackerItemId] = hasBugTrackerItem ? bugTrackerItem!.ID : DBNull.Value;
        row[columns.IssueId] = hasBugTrackerItem ? bugTrackerItem!.IssueID : DBNull.Value;
        row[columns.IssueDisplayId] = bugTrackerItem?.AlternativeIssueIDIntelligent ?? string.Empty;
        row[columns.IssueStatus] = bugTrackerItem?.State ?? string.Empty;
        // The ticket URL comes from the module, using the issue ID, the alternative issue ID and
        // the case.
        row[columns.TicketUrl] = hasBugTrackerItem
            ? _bugTrackerModule.GetBugTicketUrl(bugTrackerItem!.IssueID, bugTrackerItem.AlternativeIssueID, testCase)
            : string.Empty;
        row[columns.LinkedOn] = hasBugTrackerItem ? DecideDate(bugTrackerItem!.DateCreated) : DBNull.Value;
        row[columns.LinkedBy] = hasBugTrackerItem ? ResolveUserSamName(bugTrackerItem!.UserSamNameCreated) : string.Empty;
    }

    /// <summary>
    /// A blank name gives an empty string. An unknown user, a null-object user, or a user with a
    /// blank display name falls back to the raw account name.
    /// </summary>
    private string ResolveUserSamName(string? rawSamName)
    {
        if (string.IsNullOrWhiteSpace(rawSamName))
        {
            return string.Empty;
        }

        var user = _project.UserManager.GetUserBySamName(rawSamName);
        if (user is null || user.IsNull || string.IsNullOrWhiteSpace(user.NameIntelli))
        {
            return rawSamName;
        }

        return user.NameIntelli;
    }

    /// <summary>
    /// DateTime.MinValue is treated as missing, just like null, so such a date becomes DBNull
    /// rather than a year-one value.
    /// </summary>
    private static object DecideDate(params DateTime?[] dates)
    {
        foreach (var date in dates)
        {
            if (date.HasValue && date.Value != DateTime.MinValue)
            {
                return date.Value;
            }
        }

        return DBNull.Value;
    }

    /// <summary>
    /// Returns the first candidate that is not blank. For example, ("  ", "Login") returns "Login",
    /// and (null, null) returns an empty string.
    /// </summary>
    private static string DecideText(params string?[] values)
    {
        foreach (var value in values)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Holding the DataColumn objects lets FillRow index cells directly instead of by
    /// culture-dependent column names.
    /// </summary>
    private sealed record BugTrackerReportColumns(
        DataColumn TestUnit,
        DataColumn TestUnitPath,
        DataColumn TestCaseId,
        DataColumn TestCase,
        DataColumn TestCasePath,
        DataColumn IsQuick,
        DataColumn HasBugTrackerItem,
        DataColumn BugTrackerItemId,
        DataColumn IssueId,
        DataColumn IssueDisplayId,
        DataColumn IssueStatus,
        DataColumn TicketUrl,
        DataColumn LinkedOn,
        DataColumn LinkedBy);
}
