/*
 * Bundles a status code, a test plan, an impact value and three case counts into one immutable
 * result.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// SkippedFrozenRunCaseCount defaults to zero, so callers that skip no cases can leave it out.
/// </summary>
public sealed record PlannedTestCaseSynchronizationResult(PlannedTestCaseSynchronizationCode Code, SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan Plan, PlannedTestCaseSynchronizationImpact Impact, int SynchronizedTemplateCaseCount, int SynchronizedTestRunCaseCount, int SkippedFrozenRunCaseCount = 0);
