/*
 * Narrows already visible release-risk data to the plans, runs and requirements named in a scope.
 * After the null and id checks, every scope requirement must be visible. Test cases then enter
 * scope through planned cases of scoped plans, results of scoped runs or coverage links of scoped
 * requirements, and only if they are visible. Each output list keeps input order and holds only
 * items whose ids fall in the derived sets.
 */
using RuntimeWebMain.AI.History;

namespace RuntimeWebMain.AI.ReleaseRisk;

public sealed class ProjectReleaseRiskScopeProjector
{
    public ProjectReleaseRiskScopedData Project(
        ProjectReleaseRiskScope scope,
        IReadOnlyList<ProjectReleaseRiskObject> visibleRequirements,
        IReadOnlyList<ProjectReleaseRiskObject> visibleTestCases,
        IReadOnlyList<ProjectReleaseRiskCoverageLink> visibleCoverageLinks,
        IReadOnlyList<ProjectReleaseRiskPlannedTestCase> visiblePlannedTestCases,
        IReadOnlyList<ProjectHistoryPoint> visibleHistory,
        IReadOnlyList<ProjectReleaseRiskResult> visibleResults,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(scope);
        ArgumentNullException.ThrowIfNull(visibleRequirements);
        ArgumentNullException.ThrowIfNull(visibleTestCases);
        ArgumentNullException.ThrowIfNull(visibleCoverageLinks);
        ArgumentNullException.ThrowIfNull(visiblePlannedTestCases);
        ArgumentNullException.ThrowIfNull(visibleHistory);
        ArgumentNullException.ThrowIfNull(visibleResults);
        // Rejects zero, negative or duplicate ids before any filtering; empty lists pass.
        ValidateScope(scope);

        var requirementIds = scope.RequirementIds.ToHashSet();
        var runIds = scope.TestRunIds.ToHashSet();
        var planIds = scope.TestPlanIds.ToHashSet();
        var visibleRequirementIds = visibleRequirements.Select(item => item.Id).ToHashSet();
        var visibleTestCaseIds = visibleTestCases.Select(item => item.Id).ToHashSet();
        // An empty requirement set is a subset of anything and passes; scope requirement 7 against
        // visible {3, 5} throws.
        if (!requirementIds.IsSubsetOf(visibleRequirementIds))
        {
            throw new ArgumentException("Der Scope enthält keine ausschließlich sichtbaren Anforderungen.", nameof(scope));
        }

        // Example: plan 1 plans case 10, run 2 has a result for case 11 and requirement 3 links
        // case 12, giving {10, 11, 12} minus any case that is not visible.
        var testCaseIds = visiblePlannedTestCases
            .Where(item => planIds.Contains(item.TestPlanId))
            .Select(item => item.TestCaseId)
            .Concat(visibleResults.Where(result => runIds.Contains(result.TestRunId)).Select(result => result.TestCaseId))
            .Concat(visibleCoverageLinks.Where(link => requirementIds.Contains(link.RequirementId)).Select(link => link.TestCaseId))
            .Where(visibleTestCaseIds.Contains)
            .ToHashSet();
        cancellationToken.ThrowIfCancellationRequested();
        // Links need both ends in scope and results need both run and case, while history is kept
        // by its run alone.
        return new ProjectReleaseRiskScopedData(
            visibleRequirements.Where(item => requirementIds.Contains(item.Id)).ToArray(),
            visibleTestCases.Where(item => testCaseIds.Contains(item.Id)).ToArray(),
            visibleCoverageLinks.Where(link => requirementIds.Contains(link.RequirementId) && testCaseIds.Contains(link.TestCaseId)).ToArray(),
            visibleHistory.Where(item => runIds.Contains(item.TestRunId)).ToArray(),
            visibleResults.Where(item => runIds.Contains(item.TestRunId) && testCaseIds.Contains(item.TestCaseId)).ToArray());
    }

    private static void ValidateScope(ProjectReleaseRiskScope scope)
    {
        if (!ValidIds(scope.TestPlanIds) || !ValidIds(scope.TestRunIds) || !ValidIds(scope.RequirementIds))
        {
            throw new ArgumentException("Der Release-Risiko-Scope ist ungültig.", nameof(scope));
        }
    }

    /// <summary>
    /// [4, 4] fails because Distinct leaves one id against a count of two.
    /// </summary>
    private static bool ValidIds(IReadOnlyList<long> ids) => ids.All(id => id > 0) && ids.Distinct().Count() == ids.Count;
}
