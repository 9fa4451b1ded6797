/*
 * Two immutable records carry data for a quick test result. The first holds the request, run,
 * variant, planned rows and change counts. The second reports the result item, its detail item ids
 * and the counts.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// ExistingResultItem may be null, unlike the other reference members. The counts and flags are
/// stored as given, without any checks.
/// </summary>
public sealed record QuickTestResultPreparation(
    QuickTestResultCode Code,
    TestRun TestRun,
    PlannedTestCaseVariant Variant,
    PlannedTestCaseResultItem? ExistingResultItem,
    QuickTestResultRequest Request,
    IReadOnlyList<QuickTestRowPlan> Rows,
    TestResult ExpectedResultDefinition,
    TestLibraryPromotedAttributePlan AttributePlan,
    int ChangedRowCount,
    int ChangedCellCount,
    bool CreatesResultItem,
    bool ChangesDuration);

/// <summary>
/// ResultItem cannot be null here, unlike ExistingResultItem above. ChangedAttributeCount is a
/// third count that the preparation record does not have.
/// </summary>
public sealed record QuickTestResultResult(
    QuickTestResultCode Code,
    TestRun TestRun,
    PlannedTestCaseVariant Variant,
    PlannedTestCaseResultItem ResultItem,
    IReadOnlyList<int> DetailResultItemIds,
    int ChangedRowCount,
    int ChangedCellCount,
    int ChangedAttributeCount,
    bool CreatedResultItem);
