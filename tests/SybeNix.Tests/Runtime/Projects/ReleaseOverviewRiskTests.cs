/*
 * Assesses the release risk of an overview report built by hand. Finding creates an executed
 * finding whose mode is passed both as an enum and as its name, and Report wraps counts and
 * findings in one active release context with a single comparison source. With two Failure
 * findings among three, the assessment must be Blocking, and its first reason must be Failures
 * with a count of 2.
 */
using RuntimeWebMain.AI.ReleaseRisk;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using Xunit;

namespace SybeNix.Tests.Runtime.Projects;

public class ReleaseOverviewRiskTests
{
    /// <summary>
    /// The IDs and title of each finding are derived from the variant number, so findings 1, 2 and
    /// 3 differ from one another.
    /// </summary>
    static ProjectReleaseOverviewFinding Finding(int variant, TestResultMode mode) =>
        new(1, 10, 0, 100 + variant, variant, "Login " + variant, "", true, 1000 + variant, mode.ToString(), mode,
            ProjectReleaseExecutionState.Executed, []);

    static ProjectReleaseOverviewReport Report(ProjectReleaseOverviewCounts counts, params ProjectReleaseOverviewFinding[] findings)
    {
        var context = new ProjectReleaseContext(Guid.NewGuid(), "Release 1.0", ProjectReleaseContextKind.Release,
            ProjectReleaseContextStatus.Active, null, null, "", [1], [10], []);
        var source = new ProjectReleaseComparisonSource(1, "Plan", 10, "Run", 0, "", 0, ProjectReleaseScopeSource.CurrentTemplate, true);
        return new(1, DateTime.UtcNow, Guid.NewGuid(), context, counts, [source], [], findings, null, "",
            new([1], [10], [], [], [], []));
    }

    [Fact]
    public void A_run_with_failures_blocks_the_release()
    {
        var report = Report(new(3, 3, 1, 2, 0, 0, 0, 0, 0, 0, 0),
            Finding(1, TestResultMode.Success), Finding(2, TestResultMode.Failure), Finding(3, TestResultMode.Failure));

        var risk = ProjectReleaseOverviewRisk.AssessOverview(report);

        Assert.Equal(ProjectReleaseRiskLevel.Blocking, risk.Level);
        // Only the first reason is checked, so a change in the order of the reasons would break
        // this assertion.
        Assert.Equal(new ProjectReleaseOverviewRiskReason("Failures", 2), risk.Reasons[0]);
    }
}
