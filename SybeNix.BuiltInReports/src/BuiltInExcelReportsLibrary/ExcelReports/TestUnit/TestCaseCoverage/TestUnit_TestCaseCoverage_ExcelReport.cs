/*
 * Builds an Excel coverage report for one test unit, with one row per test case variant found
 * under it. DoGenerateExcelFile first defines the typed columns. For each variant whose test case
 * and test unit are present, it fills in names, paths and variant details, and adds usage
 * statistics from CalculateUsageAggregates. That method keeps only the usages of that variant and
 * picks the newest executed result. Small helpers pick the first non-blank string or the first
 * real date and turn missing values into DBNull. ExcelFillHelper writes the finished table to a
 * temporary file, which is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports.Base;
using SybeNix.BuiltInExcelReportsLibrary.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.BuiltInExcelReportsLibrary.ExcelReports.TestUnit.TestCaseCoverage;

public sealed class TestUnit_TestCaseCoverage_ExcelReport : ExcelReportBase
{
    /// <summary>
    /// Holds a usage together with its non-empty result and the execution date already derived from
    /// it, so sorting and counting do not recompute the date.
    /// </summary>
    private sealed record UsageSnapshot(PlannedTestCaseVariant Usage, PlannedTestCaseResultItem ResultItem, DateTime? ExecutionDate);

    /// <summary>
    /// Per-variant statistics. ExecutedCount counts usages with a non-empty result. The three
    /// outcome counts cover only Success, Partially and Failure, so they can add up to less than
    /// ExecutedCount when a result has mode None or no TestResult.
    /// </summary>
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
        /// <summary>
        /// Returned when there is nothing to count: every count is zero and every last-usage field
        /// is null, so the row's last-usage cells stay empty.
        /// </summary>
        public static UsageAggregates Empty { get; } = new(
            0,
            0,
            0,
            0,
            0,
            null,
            null,
            null);

        /// <summary>
        /// Usages without an executed result. For example, Total 5 and Executed 3 give 2; the value
        /// is clamped so it cannot go negative.
        /// </summary>
        public int PendingCount => Math.Max(0, TotalCount - ExecutedCount);
    }

    /// <summary>
    /// Throws on a null variant, but treats null usages as having none. The usages of the whole
    /// test case are filtered down to this variant before anything is counted.
    /// </summary>
    private static UsageAggregates CalculateUsageAggregates(TestCaseVariant variant, IEnumerable<PlannedTestCaseVariant>? usages)
    {
        ArgumentNullException.ThrowIfNull(variant);
        if (usages == null)
        {
            return UsageAggregates.Empty;
        }

        // The usages belong to the test case and cover all of its variants, so matching on the
        // variant ID keeps each row's counts to its own variant.
        var actualUsages = usages
            .Where(usage => usage.TestCaseVariantID == variant.ID)
            .ToList();

        if (actualUsages.Count == 0)
        {
            return UsageAggregates.Empty;
        }

        var resultRelevantUsages = new List<UsageSnapshot>(actualUsages.Count);
        foreach (var usage in actualUsages)
        {
            var resultItem = usage.ResultItem;
            // A usage without a result, or with an empty result, still counts in TotalCount but
            // not in ExecutedCount, so it shows up as pending.
            if (resultItem == null || resultItem.IsEmptyResult)
            {
                continue;
            }

            // The finish date is preferred and the start date is the fallback; if both are
            // DateTime.MinValue, the snapshot has no date.
            var executionDate = NormalizeDate(resultItem.DateFinished) ?? NormalizeDate(resultItem.DateStarted);
            resultRelevantUsages.Add(new UsageSnapshot(usage, resultItem, executionDate));
        }

        var executedCount = resultRelevantUsages.Count;

        PlannedTestCaseVariant? lastUsage = null;
        PlannedTestCaseResultItem? lastResult = null;
        DateTime? lastExecutionDate = null;

        if (executedCount > 0)
        {
            // Undated snapshots sort as DateTime.MinValue, so any dated result beats them. Ties go
            // to the higher result item ID: two results finished at the same moment with IDs 7 and
            // 9 give 9.
            var newest = resultRelevantUsages
                .OrderByDescending(snapshot => snapshot.ExecutionDate ?? DateTime.MinValue)
                .ThenByDescending(snapshot => snapshot.ResultItem.ID)
                .First();

            lastUsage = newest.Usage;
            lastResult = newest.ResultItem;
            lastExecutionDate = newest.ExecutionDate;
        }

        // The mode is compared as a nullable value, so a result with no TestResult falls into none
        // of the three counts.
        var successfulCount = resultRelevantUsages.Count(snapshot => snapshot.ResultItem.TestResult?.Mode == TestResultMode.Success);
        var partiallySuccessfulCount = resultRelevantUsages.Count(snapshot => snapshot.ResultItem.TestResult?.Mode == TestResultMode.Partially);
        var failedCount = resultRelevantUsages.Count(snapshot => snapshot.ResultItem.TestResult?.Mode == TestResultMode.Failure);

        return new UsageAggregates(
            actualUsages.Count,
            executedCount,
            successfulCount,
            partiallySuccessfulCount,
            failedCount,
            lastUsage,
            lastResult,
            lastExecutionDate);
    }

    /// <summary>
    /// Compares against local DateTime.Now. A date in the future gives 0 rather than a negative
    /// age, and the age is rounded to one decimal, e.g. 36 hours gives 1.5 days.
    /// </summary>
    private static double? CalculateDaysSince(DateTime? referenceDate)
    {
        if (referenceDate == null)
        {
            return null;
        }

        var age = DateTime.Now - referenceDate.Value;
        if (age < TimeSpan.Zero)
        {
            return 0;
        }

        return Math.Round(age.TotalDays, 1, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// A null or unlisted mode gives an empty string, which is what rows without any executed usage
    /// show.
    /// </summary>
    private static string GetResultModeDisplayName(TestResultMode? mode)
    {
        return mode switch
        {
            TestResultMode.Success => ExcelReportResources.TestUnit_TestCaseCoverage_ResultMode_Success,
            TestResultMode.Partially => ExcelReportResources.TestUnit_TestCaseCoverage_ResultMode_Partially,
            TestResultMode.Failure => ExcelReportResources.TestUnit_TestCaseCoverage_ResultMode_Failure,
            TestResultMode.None => ExcelReportResources.TestUnit_TestCaseCoverage_ResultMode_None,
            _ => string.Empty
        };
    }

    /// <summary>
    /// Joins one text per assigned variant value, each as "variant/value" through the resource
    /// format. When the variant has no values, or none produce text, a primary variant shows the
    /// project's primary variant name and any other variant shows nothing.
    /// </summary>
    private static string BuildVariantDetails(TestCaseVariant variant, string primaryVariantName)
    {
        var values = variant.TestCaseVariantValues;
        if (values.Count == 0)
        {
            return variant.IsPrimary ? primaryVariantName : string.Empty;
        }

        var parts = new List<string>();
        foreach (var value in values)
        {
            var testVariantValue = value.TestVariantValue;
            if (testVariantValue == null)
            {
                continue;
            }

            var testVariant = testVariantValue.TestVariant;
            var valueName = testVariantValue.Name;

            // A value without a parent test variant adds only its own name, and only if that name
            // is not blank.
            if (testVariant == null)
            {
                if (!string.IsNullOrWhiteSpace(valueName))
                {
                    parts.Add(valueName!);
                }

                continue;
            }

            // A blank value name falls back to the parent variant's name on its own.
            if (string.IsNullOrWhiteSpace(valueName))
            {
                parts.Add(testVariant.Name);
            }
            else
            {
                parts.Add(string.Format(CultureInfo.CurrentCulture, ExcelReportResources.TestUnit_TestCaseCoverage_VariantDetailFormat, testVariant.Name, valueName));
            }
        }

        if (parts.Count == 0)
        {
            return variant.IsPrimary ? primaryVariantName : string.Empty;
        }

        return string.Join(GetListSeparator(), parts);
    }

    /// <summary>
    /// Uses the current culture's list separator and makes sure it ends in a space, e.g. ","
    /// becomes ", " while "; " is kept as it is.
    /// </summary>
    private static string GetListSeparator()
    {
        var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        if (!separator.EndsWith(' '))
        {
            return separator + ' ';
        }

        return separator;
    }

    /// <summary>
    /// DateTime.MinValue stands for an unset date and becomes null, so the callers' fallbacks and
    /// null checks can apply.
    /// </summary>
    private static DateTime? NormalizeDate(DateTime value)
    {
        return value == DateTime.MinValue ? null : value;
    }

    /// <summary>
    /// Returns null without creating a file when the item is not a test unit. Otherwise it builds
    /// the table row by row and hands it to ExcelFillHelper.
    /// </summary>
    protected override FileInfo DoGenerateExcelFile(
        DBObjectBase item,
        Project project,
        User user,
        Cancelable cancelable)
    {
        // The full type name is needed because, inside this namespace, a bare TestUnit resolves to
        // the enclosing ...ExcelReports.TestUnit namespace.
        if (item is not SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit testUnit)
        {
            return null;
        }

        var reportTable = new DataTable(ExcelReportResources.TestUnit_TestCaseCoverage_Table_Coverage)
        {
            Locale = CultureInfo.CurrentCulture
        };

        AddCoverageColumns(reportTable);

        var primaryVariantName = project.Settings.GetPrimaryTestCaseVariantName();
        // Keyed by test case ID. Several variants of the same test case each produce a row, and
        // this lets them reuse one lookup of the variant count.
        var variantCountLookup = new Dictionary<int, int>();

        // Variants without a test case are dropped here, and test cases without a test unit are
        // skipped inside the loop, so neither produces a row. Rows keep the order of
        // ChildTestCaseVariantsDeepFlat.
        var relevantVariants = testUnit.ChildTestCaseVariantsDeepFlat
            .Where(v => v.TestCase != null)
            .Select(v => (Variant: v, TestCase: v.TestCase!))
            .ToList();

        foreach (var pair in relevantVariants)
        {
            var testCaseVariant = pair.Variant;
            var testCase = pair.TestCase;
            var currentTestUnit = testCase.TestUnit;
            if (currentTestUnit == null)
            {
                continue;
            }

            var row = reportTable.NewRow();

            // Uses the intelligent title and path when they are not blank, and otherwise the plain
            // ones.
            var testUnitName = decideNullOrWs(currentTestUnit.TitleIntelligent, currentTestUnit.Title);
            var testUnitPath = decideNullOrWs(currentTestUnit.NumberedFullVisualPath, currentTestUnit.FullVisualPath);

            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestUnit] = testUnitName;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestUnitPath] = testUnitPath;

            // The name uses null-coalescing, so a blank but non-null TitleIntelligent is kept. The
            // path falls back through both paths to this name.
            var testCaseName = testCase.TitleIntelligent ?? testCase.Title ?? string.Empty;
            var testCasePath = decideNullOrWs(testCase.NumberedFullVisualPath, testCase.FullVisualPath, testCaseName);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCaseId] = testCase.ID;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCase] = testCaseName;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCasePath] = testCasePath;

            if (!variantCountLookup.TryGetValue(testCase.ID, out var variantCount))
            {
                variantCount = testCase.Variants.Count;
                variantCountLookup[testCase.ID] = variantCount;
            }

            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCaseVariantCount] = variantCount;

            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_VariantId] = testCaseVariant.ID;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_Variant] = decideNullOrWs(testCaseVariant.TitleIntelligent, testCaseVariant.Title);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_VariantDetails] = BuildVariantDetails(testCaseVariant, primaryVariantName);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_IsPrimaryVariant] = testCaseVariant.IsPrimary;

            // The usages of the whole test case are passed in; CalculateUsageAggregates does the
            // filtering by variant.
            var coverageStats = CalculateUsageAggregates(testCaseVariant, testCase.Usages);
            var lastExecutionResult = coverageStats.LastResult;

            var lastResultMode = lastExecutionResult?.TestResult?.Mode;
            var lastExecutionDate = coverageStats.LastExecutionDate;

            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCount] = coverageStats.TotalCount;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountExecuted] = coverageStats.ExecutedCount;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountPending] = coverageStats.PendingCount;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountSuccessful] = coverageStats.SuccessfulCount;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountPartiallySuccessful] = coverageStats.PartiallySuccessfulCount;
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountFailed] = coverageStats.FailedCount;

            // The DateTime and double columns are typed, so a missing value is written as DBNull
            // rather than null.
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageOn] = lastExecutionDate.HasValue ? lastExecutionDate.Value : DBNull.Value;
            var daysSinceLastUsage = CalculateDaysSince(lastExecutionDate);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_DaysSinceLastUsage] = daysSinceLastUsage.HasValue ? daysSinceLastUsage.Value : DBNull.Value;

            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageResult] = decideNullOrWs(lastExecutionResult?.TestResult?.TitleIntelligent, lastExecutionResult?.TestResult?.Name);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageResultMode] = GetResultModeDisplayName(lastResultMode);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageTester] = decideNullOrWs(lastExecutionResult?.TestingUserDisplayName, lastExecutionResult?.TestingUserSamName);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageTestRun] = decideNullOrWs(coverageStats.LastUsage?.PlannedTestCase?.TestRun?.TitleIntelligent, coverageStats.LastUsage?.PlannedTestCase?.TestRun?.Name);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsagePlannedTestCase] = decideNullOrWs(coverageStats.LastUsage?.PlannedTestCase?.TitleIntelligent, coverageStats.LastUsage?.PlannedTestCase?.Title);
            // The duration is in minutes, rounded to two decimals, e.g. 90 seconds gives 1.5. It
            // is set whenever a last result exists, and is DBNull otherwise.
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageDurationMinutes] = lastExecutionResult != null ? Math.Round(lastExecutionResult.Duration.TotalMinutes, 2, MidpointRounding.AwayFromZero) : DBNull.Value;

            // The variant's own dates take precedence; the test case's dates are used only when
            // the variant's date is missing or MinValue.
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_CreatedOn] = decideDates(testCaseVariant.DateCreated, testCase.DateCreated);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_CreatedBy] = decideNullOrWs(testCaseVariant.UserSamNameCreated, testCase.UserSamNameCreated);
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastModifiedOn] = decideDates(testCaseVariant.DateModified, testCase.DateModified);
            // The fallback order is the variant's modifier, then the variant's creator, then the
            // test case's modifier, then the test case's creator.
            row[ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastModifiedBy] = decideNullOrWs(testCaseVariant.UserSamNameModified, testCaseVariant.UserSamNameCreated, testCaseVariant.UserSamNameModified, testCase.UserSamNameModified, testCase.UserSamNameCreated);

            reportTable.Rows.Add(row);
        }

        // The sheet header is the resource format filled with the test unit's title. The temporary
        // file path is what the method returns.
        var file = GetNewTemporaryExcelFilePath();
        var header = string.Format(CultureInfo.CurrentCulture, ExcelReportResources.TestUnit_TestCaseCoverage_Title_ForUnit, decideNullOrWs(testUnit.TitleIntelligent, testUnit.Title));

        new ExcelFillHelper().PutDataToExcel(reportTable, header, file);

        return file;
    }

    /// <summary>
    /// Returns the first date that is neither null nor DateTime.MinValue, and DBNull when there is
    /// none. DBNull fits the typed DateTime column.
    /// </summary>
    private static object decideDates(params DateTime?[] dates)
    {
        if (dates == null || dates.Length == 0)
        {
            return DBNull.Value;
        }

        foreach (var date in dates)
        {
            if (date != null && date.Value != DateTime.MinValue)
            {
                return date.Value;
            }
        }

        return DBNull.Value;
    }

    /// <summary>
    /// Returns the first string that is not null or whitespace, unchanged, and an empty string when
    /// every candidate is blank or none is given.
    /// </summary>
    private static string decideNullOrWs(params string[] ss)
    {
        if (ss == null || ss.Length == 0) return string.Empty;

        foreach (var s in ss)
            if (!string.IsNullOrWhiteSpace(s))
                return s;

        return string.Empty;
    }

    /// <summary>
    /// The rows address cells by these same resource names. A column added here without a matching
    /// row assignment stays DBNull, and the column types decide which values the row assignments
    /// can store.
    /// </summary>
    private static void AddCoverageColumns(DataTable table)
    {
        ArgumentNullException.ThrowIfNull(table);

        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestUnit, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestUnitPath, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCaseId, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCase, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCasePath, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_TestCaseVariantCount, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_VariantId, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_Variant, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_VariantDetails, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_IsPrimaryVariant, typeof(bool));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCount, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountExecuted, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountPending, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountSuccessful, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountPartiallySuccessful, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_UsageCountFailed, typeof(int));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageOn, typeof(DateTime));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_DaysSinceLastUsage, typeof(double));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageResult, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageResultMode, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageTester, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageTestRun, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsagePlannedTestCase, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastUsageDurationMinutes, typeof(double));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_CreatedOn, typeof(DateTime));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_CreatedBy, typeof(string));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastModifiedOn, typeof(DateTime));
        table.Columns.Add(ExcelReportResources.TestUnit_TestCaseCoverage_Column_LastModifiedBy, typeof(string));
    }

}
