/*
 * Carries the result of creating a test run: its code, the run, the impact figures and the counts
 * actually created.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    public sealed record TestRunCreationResult(
        TestRunCreationCode Code,
        TestRun TestRun,
        TestRunCreationImpact Impact,
        int CreatedUnitCount,
        int CreatedCaseCount,
        int CreatedVariantCount);
}
