/*
 * Evaluates a project's release-risk snapshot against eight fixed blind-spot checks and packages
 * them with the configuration's definition version and the snapshot's generation time. Analyze
 * checks its arguments and settings, then calls each check in a fixed order. Each check returns
 * one of two kinds of signal. When its source data is missing or not permitted, it returns an
 * Unavailable signal. Otherwise it returns an Assessed signal with a status, a priority, affected
 * and total counts, and a list of drivers. Every assessed signal passes through TakeDrivers and
 * Percentage, so drivers are deduplicated and capped the same way and the percentage is rounded
 * the same way. The checks are static and share no state, so several of them rebuild the same map
 * of completed runs from the input.
 */
using RuntimeWebMain.AI.ReleaseRisk;

namespace RuntimeWebMain.AI.BlindSpots;

public sealed class ProjectBlindSpotAnalyzer
{
    /// <summary>
    /// Caps how many drivers a signal lists. It is also the upper bound Validate allows for
    /// MinimumEnvironmentCount.
    /// </summary>
    public const int MaximumDriversPerSignal = 25;

    /// <summary>
    /// Throws ArgumentNullException for a null input or a null ReleaseRisk, and
    /// ArgumentOutOfRangeException for settings outside their ranges. Cancellation is checked once,
    /// before any check runs. The checks themselves never observe the token.
    /// </summary>
    public ProjectBlindSpotResult Analyze(
        ProjectBlindSpotInput input,
        ProjectBlindSpotConfiguration? configuration = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(input.ReleaseRisk);

        // The default configuration is validated the same way as a supplied one.
        ProjectBlindSpotConfiguration settings =
            configuration ?? ProjectBlindSpotConfiguration.Default;
        Validate(settings);
        cancellationToken.ThrowIfCancellationRequested();

        // The array order matches the order values 10 to 80 that each check stamps on its signal.
        ProjectBlindSpotSignal[] signals =
        [
            ChangedWithoutFreshEvidence(input.ReleaseRisk),
            StaleExecution(input.ReleaseRisk, settings),
            EnvironmentConcentration(input.ReleaseRisk, settings),
            RequirementCoverage(input.ReleaseRisk),
            ReleaseScope(input),
            ChangeMapping(input.ReleaseRisk),
            EvidenceDepth(input.ReleaseRisk, settings),
            CriticalityContext(input.ReleaseRisk),
        ];

        // The result is timestamped with the snapshot's GeneratedUtc, not the current clock, so
        // the same input always gives the same timestamp.
        return new ProjectBlindSpotResult(
            settings.DefinitionVersion,
            input.ReleaseRisk.GeneratedUtc,
            signals);
    }

    private static void Validate(ProjectBlindSpotConfiguration value)
    {
        // All bounds are inclusive. For example, StaleExecutionDays 1 and 3650 pass, while 0
        // fails.
        if (string.IsNullOrWhiteSpace(value.DefinitionVersion)
            || value.StaleExecutionDays is < 1 or > 3650
            || value.EnvironmentRunWindow is < 2 or > 100
            || value.MinimumEnvironmentCount is < 2 or > MaximumDriversPerSignal
            || value.MinimumCompletedRuns is < 2 or > 100)
        {
            throw new ArgumentOutOfRangeException(nameof(value));
        }
    }

    private static ProjectBlindSpotSignal ChangedWithoutFreshEvidence(
        ProjectReleaseRiskInput input)
    {
        // Without access to the change log there is nothing to compare, so the signal is not
        // assessable.
        if (!input.ChangeLogAvailable)
        {
            return Unavailable(
                "changed_without_fresh_evidence",
                10,
                "later_execution_required",
                null,
                "change_log_not_authorized",
                "inspect_changed_objects",
                input.GeneratedUtc);
        }

        // Maps run id to completion time for finished runs that have a completion time.
        // ToDictionary throws if two runs share an id.
        Dictionary<long, DateTime> completed = input.TestRunHistory
            .Where(run => run.IsFinished && run.CompletedUtc.HasValue)
            .ToDictionary(run => run.TestRunId, run => run.CompletedUtc!.Value);
        HashSet<long> visibleTestCases = input.TestCases
            .Select(item => item.Id)
            .ToHashSet();
        // Maps each requirement to its linked test cases, keeping only visible ones. A requirement
        // whose links all point to hidden tests gets no entry here, so its changes can never find
        // evidence.
        Dictionary<long, HashSet<long>> links = input.CoverageLinks
            .Where(link => visibleTestCases.Contains(link.TestCaseId))
            .GroupBy(link => link.RequirementId)
            .ToDictionary(
                group => group.Key,
                group => group.Select(link => link.TestCaseId).ToHashSet());
        // Keeps only the newest change per entity and object id, so evidence must follow the
        // latest edit. For example, edits to requirement 7 at 09:00, 11:00 and 10:00 leave only
        // the 11:00 change.
        ProjectReleaseRiskChange[] currentChanges = input.Changes
            .GroupBy(change => (change.Entity, change.ObjectId))
            .Select(group => group.OrderByDescending(change => change.ChangedUtc).First())
            .ToArray();
        ProjectBlindSpotDriver[] drivers = currentChanges
            .Where(change => !HasLaterEvidence(input, completed, visibleTestCases, links, change))
            .Select(ChangeDriver)
            .ToArray();

        // A truncated log with no findings cannot prove coverage, because the missing entries
        // might hold uncovered changes. That case is reported as unavailable. A truncated log with
        // findings is still assessed, but marked Limited.
        if (input.ChangeLogTruncated && drivers.Length == 0)
        {
            return Unavailable(
                "changed_without_fresh_evidence",
                10,
                "later_execution_required",
                null,
                "incomplete_change_log",
                "inspect_changed_objects",
                input.GeneratedUtc);
        }

        // Affected counts changes without later evidence, and total counts distinct changed
        // objects. For example, 1 of 4 gives 25.0.
        return Assessed(
            "changed_without_fresh_evidence",
            10,
            drivers.Length == 0
                ? ProjectBlindSpotStatus.Covered
                : ProjectBlindSpotStatus.Blocked,
            drivers.Length == 0
                ? ProjectBlindSpotPriority.Ok
                : ProjectBlindSpotPriority.High,
            input.ChangeLogTruncated
                ? ProjectReleaseRiskDataQuality.Limited
                : ProjectReleaseRiskDataQuality.Reliable,
            drivers.Length,
            currentChanges.Length,
            "later_execution_required",
            null,
            input.ChangeLogTruncated ? "incomplete_change_log" : "none",
            "inspect_changed_objects",
            input.GeneratedUtc,
            drivers);
    }

    /// <summary>
    /// Answers whether any test result exists in a completed run that finished strictly after the
    /// change. Result outcome is not examined, so any result counts. A run finishing at exactly
    /// ChangedUtc does not count.
    /// </summary>
    private static bool HasLaterEvidence(
        ProjectReleaseRiskInput input,
        IReadOnlyDictionary<long, DateTime> completed,
        IReadOnlySet<long> visibleTestCases,
        IReadOnlyDictionary<long, HashSet<long>> links,
        ProjectReleaseRiskChange change)
    {
        IReadOnlySet<long> targetIds;
        // A changed test case is its own target, but only if it is visible.
        if (change.Entity == "test_case" && visibleTestCases.Contains(change.ObjectId))
        {
            targetIds = new HashSet<long> { change.ObjectId };
        }
        else if (change.Entity == "requirement"
                 && links.TryGetValue(change.ObjectId, out HashSet<long>? linkedTests))
        {
            // A changed requirement is covered through any of its visible linked tests.
            targetIds = linkedTests;
        }
        else
        {
            // Any other entity, a hidden test case or an unlinked requirement has no way to show
            // evidence. It always becomes a driver.
            return false;
        }

        return input.Results.Any(result =>
            targetIds.Contains(result.TestCaseId)
            && completed.TryGetValue(result.TestRunId, out DateTime runAt)
            && runAt > change.ChangedUtc);
    }

    private static ProjectBlindSpotDriver ChangeDriver(ProjectReleaseRiskChange change) => new(
        change.Entity,
        change.ObjectId,
        change.ObjectTitle,
        "changed_without_later_test_evidence");

    /// <summary>
    /// Builds an assessable signal. Drivers are deduplicated and capped, but affected is passed in
    /// separately. So affected can exceed the number of listed drivers.
    /// </summary>
    private static ProjectBlindSpotSignal Assessed(
        string code,
        int order,
        ProjectBlindSpotStatus status,
        ProjectBlindSpotPriority priority,
        ProjectReleaseRiskDataQuality dataQuality,
        long affected,
        long total,
        string threshold,
        decimal? thresholdValue,
        string limitation,
        string nextCheck,
        DateTime dataAsOfUtc,
        IEnumerable<ProjectBlindSpotDriver> drivers)
    {
        (IReadOnlyList<ProjectBlindSpotDriver> visible, bool truncated) =
            TakeDrivers(drivers);
        return new ProjectBlindSpotSignal(
            code,
            order,
            status,
            priority,
            dataQuality,
            true,
            affected,
            total,
            Percentage(affected, total),
            dataAsOfUtc,
            threshold,
            thresholdValue,
            limitation,
            nextCheck,
            visible,
            truncated);
    }

    /// <summary>
    /// Unavailable signals carry no counts, no percentage and no drivers, and are never marked
    /// truncated. They still report the threshold, limitation code and next check, so a consumer
    /// can explain the gap.
    /// </summary>
    private static ProjectBlindSpotSignal Unavailable(
        string code,
        int order,
        string threshold,
        decimal? thresholdValue,
        string limitation,
        string nextCheck,
        DateTime dataAsOfUtc) => new(
        code,
        order,
        ProjectBlindSpotStatus.NotAssessable,
        ProjectBlindSpotPriority.Unknown,
        ProjectReleaseRiskDataQuality.Unavailable,
        false,
        null,
        null,
        null,
        dataAsOfUtc,
        threshold,
        thresholdValue,
        limitation,
        nextCheck,
        Array.Empty<ProjectBlindSpotDriver>(),
        false);

    /// <summary>
    /// DistinctBy keeps the first driver for each entity and id, in input order. Truncated is true
    /// only when more than MaximumDriversPerSignal distinct drivers remain. For example, 30
    /// distinct drivers keep the first 25, with truncated set to true.
    /// </summary>
    private static (IReadOnlyList<ProjectBlindSpotDriver> Visible, bool Truncated)
        TakeDrivers(IEnumerable<ProjectBlindSpotDriver> drivers)
    {
        ProjectBlindSpotDriver[] all = drivers
            .DistinctBy(item => (item.Entity, item.Id))
            .ToArray();
        bool truncated = all.Length > MaximumDriversPerSignal;
        return (all.Take(MaximumDriversPerSignal).ToArray(), truncated);
    }

    /// <summary>
    /// Rounds to one decimal place with midpoints away from zero, so 1 of 16 (6.25) becomes 6.3 and
    /// 1 of 3 becomes 33.3. A zero or negative total yields null rather than dividing.
    /// </summary>
    private static decimal? Percentage(long value, long total) => total > 0
        ? Math.Round((decimal)value * 100m / total, 1, MidpointRounding.AwayFromZero)
        : null;

    private static ProjectBlindSpotSignal StaleExecution(
        ProjectReleaseRiskInput input,
        ProjectBlindSpotConfiguration settings)
    {
        // With no visible test cases there is nothing to judge as stale.
        if (input.TestCases.Count == 0)
        {
            return Unavailable(
                "stale_test_execution",
                20,
                "execution_within_configured_days",
                settings.StaleExecutionDays,
                "no_visible_test_cases",
                "schedule_stale_tests",
                input.GeneratedUtc);
        }

        Dictionary<long, DateTime> completed = input.TestRunHistory
            .Where(run => run.IsFinished && run.CompletedUtc.HasValue)
            .ToDictionary(run => run.TestRunId, run => run.CompletedUtc!.Value);
        // Without any completed run, every test would count as never executed, so the check
        // reports unavailable instead.
        if (completed.Count == 0)
        {
            return Unavailable(
                "stale_test_execution",
                20,
                "execution_within_configured_days",
                settings.StaleExecutionDays,
                "no_completed_run",
                "schedule_stale_tests",
                input.GeneratedUtc);
        }

        // Last execution per test case is the latest completion time among the completed runs
        // holding a result for it. Results in unfinished runs are ignored.
        Dictionary<long, DateTime> lastExecution = input.Results
            .Where(result => completed.ContainsKey(result.TestRunId))
            .GroupBy(result => result.TestCaseId)
            .ToDictionary(
                group => group.Key,
                group => group.Max(result => completed[result.TestRunId]));
        // A test whose last run falls exactly on the cutoff is not stale, because the comparison
        // below is strict. For example, with 30 days a run at GeneratedUtc minus 30 days still
        // passes.
        DateTime cutoff = input.GeneratedUtc.AddDays(-settings.StaleExecutionDays);
        // A test case is a driver if it never ran in a completed run, or if it last ran before the
        // cutoff. The reason text distinguishes the two cases.
        ProjectBlindSpotDriver[] drivers = input.TestCases
            .Where(testCase => !lastExecution.TryGetValue(testCase.Id, out DateTime at)
                               || at < cutoff)
            .Select(testCase => new ProjectBlindSpotDriver(
                testCase.Entity,
                testCase.Id,
                testCase.Title,
                lastExecution.ContainsKey(testCase.Id)
                    ? "stale_test_case"
                    : "never_executed_test_case"))
            .ToArray();

        return Assessed(
            "stale_test_execution",
            20,
            drivers.Length == 0 ? ProjectBlindSpotStatus.Covered : ProjectBlindSpotStatus.Blocked,
            drivers.Length == 0 ? ProjectBlindSpotPriority.Ok : ProjectBlindSpotPriority.High,
            ProjectReleaseRiskDataQuality.Reliable,
            drivers.Length,
            input.TestCases.Count,
            "execution_within_configured_days",
            settings.StaleExecutionDays,
            "none",
            "schedule_stale_tests",
            input.GeneratedUtc,
            drivers);
    }

    private static ProjectBlindSpotSignal EnvironmentConcentration(
        ProjectReleaseRiskInput input,
        ProjectBlindSpotConfiguration settings)
    {
        // Takes the most recent finished runs, up to EnvironmentRunWindow. Equal completion times
        // are ordered by descending run id, so the window is deterministic.
        var runs = input.TestRunHistory
            .Where(run => run.IsFinished && run.CompletedUtc.HasValue)
            .OrderByDescending(run => run.CompletedUtc)
            .ThenByDescending(run => run.TestRunId)
            .Take(settings.EnvironmentRunWindow)
            .ToArray();
        // A single run trivially uses one environment, so fewer than two runs is not assessable.
        if (runs.Length < 2)
        {
            return Unavailable(
                "environment_concentration",
                30,
                "minimum_environments",
                settings.MinimumEnvironmentCount,
                "insufficient_run_history",
                "compare_environments",
                input.GeneratedUtc);
        }

        // Environment ids of zero or below are not counted. For example, runs in environments 3,
        // 3, 0, 4 and 3 give 2 distinct; with a minimum of 3 that is a finding.
        int distinct = runs.Select(run => run.TestEnvironmentId).Where(id => id > 0).Distinct().Count();
        bool finding = distinct < settings.MinimumEnvironmentCount;
        // Affected is the distinct environment count and total is the window size. The data time
        // is the newest run's completion, not GeneratedUtc. On a finding, every run in the window
        // becomes a driver.
        return Assessed(
            "environment_concentration",
            30,
            finding ? ProjectBlindSpotStatus.Blocked : ProjectBlindSpotStatus.Covered,
            finding ? ProjectBlindSpotPriority.Medium : ProjectBlindSpotPriority.Ok,
            ProjectReleaseRiskDataQuality.Reliable,
            distinct,
            runs.Length,
            "minimum_environments",
            settings.MinimumEnvironmentCount,
            "none",
            "compare_environments",
            runs.Max(run => run.CompletedUtc!.Value),
            finding
                ? runs.Select(run => new ProjectBlindSpotDriver(
                    "test_run",
                    run.TestRunId,
                    run.Title,
                    "concentrated_test_environment"))
                : Array.Empty<ProjectBlindSpotDriver>());
    }

    private static ProjectBlindSpotSignal RequirementCoverage(ProjectReleaseRiskInput input)
    {
        // Disabled requirements and an empty requirement list are reported separately, so the
        // limitation says which case applies.
        if (!input.RequirementsEnabled)
        {
            return Unavailable(
                "requirement_coverage_silence",
                40,
                "all_visible_requirements_covered",
                null,
                "requirements_disabled",
                "review_requirement_links",
                input.GeneratedUtc);
        }

        if (input.Requirements.Count == 0)
        {
            return Unavailable(
                "requirement_coverage_silence",
                40,
                "all_visible_requirements_covered",
                null,
                "no_visible_requirements",
                "review_requirement_links",
                input.GeneratedUtc);
        }

        // Any coverage link marks its requirement as covered, whichever test case it points to.
        HashSet<long> covered = input.CoverageLinks.Select(link => link.RequirementId).ToHashSet();
        ProjectBlindSpotDriver[] drivers = input.Requirements
            .Where(item => !covered.Contains(item.Id))
            .Select(item => new ProjectBlindSpotDriver(
                item.Entity,
                item.Id,
                item.Title,
                "visible_requirement_without_visible_test"))
            .ToArray();

        return Assessed(
            "requirement_coverage_silence",
            40,
            drivers.Length == 0 ? ProjectBlindSpotStatus.Covered : ProjectBlindSpotStatus.Blocked,
            drivers.Length == 0 ? ProjectBlindSpotPriority.Ok : ProjectBlindSpotPriority.High,
            ProjectReleaseRiskDataQuality.Reliable,
            drivers.Length,
            input.Requirements.Count,
            "all_visible_requirements_covered",
            null,
            "none",
            "review_requirement_links",
            input.GeneratedUtc,
            drivers);
    }

    /// <summary>
    /// The only check that reads the outer input. It has no drivers, and affected is 0 or 1 out of
    /// 1, so the percentage is 0.0 or 100.0.
    /// </summary>
    private static ProjectBlindSpotSignal ReleaseScope(ProjectBlindSpotInput input) => Assessed(
        "release_scope_ambiguity",
        50,
        input.HasExplicitReleaseContext
            ? ProjectBlindSpotStatus.Covered
            : ProjectBlindSpotStatus.Blocked,
        input.HasExplicitReleaseContext
            ? ProjectBlindSpotPriority.Ok
            : ProjectBlindSpotPriority.Medium,
        input.HasExplicitReleaseContext
            ? ProjectReleaseRiskDataQuality.Reliable
            : ProjectReleaseRiskDataQuality.Limited,
        input.HasExplicitReleaseContext ? 0 : 1,
        1,
        "explicit_release_context",
        null,
        input.HasExplicitReleaseContext
            ? "none"
            : "no_explicit_release_context",
        "configure_release_context",
        input.ReleaseRisk.GeneratedUtc,
        Array.Empty<ProjectBlindSpotDriver>());

    private static ProjectBlindSpotSignal ChangeMapping(ProjectReleaseRiskInput input)
    {
        if (!input.ChangeIntelligenceAuthorized)
        {
            return Unavailable(
                "change_mapping_gaps",
                60,
                "all_changed_paths_mapped",
                null,
                "change_intelligence_not_authorized",
                "review_change_mappings",
                input.GeneratedUtc);
        }

        // Authorization and a missing change manifest are distinct unavailable reasons.
        if (input.ChangeCoverage is null)
        {
            return Unavailable(
                "change_mapping_gaps",
                60,
                "all_changed_paths_mapped",
                null,
                "no_active_change_manifest",
                "review_change_mappings",
                input.GeneratedUtc);
        }

        ProjectReleaseRiskChangeCoverage coverage = input.ChangeCoverage;
        // Paths have no ids, so each driver uses its 1-based position. Deduplication by entity and
        // id therefore never merges them, and repeated paths stay separate drivers.
        IEnumerable<ProjectBlindSpotDriver> drivers = coverage.UnmappedPaths
            .Select((path, index) => new ProjectBlindSpotDriver(
                "changed_path",
                index + 1,
                path,
                "unmapped_changed_path"));

        // Total comes from ChangedPathCount, not from the mapped and unmapped lists. A manifest
        // that is not context-bound lowers quality to Limited, but the status is still based on
        // unmapped paths.
        return Assessed(
            "change_mapping_gaps",
            60,
            coverage.UnmappedPaths.Count == 0
                ? ProjectBlindSpotStatus.Covered
                : ProjectBlindSpotStatus.Blocked,
            coverage.UnmappedPaths.Count == 0
                ? ProjectBlindSpotPriority.Ok
                : ProjectBlindSpotPriority.High,
            coverage.IsContextBound
                ? ProjectReleaseRiskDataQuality.Reliable
                : ProjectReleaseRiskDataQuality.Limited,
            coverage.UnmappedPaths.Count,
            coverage.ChangedPathCount,
            "all_changed_paths_mapped",
            null,
            coverage.IsContextBound
                ? "none"
                : "change_manifest_not_context_bound",
            "review_change_mappings",
            input.GeneratedUtc,
            drivers);
    }

    private static ProjectBlindSpotSignal EvidenceDepth(
        ProjectReleaseRiskInput input,
        ProjectBlindSpotConfiguration settings)
    {
        // Counts finished runs with a completion time. Unlike the other run checks, it does not
        // build a dictionary keyed by run id.
        int completed = input.TestRunHistory.Count(run => run.IsFinished && run.CompletedUtc.HasValue);
        if (completed == 0)
        {
            return Unavailable(
                "evidence_depth",
                70,
                "minimum_completed_runs",
                settings.MinimumCompletedRuns,
                "no_completed_run",
                "add_comparable_runs",
                input.GeneratedUtc);
        }

        bool finding = completed < settings.MinimumCompletedRuns;
        // Total is the configured minimum, not a run count, so the percentage can exceed 100. For
        // example, 3 runs against a minimum of 2 gives 150.0.
        return Assessed(
            "evidence_depth",
            70,
            finding ? ProjectBlindSpotStatus.Blocked : ProjectBlindSpotStatus.Covered,
            finding ? ProjectBlindSpotPriority.Medium : ProjectBlindSpotPriority.Ok,
            ProjectReleaseRiskDataQuality.Reliable,
            completed,
            settings.MinimumCompletedRuns,
            "minimum_completed_runs",
            settings.MinimumCompletedRuns,
            "none",
            "add_comparable_runs",
            input.GeneratedUtc,
            Array.Empty<ProjectBlindSpotDriver>());
    }

    /// <summary>
    /// Always unavailable. Only GeneratedUtc is read from the input.
    /// </summary>
    private static ProjectBlindSpotSignal CriticalityContext(ProjectReleaseRiskInput input) =>
        Unavailable(
            "criticality_context",
            80,
            "normalized_criticality_required",
            null,
            "criticality_not_normalized",
            "configure_criticality_mapping",
            input.GeneratedUtc);
}
