/*
 * Builds a release-risk snapshot from a project's requirements, coverage links, test-run history,
 * individual results, change log and change-path coverage. Analyze first validates the input, then
 * takes the most recently completed run as the focus and an earlier completed run as the baseline.
 * It turns them into nine signals, each with a fixed order number from 10 to 80, and three of
 * those signals are always Unavailable. Every assessed signal routes its drivers through
 * TakeDrivers, which removes duplicates and caps them at MaximumDriversPerSignal. AnalyzeOverview
 * just forwards to a separate rules class.
 */
using RuntimeWebMain.AI.History;

namespace RuntimeWebMain.AI.ReleaseRisk;

public sealed class ProjectReleaseRiskAnalyzer
{
    /// <summary>
    /// Upper bound on drivers kept per signal; when more distinct drivers exist, the signal's
    /// truncated flag is set instead of growing the list.
    /// </summary>
    public const int MaximumDriversPerSignal = 25;

    public ProjectReleaseRiskSnapshot Analyze(
        ProjectReleaseRiskInput input,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(input);
        // Validate runs before any filtering, so any inconsistent input surfaces as an
        // ArgumentException and no snapshot is built.
        Validate(input);
        // Only finished runs with a completion time qualify. They are ordered newest first, with
        // ties broken by the higher TestRunId, e.g. two runs completed at the same instant with
        // IDs 7 and 9 put 9 first. Validate repeats this exact ordering, so the focus it checks is
        // the one used here.
        var completedRuns = input.TestRunHistory
            .Where(static run => run.IsFinished && run.CompletedUtc.HasValue)
            .OrderByDescending(static run => run.CompletedUtc)
            .ThenByDescending(static run => run.TestRunId)
            .ToArray();
        // Null when no run has completed; every focus-dependent signal then reports
        // "no_completed_run" with GeneratedUtc as its data time.
        var focus = completedRuns.FirstOrDefault();
        var baseline = SelectBaseline(completedRuns, focus);
        var signals = new List<ProjectReleaseRiskSignal>
        {
            Coverage(input),
            Failures(input, focus),
            Completeness(input, focus),
            Trend(input, focus, baseline),
            LateChanges(input, focus),
            ChangeCoverage(input),
            Unavailable("critical_defects", 60, "criticality_not_normalized", input.GeneratedUtc),
            Unavailable("blocked_tests", 70, "blocked_not_normalized", input.GeneratedUtc),
            Unavailable("critical_regression", 80, "regression_criticality_not_normalized", input.GeneratedUtc)
        };
        // Cancellation is checked once, after all signals are built, so a cancelled call returns
        // no partial snapshot.
        cancellationToken.ThrowIfCancellationRequested();
        return new ProjectReleaseRiskSnapshot(input.GeneratedUtc, focus, baseline, signals);
    }


    /// <summary>
    /// Skip(1) excludes the focus itself. A later run from the same positive test plan is
    /// preferred; otherwise the next most recent run is used. Example: runs ordered [A plan 3, B
    /// plan 5, C plan 3] give C, and a focus with plan 0 gives B. With a single completed run the
    /// result is null.
    /// </summary>
    private static ProjectHistoryPoint? SelectBaseline(
        IReadOnlyList<ProjectHistoryPoint> completedRuns,
        ProjectHistoryPoint? focus)
    {
        if (focus is null)
        {
            return null;
        }

        return completedRuns.Skip(1).FirstOrDefault(run => focus.TestPlanId > 0 && run.TestPlanId == focus.TestPlanId)
            ?? completedRuns.Skip(1).FirstOrDefault();
    }

    /// <summary>
    /// A requirement counts as covered when any link carries its Id. Any uncovered requirement
    /// raises the level to Medium. Example: 8 requirements with 2 uncovered give affected 2, total
    /// 8, percent 25.0.
    /// </summary>
    private static ProjectReleaseRiskSignal Coverage(ProjectReleaseRiskInput input)
    {
        if (!input.RequirementsEnabled)
        {
            return Unavailable("requirement_coverage", 10,
                "requirements_disabled", input.GeneratedUtc);
        }

        // Checked after the enabled flag, so a disabled feature reports "requirements_disabled"
        // even when the list is also empty.
        if (input.Requirements.Count == 0)
        {
            return Unavailable("requirement_coverage", 10,
                "no_visible_requirements", input.GeneratedUtc);
        }

        var coveredIds = input.CoverageLinks.Select(static link => link.RequirementId).ToHashSet();
        var drivers = input.Requirements
            .Where(requirement => !coveredIds.Contains(requirement.Id))
            .Select(requirement => Driver(requirement, "visible_requirement_without_visible_test"))
            .OrderBy(static driver => driver.Id).ToArray();
        return Assessed("requirement_coverage", 10,
            drivers.Length == 0 ? ProjectReleaseRiskLevel.Low : ProjectReleaseRiskLevel.Medium,
            drivers.Length, input.Requirements.Count, Percentage(drivers.Length, input.Requirements.Count),
            null, input.GeneratedUtc, drivers);
    }

    /// <summary>
    /// A single failed result makes this signal Critical. The percentage comes from the run's own
    /// FailureRatePercent rather than from the drivers, and Validate has already made the run's
    /// counts agree with its results.
    /// </summary>
    private static ProjectReleaseRiskSignal Failures(
        ProjectReleaseRiskInput input,
        ProjectHistoryPoint? focus)
    {
        if (focus is null)
        {
            return Unavailable("test_failures", 20,
                "no_completed_run", input.GeneratedUtc);
        }

        // The CompletedUtc! dereferences cannot fail, because focus always comes from runs
        // filtered on CompletedUtc.HasValue.
        if (focus.TotalResultCount == 0)
        {
            return Unavailable("test_failures", 20,
                "no_visible_results", focus.CompletedUtc!.Value);
        }

        var failures = Results(input, focus, ProjectHistoryOutcome.Failure, "failed_result");
        return Assessed("test_failures", 20,
            failures.Length == 0 ? ProjectReleaseRiskLevel.Low : ProjectReleaseRiskLevel.Critical,
            failures.Length, focus.TotalResultCount, focus.FailureRatePercent, null, focus.CompletedUtc!.Value,
            failures);
    }

    /// <summary>
    /// Results with outcome None count as not tested and raise the level only to Medium. The
    /// percentage is the run's DataCompletenessPercent.
    /// </summary>
    private static ProjectReleaseRiskSignal Completeness(
        ProjectReleaseRiskInput input,
        ProjectHistoryPoint? focus)
    {
        if (focus is null)
        {
            return Unavailable("execution_completeness", 30,
                "no_completed_run", input.GeneratedUtc);
        }

        if (focus.TotalResultCount == 0)
        {
            return Unavailable("execution_completeness", 30,
                "no_visible_results", focus.CompletedUtc!.Value);
        }

        var incomplete = Results(input, focus, ProjectHistoryOutcome.None, "not_tested_result");
        return Assessed("execution_completeness", 30,
            incomplete.Length == 0 ? ProjectReleaseRiskLevel.Low : ProjectReleaseRiskLevel.Medium,
            incomplete.Length, focus.TotalResultCount, focus.DataCompletenessPercent, null,
            focus.CompletedUtc!.Value, incomplete);
    }

    private static ProjectReleaseRiskSignal Trend(
        ProjectReleaseRiskInput input,
        ProjectHistoryPoint? focus,
        ProjectHistoryPoint? baseline)
    {
        if (focus is null)
        {
            return Unavailable("quality_trend", 40,
                "no_completed_run", input.GeneratedUtc);
        }

        // Both runs need a failure rate, otherwise there is nothing to compare.
        if (baseline is null || !focus.FailureRatePercent.HasValue || !baseline.FailureRatePercent.HasValue)
        {
            return Unavailable("quality_trend", 40,
                "no_baseline", focus.CompletedUtc!.Value);
        }

        // The delta is a difference in percentage points. Example: focus 12.5 and baseline 10.0
        // give delta 2.5, so the level is Medium; an equal or lower rate gives Low. The two runs
        // themselves are the drivers.
        var delta = focus.FailureRatePercent.Value - baseline.FailureRatePercent.Value;
        var drivers = new[]
        {
            RunDriver(focus, "focus_run"),
            RunDriver(baseline, "baseline_run")
        };
        return Assessed("quality_trend", 40,
            delta <= 0m ? ProjectReleaseRiskLevel.Low : ProjectReleaseRiskLevel.Medium,
            focus.FailedCount, focus.TotalResultCount, focus.FailureRatePercent, delta,
            focus.CompletedUtc!.Value, drivers);
    }

    /// <summary>
    /// Counts project objects changed strictly after the focus run completed, measured against the
    /// combined number of visible requirements and test cases.
    /// </summary>
    private static ProjectReleaseRiskSignal LateChanges(
        ProjectReleaseRiskInput input,
        ProjectHistoryPoint? focus)
    {
        if (focus is null)
        {
            return Unavailable("late_changes", 50,
                "no_completed_run", input.GeneratedUtc);
        }

        if (!input.ChangeLogAvailable)
        {
            return Unavailable("late_changes", 50,
                "change_log_not_authorized", focus.CompletedUtc!.Value);
        }

        var completedUtc = focus.CompletedUtc!.Value;
        // Several changes to the same (Entity, ObjectId) collapse into the latest one, so each
        // object counts once; the result is then sorted newest first.
        var changes = input.Changes.Where(change => change.ChangedUtc > completedUtc)
            .GroupBy(static change => (change.Entity, change.ObjectId))
            .Select(static group => group.OrderByDescending(change => change.ChangedUtc).First())
            .OrderByDescending(static change => change.ChangedUtc).ToArray();
        // A truncated log whose oldest kept entry is newer than the focus completion may miss
        // changes in between. Example: focus at 10:00 and oldest entry at 12:00 leaves a gap.
        // Quality is therefore Limited, and an empty result yields Unknown rather than Low.
        if (input.ChangeLogTruncated && input.OldestChangeLogUtc is { } oldestUtc && oldestUtc > completedUtc)
        {
            var visibleScopeCount = input.Requirements.Count + input.TestCases.Count;
            return new ProjectReleaseRiskSignal("late_changes", 50,
                changes.Length > 0 ? ProjectReleaseRiskLevel.Medium : ProjectReleaseRiskLevel.Unknown,
                ProjectReleaseRiskDataQuality.Limited, true, changes.Length, visibleScopeCount,
                Percentage(changes.Length, visibleScopeCount), null, input.GeneratedUtc,
                "incomplete_change_log", TakeDrivers(changes.Select(ChangeDriver), out var limitedTruncated),
                limitedTruncated);
        }

        // The complete array is passed here; Assessed caps it through TakeDrivers.
        return Assessed("late_changes", 50,
            changes.Length == 0 ? ProjectReleaseRiskLevel.Low : ProjectReleaseRiskLevel.Medium,
            changes.Length, input.Requirements.Count + input.TestCases.Count,
            Percentage(changes.Length, input.Requirements.Count + input.TestCases.Count),
            null, input.GeneratedUtc, changes.Select(ChangeDriver).ToArray());
    }

    /// <summary>
    /// Picks the focus run's results with the given outcome, ordered by ResultId, so the ids that
    /// survive the driver cap are deterministic.
    /// </summary>
    private static ProjectReleaseRiskDriver[] Results(
        ProjectReleaseRiskInput input,
        ProjectHistoryPoint focus,
        ProjectHistoryOutcome outcome,
        string detailCode)
        => input.Results.Where(result => result.TestRunId == focus.TestRunId && result.Outcome == outcome)
            .OrderBy(static result => result.ResultId)
            .Select(result => new ProjectReleaseRiskDriver("test_result", result.ResultId, result.TestCaseTitle, detailCode))
            .ToArray();

    /// <summary>
    /// Unmapped paths have no ids, so each driver uses its 1-based position in the list. Validate
    /// guarantees ChangedPathCount is at least 1 and at least the unmapped count, so the percentage
    /// is never null and never above 100. Example: 3 unmapped of 12 gives 25.0.
    /// </summary>
    private static ProjectReleaseRiskSignal ChangeCoverage(ProjectReleaseRiskInput input)
    {
        const int order = 55;
        if (!input.ChangeIntelligenceAuthorized)
        {
            return Unavailable("change_coverage", order, "change_intelligence_not_authorized", input.GeneratedUtc);
        }

        if (input.ChangeCoverage is null)
        {
            return Unavailable("change_coverage", order, "no_active_change_manifest", input.GeneratedUtc);
        }

        var coverage = input.ChangeCoverage;
        var drivers = TakeDrivers(coverage.UnmappedPaths.Select((path, index) =>
            new ProjectReleaseRiskDriver("changed_path", index + 1L, path, "unmapped_changed_path")),
            out var truncated);
        return new ProjectReleaseRiskSignal(
            "change_coverage",
            order,
            coverage.UnmappedPaths.Count == 0 ? ProjectReleaseRiskLevel.Low : ProjectReleaseRiskLevel.Medium,
            coverage.IsContextBound ? ProjectReleaseRiskDataQuality.Reliable : ProjectReleaseRiskDataQuality.Limited,
            true,
            coverage.UnmappedPaths.Count,
            coverage.ChangedPathCount,
            Percentage(coverage.UnmappedPaths.Count, coverage.ChangedPathCount),
            null,
            input.GeneratedUtc,
            coverage.IsContextBound ? "none" : "change_manifest_not_context_bound",
            drivers,
            truncated);
    }

    /// <summary>
    /// Shared constructor for fully assessed signals: Reliable quality, available, limitation
    /// "none", with drivers capped by TakeDrivers.
    /// </summary>
    private static ProjectReleaseRiskSignal Assessed(
        string code,
        int order,
        ProjectReleaseRiskLevel level,
        long affected,
        long total,
        decimal? percent,
        decimal? delta,
        DateTime dataAsOfUtc,
        IEnumerable<ProjectReleaseRiskDriver> drivers)
    {
        var boundedDrivers = TakeDrivers(drivers, out var truncated);
        return new ProjectReleaseRiskSignal(code, order, level, ProjectReleaseRiskDataQuality.Reliable,
            true, affected, total, percent, delta, dataAsOfUtc, "none", boundedDrivers, truncated);
    }

    /// <summary>
    /// Marks a signal as not assessable: Unknown level, null counts, no drivers, and the reason
    /// given in limitation.
    /// </summary>
    private static ProjectReleaseRiskSignal Unavailable(
        string code,
        int order,
        string limitation,
        DateTime dataAsOfUtc) => new(code, order, ProjectReleaseRiskLevel.Unknown,
            ProjectReleaseRiskDataQuality.Unavailable, false, null, null, null, null,
            dataAsOfUtc, limitation, Array.Empty<ProjectReleaseRiskDriver>(), false);

    private static IReadOnlyList<ProjectReleaseRiskDriver> TakeDrivers(
        IEnumerable<ProjectReleaseRiskDriver> drivers,
        out bool truncated)
    {
        // DistinctBy keeps the first occurrence of each (Entity, Id), so the caller's ordering
        // decides which drivers survive. Example: 30 distinct drivers return the first 25 with
        // truncated set to true, while exactly 25 leave it false.
        var distinct = drivers.DistinctBy(static driver => (driver.Entity, driver.Id)).ToArray();
        truncated = distinct.Length > MaximumDriversPerSignal;
        return distinct.Take(MaximumDriversPerSignal).ToArray();
    }

    private static ProjectReleaseRiskDriver Driver(ProjectReleaseRiskObject item, string detail)
        => new(item.Entity, item.Id, item.Title, detail);

    private static ProjectReleaseRiskDriver RunDriver(ProjectHistoryPoint run, string detail)
        => new("test_run", run.TestRunId, run.Title, detail);

    private static ProjectReleaseRiskDriver ChangeDriver(ProjectReleaseRiskChange change)
        => new(change.Entity, change.ObjectId, change.ObjectTitle, "changed_after_focus_run");

    /// <summary>
    /// Returns null when total is not positive. Otherwise the value is rounded to one decimal with
    /// midpoints away from zero. Examples: 1 of 3 gives 33.3, and 1 of 16 (6.25) gives 6.3.
    /// </summary>
    private static decimal? Percentage(long value, long total)
        => total <= 0 ? null : Math.Round(value * 100m / total, 1, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Performs no validation here; the input goes straight to ProjectReleaseOverviewRiskRules.
    /// </summary>
    public ProjectReleaseOverviewRiskAssessment AnalyzeOverview(ProjectReleaseOverviewRiskInput input)
        => ProjectReleaseOverviewRiskRules.AnalyzeOverview(input);

    private static void Validate(ProjectReleaseRiskInput input)
    {
        ValidateObjects(input.Requirements, nameof(input.Requirements));
        ValidateObjects(input.TestCases, nameof(input.TestCases));
        // Change coverage supplied without authorization is rejected. A manifest needs a non-empty
        // id, a title and at least one changed path. Unmapped paths must not outnumber changed
        // paths, and they must be non-blank and unique ignoring case.
        if ((!input.ChangeIntelligenceAuthorized && input.ChangeCoverage is not null)
            || (input.ChangeCoverage is not null && (input.ChangeCoverage.ManifestId == Guid.Empty
                || string.IsNullOrWhiteSpace(input.ChangeCoverage.ManifestTitle)
                || input.ChangeCoverage.ChangedPathCount < 1
                || input.ChangeCoverage.UnmappedPaths.Count > input.ChangeCoverage.ChangedPathCount
                || input.ChangeCoverage.UnmappedPaths.Any(static path => string.IsNullOrWhiteSpace(path))
                || input.ChangeCoverage.UnmappedPaths.Distinct(StringComparer.OrdinalIgnoreCase).Count()
                    != input.ChangeCoverage.UnmappedPaths.Count)))
        {
            throw new ArgumentException("Die Änderungspfad-Abdeckung ist ungültig.", nameof(input));
        }

        // Links are matched by Id alone, so a link is accepted when any visible requirement and
        // any visible test case carry those ids.
        var requirementIds = input.Requirements.Select(static item => item.Id).ToHashSet();
        var testCaseIds = input.TestCases.Select(static item => item.Id).ToHashSet();
        if (input.CoverageLinks.Any(link => !requirementIds.Contains(link.RequirementId)
            || !testCaseIds.Contains(link.TestCaseId)))
        {
            throw new ArgumentException("Abdeckungsrelationen dürfen nur sichtbare Anforderungen und Testfälle referenzieren.", nameof(input));
        }

        // Run ids must be unique and positive, because results are tied to runs by TestRunId and
        // the focus ordering breaks ties on it.
        if (input.TestRunHistory.GroupBy(static run => run.TestRunId).Any(static group
            => group.Key <= 0 || group.Count() > 1))
        {
            throw new ArgumentException("Testlauf-IDs müssen positiv und eindeutig sein.", nameof(input));
        }

        // Each result needs positive ids, a defined outcome and a unique ResultId, so no result is
        // counted twice in the aggregate check below.
        if (input.Results.Any(static result => result.ResultId <= 0 || result.TestRunId <= 0
                || !Enum.IsDefined(result.Outcome))
            || input.Results.GroupBy(static result => result.ResultId).Any(static group
                => group.Count() > 1))
        {
            throw new ArgumentException("Testergebnisse benötigen positive eindeutige IDs und gültige Kategorien.", nameof(input));
        }

        // Same filter and ordering as Analyze, so this check covers exactly the run Analyze will
        // focus on.
        var focus = input.TestRunHistory.Where(static run => run.IsFinished && run.CompletedUtc.HasValue)
            .OrderByDescending(static run => run.CompletedUtc).ThenByDescending(static run => run.TestRunId)
            .FirstOrDefault();
        var focusedResults = focus is null
            ? Array.Empty<ProjectReleaseRiskResult>()
            : input.Results.Where(result => result.TestRunId == focus.TestRunId).ToArray();
        // The visible results of the focus run must match its total and per-outcome counts, which
        // lets the signals mix run aggregates with result-level drivers. Runs other than the focus
        // are not checked.
        if (focus is not null && (focusedResults.Length != focus.TotalResultCount
            || focusedResults.LongCount(static result => result.Outcome == ProjectHistoryOutcome.Success)
                != focus.SuccessfulCount
            || focusedResults.LongCount(static result => result.Outcome == ProjectHistoryOutcome.Partially)
                != focus.PartiallySuccessfulCount
            || focusedResults.LongCount(static result => result.Outcome == ProjectHistoryOutcome.Failure)
                != focus.FailedCount
            || focusedResults.LongCount(static result => result.Outcome == ProjectHistoryOutcome.None)
                != focus.NotTestedCount))
        {
            throw new ArgumentException("Fokuslauf-Aggregate und sichtbare Ergebnisprojektion widersprechen sich.", nameof(input));
        }
    }

    private static void ValidateObjects(
        IReadOnlyList<ProjectReleaseRiskObject> objects,
        string parameterName)
    {
        // Ids must be positive and entities non-blank. Uniqueness is per (Entity, Id), so the same
        // Id under two entities is allowed.
        if (objects.Any(item => item.Id <= 0 || string.IsNullOrWhiteSpace(item.Entity))
            || objects.GroupBy(static item => (item.Entity, item.Id)).Any(static group => group.Count() > 1))
        {
            throw new ArgumentException("Projektobjekte benötigen positive eindeutige IDs.", parameterName);
        }
    }
}
