/*
 * Answers a what-if question about release risk: it analyzes the input as it is, builds a modified
 * copy under one chosen assumption, analyzes that copy too, and pairs each signal from both runs
 * by its code. Analyze runs the analyzer once on the real input, asks Prepare for a modified input
 * plus a status, and runs the analyzer a second time unless the scenario cannot be simulated. The
 * copy is built with record `with` expressions and new arrays. The result exposes both snapshots,
 * the number of items the assumption changed, and a per-signal change label.
 */
using RuntimeWebMain.AI.History;

namespace RuntimeWebMain.AI.ReleaseRisk;

/// <summary>A bounded non-historical scenario for one existing release-risk signal.</summary>
public enum ProjectReleaseRiskCounterfactualAssumption
{
    /// <summary>
    /// Turns every result of the focus run whose outcome is None into Success.
    /// </summary>
    AllNotTestedResultsSucceed = 0,
    /// <summary>
    /// Turns every result of the focus run whose outcome is Failure into Success.
    /// </summary>
    AllFailedResultsSucceed = 1,
    /// <summary>
    /// Links every requirement that has no coverage link to the visible test case with the lowest
    /// Id.
    /// </summary>
    AllVisibleRequirementsCovered = 2,
    /// <summary>
    /// Empties the unmapped-path list of the active change manifest.
    /// </summary>
    AllChangedPathsMapped = 3,
}

/// <summary>Caller-selected unconfirmed evidence scenario. It names no stored row.</summary>
public sealed record ProjectReleaseRiskCounterfactualRequest(
    ProjectReleaseRiskCounterfactualAssumption Assumption);

/// <summary>Operational coverage status for one counterfactual scenario.</summary>
public enum ProjectReleaseRiskCounterfactualStatus
{
    /// <summary>
    /// Simulated means items were changed; AlreadySatisfied means nothing matched but the unchanged
    /// input is still reanalyzed; NotSimulatable means no second analysis ran and ReasonCode says
    /// why.
    /// </summary>
    Simulated,
    AlreadySatisfied,
    NotSimulatable,
}

/// <summary>Signal delta between the current and the simulated snapshot.</summary>
public enum ProjectReleaseRiskCounterfactualChange
{
    /// <summary>
    /// Classify checks these in order: assessability first, then field-by-field equality, then
    /// severity rank. NotSimulated is used only when the scenario is NotSimulatable.
    /// </summary>
    BecameAssessable,
    BecameUnassessable,
    Unchanged,
    Improved,
    Worsened,
    Changed,
    NotSimulated,
}

/// <summary>
/// Simulated is null only in NotSimulatable results, where Change is NotSimulated.
/// </summary>
public sealed record ProjectReleaseRiskCounterfactualComparison(
    string SignalCode,
    ProjectReleaseRiskSignal? Current,
    ProjectReleaseRiskSignal? Simulated,
    ProjectReleaseRiskCounterfactualChange Change)
{
    /// <summary>The names of the second copy of this record: before and after values of the signal.</summary>
    public ProjectReleaseRiskSignal? Before => Current;
    public ProjectReleaseRiskSignal? After => Simulated;
}

/// <summary>Counterfactual result. Current data is never mutated.</summary>
public sealed record ProjectReleaseRiskCounterfactualResult(
    ProjectReleaseRiskCounterfactualAssumption Assumption,
    ProjectReleaseRiskCounterfactualStatus Status,
    string ReasonCode,
    long SimulatedTargetCount,
    ProjectReleaseRiskSnapshot Current,
    ProjectReleaseRiskSnapshot? Simulated,
    IReadOnlyList<ProjectReleaseRiskCounterfactualComparison> Comparisons)
{
    /// <summary>
    /// The names of the second copy of this record: the Baseline snapshot (the current one) and the
    /// count of targets.
    /// </summary>
    public ProjectReleaseRiskSnapshot Baseline => Current;
    public long TargetCount => SimulatedTargetCount;

    /// <summary>
    /// True only when the current classification is a real problem and the simulated one ranks
    /// strictly lower. For example, current NewlyFailing (3) and simulated IncompleteCoverage (1)
    /// gives true, while a null simulated snapshot gives false.
    /// </summary>
    public bool DetectedProblemResolved =>
        Current.Classification != ProjectReleaseRiskClassification.NoMeaningfulChange &&
        Current.Classification != ProjectReleaseRiskClassification.InsufficientData &&
        Simulated != null &&
        Rank(Simulated.Classification) < Rank(Current.Classification);

    /// <summary>
    /// Any classification not listed here ranks 0, so a current classification at rank 0 can never
    /// count as resolved.
    /// </summary>
    private static int Rank(ProjectReleaseRiskClassification value) => value switch
    {
        ProjectReleaseRiskClassification.ActionRequired => 4,
        ProjectReleaseRiskClassification.NewlyFailing => 3,
        ProjectReleaseRiskClassification.NewlyLessStable => 2,
        ProjectReleaseRiskClassification.IncompleteCoverage => 1,
        _ => 0,
    };
}

/// <summary>
/// Non-mutating what-if calculator. It runs the release-risk analyzer on the current input and
/// on a simulated copy of it, then compares the resulting signals.
/// </summary>
public sealed class ProjectReleaseRiskCounterfactualAnalyzer
{
    public ProjectReleaseRiskCounterfactualResult Analyze(
        ProjectReleaseRiskInput input,
        ProjectReleaseRiskCounterfactualRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(request);
        // Rejects values cast from integers outside the four declared assumptions, such as
        // (ProjectReleaseRiskCounterfactualAssumption)7, before any analysis runs.
        if (!Enum.IsDefined(request.Assumption))
            throw new ArgumentOutOfRangeException(nameof(request));
        var analyzer = new ProjectReleaseRiskAnalyzer();
        ProjectReleaseRiskSnapshot current = analyzer.Analyze(input, cancellationToken);
        // The snapshot just computed is passed in because the outcome scenarios need its FocusRun
        // to know which run to rewrite.
        PreparedSimulation prepared = Prepare(input, current, request.Assumption);
        if (prepared.Status == ProjectReleaseRiskCounterfactualStatus.NotSimulatable)
        {
            // With no second analysis, the target count is 0, the simulated snapshot is null, and
            // each current signal is reported unchanged against null.
            return new ProjectReleaseRiskCounterfactualResult(
                request.Assumption,
                prepared.Status,
                prepared.ReasonCode,
                0,
                current,
                null,
                current.Signals.Select(signal => new ProjectReleaseRiskCounterfactualComparison(
                    signal.Code,
                    signal,
                    null,
                    ProjectReleaseRiskCounterfactualChange.NotSimulated)).ToArray());
        }
        // AlreadySatisfied also reaches this point, so the caller still receives a simulated
        // snapshot and comparisons for an unchanged input.
        ProjectReleaseRiskSnapshot simulated = analyzer.Analyze(
            prepared.Input,
            cancellationToken);
        IReadOnlyList<ProjectReleaseRiskCounterfactualComparison> comparisons =
            Compare(current, simulated);
        return new ProjectReleaseRiskCounterfactualResult(
            request.Assumption,
            prepared.Status,
            "none",
            prepared.TargetCount,
            current,
            simulated,
            comparisons);
    }

    private static PreparedSimulation Prepare(
        ProjectReleaseRiskInput input,
        ProjectReleaseRiskSnapshot baseline,
        ProjectReleaseRiskCounterfactualAssumption assumption)
    {
        // The default arm throws only for undeclared values, which Analyze has already rejected.
        return assumption switch
        {
            ProjectReleaseRiskCounterfactualAssumption.AllNotTestedResultsSucceed =>
                PrepareResultOutcome(
                    input,
                    baseline,
                    ProjectHistoryOutcome.None),
            ProjectReleaseRiskCounterfactualAssumption.AllFailedResultsSucceed =>
                PrepareResultOutcome(
                    input,
                    baseline,
                    ProjectHistoryOutcome.Failure),
            ProjectReleaseRiskCounterfactualAssumption.AllVisibleRequirementsCovered =>
                PrepareCoverage(input),
            ProjectReleaseRiskCounterfactualAssumption.AllChangedPathsMapped =>
                PrepareChangeCoverage(input),
            _ => throw new ArgumentOutOfRangeException(nameof(assumption)),
        };
    }

    private static PreparedSimulation PrepareResultOutcome(
        ProjectReleaseRiskInput input,
        ProjectReleaseRiskSnapshot baseline,
        ProjectHistoryOutcome sourceOutcome)
    {
        // Only the focus run chosen by the baseline analysis is rewritten; other runs keep their
        // recorded outcomes.
        ProjectHistoryPoint? focus = baseline.FocusRun;
        if (focus == null)
            return NotSimulatable(input, "no_completed_run");
        // Collecting IDs into a set makes the target count the number of distinct matching result
        // IDs.
        HashSet<long> targets = input.Results
            .Where(item => item.TestRunId == focus.TestRunId && item.Outcome == sourceOutcome)
            .Select(item => item.ResultId)
            .ToHashSet();
        if (targets.Count == 0)
            return AlreadySatisfied(input);
        // Results are matched by ResultId alone; each match keeps every field except Outcome.
        ProjectReleaseRiskResult[] results = input.Results
            .Select(item => targets.Contains(item.ResultId)
                ? item with { Outcome = ProjectHistoryOutcome.Success }
                : item)
            .ToArray();
        // The focus run's history point is rebuilt from the rewritten results so that its counts
        // and rates agree with what the second analysis reads.
        ProjectHistoryPoint[] metrics = input.TestRunHistory
            .Select(item => item.TestRunId != focus.TestRunId
                ? item
                : Recalculate(
                    item,
                    results.Where(result => result.TestRunId == item.TestRunId)))
            .ToArray();
        var simulated = input with { Results = results, TestRunHistory = metrics };
        return Simulated(simulated, targets.Count);
    }

    private static PreparedSimulation PrepareCoverage(ProjectReleaseRiskInput input)
    {
        if (!input.RequirementsEnabled)
            return NotSimulatable(input, "requirements_disabled");
        if (input.Requirements.Count == 0)
            return NotSimulatable(input, "no_visible_requirements");
        // A requirement counts as covered when it has at least one link, whichever test case that
        // link points to.
        HashSet<long> covered = input.CoverageLinks.Select(item => item.RequirementId).ToHashSet();
        ProjectReleaseRiskObject[] missing = input.Requirements
            .Where(item => !covered.Contains(item.Id))
            .ToArray();
        if (missing.Length == 0)
            return AlreadySatisfied(input);
        // Ordering by Id makes the choice of test case the same for identical input. For example,
        // with 5 requirements of which 3 are covered, 2 links to this case are added and the
        // target count is 2.
        ProjectReleaseRiskObject? testCase = input.TestCases.OrderBy(item => item.Id).FirstOrDefault();
        if (testCase == null)
            return NotSimulatable(input, "no_visible_test_case");
        // Existing links are kept, and the new ones are appended after them.
        ProjectReleaseRiskCoverageLink[] links = input.CoverageLinks
            .Concat(missing.Select(requirement =>
                new ProjectReleaseRiskCoverageLink(requirement.Id, testCase.Id)))
            .ToArray();
        return Simulated(input with { CoverageLinks = links }, missing.Length);
    }

    private static PreparedSimulation PrepareChangeCoverage(
        ProjectReleaseRiskInput input)
    {
        // Authorization is checked before the manifest, so an unauthorized caller gets that reason
        // even when no manifest exists.
        if (!input.ChangeIntelligenceAuthorized)
            return NotSimulatable(input, "change_intelligence_not_authorized");
        if (input.ChangeCoverage == null)
            return NotSimulatable(input, "no_active_change_manifest");
        if (input.ChangeCoverage.UnmappedPaths.Count == 0)
            return AlreadySatisfied(input);
        // The target count is the number of paths removed; they are dropped, not moved to any
        // mapped list.
        int target = input.ChangeCoverage.UnmappedPaths.Count;
        return Simulated(input with
        {
            ChangeCoverage = input.ChangeCoverage with { UnmappedPaths = Array.Empty<string>() },
        }, target);
    }

    /// <summary>
    /// Every field of the point other than these counts and rates is carried over unchanged by the
    /// `with` expression.
    /// </summary>
    private static ProjectHistoryPoint Recalculate(
        ProjectHistoryPoint point,
        IEnumerable<ProjectReleaseRiskResult> source)
    {
        ProjectReleaseRiskResult[] results = source.ToArray();
        // Outcomes outside the four named ones add to the total but to no category count. For
        // example, 6 success, 1 partial, 2 failed and 1 not tested out of 10 give a success rate
        // of 60.0 and a completeness of 90.0. After AllFailedResultsSucceed these become 8 success
        // and 0 failed, which gives 80.0 and 90.0.
        long total = results.LongCount();
        long success = results.LongCount(item => item.Outcome == ProjectHistoryOutcome.Success);
        long partial = results.LongCount(item => item.Outcome == ProjectHistoryOutcome.Partially);
        long failed = results.LongCount(item => item.Outcome == ProjectHistoryOutcome.Failure);
        long notTested = results.LongCount(item => item.Outcome == ProjectHistoryOutcome.None);
        return point with
        {
            TotalResultCount = total,
            SuccessfulCount = success,
            PartiallySuccessfulCount = partial,
            FailedCount = failed,
            NotTestedCount = notTested,
            SuccessRatePercent = Percentage(success, total),
            PartialRatePercent = Percentage(partial, total),
            FailureRatePercent = Percentage(failed, total),
            DataCompletenessPercent = Percentage(total - notTested, total) ?? 0m,
        };
    }

    private static IReadOnlyList<ProjectReleaseRiskCounterfactualComparison> Compare(
        ProjectReleaseRiskSnapshot current,
        ProjectReleaseRiskSnapshot simulated)
    {
        // Both snapshots must carry each signal code exactly once: a duplicate code here, or a
        // current code missing from the simulated snapshot below, throws.
        Dictionary<string, ProjectReleaseRiskSignal> after = simulated.Signals.ToDictionary(
            signal => signal.Code,
            StringComparer.Ordinal);
        // The output order follows the current snapshot's signal order.
        return current.Signals.Select(before =>
        {
            ProjectReleaseRiskSignal afterSignal = after[before.Code];
            return new ProjectReleaseRiskCounterfactualComparison(
                before.Code,
                before,
                afterSignal,
                Classify(before, afterSignal));
        }).ToArray();
    }

    private static ProjectReleaseRiskCounterfactualChange Classify(
        ProjectReleaseRiskSignal before,
        ProjectReleaseRiskSignal after)
    {
        // A gain or loss of assessability wins over any level change made at the same time.
        if (!before.CanAssess && after.CanAssess)
            return ProjectReleaseRiskCounterfactualChange.BecameAssessable;
        if (before.CanAssess && !after.CanAssess)
            return ProjectReleaseRiskCounterfactualChange.BecameUnassessable;
        if (Equivalent(before, after))
            return ProjectReleaseRiskCounterfactualChange.Unchanged;
        int? beforeRank = Severity(before.Level);
        int? afterRank = Severity(after.Level);
        // Levels outside Low, Medium and Critical have no rank, so a difference involving them
        // falls through to Changed rather than Improved or Worsened.
        if (beforeRank != null && afterRank != null)
        {
            // For example, Critical (2) before and Medium (1) after gives Improved.
            if (afterRank < beforeRank)
                return ProjectReleaseRiskCounterfactualChange.Improved;
            if (afterRank > beforeRank)
                return ProjectReleaseRiskCounterfactualChange.Worsened;
        }
        return ProjectReleaseRiskCounterfactualChange.Changed;
    }

    /// <summary>
    /// Drivers are compared element by element and in order, so the same drivers in a different
    /// order count as a change.
    /// </summary>
    private static bool Equivalent(
        ProjectReleaseRiskSignal before,
        ProjectReleaseRiskSignal after)
    {
        return before.Code == after.Code
            && before.Order == after.Order
            && before.Level == after.Level
            && before.DataQuality == after.DataQuality
            && before.CanAssess == after.CanAssess
            && before.AffectedCount == after.AffectedCount
            && before.TotalCount == after.TotalCount
            && before.ObservedPercent == after.ObservedPercent
            && before.DeltaPercentagePoints == after.DeltaPercentagePoints
            && before.DataAsOfUtc == after.DataAsOfUtc
            && before.LimitationCode == after.LimitationCode
            && before.DriversTruncated == after.DriversTruncated
            && before.Drivers.SequenceEqual(after.Drivers);
    }

    private static int? Severity(ProjectReleaseRiskLevel level) => level switch
    {
        ProjectReleaseRiskLevel.Low => 0,
        ProjectReleaseRiskLevel.Medium => 1,
        ProjectReleaseRiskLevel.Critical => 2,
        _ => null,
    };

    /// <summary>
    /// Rounds to one decimal with midpoints away from zero: 1 of 3 gives 33.3 and 2 of 3 gives
    /// 66.7. A total of zero or less gives null.
    /// </summary>
    private static decimal? Percentage(long value, long total) => total <= 0
        ? null
        : Math.Round((decimal)value * 100m / total, 1, MidpointRounding.AwayFromZero);

    private static PreparedSimulation Simulated(ProjectReleaseRiskInput input, long targetCount) =>
        new(input, ProjectReleaseRiskCounterfactualStatus.Simulated, "none", targetCount);

    private static PreparedSimulation AlreadySatisfied(ProjectReleaseRiskInput input) =>
        new(input, ProjectReleaseRiskCounterfactualStatus.AlreadySatisfied, "none", 0);

    private static PreparedSimulation NotSimulatable(
        ProjectReleaseRiskInput input,
        string reason) => new(
            input,
            ProjectReleaseRiskCounterfactualStatus.NotSimulatable,
            reason,
            0);

    /// <summary>
    /// For NotSimulatable results, Input is the untouched original and TargetCount is 0.
    /// </summary>
    private sealed record PreparedSimulation(
        ProjectReleaseRiskInput Input,
        ProjectReleaseRiskCounterfactualStatus Status,
        string ReasonCode,
        long TargetCount);
}
