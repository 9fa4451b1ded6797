/*
 * Ranks the planned test cases of a test plan and marks which ones are selected as regression
 * candidates within a count budget. Analyze validates the input and folds the visible executions
 * into a run history per test case id. It flags a candidate as mandatory when it links to the
 * requested requirement, to a release-context requirement, or to a change impact, and sorts all
 * candidates by a fixed tie-break chain. Every mandatory candidate is selected, and the remaining
 * budget goes to the top-ranked others. Each result item lists its reasons in a set order, and the
 * result lists the data the input could not provide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RuntimeWebMain.AI.TestSelection;

/// <summary>
/// Ordnet die geplanten Testfälle eines Testplans als Regressionskandidaten ein.
/// Die Analyse enthält keine Risiko- oder Abdeckungsschätzung.
/// </summary>
public sealed class ProjectAiTestSelectionAnalyzer {
    /// <summary>
    /// Validation runs before any lookup is built. The dictionaries below depend on its uniqueness
    /// checks, so a duplicate impact is rejected there and never reaches ToDictionary.
    /// </summary>
    public ProjectAiTestSelectionResult Analyze(
        ProjectAiTestSelectionInput input,
        CancellationToken cancellationToken = default) {
        ArgumentNullException.ThrowIfNull(input);
        Validate(input);
        cancellationToken.ThrowIfCancellationRequested();

        // Histories are keyed by TestCaseId, not PlannedTestCaseId. Two planned entries of the
        // same test case therefore share one history.
        var histories = BuildHistories(input, cancellationToken);
        var releaseContextRequirementIds = input.ReleaseContextRequirementIds.ToHashSet();
        var changeImpacts = input.ChangeImpacts.ToDictionary(item => item.TestCaseId);
        // Sort keys, in order: mandatory first, then direct change mapping, then requirement
        // change mapping, then a failed latest run, then more failed runs, then never executed,
        // then the oldest last run. Never-executed items map to DateTime.MinValue, so they also
        // sort as oldest. PlannedTestCaseId, which is unique per candidate, settles any remaining
        // tie, so the order is deterministic.
        var ranked = input.Candidates
            .Select(candidate => CreateRankedCandidate(
                candidate,
                input.RequirementId,
                releaseContextRequirementIds,
                changeImpacts,
                histories))
            .OrderByDescending(item => item.IsMandatory)
            .ThenByDescending(item => item.IsDirectChangeMapping)
            .ThenByDescending(item => item.IsRequirementChangeMapping)
            .ThenByDescending(item => item.LatestOutcome == ProjectAiTestSelectionOutcome.Failure)
            .ThenByDescending(item => item.VisibleFailureCount)
            .ThenByDescending(item => item.VisibleExecutionCount == 0)
            .ThenBy(item => item.LastExecutedUtc ?? DateTime.MinValue)
            .ThenBy(item => item.Candidate.PlannedTestCaseId)
            .ToArray();
        // Mandatory candidates are selected even when they alone exceed MaximumSelectedCount.
        var selectedIds = ranked
            .Where(item => item.IsMandatory)
            .Select(item => item.Candidate.PlannedTestCaseId)
            .ToHashSet();
        var mandatoryCount = selectedIds.Count;
        // Example: with a maximum of 10 and 3 mandatory candidates, the 7 best non-mandatory ones
        // are taken. With 12 mandatory candidates the budget clamps to 0, and all 12 stay
        // selected.
        var remainingBudget = Math.Max(0, input.MaximumSelectedCount - mandatoryCount);
        selectedIds = selectedIds
            .Concat(ranked
                .Where(item => !item.IsMandatory)
                .Take(remainingBudget)
                .Select(item => item.Candidate.PlannedTestCaseId))
            .ToHashSet();
        // Items keep the ranked order, including unselected ones, so callers see the full ranking.
        var items = ranked.Select(item => ToResultItem(item, selectedIds.Contains(item.Candidate.PlannedTestCaseId))).ToArray();

        return new ProjectAiTestSelectionResult(
            "project-ai-test-selection/v3",
            input.TestPlanId,
            input.ReleaseContextId,
            input.ChangeManifestId,
            input.RequirementId,
            input.MaximumSelectedCount,
            input.GeneratedUtc,
            items,
            CreateDataGaps(input, items, mandatoryCount));
    }

    /// <summary>
    /// Only executions whose test case belongs to a candidate are counted. Each test run counts
    /// once, however many executions it holds.
    /// </summary>
    private static IReadOnlyDictionary<int, CandidateHistory> BuildHistories(
        ProjectAiTestSelectionInput input,
        CancellationToken cancellationToken) {
        var knownTestCaseIds = input.Candidates.Select(item => item.TestCaseId).ToHashSet();
        return input.Executions
            .Where(execution => knownTestCaseIds.Contains(execution.TestCaseId))
            .GroupBy(execution => execution.TestCaseId)
            .ToDictionary(group => group.Key, group => {
                cancellationToken.ThrowIfCancellationRequested();
                // A run with several executions takes its latest CompletedUtc and the highest
                // Outcome value by enum order. Runs are then sorted newest first, so the first
                // element is the latest run.
                var runs = group
                    .GroupBy(execution => execution.TestRunId)
                    .Select(run => new VisibleRun(
                        run.Max(execution => execution.CompletedUtc),
                        run.Max(execution => execution.Outcome)))
                    .OrderByDescending(run => run.CompletedUtc)
                    .ToArray();
                // FailureCount counts runs, not executions. A run with two failed executions adds
                // one.
                return new CandidateHistory(
                    runs.Length,
                    runs.Count(run => run.Outcome == ProjectAiTestSelectionOutcome.Failure),
                    runs.FirstOrDefault());
            });
    }

    /// <summary>
    /// Builds the flags and history figures that the ranking in Analyze and the reasons in
    /// ToResultItem read.
    /// </summary>
    private static RankedCandidate CreateRankedCandidate(
        ProjectAiTestSelectionCandidate candidate,
        int? requirementId,
        IReadOnlySet<int> releaseContextRequirementIds,
        IReadOnlyDictionary<int, ProjectAiTestSelectionChangeImpact> changeImpacts,
        IReadOnlyDictionary<int, CandidateHistory> histories) {
        // The direct link and the release-context link exclude each other. The release-context
        // link is only checked when no requirement is given.
        var isDirectRequirement = requirementId.HasValue && candidate.RequirementIds.Contains(requirementId.Value);
        // Validate rejects release-context ids without a release context, so this set is empty,
        // and the flag false, when no release context exists.
        var isReleaseContextRequirement = !requirementId.HasValue &&
            candidate.RequirementIds.Any(releaseContextRequirementIds.Contains);
        // A candidate with no visible executions gets the shared empty history: zero counts and no
        // latest run.
        var history = histories.GetValueOrDefault(candidate.TestCaseId) ?? CandidateHistory.Empty;
        var impact = changeImpacts.GetValueOrDefault(candidate.TestCaseId);
        return new RankedCandidate(
            candidate,
            isDirectRequirement || isReleaseContextRequirement || impact is not null,
            isDirectRequirement,
            isReleaseContextRequirement,
            impact?.IsDirectMapping ?? false,
            impact?.IsRequirementMapping ?? false,
            history.ExecutionCount,
            history.FailureCount,
            history.Latest?.CompletedUtc,
            history.Latest?.Outcome);
    }

    /// <summary>
    /// Builds the reasons in a fixed order: requirement link, change mappings, failure signals,
    /// execution age, and always, as the last entry, the budget outcome.
    /// </summary>
    private static ProjectAiTestSelectionItem ToResultItem(RankedCandidate item, bool selected) {
        var reasons = new List<ProjectAiTestSelectionReason>();
        if (item.IsReleaseContextRequirement)
            reasons.Add(ProjectAiTestSelectionReason.ReleaseContextRequirementLink);
        else if (item.IsDirectRequirement)
            reasons.Add(ProjectAiTestSelectionReason.DirectRequirementLink);
        if (item.IsDirectChangeMapping)
            reasons.Add(ProjectAiTestSelectionReason.ChangeManifestDirectMapping);
        if (item.IsRequirementChangeMapping)
            reasons.Add(ProjectAiTestSelectionReason.ChangeManifestRequirementMapping);
        if (item.LatestOutcome == ProjectAiTestSelectionOutcome.Failure)
            reasons.Add(ProjectAiTestSelectionReason.LatestVisibleFailure);
        if (item.VisibleFailureCount > 0)
            reasons.Add(ProjectAiTestSelectionReason.HistoricalVisibleFailures);
        // OlderVisibleExecution is only given to executed, selected, non-mandatory items without a
        // failed latest run. For these, execution age was what placed them within the budget.
        if (item.VisibleExecutionCount == 0)
            reasons.Add(ProjectAiTestSelectionReason.NeverExecuted);
        else if (selected && !item.IsMandatory &&
            item.LatestOutcome != ProjectAiTestSelectionOutcome.Failure) {
            reasons.Add(ProjectAiTestSelectionReason.OlderVisibleExecution);
        }
        // Mandatory items are always selected, so they get SelectedWithinBudget even when the
        // mandatory count exceeds the budget.
        reasons.Add(selected
            ? ProjectAiTestSelectionReason.SelectedWithinBudget
            : ProjectAiTestSelectionReason.BudgetLimitReached);
        return new ProjectAiTestSelectionItem(
            item.Candidate.PlannedTestCaseId,
            item.Candidate.TestCaseId,
            item.Candidate.Title,
            item.Candidate.Url,
            selected,
            item.IsMandatory,
            item.VisibleExecutionCount,
            item.VisibleFailureCount,
            item.LastExecutedUtc,
            item.LatestOutcome,
            reasons) {
            RequirementIds = item.Candidate.RequirementIds.ToArray()
        };
    }

    /// <summary>
    /// The first three gaps are always reported, because the input never carries that data.
    /// </summary>
    private static IReadOnlyList<ProjectAiTestSelectionDataGap> CreateDataGaps(
        ProjectAiTestSelectionInput input,
        IReadOnlyList<ProjectAiTestSelectionItem> items,
        int mandatoryCount) {
        var gaps = new List<ProjectAiTestSelectionDataGap> {
            ProjectAiTestSelectionDataGap.CriticalityUnavailable,
            ProjectAiTestSelectionDataGap.DefectSeverityUnavailable,
            ProjectAiTestSelectionDataGap.VisibilityScopedHistory
        };
        // Gaps inserted at index 0 go ahead of the fixed gaps. The release-context gap is inserted
        // after the change-set gap, so it ends up first.
        if (!input.ChangeManifestId.HasValue) {
            gaps.Insert(0, ProjectAiTestSelectionDataGap.ChangeSetUnavailable);
        } else {
            if (input.UnmappedChangedPathCount > 0)
                gaps.Add(ProjectAiTestSelectionDataGap.ChangeManifestHasUnmappedPaths);
            // Only checked when a change manifest exists. Without one, Validate already requires
            // that there are no impacts.
            if (input.ChangeImpacts.Count == 0)
                gaps.Add(ProjectAiTestSelectionDataGap.ChangeManifestHasNoVisibleImpact);
        }
        if (!input.ReleaseContextId.HasValue) {
            gaps.Insert(0, ProjectAiTestSelectionDataGap.ReleaseContextUnavailable);
        } else if (input.ReleaseContextRequirementIds.Count == 0) {
            gaps.Insert(0, ProjectAiTestSelectionDataGap.ReleaseContextHasNoVisibleRequirements);
        }
        if (items.Count == 0) gaps.Add(ProjectAiTestSelectionDataGap.NoVisibleCandidates);
        // Validate rejects executions for unknown test cases, so this is zero only when no
        // execution was passed at all.
        if (input.Executions.Count == 0) gaps.Add(ProjectAiTestSelectionDataGap.NoVisibleExecutionHistory);
        // This gap means a requirement is given but no candidate links to it directly. Impacts also make a
        // candidate mandatory, so a mandatoryCount above zero does not prove a direct link exists.
        if (input.RequirementId.HasValue &&
            !input.Candidates.Any(candidate => candidate.RequirementIds.Contains(input.RequirementId.Value))) {
            gaps.Add(ProjectAiTestSelectionDataGap.NoDirectRequirementLinks);
        }
        // This matches the case where the remaining budget in Analyze was clamped to zero.
        if (mandatoryCount > input.MaximumSelectedCount) {
            gaps.Add(ProjectAiTestSelectionDataGap.MandatoryCandidatesExceedBudget);
        }
        return gaps;
    }

    /// <summary>
    /// Throws on the first violated rule and returns nothing. Every later step in Analyze relies on
    /// these checks having passed.
    /// </summary>
    private static void Validate(ProjectAiTestSelectionInput input) {
        if (input.TestPlanId <= 0)
            throw new ArgumentOutOfRangeException(nameof(input));
        // An empty Guid counts as invalid, and only null means "no release context".
        // Release-context requirement ids must be positive and distinct, and may only be given
        // together with a release context. When both a release context and a requirement are
        // given, the requirement must be one of its ids.
        if (input.ReleaseContextId == Guid.Empty ||
            input.ReleaseContextRequirementIds.Any(id => id <= 0) ||
            input.ReleaseContextRequirementIds.Distinct().Count() !=
                input.ReleaseContextRequirementIds.Count ||
            (!input.ReleaseContextId.HasValue && input.ReleaseContextRequirementIds.Count > 0) ||
            (input.ReleaseContextId.HasValue && input.RequirementId.HasValue &&
                !input.ReleaseContextRequirementIds.Contains(input.RequirementId.Value))) {
            throw new ArgumentException("Der Release-Kontext ist ungültig.", nameof(input));
        }
        // Impacts and unmapped paths need a change manifest. An empty Guid is rejected in the same
        // way as for the release context.
        if (input.ChangeManifestId == Guid.Empty ||
            input.UnmappedChangedPathCount < 0 ||
            (!input.ChangeManifestId.HasValue &&
                (input.ChangeImpacts.Count > 0 || input.UnmappedChangedPathCount > 0))) {
            throw new ArgumentException("Der Änderungssatz ist ungültig.", nameof(input));
        }
        // A null RequirementId passes, because the pattern never matches null.
        // MaximumSelectedCount must be between 1 and 200, and there may be at most 2000
        // candidates.
        if (input.RequirementId is <= 0 || input.MaximumSelectedCount is < 1 or > 200)
            throw new ArgumentOutOfRangeException(nameof(input));
        if (input.GeneratedUtc == default || input.GeneratedUtc.Kind != DateTimeKind.Utc)
            throw new ArgumentException("Der Datenstand muss ein UTC-Zeitpunkt sein.", nameof(input));
        if (input.Candidates.Count > 2000)
            throw new ArgumentOutOfRangeException(nameof(input));

        var plannedIds = new HashSet<int>();
        var testCaseIds = new HashSet<int>();
        foreach (var candidate in input.Candidates) {
            ArgumentNullException.ThrowIfNull(candidate);
            // PlannedTestCaseId must be unique, but TestCaseId may repeat across candidates.
            // Requirement ids per candidate must be positive and distinct.
            if (candidate.PlannedTestCaseId <= 0 || candidate.TestCaseId <= 0 ||
                string.IsNullOrWhiteSpace(candidate.Title) || string.IsNullOrWhiteSpace(candidate.Url) ||
                !plannedIds.Add(candidate.PlannedTestCaseId) ||
                candidate.RequirementIds.Any(id => id <= 0) ||
                candidate.RequirementIds.Distinct().Count() != candidate.RequirementIds.Count) {
                throw new ArgumentException("Ein Testauswahl-Kandidat ist ungültig.", nameof(input));
            }
            testCaseIds.Add(candidate.TestCaseId);
        }
        // Each execution must belong to a candidate's test case, have a UTC completion time that
        // is not the default value, and have a defined Outcome.
        foreach (var execution in input.Executions) {
            ArgumentNullException.ThrowIfNull(execution);
            if (execution.TestCaseId <= 0 || execution.TestRunId <= 0 ||
                !testCaseIds.Contains(execution.TestCaseId) || execution.CompletedUtc == default ||
                execution.CompletedUtc.Kind != DateTimeKind.Utc ||
                !Enum.IsDefined(execution.Outcome)) {
                throw new ArgumentException("Eine sichtbare Testausführung ist ungültig.", nameof(input));
            }
        }
        // At most one impact per test case, and each impact must set at least one of the two
        // mapping flags.
        var impactedIds = new HashSet<int>();
        foreach (var impact in input.ChangeImpacts) {
            ArgumentNullException.ThrowIfNull(impact);
            if (!testCaseIds.Contains(impact.TestCaseId) ||
                !impactedIds.Add(impact.TestCaseId) ||
                (!impact.IsDirectMapping && !impact.IsRequirementMapping)) {
                throw new ArgumentException("Eine sichtbare Änderungsauswirkung ist ungültig.", nameof(input));
            }
        }
    }

    /// <summary>
    /// One test run after its executions have been merged.
    /// </summary>
    private sealed record VisibleRun(DateTime CompletedUtc, ProjectAiTestSelectionOutcome Outcome);

    /// <summary>
    /// The run count, the failed-run count and the latest run for one test case.
    /// </summary>
    private sealed record CandidateHistory(
        int ExecutionCount,
        int FailureCount,
        VisibleRun? Latest) {
        /// <summary>
        /// A single shared instance for candidates with no history. The record is immutable, so
        /// sharing it is harmless.
        /// </summary>
        public static CandidateHistory Empty { get; } = new(0, 0, null);
    }

    /// <summary>
    /// Holds the candidate with every value that the sort chain and ToResultItem read.
    /// </summary>
    private sealed record RankedCandidate(
        ProjectAiTestSelectionCandidate Candidate,
        bool IsMandatory,
        bool IsDirectRequirement,
        bool IsReleaseContextRequirement,
        bool IsDirectChangeMapping,
        bool IsRequirementChangeMapping,
        int VisibleExecutionCount,
        int VisibleFailureCount,
        DateTime? LastExecutedUtc,
        ProjectAiTestSelectionOutcome? LatestOutcome);
}
