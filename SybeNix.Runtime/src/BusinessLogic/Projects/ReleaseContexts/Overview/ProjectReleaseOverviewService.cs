/*
 * Builds a versioned, read-only release overview report for one target release context, optionally
 * compared with a base context. Capture validates the request, resolves the user and opens a
 * review transaction that takes source and evidence locks. It then runs either a full comparison
 * or a target-only capture, and passes the projected report with the target side to the evidence
 * service's Attach. CaptureWithHistoricalBaseline reuses a stored comparison but re-captures its
 * target and rejects it if the sources have changed. Project derives counts, findings, gaps,
 * source ids, a hash and per-entry metric rows, wrapping every collection in read-only arrays;
 * CanRead checks the project, the version and then permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview
{
    /// <summary>Release overview capture, immutable projection, and protected overview state.</summary>
    public static class ProjectReleaseOverviewService
    {
        /// <summary>
        /// Entry point for a fresh overview: the report's capture time comes from the comparison
        /// when a base context is requested, otherwise from the current UTC clock.
        /// </summary>
        public static ProjectReleaseOverviewReport Capture(
            Project project,
            ProjectReleaseOverviewRequest request,
            User user = null,
            CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(project);
            ValidateRequest(request);
            // An explicit user wins; otherwise the host's current user is used, and if neither
            // exists the call fails before any locks are taken.
            user ??= project.Context.Host.CurrentUser;
            if (user == null)
            {
                throw new UnauthorizedAccessException();
            }
            // The using declaration keeps the transaction open until the method returns, so both
            // captures and the evidence Attach run inside it.
            using var review = new ReleaseReviewTransaction(project);
            // Source locks and evidence reference locks are taken against the transaction before
            // either capture path runs; keep these calls ahead of the captures.
            ReleaseReviewSourceLocks.Acquire(review);
            ProjectReleaseEvidenceService.LockReferences(review);
            var evidences = new ProjectReleaseEvidenceService(project, user);
            // With a base context, the comparison service captures both sides, and its Target side
            // and timestamp feed the projection so the report matches the comparison it embeds.
            if (request.BaseContextId is { } baseId)
            {
                var comparison = ProjectReleaseComparisonService.Capture(
                    project,
                    new ProjectReleaseComparisonRequest(
                        baseId,
                        request.TargetContextId,
                        request.BaseRuns,
                        request.TargetRuns),
                    user,
                    cancellationToken);
                return evidences.Attach(
                    Project(
                        comparison.Target,
                        comparison.CapturedUtc,
                        comparison),
                    comparison.Target);
            }
            // Without a base, only the target side is captured; DateTime.UtcNow has Kind Utc,
            // which Project requires.
            var currentTarget = ProjectReleaseComparisonService.CaptureSide(
                project,
                request.TargetContextId,
                request.TargetRuns,
                user,
                cancellationToken);
            return evidences.Attach(
                Project(
                    currentTarget,
                    DateTime.UtcNow),
                currentTarget);
        }

        /// <summary>
        /// Re-projects a stored comparison against current data; unlike Capture it does not
        /// validate a request, default the user or accept a cancellation token.
        /// </summary>
        public static ProjectReleaseOverviewReport
            CaptureWithHistoricalBaseline(
                Project project,
                User user,
                ProjectReleaseComparisonResult comparison)
        {
            using var review = new ReleaseReviewTransaction(project);
            ReleaseReviewSourceLocks.Acquire(review);
            ProjectReleaseEvidenceService.LockReferences(review);
            // Selections are rebuilt from the stored target sources, so the same plan, run,
            // environment and scope-run combinations are captured again.
            var selections = comparison.Target.Sources
                .Select(s => new ProjectReleaseRunSelection(
                    s.TestPlanId,
                    s.TestRunId,
                    s.EnvironmentId,
                    s.ScopeRunId))
                .ToArray();
            var currentTarget = ProjectReleaseComparisonService.CaptureSide(
                project,
                comparison.Target.Context.Id,
                selections,
                user);
            // Either a different side fingerprint or different source revisions rejects the stored
            // comparison; passing this check also satisfies Project's own comparison-target
            // fingerprint check.
            if ((ProjectReleaseComparisonService
                        .SideFingerprint(currentTarget)
                    != ProjectReleaseComparisonService
                        .SideFingerprint(comparison.Target))
                || !ProjectReleaseComparisonService
                    .SameSourceRevisions(currentTarget, comparison.Target))
            {
                throw new ProjectReleaseComparisonException("SourcesChanged");
            }
            // The report is stamped with the current time, not the stored comparison's
            // CapturedUtc.
            return new ProjectReleaseEvidenceService(project, user).Attach(
                Project(
                    currentTarget,
                    DateTime.UtcNow,
                    comparison),
                currentTarget);
        }

        /// <summary>
        /// Enforces the request shape shared by both capture paths and throws
        /// ProjectReleaseComparisonException with InvalidContext or InvalidSelection.
        /// </summary>
        public static void ValidateRequest(
            ProjectReleaseOverviewRequest request)
        {
            ArgumentNullException.ThrowIfNull(request);
            // Because && binds tighter than ||, this fails when the target id is empty, or when a
            // base id is present and is empty or equal to the target id.
            if (request.TargetContextId == Guid.Empty
                || request.BaseContextId is Guid { } base0
                    && (base0 == Guid.Empty
                        || base0 == request.TargetContextId))
            {
                throw new ProjectReleaseComparisonException(
                    "InvalidContext");
            }
            // Target runs must be non-null and non-empty; base runs must be non-empty exactly when
            // a base id is given, and must be null without one, so an empty base list with no base
            // id is rejected too. Combined size is capped: 300 target plus 201 base runs gives 501
            // and fails.
            if (request.TargetRuns is not { Count: > 0 } targets
                || request.BaseContextId.HasValue
                    != (request.BaseRuns is { Count: > 0 })
                || !request.BaseContextId.HasValue
                    && request.BaseRuns != null
                || targets.Count
                    + (request.BaseRuns?.Count ?? 0) > 500)
            {
                throw new ProjectReleaseComparisonException(
                    "InvalidSelection");
            }
            ValidateSelections(targets);
            if (request.BaseRuns != null)
            {
                ValidateSelections(request.BaseRuns);
            }
        }

        /// <summary>
        /// Each selection must be non-null with positive plan, run and environment ids and a scope
        /// run id of zero or more. No two selections in one list may share a plan and environment
        /// pair: plan 4 with environment 2 under runs 10 and 11 is rejected.
        /// </summary>
        private static void ValidateSelections(
            IReadOnlyList<ProjectReleaseRunSelection> selections)
        {
            if (selections.Any(s => s == null || s.TestPlanId <= 0
                    || s.TestRunId <= 0 || s.EnvironmentId <= 0
                    || s.ScopeRunId < 0)
                || selections.GroupBy(
                        s => (s.TestPlanId, s.EnvironmentId))
                    .Any(g => g.Count() != 1))
            {
                throw new ProjectReleaseComparisonException(
                    "InvalidSelection");
            }
        }

        /// <summary>
        /// Returns false for a report from another project or with a version other than 1, before
        /// any permission work.
        /// </summary>
        public static bool CanRead(
            Project project,
            User user,
            ProjectReleaseOverviewReport report)
        {
            if (report.ProjectId != project.UniqueID
                || report.Version != 1)
            {
                return false;
            }
            ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
            // Source read rights are required; evidence rights are checked only when the report
            // carries an evidence assessment.
            return ProjectReleaseComparisonService.CanReadSources(
                    project,
                    user,
                    report.SourceIds)
                && (report.EvidenceAssessment == null
                    || new ProjectReleaseEvidenceService(project, user)
                        .CanRead(report.EvidenceAssessment));
        }

        /// <summary>Pure deterministic projection service.</summary>
        public static ProjectReleaseOverviewReport Project(
            ProjectReleaseComparisonSide target,
            DateTime capturedUtc,
            ProjectReleaseComparisonResult comparison = null)
        {
            ArgumentNullException.ThrowIfNull(target);
            // The target must carry a project id and full access, so a partially visible side is
            // never projected.
            if (target.ProjectId == Guid.Empty || !target.FullAccess)
            {
                throw new ProjectReleaseComparisonException(
                    "AccessDenied");
            }
            // A local or unspecified DateTime is rejected, so every report timestamp is UTC.
            if (capturedUtc.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException(
                    "UTC required.",
                    nameof(capturedUtc));
            }
            // An attached comparison must be version 1, describe this same target by fingerprint,
            // and have a fully accessible base from the same project; otherwise InvalidProject is
            // thrown.
            if (comparison != null
                && ((comparison.Version != 1
                        || ProjectReleaseComparisonService
                                .SideFingerprint(
                                    comparison.Target)
                            != ProjectReleaseComparisonService
                                .SideFingerprint(target))
                    || comparison.Base.ProjectId != target.ProjectId
                    || !comparison.Base.FullAccess))
            {
                throw new ProjectReleaseComparisonException(
                    "InvalidProject");
            }
            // All counts except the last one (outside-scope entries) are taken over expected
            // entries only.
            var expected = target.Entries
                .Where(e => e.IsExpected)
                .ToArray();
            // A state value that is not a defined enum member is rejected instead of being
            // silently left out of every state count.
            if (expected.Any(e => !Enum.IsDefined(
                typeof(ProjectReleaseExecutionState),
                e.Execution.State)))
            {
                throw new ProjectReleaseComparisonException(
                    "InvalidExecutionState");
            }
            var executed = expected
                .Where(e => e.Execution.State
                    == ProjectReleaseExecutionState.Executed)
                .ToArray();
            // State counts over all expected entries, while Mode counts only over executed ones.
            int State(ProjectReleaseExecutionState state)
            {
                return expected.Count(
                    e => e.Execution.State == state);
            }
            int Mode(TestResultMode mode)
            {
                return executed.Count(
                    e => e.Execution.Mode == mode);
            }
            // Example: 10 entries, 8 expected, 6 executed (4 Success, 1 Failure, 1 other mode) and
            // 2 Missing give 8, 6, 4, 1, 0, 1, 2, 0, 0, 0, 2. The four mode counts always add up
            // to the executed count.
            var counts = new ProjectReleaseOverviewCounts(
                expected.Length,
                executed.Length,
                Mode(TestResultMode.Success),
                Mode(TestResultMode.Failure),
                Mode(TestResultMode.Partially),
                executed.Count(
                    e => e.Execution.Mode
                        is not (TestResultMode.Success
                            or TestResultMode.Failure
                            or TestResultMode.Partially)),
                State(
                    ProjectReleaseExecutionState
                        .Missing),
                State(
                    ProjectReleaseExecutionState
                        .Untested),
                State(
                    ProjectReleaseExecutionState
                        .MissingEvidence),
                State(
                    ProjectReleaseExecutionState
                        .PrerequisiteEvidenceMissing),
                target.Entries.Count(
                    e => !e.IsExpected));
            // Findings are every entry that is not clean, meaning outside scope, not executed, not
            // Success, or carrying gaps. An expected entry executed with Success and no gaps
            // produces no finding.
            var findings = target.Entries
                .Where(e => !e.IsExpected
                    || e.Execution.State
                        != ProjectReleaseExecutionState
                            .Executed
                    || e.Execution.Mode
                        != TestResultMode.Success
                    || e.Gaps.Count > 0)
                .Select(e => new ProjectReleaseOverviewFinding(
                    e.Identity.TestPlanId,
                    e.TestRunId,
                    e.Identity.EnvironmentId,
                    e.PlannedTestCaseId,
                    e.PlannedVariantId,
                    e.Title,
                    e.VariantTitle,
                    e.IsExpected,
                    e.Execution.ResultId,
                    e.Execution.ResultTitle,
                    e.Execution.Mode,
                    e.Execution.State,
                    Freeze(e.Gaps)))
                .ToArray();
            // Side-level and entry-level gaps are merged and deduplicated by the gap type's
            // equality; the query stays deferred until Freeze materializes it.
            var gaps = target.Gaps.Concat(target.Entries
                .SelectMany(e => e.Gaps))
                .Distinct();
            // Source ids cover only the target, or the base and target when a comparison is
            // attached.
            var sourceIds = ProjectReleaseComparisonService.SourceIds(
                comparison == null
                    ? new[] { target }
                    : new[] { comparison.Base, target });
            var frozenSourceIds =
                new ProjectReleaseComparisonSourceIds(
                    Freeze(sourceIds.PlanIds),
                    Freeze(sourceIds.RunIds),
                    Freeze(sourceIds.EnvironmentIds),
                    Freeze(sourceIds.PlannedCaseIds),
                    Freeze(sourceIds.VariantIds),
                    Freeze(sourceIds.RequirementIds));
            // The hash input holds the projection version, the target fingerprint and the
            // comparison fingerprint (null without one). Capture time is not part of it, so
            // identical inputs captured at different moments hash the same.
            var hash = RetestSnapshot.Hash(
                new
                {
                    ProjectionVersion = 1,
                    target = ProjectReleaseComparisonService
                        .SideFingerprint(target),
                    comparison = comparison?.Fingerprint
                });
            // The leading 1 is the report version that CanRead and comparison checks compare
            // against.
            return new ProjectReleaseOverviewReport(
                1,
                capturedUtc,
                target.ProjectId,
                FreezeContext(target.Context),
                counts,
                Freeze(target.Sources),
                Freeze(gaps),
                Freeze(findings),
                comparison == null
                    ? null
                    : new ProjectReleaseOverviewComparison(
                        FreezeContext(comparison.Base.Context),
                        comparison.Counts,
                        Freeze(
                            comparison.Base.Gaps.Concat(
                                    comparison.Base.Entries
                                        .SelectMany(e => e.Gaps))
                                .Distinct())),
                hash,
                frozenSourceIds)
            {
                MetricSources = MetricSources(
                    target,
                    capturedUtc,
                    comparison)
            };
        }

        /// <summary>
        /// Returns a copy of the context whose three id lists are read-only arrays; other members
        /// are carried over unchanged.
        /// </summary>
        private static ProjectReleaseContext FreezeContext(
            ProjectReleaseContext context)
        {
            return context with
            {
                TestPlanIds = Freeze(context.TestPlanIds),
                TestRunIds = Freeze(context.TestRunIds),
                RequirementIds = Freeze(context.RequirementIds)
            };
        }

        /// <summary>
        /// ToArray snapshots the sequence, evaluating any deferred query once, and the read-only
        /// wrapper stops callers from changing the report's lists.
        /// </summary>
        private static IReadOnlyList<T> Freeze<T>(IEnumerable<T> values)
        {
            return Array.AsReadOnly(values.ToArray());
        }

        /// <summary>
        /// Without a comparison there is one row per target entry. With one, each comparison row
        /// yields a base row and then a target row for whichever sides exist, so a row present on
        /// both sides gives two rows, base first.
        /// </summary>
        private static IReadOnlyList<
            ProjectReleaseMetricSource> MetricSources(
            ProjectReleaseComparisonSide target,
            DateTime capturedUtc,
            ProjectReleaseComparisonResult comparison)
        {
            // ToDictionary throws if two sources share a test run id.
            var targetRuns = target.Sources.ToDictionary(
                source => source.TestRunId);
            if (comparison == null)
            {
                return Freeze(target.Entries.Select(
                    entry => MetricSource(
                        target,
                        target.CapturedUtc ?? capturedUtc,
                        targetRuns,
                        entry,
                        false)));
            }
            var baseRuns = comparison.Base.Sources.ToDictionary(
                source => source.TestRunId);
            var rows = new List<ProjectReleaseMetricSource>();
            foreach (var row in comparison.Rows)
            {
                if (row.Base is { } baseEntry)
                {
                    rows.Add(MetricSource(
                        comparison.Base,
                        comparison.Base.CapturedUtc,
                        baseRuns,
                        baseEntry,
                        true,
                        row));
                }
                if (row.Target is { } entry)
                {
                    rows.Add(MetricSource(
                        target,
                        target.CapturedUtc,
                        targetRuns,
                        entry,
                        false,
                        row));
                }
            }
            return Freeze(rows);
        }

        private static ProjectReleaseMetricSource MetricSource(
            ProjectReleaseComparisonSide side,
            DateTime? cutoff,
            IReadOnlyDictionary<
                int,
                ProjectReleaseComparisonSource> runs,
            ProjectReleaseComparisonEntry entry,
            bool baseline,
            ProjectReleaseComparisonRow comparison = null)
        {
            // An entry whose run has no matching source gets empty titles, scope run 0 and an
            // Unknown scope source.
            var source = runs.GetValueOrDefault(entry.TestRunId);
            var missing = entry.Execution.State
                == ProjectReleaseExecutionState.Missing;
            // Reasons merge the entry's gap codes with the row's explanation codes, deduplicated
            // with ordinal, case-sensitive comparison.
            var reasons = entry.Gaps.Select(gap => gap.Code)
                .Concat(comparison?.ExplanationCodes
                    ?? Array.Empty<string>())
                .Distinct(StringComparer.Ordinal);
            return new ProjectReleaseMetricSource(
                baseline ? "Base" : "Target",
                side.Context.Id,
                side.Context.Title,
                cutoff,
                entry.Identity.TestPlanId,
                source?.TestPlanTitle ?? "",
                entry.TestRunId,
                source?.TestRunTitle ?? "",
                entry.Identity.EnvironmentId,
                source?.EnvironmentTitle ?? "",
                source?.ScopeRunId ?? 0,
                source?.ScopeSource
                    ?? ProjectReleaseScopeSource.Unknown,
                missing,
                entry.PlannedTestCaseId,
                entry.PlannedVariantId,
                entry.Identity.TestCaseId,
                entry.TestCaseRevisionId,
                entry.Title,
                entry.VariantTitle,
                entry.Execution.ResultItemId,
                entry.Execution.ResultTitle,
                entry.Execution.Mode,
                entry.Execution.State,
                comparison?.Key,
                comparison?.OutcomeChange,
                Freeze(Membership(
                    entry,
                    baseline,
                    comparison)),
                Freeze(reasons));
        }

        /// <summary>
        /// Produces membership tags for one metric row. Example: an expected, executed target entry
        /// with Failure in a Regressed row where both sides executed yields Expected, Executed,
        /// Failure, Comparable, Regressed.
        /// </summary>
        private static IEnumerable<string> Membership(
            ProjectReleaseComparisonEntry entry,
            bool baseline,
            ProjectReleaseComparisonRow comparison)
        {
            // Base rows only get BaseExpected and BaseExecuted tags; the outcome tags below still
            // apply to them.
            if (baseline)
            {
                if (entry.IsExpected)
                {
                    yield return "BaseExpected";
                }
                if (entry.IsExpected
                    && entry.Execution.State == ProjectReleaseExecutionState.Executed)
                {
                    yield return "BaseExecuted";
                }
            }
            else if (!entry.IsExpected)
            {
                yield return "OutsideScope";
            }
            else
            {
                yield return "Expected";
                if (entry.Execution.State == ProjectReleaseExecutionState.Executed)
                {
                    yield return "Executed";
                    yield return entry.Execution.Mode switch
                    {
                        TestResultMode.Success => "Success",
                        TestResultMode.Failure => "Failure",
                        TestResultMode.Partially => "Partially",
                        _ => "OtherExecuted"
                    };
                }
                else
                {
                    yield return "WithoutResult";
                    // The state's enum name, such as Missing or Untested, becomes the tag.
                    yield return entry.Execution.State.ToString();
                }
            }
            if (comparison == null)
            {
                yield break;
            }
            // Comparable needs both sides present and executed; a missing side makes the
            // null-propagated state differ from Executed.
            if (comparison.Base?.Execution.State
                    == ProjectReleaseExecutionState.Executed
                && comparison.Target?.Execution.State
                    == ProjectReleaseExecutionState.Executed
                && comparison.OutcomeChange
                    != ProjectReleaseOutcomeChange.NotComparable)
            {
                yield return "Comparable";
            }
            // Only these three outcome changes are emitted as tags; any other value adds nothing.
            if (comparison.OutcomeChange
                is ProjectReleaseOutcomeChange.Improved
                    or ProjectReleaseOutcomeChange.Regressed
                or ProjectReleaseOutcomeChange.NotComparable)
            {
                yield return comparison.OutcomeChange.ToString();
            }
        }
    }
}
