using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
/// <summary>
/// Resolved (run, variant) tuple.
/// </summary>
internal sealed record TestResultItemResolved(TestRun Run, PlannedTestCaseVariant Variant);
