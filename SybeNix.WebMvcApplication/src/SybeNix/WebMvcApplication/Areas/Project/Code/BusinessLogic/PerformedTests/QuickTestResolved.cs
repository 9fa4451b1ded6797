/*
 * Pairs a test run with a planned test case variant in one value.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Record equality compares Run and Variant using their own Equals.
/// </summary>
internal sealed record QuickTestResolved(
    TestRun Run,
    PlannedTestCaseVariant Variant);
