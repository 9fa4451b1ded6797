/*
 * Builds the status-share projection of one release context. After the read checks, the context's
 * runs are narrowed to one per plan and environment, and the release overview service captures a
 * report for them. The report's counts, risk and expected findings then fill the projection.
 * Issues, failure findings and the blocked count are read only when the matching flags ask for
 * them; otherwise they stay empty or 0.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;

public static partial class StatusShareTargets
{
    /// <summary>
    /// A release share covers the context's runs: every linked plan and run must be readable, the
    /// newest linked run of each plan and environment is captured as the overview target, and the
    /// overview's risk level is the traffic light. A context without runs shares empty counts; a
    /// selection the overview refuses makes the share unavailable.
    /// </summary>
    private static StatusShareProjection? Release(Project project, User user,
        ProjectReleaseContext context, ProjectReleaseReadAccess access,
        bool includeIssues, bool includeFindings, bool forReport)
    {
        if (!CanReadAll(project, access, "TestPlans", context.TestPlanIds)
            || !CanReadAll(project, access, "TestRuns", context.TestRunIds)) return null;
        // Returning early also keeps the query below from being built with an empty "IN ()" list.
        if (context.TestRunIds.Count == 0) return new(context.Title, 0, 0, 0, null, [], []);
        // Runs 5 and 9 of plan 1 in environment 2 and run 7 of plan 1 in environment 3 give two
        // selections: run 9 (the higher ID wins) and run 7.
        var selections = Rows(project, "SELECT [ID],[TestPlanID],[TestEnvironmentID] FROM [TestRuns] "
                + $"WHERE [ID] IN ({string.Join(",", context.TestRunIds)})")
            .Select(run => new ProjectReleaseRunSelection(RetestSnapshot.Int(run, "TestPlanID"),
                RetestSnapshot.Int(run, "ID"), RetestSnapshot.Int(run, "TestEnvironmentID")))
            .GroupBy(run => (run.TestPlanId, run.EnvironmentId))
            .Select(runs => runs.OrderByDescending(run => run.TestRunId).First())
            .ToArray();
        ProjectReleaseOverviewReport report;
        // Only this exception turns into an unavailable share, the same as a refused read; any
        // other exception propagates.
        try { report = ProjectReleaseOverviewService.Capture(project, new ProjectReleaseOverviewRequest(context.Id, selections), user); }
        catch (ProjectReleaseComparisonException) { return null; }
        var risk = ProjectReleaseOverviewRisk.AssessOverview(report);
        var counts = report.Counts;
        // Only expected findings feed the issues, the listed findings and the blocked count below.
        var expected = report.Findings.Where(finding => finding.IsExpected).ToArray();
        // Issues come both from result items and from planned test cases. Distinct drops an issue
        // found through both.
        var issues = includeIssues
            ? ReadIssues(project, "RunnableTestCaseResultItems", expected.Select(finding => finding.ResultId))
                .Concat(ReadIssues(project, "RunnableTestCases", expected.Select(finding => finding.PlannedTestCaseId)))
                .Distinct().ToArray()
            : [];
        // Only failed and partial findings are listed, each titled with its mode's declared name.
        var findings = includeFindings
            ? expected.Where(finding => finding.Mode is TestResultMode.Failure or TestResultMode.Partially)
                .Select(finding => new StatusShareItem(finding.Title, finding.Mode.DeclaredName())).ToArray()
            : [];
        // TargetCompleted needs at least one source, since All over an empty list would be true.
        // Blocked is counted only for reports, over each non-executed expected finding's run and
        // variant pair.
        return new(context.Title, counts.Expected, counts.Executed, counts.Failure,
            risk.Level.ToString(), issues, findings)
        {
            Passed = counts.Success,
            Partial = counts.Partially,
            Blocked = forReport
                ? CountBlocked(project, expected.Where(finding => finding.State != ProjectReleaseExecutionState.Executed)
                    .Select(finding => (finding.TestRunId, finding.PlannedVariantId)))
                : 0,
            TargetCompleted = report.Sources.Count > 0 && report.Sources.All(source => source.RunCompleted),
            Reasons = risk.Reasons.Select(reason => new StatusShareReason(reason.Code, reason.Count)).ToArray()
        };
    }
}
