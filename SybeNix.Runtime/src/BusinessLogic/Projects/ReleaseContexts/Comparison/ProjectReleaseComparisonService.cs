/*
 * Builds and compares two captured sides of a project release: each side covers the plan, run and
 * environment selections of one release context, and every planned test case variant in them
 * becomes an entry with a matching identity, execution evidence and gap codes. ProjectSide reads
 * all rows through one RetestSnapshot and throws ProjectReleaseComparisonException on invalid
 * input or denied access. Compare then pairs baseline and target entries by origin key, falling
 * back to library key, and classifies each row. Capture and CaptureSide run the whole capture
 * twice after clearing caches and reject the result when the two runs or the stored context
 * document differ. CanReadSide and CanReadSources recheck read access for every id that a stored
 * side refers to.
 */
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

public static class ProjectReleaseComparisonService
{
    /// <summary>
    /// Checks a stored side for a given user: the side must belong to this project, the user must
    /// not be empty, and every id gathered by SourceIds for the side must pass the per-table checks
    /// in CanReadSources.
    /// </summary>
    public static bool CanReadSide(Project project, User user, ProjectReleaseComparisonSide side)
    {
        return side.ProjectId == project.UniqueID && !DBObjectBase.IsNullOrEmpty(user) && CanReadSources(project, user, SourceIds(side));
    }

    /// <summary>
    /// Collects every id that one or more sides depend on into six arrays: plans, runs,
    /// environments, planned cases, variants and requirements. Ids come from both the context and
    /// the sources or entries, so access is checked for ids the context lists even when no entry
    /// uses them.
    /// </summary>
    public static ProjectReleaseComparisonSourceIds SourceIds(params ProjectReleaseComparisonSide[] sides)
    {
        // Drops ids of zero or below, removes duplicates and sorts ascending. For example, {3, 0,
        // 3, 1} becomes [1, 3]. An unset scope run id of 0 therefore never reaches an access
        // check.
        int[] Ids(
            IEnumerable<int> ids) => [.. ids.Where(id => id > 0).Distinct().Order()];
        IEnumerable<int> Flat(Func<ProjectReleaseComparisonSide, IEnumerable<int>> values) => sides.SelectMany(values);
        return new ProjectReleaseComparisonSourceIds(
            Ids(Flat(s => s.Context.TestPlanIds.Concat(s.Sources.Select(source => source.TestPlanId)))),
            Ids(Flat(s => s.Context.TestRunIds.Concat(s.Sources.SelectMany(source => new[] { source.TestRunId, source.ScopeRunId })))),
            Ids(Flat(s => s.Sources.Select(source => source.EnvironmentId))),
            Ids(Flat(s => s.Entries.SelectMany(e => new[] { e.PlannedTestCaseId, e.Identity.OriginCaseId }))),
            Ids(Flat(s => s.Entries.SelectMany(e => new[] { e.PlannedVariantId, e.Identity.OriginVariantId }))),
            Ids(Flat(s => s.Context.RequirementIds.Concat(s.Entries.SelectMany(e => e.LinkedRequirementIds.Concat(e.Execution.CheckedRequirementIds))))));
    }

    /// <summary>
    /// An empty user returns false before any ProjectReleaseReadAccess is built.
    /// </summary>
    public static bool CanReadSources(Project project, User user, ProjectReleaseComparisonSourceIds sources)
    {
        return !DBObjectBase.IsNullOrEmpty(user) && CanReadSources(new ProjectReleaseReadAccess(project, user), sources);
    }

    /// <summary>
    /// Administrators pass without any per-id check. Every other user must be active and able to
    /// read each plan, run and environment, then each planned case. The first failing check returns
    /// false.
    /// </summary>
    internal static bool CanReadSources(ProjectReleaseReadAccess access, ProjectReleaseComparisonSourceIds sources)
    {
        if (access.IsAdministrator) return true;
        if (!access.IsActive || !sources.PlanIds.All(id => access.CanRead("TestPlans", id)) || !sources.RunIds.All(id => access.CanRead("TestRuns", id)) || !sources.EnvironmentIds.All(id => access.CanRead("TestEnvironments", id))) return false;
        if (!sources.PlannedCaseIds.All(id => access.CanRead("RunnableTestCases", id))) return false;
        // Variants are not looked up one by one; they are tested against the planned case ids that
        // already passed the previous check.
        if (!access.VariantsBelongToReadableCases(sources.VariantIds, sources.PlannedCaseIds)) return false;
        // Requirement ids are checked against the ReqChapters table.
        return sources.RequirementIds.All(id => access.CanRead("ReqChapters", id));
    }

    /// <summary>
    /// Runs CaptureOnce twice in a row and accepts the second result only if both runs agree. Any
    /// difference means the data changed during capture, and the call throws "SourcesChanged"
    /// instead of returning a mixed snapshot.
    /// </summary>
    public static ProjectReleaseComparisonResult Capture(
        Project project,
        ProjectReleaseComparisonRequest request,
        User? user = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(request);
        // When no user is passed, the host's current user is used, and an empty user is refused
        // before any data is read.
        user ??= project.Context.Host.CurrentUser;
        if (DBObjectBase.IsNullOrEmpty(user)) throw new ProjectReleaseComparisonException("AccessDenied");
        ProjectReleaseComparisonResult first = CaptureOnce(project, request, user, cancellationToken);
        ProjectReleaseComparisonResult second = CaptureOnce(project, request, user, cancellationToken);
        // Both checks are needed: the fingerprint is computed with TestCaseRevisionId stripped
        // from every entry, so a change in revision ids alone shows up only through
        // SameSourceRevisions.
        if (first.Fingerprint != second.Fingerprint || !SameSourceRevisions(first.Base, second.Base) || !SameSourceRevisions(first.Target, second.Target)) throw new ProjectReleaseComparisonException("SourcesChanged");
        // Both sides get the result's own capture time, so the sides and the result carry a single
        // timestamp.
        return second with
        {
            Base = second.Base with { CapturedUtc = second.CapturedUtc },
            Target = second.Target with { CapturedUtc = second.CapturedUtc }
        };
    }

    /// <summary>
    /// One capture pass. It clears caches, reads the context document, builds both sides from one
    /// shared snapshot, compares them, then reads the document again and rejects the pass if either
    /// context changed in the meantime.
    /// </summary>
    private static ProjectReleaseComparisonResult CaptureOnce(
        Project project,
        ProjectReleaseComparisonRequest request,
        User user,
        CancellationToken cancellation)
    {
        // Data and permission caches are cleared first, so every row and every access decision in
        // this pass is read fresh. Without this, both passes in Capture could see the same cached
        // data and fail to detect a change.
        project.DataQuerier.CacheManager?.InvalidateData();
        ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
        var contexts = ReadContexts(project);
        // SingleOrDefault throws if two contexts share the id; a missing id gives null and ends in
        // "InvalidContext".
        var baseline = contexts.Contexts.SingleOrDefault(c => c.Id == request.BaseContextId);
        var target = contexts.Contexts.SingleOrDefault(c => c.Id == request.TargetContextId);
        if (baseline is null || target is null) throw new ProjectReleaseComparisonException("InvalidContext");
        var snapshot = new RetestSnapshot(project, cancellation, user: user);
        // Both sides use the same snapshot and the same document revision, so baseline and target
        // reflect one read of the data.
        var result = Compare(ProjectSide(snapshot, baseline, contexts.Revision, request.BaseRuns, user, cancellation), ProjectSide(snapshot, target, contexts.Revision, request.TargetRuns, user, cancellation));
        var final = ReadContexts(project);
        // Each context is hashed again against the freshly reloaded document; any edit, or removal
        // of the context, while the sides were built aborts the pass.
        if (RetestSnapshot.Hash(baseline) != RetestSnapshot.Hash(final.Contexts.SingleOrDefault(c => c.Id == baseline.Id)) || RetestSnapshot.Hash(target) != RetestSnapshot.Hash(final.Contexts.SingleOrDefault(c => c.Id == target.Id))) throw new ProjectReleaseComparisonException("SourcesChanged");
        return result;
    }

    /// <summary>
    /// Loads the project's stored release context document; an invalid decode or a missing document
    /// throws "InvalidContextDocument".
    /// </summary>
    private static ProjectReleaseContextDocument ReadContexts(Project project)
    {
        var decoded = new ProjectReleaseContextSettingsStore().Load(project);
        if (!decoded.IsValid || decoded.Document is null) throw new ProjectReleaseComparisonException("InvalidContextDocument");
        return decoded.Document;
    }

    /// <summary>
    /// Builds one side for a context. It validates the selections, checks access to every plan, run
    /// and requirement the context names, turns each selection into a source with scope and
    /// completion gaps, then builds the entries for all selections. Every access failure throws, so
    /// a returned side always has full access.
    /// </summary>
    private static ProjectReleaseComparisonSide ProjectSide(
        RetestSnapshot snapshot,
        ProjectReleaseContext context,
        long revision,
        IReadOnlyList<ProjectReleaseRunSelection> selections,
        User user,
        CancellationToken cancellation)
    {
        // Between 1 and 500 selections are accepted, none of them null, and at most one per (plan,
        // environment) pair. For example, two selections for plan 5 in environment 2 throw
        // "InvalidSelection".
        if (selections == null || selections.Count == 0 || selections.Count > 500 || selections.Any(s => s == null) || selections.GroupBy(s => (s.TestPlanId, s.EnvironmentId)).Any(g => g.Count() != 1)) throw new ProjectReleaseComparisonException("InvalidSelection");
        List<ProjectReleaseComparisonSource> sources = [];
        // Sources and entries are built in plan-then-environment order, so two captures of the
        // same selections produce the same sequence.
        var ordered = selections.OrderBy(s => s.TestPlanId).ThenBy(s => s.EnvironmentId).ToArray();
        List<ProjectReleaseComparisonGap> gaps = [];
        // Plan rows are fetched in one batch for the context's plans and the selected plans
        // together. Ids of zero or below are dropped inside SourceRows.
        var planRows = SourceRows(snapshot, "TestPlans", context.TestPlanIds.Concat(selections.Select(s => s.TestPlanId)));
        var environmentRows = SourceRows(snapshot, "TestEnvironments", selections.Select(s => s.EnvironmentId));
        foreach (int id in context.RequirementIds) RequireRequirementAccess(snapshot, id, user);
        foreach (int id in context.TestPlanIds)
        {
            // A context plan with no row, including one with an id of zero or below, counts as
            // denied access, not as an invalid selection.
            if (!planRows.ContainsKey(id)) throw new ProjectReleaseComparisonException("AccessDenied");
            RequireRead(snapshot, "TestPlans", id);
        }
        foreach (int id in context.TestRunIds)
        {
            // Context runs are looked up through the snapshot, which may apply the user's read
            // access, so a missing run also counts as denied.
            if (snapshot.Find("TestRuns", id) is null) throw new ProjectReleaseComparisonException("AccessDenied");
            RequireRead(snapshot, "TestRuns", id);
        }
        foreach (var selection in ordered)
        {
            cancellation.ThrowIfCancellationRequested();
            var run = snapshot.Find("TestRuns", selection.TestRunId);
            // The run must exist, belong to the selected plan and environment, and all three ids
            // must be positive. The selection must also be covered by the context, either through
            // its plan or through its run; because && binds tighter than ||, the last test fails
            // only when neither is listed.
            if (selection.TestRunId <= 0 || selection.TestPlanId <= 0 || selection.EnvironmentId <= 0 || run is null || RetestSnapshot.Int(run, "TestPlanID") != selection.TestPlanId || RetestSnapshot.Int(run, "TestEnvironmentID") != selection.EnvironmentId || !context.TestPlanIds.Contains(selection.TestPlanId) && !context.TestRunIds.Contains(selection.TestRunId)) throw new ProjectReleaseComparisonException("InvalidSelection");
            if (!planRows.TryGetValue(selection.TestPlanId, out var plan)) throw new ProjectReleaseComparisonException("InvalidSelection");
            RequireRead(snapshot, "TestPlans", selection.TestPlanId);
            RequireRead(snapshot, "TestRuns", selection.TestRunId);
            // A ScopeRunId of 0 means the expected scope is the plan's current template; any other
            // value names a reference run.
            ProjectReleaseScopeSource scopeSource = selection.ScopeRunId == 0 ? ProjectReleaseScopeSource.CurrentTemplate : ProjectReleaseScopeSource.ReferenceRun;
            if (selection.ScopeRunId != 0)
            {
                var scopeRun = snapshot.Find("TestRuns", selection.ScopeRunId);
                // The reference run must belong to the same plan and environment as the selected
                // run.
                if (scopeRun is null || RetestSnapshot.Int(scopeRun, "TestPlanID") != selection.TestPlanId || RetestSnapshot.Int(scopeRun, "TestEnvironmentID") != selection.EnvironmentId) throw new ProjectReleaseComparisonException("InvalidSelection");
                RequireRead(snapshot, "TestRuns", selection.ScopeRunId);
                // If the reference run has a RetestRunProvenance row, its scope is marked Unknown
                // and a PartialReferenceScope gap is recorded.
                if (snapshot.Project.DataQuerier.ExecuteRow($"SELECT [TestRunID] FROM [RetestRunProvenance] WHERE [TestRunID]={selection.ScopeRunId}") != null)
                {
                    scopeSource = ProjectReleaseScopeSource.Unknown;
                    gaps.Add(new("PartialReferenceScope", selection.TestPlanId, selection.ScopeRunId, 0));
                }
            }
            else gaps.Add(new("CurrentTemplateScope", selection.TestPlanId, selection.TestRunId, 0));
            // A run counts as completed only when its State text equals the declared name of
            // TestRunState.Finished; any other state adds a RunNotCompleted gap.
            bool runCompleted = RetestSnapshot.Str(run, "State") == TestRunState.Finished.DeclaredName();
            if (!runCompleted) gaps.Add(new("RunNotCompleted", selection.TestPlanId, selection.TestRunId, 0));
            if (!environmentRows.TryGetValue(selection.EnvironmentId, out var environment)) throw new ProjectReleaseComparisonException("InvalidSelection");
            RequireRead(snapshot, "TestEnvironments", selection.EnvironmentId);
            string environmentName = RetestSnapshot.Str(environment, "Name");
            // An empty environment name is replaced by TestEnvironment.StandardName.
            sources.Add(new(selection.TestPlanId, RetestSnapshot.Str(plan, "Name"), selection.TestRunId, RetestSnapshot.Str(run, "Name"), selection.EnvironmentId, environmentName.Length == 0 ? TestEnvironment.StandardName : environmentName, selection.ScopeRunId, scopeSource, runCompleted));
        }
        // Gathers the planned case row ids of both the selected run and its scope run. A scope run
        // id of 0 reads the plan's template rows, and Distinct avoids querying the same run twice
        // when the scope run equals the selected run.
        var sourceRows = ordered.SelectMany(selection => new[] { selection.TestRunId, selection.ScopeRunId }.Distinct().SelectMany(runId => snapshot.Rows("RunnableTestCases", "TestPlanID", selection.TestPlanId, "TestRunID", runId))).Select(row => RetestSnapshot.Int(row, "ID"));
        // Revision ids are loaded once for all these rows. BuildEntry looks them up by planned
        // case id, and a row without a revision gets null.
        var revisionIds = TestCaseRevisionOriginStore.LoadPlannedRevisionIds(snapshot.Project, sourceRows, cancellation);
        // ProjectEntries is lazy; ToArray runs it here, so access denials and cancellation inside
        // it surface during this call.
        var entries = ordered.SelectMany(selection => ProjectEntries(snapshot, selection, revisionIds, user, cancellation)).ToArray();
        // Each context plan without a selection is reported. For example, context plans {1, 2}
        // with only plan 1 selected add ContextPlanNotSelected for plan 2.
        foreach (int planId in context.TestPlanIds.Except(selections.Select(s => s.TestPlanId))) gaps.Add(new("ContextPlanNotSelected", planId, 0, 0));
        // Validation guarantees one source per selection, so AllRunsCompleted is true exactly when
        // every selected run is Finished.
        return new ProjectReleaseComparisonSide(snapshot.Project.UniqueID, context, revision, [.. sources], entries, [.. gaps], true, sources.Count > 0 && sources.All(s => s.RunCompleted));
    }

    /// <summary>
    /// Throws "AccessDenied" when the snapshot's read access refuses the row. There is no return
    /// value to check.
    /// </summary>
    private static void RequireRead(RetestSnapshot snapshot, string table, int id)
    {
        if (!snapshot.ReleaseReadAccess.CanRead(table, id))
            throw new ProjectReleaseComparisonException("AccessDenied");
    }

    /// <summary>
    /// Fetches rows by ID in IN-queries of at most 500 ids each and keys them by ID. For example,
    /// 1200 distinct positive ids run three queries of 500, 500 and 200. Ids with no row are simply
    /// absent from the dictionary, and callers treat that as missing.
    /// </summary>
    private static Dictionary<int, DataRow> SourceRows(
        RetestSnapshot snapshot, string table, IEnumerable<int> ids)
    {
        return ids
            .Distinct()
            .Where(id => id > 0)
            .Chunk(500)
            .SelectMany(chunk => snapshot.Project.DataQuerier.ExecuteTable(
                    $"SELECT * FROM [{table}] WHERE [ID] IN ({string.Join(",", chunk)})").
                Rows.Cast<DataRow>())
            .ToDictionary(row => RetestSnapshot.Int(row, "ID"));
    }

    /// <summary>
    /// Requirement check that tolerates unreadable rows only for administrators: if the snapshot
    /// cannot find the chapter, administrators pass and everyone else is denied. A found chapter
    /// still has to pass the read check.
    /// </summary>
    private static void RequireRequirementAccess(
        RetestSnapshot snapshot, int id, User user)
    {
        if (snapshot.Find("ReqChapters", id) is null)
        {
            if (!snapshot.ReleaseReadAccess.IsAdministrator)
                throw new ProjectReleaseComparisonException("AccessDenied");
            return;
        }
        RequireRead(snapshot, "ReqChapters", id);
    }

    /// <summary>
    /// Pairs baseline and target entries and classifies each pair. Both sides must come from the
    /// same non-empty project and carry full access. The result holds ordinally sorted rows,
    /// summary counts and a fingerprint that leaves out capture times and revision ids.
    /// </summary>
    public static ProjectReleaseComparisonResult Compare(
        ProjectReleaseComparisonSide baseline,
        ProjectReleaseComparisonSide target)
    {
        ArgumentNullException.ThrowIfNull(baseline);
        ArgumentNullException.ThrowIfNull(target);
        if (baseline.ProjectId == Guid.Empty || baseline.ProjectId != target.ProjectId) throw new ProjectReleaseComparisonException("InvalidProject");
        if (!baseline.FullAccess || !target.FullAccess) throw new ProjectReleaseComparisonException("AccessDenied");
        // baseBefore holds the normalized baseline entries and baseAfter the normalized target
        // entries; entries whose origin key is shared within a side are marked ambiguous first.
        var baseBefore = NormalizeIdentities(baseline.Entries);
        var baseAfter = NormalizeIdentities(target.Entries);
        // Only unambiguous target entries can be matched; ambiguous ones end up as target-only
        // rows.
        var targetOriginLookup = baseAfter
            .Where(e => e.Identity.IsUnambiguous)
            .ToLookup(OriginKey, StringComparer.Ordinal);
        var targetLibraryLookup = baseAfter
            .Where(e => e.Identity.IsUnambiguous)
            .ToLookup(LibraryKey, StringComparer.Ordinal);
        // This lookup includes ambiguous baseline entries too, so a library key shared with any
        // other baseline entry blocks library matching.
        var beforeLibraryLookup = baseBefore
            .ToLookup(LibraryKey, StringComparer.Ordinal);
        HashSet<ProjectReleaseComparisonEntry> matched = [];
        List<ProjectReleaseComparisonRow> rows = [];
        foreach (var before in baseBefore)
        {
            ProjectReleaseComparisonEntry? after = null;
            if (before.Identity.IsUnambiguous)
            {
                var origin = targetOriginLookup[OriginKey(before)].ToArray();
                // An origin match needs positive origin case and variant ids and exactly one
                // target with the same origin key. For example, a baseline entry with key
                // 5:2:o:10:20 pairs with the single target carrying that key.
                if (before.Identity.OriginCaseId > 0 && before.Identity.OriginVariantId > 0 && origin.Length == 1)
                {
                    after = origin[0];
                }
                else
                {
                    // The library fallback applies only when the key is unique on both sides and
                    // at least one of the two entries has no origin case, so two entries with
                    // different known origins are never joined by library ids alone.
                    var library = targetLibraryLookup[LibraryKey(before)].ToArray();
                    if (library.Length == 1 &&
                        beforeLibraryLookup[LibraryKey(before)].Count() == 1 &&
                        (before.Identity.OriginCaseId == 0 ||
                         library[0].Identity.OriginCaseId == 0))
                        after = library[0];
                }
            }
            // A target entry already paired with an earlier baseline entry is not reused; the
            // later baseline entry becomes a baseline-only row.
            if (after != null && !matched.Add(after)) after = null;
            rows.Add(CompareRow(before, after, baseline, target));
        }
        // Target entries that no baseline entry claimed become target-only rows.
        rows.AddRange(baseAfter.Where(e => !matched.Contains(e)).Select(e => CompareRow(null, e, baseline, target)));
        // Ordinal sorting by row key gives the same order on every capture, which the fingerprint
        // and the double capture depend on.
        var ordered = rows.OrderBy(r => r.Key, StringComparer.Ordinal).ToArray();
        // The counts are, in order: expected entries per side, expected and executed entries per
        // side, pairs executed on both sides with a comparable outcome, improved rows, regressed
        // rows and not-comparable rows.
        var counts = new ProjectReleaseComparisonCounts(
            baseBefore.Count(e => e.IsExpected),
            baseAfter.Count(e => e.IsExpected),
            baseBefore.Count(e => e.IsExpected && IsExecuted(e)),
            baseAfter.Count(e => e.IsExpected && IsExecuted(e)),
            ordered.Count(r => r.Base != null && r.Target != null && IsExecuted(r.Base) && IsExecuted(r.Target) && r.OutcomeChange != ProjectReleaseOutcomeChange.NotComparable),
            ordered.Count(r => r.OutcomeChange == ProjectReleaseOutcomeChange.Improved),
            ordered.Count(r => r.OutcomeChange == ProjectReleaseOutcomeChange.Regressed),
            ordered.Count(r => r.OutcomeChange == ProjectReleaseOutcomeChange.NotComparable));
        // The fingerprint covers the canonical sides and the rows without revision ids. Capture
        // times and the document revision are left out, so two captures of unchanged data hash the
        // same.
        var fingerprint = RetestSnapshot.Hash(new
        {
            Version = 1,
            baseline.ProjectId,
            Base = CanonicalSide(baseline),
            Target = CanonicalSide(target),
            Rows = ordered.Select(WithoutSourceRevision).ToArray()
        });
        // Version 1 of the result shape, stamped with the current UTC time.
        return new(1, DateTime.UtcNow, baseline, target, ordered, counts, fingerprint);
    }

    /// <summary>
    /// Within one side, entries with a positive origin case that share an origin key with another
    /// entry are marked ambiguous; for example, two entries keyed 5:2:o:10:20 both lose
    /// IsUnambiguous. The result is sorted by EntryKey.
    /// </summary>
    private static ProjectReleaseComparisonEntry[] NormalizeIdentities(
        IReadOnlyList<ProjectReleaseComparisonEntry> entries)
    {
        var origins = entries
            .Where(e => e.Identity.OriginCaseId > 0)
            .ToLookup(OriginKey, StringComparer.Ordinal);
        return entries
            .Select(e => e.Identity.OriginCaseId > 0 && origins[OriginKey(e)].Count() > 1
                ? e with { Identity = e.Identity with { IsUnambiguous = false } }
                : e)
            .OrderBy(EntryKey, StringComparer.Ordinal)
            .ToArray();
    }

    /// <summary>
    /// Builds an order-independent description of a side for hashing. Sources, entries and gaps are
    /// sorted, and revision ids are removed. CapturedUtc and the document revision are not part of
    /// it.
    /// </summary>
    private static object CanonicalSide(ProjectReleaseComparisonSide side)
    {
        object payload = new
        {
            side.ProjectId,
            side.Context,
            Sources = side.Sources.OrderBy(s => s.TestPlanId).ThenBy(s => s.EnvironmentId).ToArray(),
            Entries = side.Entries.OrderBy(EntryKey, StringComparer.Ordinal).Select(WithoutSourceRevision).ToArray(),
            Gaps = side.Gaps.OrderBy(g => g.Code, StringComparer.Ordinal).ThenBy(g => g.TestPlanId).ThenBy(g => g.TestRunId).ThenBy(g => g.VariantId).ToArray(),
            side.FullAccess,
            side.AllRunsCompleted
        };
        return payload;
    }

    /// <summary>
    /// A null entry is returned unchanged; a copy is made only when a revision id has to be
    /// removed.
    /// </summary>
    private static ProjectReleaseComparisonEntry WithoutSourceRevision(
        ProjectReleaseComparisonEntry entry)
    {
        return entry?.TestCaseRevisionId != null
            ? entry with { TestCaseRevisionId = null }
            : entry;
    }

    /// <summary>
    /// A row is copied only when one of its sides carries a revision id; its other fields stay as
    /// they are.
    /// </summary>
    private static ProjectReleaseComparisonRow WithoutSourceRevision(
        ProjectReleaseComparisonRow row)
    {
        return row.Base?.TestCaseRevisionId != null || row.Target?.TestCaseRevisionId != null
            ? row with
              {
                  Base = WithoutSourceRevision(row.Base),
                  Target = WithoutSourceRevision(row.Target)
              }
            : row;
    }

    /// <summary>
    /// Compares the (planned case, variant, revision) sequence entry by entry. The check depends on
    /// order, which holds because both captures build entries in the same sorted order.
    /// </summary>
    internal static bool SameSourceRevisions(
        ProjectReleaseComparisonSide first,
        ProjectReleaseComparisonSide second)
    {
        return first.Entries.Select(entry => (entry.PlannedTestCaseId, entry.PlannedVariantId, entry.TestCaseRevisionId))
            .SequenceEqual(second.Entries.Select(entry =>
                (entry.PlannedTestCaseId, entry.PlannedVariantId, entry.TestCaseRevisionId)));
    }

    /// <summary>
    /// Example: plan 5, environment 2, origin case 10 and origin variant 20 give "5:2:o:10:20".
    /// </summary>
    private static string OriginKey(ProjectReleaseComparisonEntry entry)
    {
        return $"{entry.Identity.TestPlanId}:{entry.Identity.EnvironmentId}:o:{entry.Identity.OriginCaseId}:{entry.Identity.OriginVariantId}";
    }

    /// <summary>
    /// Same shape as OriginKey but built from the library test case and variant ids, for example
    /// "5:2:l:3:4".
    /// </summary>
    private static string LibraryKey(ProjectReleaseComparisonEntry entry)
    {
        return $"{entry.Identity.TestPlanId}:{entry.Identity.EnvironmentId}:l:{entry.Identity.TestCaseId}:{entry.Identity.TestCaseVariantId}";
    }

    /// <summary>
    /// Extends the origin key with run, planned case and variant ids, for example
    /// "5:2:o:10:20:7:31:44". It serves as the sort key and, with a base: or target: prefix, as the
    /// row key.
    /// </summary>
    private static string EntryKey(ProjectReleaseComparisonEntry entry)
    {
        return OriginKey(entry) + $":{entry.TestRunId}:{entry.PlannedTestCaseId}:{entry.PlannedVariantId}";
    }

    /// <summary>
    /// Only the Executed state counts; Incomplete and Mismatch are neither executed nor untested,
    /// so CompareRow reports ExecutionEvidenceMissing for them.
    /// </summary>
    private static bool IsExecuted(ProjectReleaseComparisonEntry entry)
    {
        return entry.Execution.State == ProjectReleaseExecutionState.Executed;
    }

    private static bool IsUntested(ProjectReleaseComparisonEntry entry)
    {
        return entry.Execution.State is ProjectReleaseExecutionState.Missing or ProjectReleaseExecutionState.Untested;
    }

    /// <summary>
    /// Classifies one pair, where either side may be null. Checks run in a fixed order: ambiguity,
    /// then one-sided presence, then a difference in expected scope, then execution states and
    /// result ranks. Every branch that cannot decide leaves the outcome NotComparable and adds a
    /// gap code.
    /// </summary>
    private static ProjectReleaseComparisonRow CompareRow(
        ProjectReleaseComparisonEntry? before,
        ProjectReleaseComparisonEntry? after,
        ProjectReleaseComparisonSide baseline,
        ProjectReleaseComparisonSide target)
    {
        List<string> gaps = [];
        var identity = (after ?? before)!.Identity;
        ProjectReleaseOutcomeChange change = ProjectReleaseOutcomeChange.NotComparable;
        // An ambiguous identity on either side ends classification at once.
        if (!identity.IsUnambiguous || before?.Identity.IsUnambiguous == false) gaps.Add("AmbiguousIdentity");
        else if (before == null || after == null)
        {
            // present is the side where this entry is absent. A same library key there means
            // identity matching failed. Otherwise the difference counts as coverage only when that
            // side's scope is known, it covers this plan and environment, every source uses a
            // reference or recorded scope, and the entry is expected.
            var present = before == null ? baseline : target;
            if (present.Entries.Any(e => LibraryKey(e) == LibraryKey(after ?? before!))) gaps.Add("IdentityNotMatched");
            else if (present.ScopeKnown && present.Sources.Any(s => s.TestPlanId == identity.TestPlanId && s.EnvironmentId == identity.EnvironmentId) && present.Sources.All(s => s.ScopeSource is ProjectReleaseScopeSource.ReferenceRun or ProjectReleaseScopeSource.RecordedScope) && (after ?? before)!.IsExpected)
                change = before == null ? ProjectReleaseOutcomeChange.NewlyCovered : ProjectReleaseOutcomeChange.NoLongerCovered;
            else gaps.Add("UnprovenScopeDifference");
        }
        else if (before.IsExpected != after.IsExpected) gaps.Add("UnprovenScopeDifference");
        else if (IsUntested(before) && IsUntested(after)) change = ProjectReleaseOutcomeChange.BothUntested;
        else if (IsUntested(before) && IsExecuted(after)) change = ProjectReleaseOutcomeChange.NewlyExecuted;
        else if (IsExecuted(before) && IsUntested(after)) change = ProjectReleaseOutcomeChange.NoLongerExecuted;
        else if (IsExecuted(before) && IsExecuted(after))
        {
            // Results are ranked Failure 0, Partially 1, Success 2. For example, Partially then
            // Success is 1 to 2, so Improved. Equal ranks with a different ResultId give
            // ChangedResult, and the same ResultId gives Unchanged.
            int rankBefore = Rank(before.Execution.Mode), rankAfter = Rank(after.Execution.Mode);
            change = rankAfter > rankBefore ? ProjectReleaseOutcomeChange.Improved : rankAfter < rankBefore ? ProjectReleaseOutcomeChange.Regressed : before.Execution.ResultId == after.Execution.ResultId ? ProjectReleaseOutcomeChange.Unchanged : ProjectReleaseOutcomeChange.ChangedResult;
        }
        else gaps.Add("ExecutionEvidenceMissing");
        // Specification content is compared only when both sides have historical content;
        // otherwise it is NotComparable and a gap is recorded.
        var content = before != null && before.HistoricalContentAvailable && after != null && after.HistoricalContentAvailable ? (before.SpecificationFingerprint == after.SpecificationFingerprint ? ProjectReleaseContentChange.Unchanged : ProjectReleaseContentChange.Changed) : ProjectReleaseContentChange.NotComparable;
        if (content == ProjectReleaseContentChange.NotComparable) gaps.Add("HistoricalContentUnavailable");
        // The requirement and prerequisite flags use the same both-sides-available condition, so
        // missing history reads as unchanged rather than changed.
        bool requirementsChanged = before != null && before.HistoricalContentAvailable && after != null && after.HistoricalContentAvailable && before.RequirementsFingerprint != after.RequirementsFingerprint;
        bool prerequisitesChanged = before != null && before.HistoricalContentAvailable && after != null && after.HistoricalContentAvailable && before.PrerequisitesFingerprint != after.PrerequisitesFingerprint;
        // Any row with a baseline entry is keyed base:, a target-only row target:, followed by the
        // EntryKey of the entry that is present.
        return new((before == null ? "target:" : "base:") + EntryKey(before ?? after!), before, after, change, content, requirementsChanged, prerequisitesChanged, gaps.ToArray());
    }

    /// <summary>
    /// Any mode other than the three ranked ones, None included, throws "InvalidResultMode".
    /// </summary>
    private static int Rank(TestResultMode mode)
    {
        return mode switch
        {
            TestResultMode.Failure => 0,
            TestResultMode.Partially => 1,
            TestResultMode.Success => 2,
            _ => throw new ProjectReleaseComparisonException("InvalidResultMode")
        };
    }

    /// <summary>
    /// The id, title and mode of a test result, as resolved by Outcome.
    /// </summary>
    private sealed record OutcomeValue(int Id, string Title, TestResultMode Mode);

    /// <summary>
    /// Reads the latest result item (highest ID) for a planned variant. It checks quick-row
    /// coverage and the stored retest evidence of each detail, then derives the execution state.
    /// Gaps go into the caller's list, and historical returns the evidence only when every detail
    /// carries matching, complete evidence with the same texts.
    /// </summary>
    private static ProjectReleaseComparisonExecution ReadExecution(
        RetestSnapshot snapshot,
        ProjectReleaseRunSelection selection,
        (DataRow Planned, DataRow Variant) pair,
        List<ProjectReleaseComparisonGap> gaps,
        User user,
        out RetestExecutionEvidence? historical)
    {
        historical = null;
        int variantId = RetestSnapshot.Int(pair.Variant, "ID");
        var result = snapshot.Rows("RunnableTestCaseResultItems", "RunnableTestCaseVariantID", variantId)
            .OrderByDescending(r => RetestSnapshot.Int(r, "ID")).FirstOrDefault();
        bool quick = RetestSnapshot.Int(pair.Planned, "IsQuick") != 0;
        // Quick test cases are recorded per row, so their rows are loaded in position order, then
        // by ID; non-quick cases have none.
        var detailsIndex = quick ? snapshot.Rows("RunnableTestCaseQuickRows", "RunnableTestCaseVariantID", variantId).OrderBy(r => RetestSnapshot.Int(r, "OrderPosition")).ThenBy(r => RetestSnapshot.Int(r, "ID")).ToArray() : [];
        // With no result item, the variant is Untested and every quick row is listed without an
        // outcome.
        if (result == null) return EmptyExecution(out historical) with { State = ProjectReleaseExecutionState.Untested, RequiredQuickRows = detailsIndex.Length, QuickRows = detailsIndex.Select(q => QuickRow(snapshot, q, null)).ToArray() };
        // For a quick case the details are its per-row result rows; otherwise the result row
        // itself is the single detail.
        var details = quick ? snapshot.Rows("RunnableTestCaseResultItemDetails", "RunnableTestCaseResultItemID", RetestSnapshot.Int(result, "ID")).ToArray() : [result];
        var detailRows = details.ToLookup(d => RetestSnapshot.Int(d, "RunnableTestCaseQuickRowID"));
        var requiredIds = detailsIndex.Select(q => RetestSnapshot.Int(q, "ID")).ToHashSet();
        // Quick evidence is inconsistent when the case has no rows, any row lacks exactly one
        // detail, or a detail points to a row outside the case. For example, rows {1, 2} with
        // details for rows 1 and 3 fail.
        bool rowEvidenceInconsistent = quick && (detailsIndex.Length == 0 || requiredIds.Any(id => detailRows[id].Count() != 1) || details.Any(d => !requiredIds.Contains(RetestSnapshot.Int(d, "RunnableTestCaseQuickRowID"))));
        if (rowEvidenceInconsistent) gaps.Add(new("QuickRowEvidenceMissing", selection.TestPlanId, selection.TestRunId, variantId));
        HashSet<int> requirementIds = [];
        List<RetestExecutionEvidence> evidences = [];
        bool historicalAvailable = details.Length > 0;
        foreach (var detail in details)
        {
            var evidence = RetestAnalysisService.ReadEvidence(RetestSnapshot.Str(detail, "RetestEvidence"));
            // Evidence is rejected unless it is complete, uses schema version 1, names this
            // variant, planned case, run and environment, has all four texts set, and has only
            // positive requirement ids. One rejected detail makes historical content unavailable
            // for the whole variant.
            if (evidence == null ||
                !evidence.Complete ||
                evidence.SchemaVersion != 1 ||
                evidence.VariantID != variantId ||
                evidence.PlannedTestCaseID != RetestSnapshot.Int(pair.Planned, "ID") ||
                evidence.TestRunID != selection.TestRunId ||
                evidence.EnvironmentID != selection.EnvironmentId ||
                string.IsNullOrEmpty(evidence.Specification) ||
                string.IsNullOrEmpty(evidence.Requirements) ||
                string.IsNullOrEmpty(evidence.Variant) ||
                string.IsNullOrEmpty(evidence.Prerequisites) ||
                (evidence.RequirementSources?.Keys.Any(id => id <= 0) ?? false))
            {
                historicalAvailable = false;
                continue;
            }
            foreach (int id in evidence.RequirementSources?.Keys ?? [])
            {
                // Each requirement recorded in the evidence must be readable; one unreadable
                // requirement aborts the whole capture with "AccessDenied".
                RequireRequirementAccess(snapshot, id, user);
                requirementIds.Add(id);
            }
            evidences.Add(evidence);
        }
        // All accepted evidences must carry identical texts. With no accepted evidence the
        // distinct count is 0, so history is also unavailable.
        if (evidences.Select(e => (e.Specification, e.Requirements, e.Variant, e.Prerequisites)).Distinct().Count() != 1) historicalAvailable = false;
        if (historicalAvailable) historical = evidences[0];
        var outcomes = details.Select(d => Outcome(snapshot, d)).ToArray();
        // The result is complete only when there is at least one outcome and all of them are
        // Success, Partially or Failure.
        bool resultComplete = outcomes.Length > 0 && outcomes.All(s => s.Mode is TestResultMode.Success or TestResultMode.Partially or TestResultMode.Failure);
        // The worst outcome represents the variant: None sorts first at -1, then Failure,
        // Partially, Success. For example, details with Success and Failure give Failure. The
        // result row itself is used only when there are no details.
        var outcome = outcomes.OrderBy(s => s.Mode == TestResultMode.None ? -1 : Rank(s.Mode)).FirstOrDefault() ?? Outcome(snapshot, result);
        // completed is true when the row has a DateStarted column holding a DateTime later than
        // DateTime.MinValue.
        bool completed = result.Table.Columns.Contains("DateStarted") && result["DateStarted"] is DateTime completedAt && completedAt > DateTime.MinValue;
        bool requiresPrerequisiteEvidence = snapshot.GetRules(pair.Planned).Any(r => r.Rule != TestPrerequisiteRule.None);
        string prerequisite = RetestSnapshot.Str(result, "PrerequisiteEvidence");
        // When any prerequisite rule applies, an empty PrerequisiteEvidence value or one of
        // "copied" or "restored" counts as missing evidence.
        bool prerequisiteIncomplete = requiresPrerequisiteEvidence && (prerequisite.Length == 0 || prerequisite == "copied" || prerequisite == "restored");
        if (prerequisiteIncomplete) gaps.Add(new("HistoricalPrerequisiteEvidenceMissing", selection.TestPlanId, selection.TestRunId, variantId));
        // If the run was not started or some detail lacks a real mode, the state is Untested. Row
        // or history problems give Incomplete, and prerequisite gaps give Mismatch.
        // A result an automation import wrote, unchanged since, carries the import's evidence instead.
        bool imported = details.All(d => RetestSnapshot.Str(d, "AutomationEvidence") is { Length: > 0 } json
            && Newtonsoft.Json.JsonConvert.DeserializeObject<AutomationResultEvidence>(json)?.ResultFingerprint == AutomationEvidenceService.Fingerprint(d));
        // Example: a completed, fully rated, consistent result with valid history whose
        // prerequisite evidence reads "copied" under an active rule becomes Mismatch.
        var state = completed && resultComplete ? rowEvidenceInconsistent || !(historicalAvailable || imported) ? ProjectReleaseExecutionState.Incomplete : prerequisiteIncomplete ? ProjectReleaseExecutionState.Mismatch : ProjectReleaseExecutionState.Executed : ProjectReleaseExecutionState.Untested;
        var quickRows = detailsIndex.Select(q => QuickRow(snapshot, q, detailRows[RetestSnapshot.Int(q, "ID")].FirstOrDefault())).ToArray();
        // Detail cells are loaded for every detail and sorted by ID, so the result fingerprint
        // does not depend on query order.
        var cells = details.SelectMany(d => snapshot.Rows("RunnableTestCaseResultItemDetailCells", "RunnableTestCaseResultItemDetailID", RetestSnapshot.Int(d, "ID"))).OrderBy(c => RetestSnapshot.Int(c, "ID")).Select(Payload).ToArray();
        string resultFingerprint = RetestSnapshot.Hash(new { Result = Payload(result), Details = details.OrderBy(d => RetestSnapshot.Int(d, "ID")).Select(Payload).ToArray(), Cells = cells });
        // Checked requirement ids are reported only for the Executed state, sorted ascending.
        return new(RetestSnapshot.Int(result, "ID"), outcome.Id, outcome.Title, outcome.Mode, state, resultFingerprint, detailsIndex.Length, quickRows.Count(q => q.Executed), state == ProjectReleaseExecutionState.Executed ? requirementIds.Order().ToArray() : [], quickRows);
    }

    /// <summary>
    /// Describes one quick row: its cell values in position, then ID, order and its recorded
    /// outcome. With no detail the outcome is empty, the row counts as not executed and its hash is
    /// empty.
    /// </summary>
    private static ProjectReleaseComparisonQuickRow QuickRow(
        RetestSnapshot snapshot,
        DataRow row,
        DataRow? detail)
    {
        var outcome = detail == null ? new(0, "", TestResultMode.None) : Outcome(snapshot, detail);
        return new(RetestSnapshot.Int(row, "ID"), RetestSnapshot.Int(row, "OrderPosition"),
            snapshot.Rows("RunnableTestCaseQuickCells", "RunnableTestCaseQuickRowID", RetestSnapshot.Int(row, "ID"))
                .OrderBy(c => RetestSnapshot.Int(c, "OrderPosition"))
                .ThenBy(c => RetestSnapshot.Int(c, "ID"))
                .Select(c => RetestSnapshot.Str(c, "Value"))
                .ToArray(), outcome.Id, outcome.Title, outcome.Mode, outcome.Mode != TestResultMode.None,
            detail == null ? "" : RetestSnapshot.Hash(Payload(detail)));
    }

    /// <summary>
    /// Turns a row into name/value pairs sorted ordinally by column name, with DBNull as null, so
    /// hashes do not depend on column order.
    /// </summary>
    private static object Payload(DataRow row)
    {
        return row.Table.Columns.Cast<DataColumn>()
            .OrderBy(c => c.ColumnName, StringComparer.Ordinal)
            .Select(c => new
            {
                K = c.ColumnName,
                V = row[c] is DBNull ? null : row[c]
            })
            .ToArray();
    }

    /// <summary>
    /// Resolves the TestResultID of a result row. A missing result or an undefined mode gives mode
    /// None, and a missing result gives an empty title.
    /// </summary>
    private static ProjectReleaseComparisonService.OutcomeValue Outcome(RetestSnapshot snapshot, DataRow result)
    {
        int id = RetestSnapshot.Int(result, "TestResultID");
        var row = snapshot.Find("TestResults", id);
        var mode = row == null ? TestResultMode.None : (TestResultMode)RetestSnapshot.Int(row, "Mode");
        if (!Enum.IsDefined(mode)) mode = TestResultMode.None;
        return new(id, row == null ? "" : RetestSnapshot.Str(row, "Name"), mode);
    }

    /// <summary>
    /// Produces the entries for one selection, lazily. When the scope run is the selected run,
    /// every planned variant of that run is an expected entry. Otherwise each variant of the scope
    /// is paired with at most one executed entry, unmatched scope variants carry a MissingCoverage
    /// or AmbiguousIdentity gap, and leftover executed entries are marked unexpected.
    /// </summary>
    private static IEnumerable<ProjectReleaseComparisonEntry> ProjectEntries(
        RetestSnapshot snapshot,
        ProjectReleaseRunSelection selection,
        IReadOnlyDictionary<int, string> revisionIds,
        User user,
        CancellationToken cancellation)
    {
        var expected = snapshot.Rows("RunnableTestCases", "TestPlanID", selection.TestPlanId, "TestRunID", selection.TestRunId)
            .OrderBy(r => RetestSnapshot.Int(r, "ID"))
            .SelectMany(c => snapshot.Rows("RunnableTestCaseVariants", "RunnableTestCaseID", RetestSnapshot.Int(c, "ID"))
                .OrderBy(v => RetestSnapshot.Int(v, "ID"))
                .Select(v => (Planned: c, Variant: v)))
            .ToArray();
        // Validation keeps TestRunId positive, so a ScopeRunId of 0 never sets this and the scope
        // becomes the plan's template rows.
        bool expectedScope = selection.ScopeRunId == selection.TestRunId;
        var scope = expectedScope ? expected : Variants(snapshot, selection.TestPlanId, selection.ScopeRunId);
        var linked = Variants(snapshot, selection.TestPlanId, 0);
        // Counts library pairs in the scope, the run and the template, so Identity can require a
        // pair to occur at most once in each.
        var counts = new[] { scope, expected, linked }.Select(rows => rows.ToLookup(p => LibraryPair(p.Planned, p.Variant))).ToArray();
        ProjectReleaseComparisonIdentity Identity((DataRow Planned, DataRow Variant) pair)
        {
            int plannedId = RetestSnapshot.Int(pair.Planned, "ID"), variantId = RetestSnapshot.Int(pair.Variant, "ID");
            // A template row (TestRunID 0) is its own origin; a run row takes its origin from
            // RetestCaseOrigins and the snapshot's origin variant.
            bool currentRun = RetestSnapshot.Int(pair.Planned, "TestRunID") == 0;
            int originId = currentRun ? plannedId : (snapshot.Find("RetestCaseOrigins", plannedId) is DataRow origin ? RetestSnapshot.Int(origin, "OriginID") : 0);
            int originVariant = currentRun ? variantId : snapshot.OriginVariant(pair.Variant);

            bool unique = false;
            if (originId > 0 || originVariant > 0)
            {
                var historical = snapshot.Find("RunnableTestCases", originId);
                var historicalVariant = snapshot.Find("RunnableTestCaseVariants", originVariant);
                // A known origin is unique only when it is a template row of this plan, the origin
                // variant belongs to that case, and both have the same library pair as this row.
                unique = historical is not null &&
                         historicalVariant is not null &&
                         RetestSnapshot.Int(historical, "TestRunID") == 0 &&
                         RetestSnapshot.Int(historical, "TestPlanID") == selection.TestPlanId &&
                         RetestSnapshot.Int(historicalVariant, "RunnableTestCaseID") == originId &&
                         LibraryPair(historical, historicalVariant) == LibraryPair(pair.Planned, pair.Variant);
            }
            else
            {
                // Without an origin, uniqueness requires positive library ids and at most one
                // occurrence of the pair in scope, run and template alike.
                unique = RetestSnapshot.Int(pair.Planned, "TestCaseID") > 0 &&
                    RetestSnapshot.Int(pair.Variant, "TestCaseVariantID") > 0 &&
                    counts.All(index => index[LibraryPair(pair.Planned, pair.Variant)].Count() <= 1);
            }
            return new(selection.TestPlanId, originId, originVariant,
                RetestSnapshot.Int(pair.Planned, "TestCaseID"), RetestSnapshot.Int(pair.Variant, "TestCaseVariantID"),
                selection.EnvironmentId, unique);
        }
        if (expectedScope)
        {
            foreach (var pair in expected)
            {
                cancellation.ThrowIfCancellationRequested();
                yield return BuildEntry(snapshot, selection, pair, Identity(pair), true, true, user, revisionIds.GetValueOrDefault(RetestSnapshot.Int(pair.Planned, "ID")));
            }
            yield break;
        }
        var used = new HashSet<ProjectReleaseComparisonEntry>();
        // All run entries are built up front with execution data so that scope variants can be
        // matched against them.
        var actualEntries = expected.Select(pair => BuildEntry(snapshot, selection, pair, Identity(pair), true, true, user, revisionIds.GetValueOrDefault(RetestSnapshot.Int(pair.Planned, "ID")))).ToArray();
        var actualOrigins = actualEntries.ToLookup(OriginKey, StringComparer.Ordinal);
        var actualPairs = actualEntries.ToLookup(LibraryKey, StringComparer.Ordinal);
        foreach (var pair in scope)
        {
            cancellation.ThrowIfCancellationRequested();
            // The scope variant is built without execution, so it has state Missing and always a
            // HistoricalEvidenceMissing gap.
            var expectedBefore = BuildEntry(snapshot, selection, pair, Identity(pair), true, false, user, revisionIds.GetValueOrDefault(RetestSnapshot.Int(pair.Planned, "ID")));
            var candidates = expectedBefore.Identity.IsUnambiguous && expectedBefore.Identity.OriginCaseId > 0
                ? actualOrigins[OriginKey(expectedBefore)].Where(e => e.Identity.IsUnambiguous).ToArray()
                : [];
            // When no origin candidate exists, the library key is tried, under the same rule as
            // Compare: at least one of the two entries has no origin case.
            if (candidates.Length == 0 && expectedBefore.Identity.IsUnambiguous)
                candidates = actualPairs[LibraryKey(expectedBefore)].Where(e =>
                    e.Identity.IsUnambiguous &&
                    (expectedBefore.Identity.OriginCaseId == 0 || e.Identity.OriginCaseId == 0)).ToArray();
            // A single candidate that is still unused replaces the scope entry. A candidate that
            // is already used, or none, gives MissingCoverage, and more than one gives
            // AmbiguousIdentity.
            if (candidates.Length == 1 && used.Add(candidates[0])) yield return candidates[0];
            else yield return expectedBefore with { Gaps = [.. expectedBefore.Gaps, new(candidates.Length > 1 ? "AmbiguousIdentity" : "MissingCoverage", selection.TestPlanId, selection.TestRunId, expectedBefore.PlannedVariantId)] };
        }
        // Executed entries that no scope variant claimed are kept but marked unexpected with an
        // ExecutionOutsideExpectedScope gap.
        foreach (var extra in actualEntries.Where(e => !used.Contains(e))) yield return extra with { IsExpected = false, Gaps = [.. extra.Gaps, new("ExecutionOutsideExpectedScope", selection.TestPlanId, selection.TestRunId, extra.PlannedVariantId)] };
    }

    private static (int TestCaseId, int TestCaseVariantId) LibraryPair(DataRow planned, DataRow variant)
    {
        return (RetestSnapshot.Int(planned, "TestCaseID"), RetestSnapshot.Int(variant, "TestCaseVariantID"));
    }

    /// <summary>
    /// Planned rows of a plan and run (run 0 is the template) with their variants, both ordered by
    /// ID.
    /// </summary>
    private static (DataRow Planned, DataRow Variant)[] Variants(RetestSnapshot snapshot, int planId, int runId)
    {
        return snapshot.Rows("RunnableTestCases", "TestPlanID", planId, "TestRunID", runId).OrderBy(r => RetestSnapshot.Int(r, "ID"))
            .SelectMany(c => snapshot.Rows("RunnableTestCaseVariants", "RunnableTestCaseID", RetestSnapshot.Int(c, "ID")).OrderBy(v => RetestSnapshot.Int(v, "ID")).Select(v => (c, v))).ToArray();
    }

    /// <summary>
    /// Builds one entry. It checks read access to the planned case and to every current and
    /// historical requirement, reads execution when asked, and records gaps. Text fields are filled
    /// only when the executed specification matches the current one.
    /// </summary>
    private static ProjectReleaseComparisonEntry BuildEntry(
        RetestSnapshot snapshot,
        ProjectReleaseRunSelection selection,
        (DataRow Planned, DataRow Variant) pair,
        ProjectReleaseComparisonIdentity identity,
        bool expected,
        bool includeExecution,
        User user,
        string? revisionId)
    {
        RequireRead(snapshot, "RunnableTestCases", RetestSnapshot.Int(pair.Planned, "ID"));
        List<ProjectReleaseComparisonGap> gaps = [];
        int[] currentLinks = snapshot.ReleaseLinkedRequirementIds(identity.TestCaseId);
        foreach (int id in currentLinks) RequireRequirementAccess(snapshot, id, user);
        var historical = snapshot.Capture(pair.Planned, pair.Variant);
        foreach (int id in historical.RequirementSources?.Keys ?? []) RequireRequirementAccess(snapshot, id, user);
        var execution = includeExecution ? ReadExecution(snapshot, selection, pair, gaps, user, out var executionHistory) : EmptyExecution(out executionHistory);
        bool executionHistoricalMatch = executionHistory != null;
        // With no execution evidence the current text is treated as matching; evidence with a
        // different specification blanks the text fields and the revision id.
        bool currentTextMatches = executionHistory == null || executionHistory.Specification == historical.Specification;
        if (!executionHistoricalMatch) gaps.Add(new("HistoricalEvidenceMissing", selection.TestPlanId, selection.TestRunId, RetestSnapshot.Int(pair.Variant, "ID")));
        if (!currentTextMatches) gaps.Add(new("HistoricalTextUnavailable", selection.TestPlanId, selection.TestRunId, RetestSnapshot.Int(pair.Variant, "ID")));
        if (!historical.Complete) gaps.Add(new("CurrentSourceIncomplete", selection.TestPlanId, selection.TestRunId, RetestSnapshot.Int(pair.Variant, "ID")));
        if (!identity.IsUnambiguous) gaps.Add(new("AmbiguousIdentity", selection.TestPlanId, selection.TestRunId, RetestSnapshot.Int(pair.Variant, "ID")));
        var primary = snapshot.Rows("RunnableTestCaseVariants", "RunnableTestCaseID", RetestSnapshot.Int(pair.Planned, "ID")).FirstOrDefault(v => RetestSnapshot.Int(v, "IsPrimary") != 0);
        // Uses the variant's field unless it is empty HTML, in which case the primary variant's
        // field is used, or an empty string when there is no primary variant. When the text does
        // not match, the field is always empty.
        string Effective(string field) => currentTextMatches ? SybeNixHtmlHelper.IsHtmlEmpty(RetestSnapshot.Str(pair.Variant, field)) ? primary == null ? "" : RetestSnapshot.Str(primary, field) : RetestSnapshot.Str(pair.Variant, field) : "";
        // The stored texts prefer the execution's evidence and fall back to the current capture.
        return new(identity, RetestSnapshot.Int(pair.Planned, "ID"), RetestSnapshot.Int(pair.Variant, "ID"), selection.TestRunId, RetestSnapshot.Str(pair.Planned, "TestCaseTitle"), snapshot.VariantTitle(pair.Variant), currentTextMatches ? RetestSnapshot.Str(pair.Planned, "TestCaseDescription") : "", Effective("TestCaseTestStepsDescription"), Effective("TestCaseExpectedResultsDescription"), expected, executionHistory?.Specification ?? historical.Specification, executionHistory?.Requirements ?? historical.Requirements, executionHistory?.Prerequisites ?? historical.Prerequisites, executionHistoricalMatch, execution, currentLinks, [.. gaps]) { TestCaseRevisionId = currentTextMatches ? revisionId : null };
    }

    /// <summary>
    /// An execution placeholder with state Missing, zero ids and no quick rows; historical is
    /// always null.
    /// </summary>
    private static ProjectReleaseComparisonExecution EmptyExecution(out RetestExecutionEvidence? historical)
    {
        historical = null;
        return new(0, 0, "", TestResultMode.None, ProjectReleaseExecutionState.Missing, "", 0, 0, [], null);
    }

    /// <summary>
    /// Single-side counterpart of Capture: runs CaptureSideOnce twice and throws "SourcesChanged"
    /// unless the side fingerprints and revision ids agree. Null selections reach ProjectSide,
    /// which rejects them with "InvalidSelection".
    /// </summary>
    public static ProjectReleaseComparisonSide CaptureSide(
        Project project,
        Guid contextId,
        IReadOnlyList<ProjectReleaseRunSelection> selections,
        User? user = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(project);
        user ??= project.Context.Host.CurrentUser;
        if (DBObjectBase.IsNullOrEmpty(user)) throw new ProjectReleaseComparisonException("AccessDenied");
        var first = CaptureSideOnce(project, contextId, selections, user, cancellationToken);
        var second = CaptureSideOnce(project, contextId, selections, user, cancellationToken);
        if (SideFingerprint(first) != SideFingerprint(second) || !SameSourceRevisions(first, second)) throw new ProjectReleaseComparisonException("SourcesChanged");
        // The timestamp is set after the comparison, since the fingerprint does not include it.
        return second with { CapturedUtc = DateTime.UtcNow };
    }

    /// <summary>
    /// Hash of the canonical side, so capture times and revision ids do not affect it.
    /// </summary>
    internal static string SideFingerprint(ProjectReleaseComparisonSide side) => RetestSnapshot.Hash(CanonicalSide(side));

    /// <summary>
    /// Same steps as CaptureOnce for a single context: clear caches, read the document, build the
    /// side and confirm the context is unchanged afterwards.
    /// </summary>
    private static ProjectReleaseComparisonSide CaptureSideOnce(
        Project project, Guid contextId,
        IReadOnlyList<ProjectReleaseRunSelection> selections, User user,
        CancellationToken cancellation)
    {
        project.DataQuerier.CacheManager?.InvalidateData();
        ((IActivatableCache)project.ObjectPermissionManager).ClearCache();
        var document = ReadContexts(project);
        var context = document.Contexts.SingleOrDefault(c => c.Id == contextId)
            ?? throw new ProjectReleaseComparisonException("InvalidContext");
        var snapshot = new RetestSnapshot(project, cancellation, user: user);
        var side = ProjectSide(snapshot, context, document.Revision, selections, user, cancellation);
        // Reloading the document detects edits to the context made while the side was built.
        if (RetestSnapshot.Hash(context) != RetestSnapshot.Hash(
            ReadContexts(project).Contexts.SingleOrDefault(c => c.Id == context.Id)))
            throw new ProjectReleaseComparisonException("SourcesChanged");
        return side;
    }
}
