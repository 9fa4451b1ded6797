/*
 * Builds a coverage table for a project's test library, with one row per test case variant, plus
 * totals for the units, cases, variants, usages and executions it covers. The public Create
 * methods choose a scope: all root units, one unit with or without its subtree, one test case, or
 * one variant. Each scope is passed to a private CreateReport overload. Visibility for the user
 * given to the constructor is checked through the two tree controllers. A variant's usages are
 * reduced to counts and a latest execution by CalculateUsageAggregates, then written into typed
 * columns by FillRow.
 */
using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Holds one project and per-user tree controllers, so an instance produces reports only for that
/// project and that user's view.
/// </summary>
public sealed class TestLibraryCoverageReportBuilder
{
    private Project _project;
    private readonly TestUnitTreeController p_TestUnitTreeController;
    private readonly TestCaseTreeController p_TestCaseTreeController;

    public TestLibraryCoverageReportBuilder(Project project, User user)
    {
        _project = project;
        // Both controllers are bound to the same project and user, so the unit and case visibility
        // checks below agree on whose permissions apply.
        p_TestUnitTreeController = new TestUnitTreeController(_project, user);
        p_TestCaseTreeController = new TestCaseTreeController(_project, user);
    }

    public TestLibraryCoverageReportResult CreateForRoot(bool includeChildUnits)
    {
        // Root units are ordered by their own comparison, so the rows follow the same order of
        // units on every call.
        var rootUnits = _project.TestUnitManager.GetRootTestUnits().OrderBy(x => x);
        return CreateReport(rootUnits, includeChildUnits, WebUiRes.UiTestLibraryCoverage_7866ACF5);
    }

    public TestLibraryCoverageReportResult CreateForUnit(TestUnit rootUnit, bool includeChildUnits)
    {
        return CreateReport([rootUnit], includeChildUnits, string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTestCaseCoverageFor0_2838C3B1, rootUnit.TitleIntelligent));
    }

    public TestLibraryCoverageReportResult CreateForCase(TestCase testCase)
    {
        // The unit count is 1 only when the case belongs to a unit. A case with no unit still gets
        // rows, but reports zero units.
        return CreateReport(
            testCase.TestUnit is null ? 0 : 1,
            [testCase],
            string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTestCaseCoverageFor0_2838C3B1, testCase.TitleIntelligent));
    }

    public TestLibraryCoverageReportResult CreateForVariant(TestCaseVariant variant)
    {
        var testCase = variant.TestCase;
        // A variant with no test case has no usages to look up, so it gets an empty table titled
        // with the variant's name.
        if (testCase is null)
        {
            return CreateEmptyReport(string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTestCaseCoverageFor0_2838C3B1, DecideText(variant.TitleIntelligent, variant.Title)));
        }

        return CreateReport(
            testCase.TestUnit is null ? 0 : 1,
            testCase,
            [variant],
            string.Format(CultureInfo.CurrentCulture, WebUiRes.UiTestCaseCoverageFor0_2838C3B1, DecideText(variant.TitleIntelligent, variant.Title)));
    }

    private TestLibraryCoverageReportResult CreateReport(IEnumerable<TestUnit> rootUnits, bool includeChildUnits, string title)
    {
        var table = CreateTable();
        var columns = CreateColumns(table);
        // Overlapping subtrees can yield the same unit twice. Grouping by ID keeps the first
        // occurrence in traversal order, so no unit is listed or counted twice.
        var visibleUnits = rootUnits
            .SelectMany(unit => EnumerateVisibleUnits(unit, includeChildUnits))
            .GroupBy(unit => unit.ID)
            .Select(group => group.First())
            .ToList();
        var visibleTestCaseIDs = new HashSet<int>();
        var variantCount = 0;
        var usageCount = 0;
        var executedUsageCount = 0;
        DateTime? lastExecutionDate = null;

        foreach (var unit in visibleUnits)
        {
            // Cases the user may not view are skipped entirely: they add no rows, add nothing to
            // the counts, and leave out all their variants.
            foreach (var testCase in unit.ChildTestCases.OrderBy(x => x))
            {
                if (!p_TestCaseTreeController.CanViewTestCase(testCase))
                {
                    continue;
                }

                // A set is used so the case count reflects distinct IDs, even if a case were
                // reached more than once.
                visibleTestCaseIDs.Add(testCase.ID);

                foreach (var variant in testCase.Variants.OrderBy(x => x))
                {
                    var usage = CalculateUsageAggregates(variant, testCase.Usages);
                    var row = table.NewRow();
                    FillRow(row, columns, unit, testCase, variant, usage);
                    table.Rows.Add(row);
                    variantCount++;
                    usageCount += usage.TotalCount;
                    executedUsageCount += usage.ExecutedCount;

                    // The overall latest date moves forward only. Usages with no execution date
                    // never replace a known one, so it stays null only if nothing dated was
                    // executed.
                    if (usage.LastExecutionDate.HasValue && (!lastExecutionDate.HasValue || usage.LastExecutionDate.Value > lastExecutionDate.Value))
                    {
                        lastExecutionDate = usage.LastExecutionDate.Value;
                    }
                }
            }
        }

        return new TestLibraryCoverageReportResult(table, title, visibleUnits.Count, visibleTestCaseIDs.Count, variantCount, usageCount, executedUsageCount, lastExecutionDate);
    }

    /// <summary>
    /// Handles a list of cases by building a one-case report for each visible case. It copies that
    /// report's rows into a shared table and adds its totals into running sums.
    /// </summary>
    private TestLibraryCoverageReportResult CreateReport(int testUnitCount, IEnumerable<TestCase> testCases, string title)
    {
        var table = CreateTable();
        // The column references are discarded here because rows arrive through ImportRow. That
        // still requires the same columns, so ImportRow can match them by name.
        _ = CreateColumns(table);
        var visibleTestCaseIDs = new HashSet<int>();
        var variantCount = 0;
        var usageCount = 0;
        var executedUsageCount = 0;
        DateTime? lastExecutionDate = null;

        foreach (var testCase in testCases.OrderBy(x => x))
        {
            // This visibility check is repeated inside the one-case overload. The check here also
            // keeps hidden cases out of the case count.
            if (!p_TestCaseTreeController.CanViewTestCase(testCase))
            {
                continue;
            }

            var report = CreateReport(
                testCase.TestUnit is null ? 0 : 1,
                testCase,
                testCase.Variants.OrderBy(x => x),
                title);

            foreach (DataRow row in report.Table.Rows)
            {
                // ImportRow copies each row's values into this table. It works because both tables
                // were built by CreateColumns with identical captions and types.
                table.ImportRow(row);
            }

            visibleTestCaseIDs.Add(testCase.ID);
            variantCount += report.VariantCount;
            usageCount += report.UsageCount;
            executedUsageCount += report.ExecutedUsageCount;

            if (report.LastExecutionDate.HasValue && (!lastExecutionDate.HasValue || report.LastExecutionDate.Value > lastExecutionDate.Value))
            {
                lastExecutionDate = report.LastExecutionDate.Value;
            }
        }

        return new TestLibraryCoverageReportResult(table, title, testUnitCount, visibleTestCaseIDs.Count, variantCount, usageCount, executedUsageCount, lastExecutionDate);
    }

    /// <summary>
    /// Builds rows for the given variants of one case. If the case cannot be viewed, the result has
    /// an empty table and zero counts, but still carries the given unit count and title.
    /// </summary>
    private TestLibraryCoverageReportResult CreateReport(int testUnitCount, TestCase testCase, IEnumerable<TestCaseVariant> variants, string title)
    {
        var table = CreateTable();
        var columns = CreateColumns(table);
        var variantCount = 0;
        var usageCount = 0;
        var executedUsageCount = 0;
        DateTime? lastExecutionDate = null;
        var unit = testCase.TestUnit;

        if (p_TestCaseTreeController.CanViewTestCase(testCase))
        {
            foreach (var variant in variants.OrderBy(x => x))
            {
                var usage = CalculateUsageAggregates(variant, testCase.Usages);
                var row = table.NewRow();
                FillRow(row, columns, unit, testCase, variant, usage);
                table.Rows.Add(row);
                variantCount++;
                usageCount += usage.TotalCount;
                executedUsageCount += usage.ExecutedCount;

                if (usage.LastExecutionDate.HasValue && (!lastExecutionDate.HasValue || usage.LastExecutionDate.Value > lastExecutionDate.Value))
                {
                    lastExecutionDate = usage.LastExecutionDate.Value;
                }
            }
        }

        // The case count is 1 only when at least one variant produced a row. A visible case with
        // no variants therefore reports 0 cases.
        return new TestLibraryCoverageReportResult(table, title, testUnitCount, variantCount > 0 ? 1 : 0, variantCount, usageCount, executedUsageCount, lastExecutionDate);
    }

    private TestLibraryCoverageReportResult CreateEmptyReport(string title)
    {
        var table = CreateTable();
        _ = CreateColumns(table);
        return new TestLibraryCoverageReportResult(table, title, 0, 0, 0, 0, 0, null);
    }

    /// <summary>
    /// Yields a unit and, when requested, its descendants depth first, with children in their own
    /// order. A unit that cannot be viewed stops the walk, so its whole subtree is left out even if
    /// some descendants would be visible.
    /// </summary>
    private IEnumerable<TestUnit> EnumerateVisibleUnits(TestUnit unit, bool includeChildUnits)
    {
        if (!p_TestUnitTreeController.CanViewTestUnit(unit))
        {
            yield break;
        }

        yield return unit;

        if (!includeChildUnits)
        {
            yield break;
        }

        foreach (var childUnit in unit.ChildTestUnits.OrderBy(x => x))
        {
            // Child units are always walked with descendants included, so the flag only matters at
            // the top level.
            foreach (var visibleChild in EnumerateVisibleUnits(childUnit, includeChildUnits: true))
            {
                yield return visibleChild;
            }
        }
    }

    private static DataTable CreateTable()
    {
        // The table name and locale come from the current culture, which is also the culture the
        // captions and values are formatted in.
        return new DataTable(WebUiRes.UiCoverage_D355E227) { Locale = CultureInfo.CurrentCulture };
    }

    private static CoverageReportColumns CreateColumns(DataTable table)
    {
        // The record's positional parameters are filled in this order. Reordering the columns here
        // without reordering the record would send values into columns of the wrong type.
        return new CoverageReportColumns(
            AddColumn(table, WebUiRes.UiTestUnit_1F225811, typeof(string)),
            AddColumn(table, WebUiRes.UiTestUnitPath_95E4240A, typeof(string)),
            AddColumn(table, WebUiRes.UiTestCaseId_7B4A3C25, typeof(int)),
            AddColumn(table, WebUiRes.UiTestCase_926CE325, typeof(string)),
            AddColumn(table, WebUiRes.UiTestCasePath_348C94BC, typeof(string)),
            AddColumn(table, WebUiRes.UiVariantId_44A66BA8, typeof(int)),
            AddColumn(table, WebUiRes.UiVariant_BCEB847A, typeof(string)),
            AddColumn(table, WebUiRes.UiVariantDetails_2E8BBF6E, typeof(string)),
            AddColumn(table, WebUiRes.UiPrimaryVariant_03B49377, typeof(bool)),
            AddColumn(table, WebUiRes.UiUsages_45E1D17E, typeof(int)),
            AddColumn(table, WebUiRes.UiExecuted_2BE781DE, typeof(int)),
            AddColumn(table, WebUiRes.UiPending_E966F33D, typeof(int)),
            AddColumn(table, WebUiRes.UiSuccessful_80955CB4, typeof(int)),
            AddColumn(table, WebUiRes.UiPartiallySuccessful_60457AA4, typeof(int)),
            AddColumn(table, WebUiRes.UiFailed_91A65916, typeof(int)),
            AddColumn(table, WebUiRes.UiLastExecution_AE923528, typeof(DateTime)),
            AddColumn(table, WebUiRes.UiLastResult_68030BE9, typeof(string)),
            AddColumn(table, WebUiRes.UiLastTester_CA8EAA60, typeof(string)),
            AddColumn(table, WebUiRes.UiLastTestRun_58AC5761, typeof(string)),
            AddColumn(table, WebUiRes.UiLastPlannedTestCase_56E67166, typeof(string)),
            AddColumn(table, WebUiRes.UiLastDurationMinutes_FA898B58, typeof(double)),
            AddColumn(table, WebUiRes.UiCreatedOn_FD0499D7, typeof(DateTime)),
            AddColumn(table, WebUiRes.UiCreatedBy_5B9C8164, typeof(string)),
            AddColumn(table, WebUiRes.UiLastModifiedOn_52826207, typeof(DateTime)),
            AddColumn(table, WebUiRes.UiLastModifiedBy_7C452C64, typeof(string)));
    }

    private static DataColumn AddColumn(DataTable table, string caption, Type type)
    {
        // The localized caption becomes the column name. Columns.Add rejects duplicate names, so
        // the captions must stay distinct within one table.
        return table.Columns.Add(caption, type);
    }

    /// <summary>
    /// Writes one row through the column references. Optional values become empty strings or
    /// DBNull, because the typed columns cannot take a null reference.
    /// </summary>
    private void FillRow(DataRow row, CoverageReportColumns columns, TestUnit? unit, TestCase testCase, TestCaseVariant variant, UsageAggregates usage)
    {
        var result = usage.LastResult;
        var lastUsage = usage.LastUsage;
        var plannedTestCase = lastUsage?.PlannedTestCase;
        var testRun = plannedTestCase?.TestRun;

        // DecideText returns the first value that is not blank. A case without a unit therefore
        // gets empty unit columns rather than an error.
        row[columns.TestUnit] = DecideText(unit?.TitleIntelligent, unit?.Title);
        row[columns.TestUnitPath] = DecideText(unit?.NumberedFullVisualPath, unit?.FullVisualPath);
        row[columns.TestCaseId] = testCase.ID;
        row[columns.TestCase] = DecideText(testCase.TitleIntelligent, testCase.Title);
        row[columns.TestCasePath] = DecideText(testCase.NumberedFullVisualPath, testCase.FullVisualPath);
        row[columns.VariantId] = variant.ID;
        row[columns.Variant] = DecideText(variant.TitleIntelligent, variant.Title);
        // The primary variant name is read from project settings for each row, because
        // BuildVariantDetails needs it as a fallback for primary variants that have no values.
        row[columns.VariantDetails] = BuildVariantDetails(variant, _project.Settings.GetPrimaryTestCaseVariantName());
        row[columns.IsPrimaryVariant] = variant.IsPrimary;
        row[columns.UsageCount] = usage.TotalCount;
        row[columns.ExecutedUsageCount] = usage.ExecutedCount;
        row[columns.PendingUsageCount] = usage.PendingCount;
        row[columns.SuccessfulUsageCount] = usage.SuccessfulCount;
        row[columns.PartiallySuccessfulUsageCount] = usage.PartiallySuccessfulCount;
        row[columns.FailedUsageCount] = usage.FailedCount;
        // The typed DateTime column needs DBNull when no dated execution exists.
        row[columns.LastExecutionOn] = usage.LastExecutionDate.HasValue ? usage.LastExecutionDate.Value : DBNull.Value;
        row[columns.LastResult] = DecideText(result?.TestResult?.TitleIntelligent, result?.TestResult?.Name);
        row[columns.LastTester] = DecideText(result?.TestingUserDisplayName, result?.TestingUserSamName);
        row[columns.LastTestRun] = DecideText(testRun?.TitleIntelligent, testRun?.Name);
        row[columns.LastPlannedTestCase] = DecideText(plannedTestCase?.TitleIntelligent, plannedTestCase?.Title);
        // Duration is in minutes, rounded to two decimals with halves going away from zero. For
        // example, a 20-second run gives 0.3333 minutes, stored as 0.33.
        row[columns.LastDurationMinutes] = result is null ? DBNull.Value : Math.Round(result.Duration.TotalMinutes, 2, MidpointRounding.AwayFromZero);
        // The variant's own date wins. The case's date is used only when the variant's date is
        // missing or DateTime.MinValue.
        row[columns.CreatedOn] = DecideDate(variant.DateCreated, testCase.DateCreated);
        row[columns.CreatedBy] = DecideText(variant.UserSamNameCreated, testCase.UserSamNameCreated);
        row[columns.LastModifiedOn] = DecideDate(variant.DateModified, testCase.DateModified);
        // The fallback chain is: variant modifier, variant creator, case modifier, case creator.
        // The first name that is not blank is used.
        row[columns.LastModifiedBy] = DecideText(variant.UserSamNameModified, variant.UserSamNameCreated, testCase.UserSamNameModified, testCase.UserSamNameCreated);
    }

    /// <summary>
    /// Describes a variant by its assigned values. A value with a definition gives "Definition:
    /// Value", or just the definition name if the value is blank. A value without a definition
    /// gives the value alone, or nothing if it is blank. Assignments with no value are skipped.
    /// </summary>
    private static string BuildVariantDetails(TestCaseVariant variant, string primaryVariantName)
    {
        var details = new List<string>();

        foreach (var assignment in variant.TestCaseVariantValues)
        {
            var variantValue = assignment.TestVariantValue;
            if (variantValue is null)
            {
                continue;
            }

            var variantDefinition = variantValue.TestVariant;
            var valueName = variantValue.Name;
            if (variantDefinition is null)
            {
                if (!string.IsNullOrWhiteSpace(valueName))
                {
                    details.Add(valueName);
                }

                continue;
            }

            details.Add(string.IsNullOrWhiteSpace(valueName)
                ? variantDefinition.Name
                : string.Format(CultureInfo.CurrentCulture, "{0}: {1}", variantDefinition.Name, valueName));
        }

        if (details.Count == 0)
        {
            // With no usable entries, only a primary variant gets a label: the project's primary
            // variant name. Other variants get an empty string.
            return variant.IsPrimary ? primaryVariantName : string.Empty;
        }

        // For example, with an English culture the entries "Browser: Edge" and "OS: Linux" become
        // "Browser: Edge, OS: Linux".
        return string.Join(GetListSeparator(), details);
    }

    /// <summary>
    /// Returns the first date that is present and not DateTime.MinValue, so MinValue is treated as
    /// "no date". With no such date it returns DBNull.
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
    /// Whitespace-only strings count as missing. If every value is missing, the result is an empty
    /// string, never null.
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

    private static string GetListSeparator()
    {
        var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        // A space is added only when the culture's separator lacks one. A "," becomes ", ", while
        // a separator already ending in a space is left as is.
        if (!separator.EndsWith(' '))
        {
            return separator + " ";
        }

        return separator;
    }

    /// <summary>
    /// Reduces a case's usages to one variant's totals. Usages are matched by variant ID. An
    /// execution is a usage whose result item exists and is not marked empty. The latest execution
    /// supplies the last-result fields.
    /// </summary>
    private static UsageAggregates CalculateUsageAggregates(TestCaseVariant variant, IEnumerable<PlannedTestCaseVariant>? usages)
    {
        // A case with no usage collection, or no usage of this variant, shares the single all-zero
        // Empty instance.
        if (usages is null)
        {
            return UsageAggregates.Empty;
        }

        var variantUsages = usages.Where(usage => usage.TestCaseVariantID == variant.ID).ToList();
        if (variantUsages.Count == 0)
        {
            return UsageAggregates.Empty;
        }

        var executed = new List<UsageSnapshot>(variantUsages.Count);

        foreach (var usage in variantUsages)
        {
            var resultItem = usage.ResultItem;
            if (resultItem is null || resultItem.IsEmptyResult)
            {
                continue;
            }

            // The finish date is preferred, then the start date. A date equal to DateTime.MinValue
            // counts as unset, so an execution can end up with no date at all.
            var executionDate = NormalizeDate(resultItem.DateFinished) ?? NormalizeDate(resultItem.DateStarted);
            executed.Add(new UsageSnapshot(usage, resultItem, executionDate));
        }

        PlannedTestCaseVariant? lastUsage = null;
        PlannedTestCaseResultItem? lastResult = null;
        DateTime? lastExecutionDate = null;

        if (executed.Count > 0)
        {
            // Undated executions sort as if at DateTime.MinValue, so they come last. Ties go to
            // the higher result item ID. For example, two executions finished at the same moment
            // with IDs 7 and 12 pick 12.
            var latest = executed
                .OrderByDescending(snapshot => snapshot.ExecutionDate ?? DateTime.MinValue)
                .ThenByDescending(snapshot => snapshot.ResultItem.ID)
                .First();

            lastUsage = latest.Usage;
            lastResult = latest.ResultItem;
            lastExecutionDate = latest.ExecutionDate;
        }

        return new UsageAggregates(
            variantUsages.Count,
            executed.Count,
            executed.Count(snapshot => snapshot.ResultItem.TestResult is { Mode: TestResultMode.Success }),
            executed.Count(snapshot => snapshot.ResultItem.TestResult is { Mode: TestResultMode.PartialSuccess }),
            executed.Count(snapshot => snapshot.ResultItem.TestResult is { Mode: TestResultMode.Failed }),
            lastUsage,
            lastResult,
            lastExecutionDate);
    }

    private static DateTime? NormalizeDate(DateTime value)
    {
        // Maps DateTime.MinValue, used here as "not set", to null so the ?? fallback above can try
        // the next date.
        return value == DateTime.MinValue ? null : value;
    }

    /// <summary>
    /// Holds the created DataColumn objects, so FillRow writes by column reference instead of by
    /// the localized caption text.
    /// </summary>
    private sealed record CoverageReportColumns(
        DataColumn TestUnit,
        DataColumn TestUnitPath,
        DataColumn TestCaseId,
        DataColumn TestCase,
        DataColumn TestCasePath,
        DataColumn VariantId,
        DataColumn Variant,
        DataColumn VariantDetails,
        DataColumn IsPrimaryVariant,
        DataColumn UsageCount,
        DataColumn ExecutedUsageCount,
        DataColumn PendingUsageCount,
        DataColumn SuccessfulUsageCount,
        DataColumn PartiallySuccessfulUsageCount,
        DataColumn FailedUsageCount,
        DataColumn LastExecutionOn,
        DataColumn LastResult,
        DataColumn LastTester,
        DataColumn LastTestRun,
        DataColumn LastPlannedTestCase,
        DataColumn LastDurationMinutes,
        DataColumn CreatedOn,
        DataColumn CreatedBy,
        DataColumn LastModifiedOn,
        DataColumn LastModifiedBy);

    /// <summary>
    /// Pairs an executed usage with its result item and its resolved execution date, so the latest
    /// one can be picked while keeping all three together.
    /// </summary>
    private sealed record UsageSnapshot(PlannedTestCaseVariant Usage, PlannedTestCaseResultItem ResultItem, DateTime? ExecutionDate);

    private sealed record UsageAggregates(
        int TotalCount,
        int ExecutedCount,
        int SuccessfulCount,
        int PartiallySuccessfulCount,
        int FailedCount,
        PlannedTestCaseVariant? LastUsage,
        PlannedTestCaseResultItem? LastResult,
        DateTime? LastExecutionDate)
    {
        public static UsageAggregates Empty { get; } = new UsageAggregates(0, 0, 0, 0, 0, null, null, null);

        /// <summary>
        /// Pending usages are those without a non-empty result. For example, 5 usages with 3
        /// executed give 2 pending, and the result is never allowed below zero.
        /// </summary>
        public int PendingCount => Math.Max(0, TotalCount - ExecutedCount);
    }
}
