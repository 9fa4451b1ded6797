/*
 * Carries the outcome of a test-run lifecycle operation: its code, the operation, the affected run
 * if any, its impact and an optional trash entry.
 */
using System.Text.Json.Serialization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestRunLifecycleResult(TestRunLifecycleCode Code, TestRunLifecycleOperation Operation, SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun? TestRun, TestRunLifecycleImpact Impact)
{
    public Guid? TrashEntryId { get; init; }
}
