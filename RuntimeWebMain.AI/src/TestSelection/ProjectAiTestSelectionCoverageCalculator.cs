/*
 * Attaches requirement coverage to an existing selection result and returns a copy in which item
 * order and the recommendation and mandatory flags are unchanged. Apply validates its inputs,
 * settles which planned case ids count as selected, indexes items by requirement, builds one
 * coverage row per requirement and rolls those rows into a summary.
 */
namespace RuntimeWebMain.AI.TestSelection;

/// <summary>Adds coverage metadata without recalculating selection order or mandatory sets.</summary>
public static class ProjectAiTestSelectionCoverageCalculator
{
    public static ProjectAiTestSelectionResult Apply(
        ProjectAiTestSelectionResult result, IReadOnlyList<ProjectAiTestSelectionRequirement> requirements,
        string scope, bool candidateLimitReached, IReadOnlyList<int>? selectedPlannedCaseIds = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(result);
        ArgumentNullException.ThrowIfNull(requirements);
        // Scope must be one of four fixed strings, and requirement ids must be positive and
        // unique; the exception text is the member name "InvalidContext", not resolved text.
        if (scope is not ("focus" or "release-context" or "project" or "disabled") ||
            requirements.Any(r => r.RequirementId <= 0) || requirements.Select(r => r.RequirementId).Distinct().Count() != requirements.Count)
            throw new ProjectAiTestSelectionException(nameof(ProjectAiTestSelectionLocalization.InvalidContext));
        // With no explicit list, the selection defaults to recommended items in their existing
        // order, capped at 200.
        int[] selectedIds = selectedPlannedCaseIds?.ToArray() ?? result.Items.Where(i => i.IsRecommended).Take(200).Select(i => i.PlannedTestCaseId).ToArray();
        HashSet<int> known = result.Items.Select(i => i.PlannedTestCaseId).ToHashSet();
        // Every selected id must be positive, present among the result items and unique, with at
        // most 200 in total.
        if (selectedIds.Length > 200 || selectedIds.Any(id => id <= 0 || !known.Contains(id)) || selectedIds.Distinct().Count() != selectedIds.Length)
            throw new ProjectAiTestSelectionException(nameof(ProjectAiTestSelectionLocalization.InvalidSelection));
        HashSet<int> selectedSet = selectedIds.ToHashSet();
        Dictionary<int, List<ProjectAiTestSelectionItem>> byRequirement = new();
        foreach (ProjectAiTestSelectionItem item in result.Items)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Distinct stops an item that lists a requirement twice from appearing twice among
            // that requirement's candidates.
            foreach (int requirementId in item.RequirementIds.Distinct())
            {
                if (!byRequirement.TryGetValue(requirementId, out List<ProjectAiTestSelectionItem>? candidates)) byRequirement[requirementId] = candidates = new();
                candidates.Add(item);
            }
        }
        ProjectAiTestSelectionRequirementCoverage[] coverage = requirements.Select(requirement =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            List<ProjectAiTestSelectionItem> candidates = byRequirement.GetValueOrDefault(requirement.RequirementId) ?? new();
            bool selectedCovered = candidates.Any(i => selectedSet.Contains(i.PlannedTestCaseId));
            // Precedence: a selected candidate gives null; otherwise any candidate gives
            // "not-selected"; with no candidates, the limit flag picks "candidate-limit" over
            // "no-visible-candidate".
            string? reason = selectedCovered ? null : candidates.Count > 0 ? "not-selected" : candidateLimitReached ? "candidate-limit" : "no-visible-candidate";
            return new ProjectAiTestSelectionRequirementCoverage(requirement.RequirementId, requirement.Title,
                candidates.Select(i => i.PlannedTestCaseId).Order().ToArray(), candidates.Any(i => i.IsRecommended), selectedCovered, reason);
        }).ToArray();
        int covered = coverage.Count(r => r.IsSelectedCovered);
        // The percentage stays null when the limit was hit or there are no requirements; 3 of 4
        // covered gives 75.0. The mandatory count is mandatory items missing from the selection.
        return result with
        {
            CandidateLimitReached = candidateLimitReached, SelectedPlannedTestCaseIds = selectedIds,
            Coverage = new ProjectAiTestSelectionCoverage(scope, !candidateLimitReached, coverage.Length,
                coverage.Count(r => r.IsRecommendedCovered), covered, selectedIds.Length,
                result.Items.Count(i => i.IsMandatory && !selectedSet.Contains(i.PlannedTestCaseId)),
                !candidateLimitReached && coverage.Length > 0 ? 100.0 * covered / coverage.Length : null,
                coverage)
        };
    }
}
