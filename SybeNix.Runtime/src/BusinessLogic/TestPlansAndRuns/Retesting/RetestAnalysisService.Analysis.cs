/*
 * Builds a retest preview for a test plan. Each variant of the plan's template cases (rows with no
 * run) gets a fresh evidence capture and a fingerprint, and is compared with its copy and latest
 * result in an optional reference run to collect retest reasons. Reasons then spread to dependent
 * cases along prerequisite links. A comparison token hashes the plan, reference, environment,
 * every fingerprint and the reference result details it read. CreateRun recomputes that token to
 * detect that the data changed since the preview. Fingerprint recomputes the same per-variant hash
 * for a single planned variant.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>Compares a source run with its template and prerequisite closure.</summary>
public static partial class RetestAnalysisService
{
    /// <summary>
    /// Returns one candidate per template variant. Reasons come from the capture, the reference
    /// comparison and dependent expansion, in that order.
    /// </summary>
    public static RetestAnalysis Analyze(TestPlan plan, TestRun? referenceRun,
        int[]? targetTemplateVariantIDs = null, int? targetEnvironmentID = null,
        CancellationToken cancellationToken = default, User? user = null, bool dashboard = false,
        bool includeUnchangedReady = true)
    {
        // Preconditions: the plan must be stored. A given reference run must be the same project
        // object and belong to this plan. Otherwise the analysis is refused.
        if (plan.ID <= 0 || referenceRun is not null && (!ReferenceEquals(referenceRun.Project, plan.Project) || referenceRun.TestPlanID != plan.ID))
            throw new InvalidOperationException(Text("InvalidContext"));
            
        // Target environment precedence is the explicit argument, then the reference run's
        // environment, then 0. For example, no argument and a reference run in environment 5 gives
        // 5.
        var environment = targetEnvironmentID ?? referenceRun?.TestEnvironmentID ?? 0;
        var snapshot = new RetestSnapshot(plan.Project, cancellationToken, plan.ID, referenceRun?.ID ?? 0, user: user);
        // Template cases are the plan's rows whose TestRunID is 0. Rows copied into runs carry a
        // positive run ID and are skipped.
        var cases = snapshot.Tables["RunnableTestCases"]
            .Where(r => RetestSnapshot.Int(r, "TestPlanID") == plan.ID
                && RetestSnapshot.Int(r, "TestRunID") == 0).ToArray();
        var candidates = new List<RetestCandidate>();
        // Token parts start with plan, reference and environment IDs written in invariant culture,
        // so the token does not depend on the UI locale. For example, plan 12, no reference and
        // environment 3 give "12", "0", "3".
        var parts = new List<string> { plan.ID.ToString(CultureInfo.InvariantCulture), (referenceRun?.ID ?? 0).ToString(CultureInfo.InvariantCulture), environment.ToString(CultureInfo.InvariantCulture) };
        // The target set only validates the request after the loop. It does not restrict which
        // variants become candidates.
        var target = targetTemplateVariantIDs?.ToHashSet();
        foreach (var plannedCase in cases)
        foreach (var planned in snapshot.Rows("RunnableTestCaseVariants", "RunnableTestCaseID", RetestSnapshot.Int(plannedCase, "ID")))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var variantId = RetestSnapshot.Int(planned, "ID");
            // Specification may clear available through the ref argument, so the flag starts as
            // the capture's completeness and ends as the combined result.
            var evidence = snapshot.Capture(plannedCase, planned);
            var available = evidence.Complete;
            var specification = snapshot.Specification(plannedCase, planned, true, ref available);
            var rules = snapshot.LibraryRules(RetestSnapshot.Int(plannedCase, "TestCaseID"));
            var prerequisites = snapshot.GetRules(plannedCase);
            // The fingerprint covers captured evidence, the library specification, library rules
            // and availability, so any of them changing changes it. Prerequisite IDs keep only
            // rules other than None, without duplicates.
            var candidate = new RetestCandidate
            {
                Project = plan.Project, TemplateVariantID = variantId, PlannedTestCaseID = RetestSnapshot.Int(plannedCase, "ID"),
                TestCaseID = RetestSnapshot.Int(plannedCase, "TestCaseID"),
                TestCaseVariantID = RetestSnapshot.Int(planned, "TestCaseVariantID"),
                Title = RetestSnapshot.Str(plannedCase, "TestCaseTitle"), VariantTitle = snapshot.VariantTitle(planned),
                Fingerprint = RetestSnapshot.Hash(new
                { evidence.Specification, evidence.Requirements, evidence.Variant,
                    evidence.Prerequisites, Library = specification, Rules = rules, Evidence = available }),
                PrerequisiteCaseIDs = [.. prerequisites.Where(r => r.Rule != TestCaseDependencyRule.None).Select(r => r.TestCaseID).Distinct()]
            };
            if (!available) candidate.Reasons.Add(RetestReason.SourceUnavailable);
            // The template is outdated when its captured specification or prerequisites no longer
            // equal what the library currently yields.
            if (evidence.Specification != specification || evidence.Prerequisites != rules) candidate.Reasons.Add(RetestReason.TemplateOutdated);
            // CompareReference may append its own token parts, so they land before this variant's
            // fingerprint part.
            CompareReference(snapshot, candidate, evidence, referenceRun, environment, parts, dashboard);
            candidates.Add(candidate);
            // Each variant contributes "variantID:fingerprint". For example, variant 40 with
            // fingerprint F adds "40:F".
            parts.Add(variantId + ":" + candidate.Fingerprint);
        }
        // Every requested template variant must exist among the candidates. Unrequested candidates
        // stay in the list.
        if (target is not null && target.Except(candidates.Select(c => c.TemplateVariantID)).Any())
            throw new InvalidOperationException(Text("InvalidSelection"));
        // Expansion runs before the filter below, so an otherwise unchanged candidate whose
        // prerequisite changed gets a reason and is kept.
        ExpandDependents(candidates, cancellationToken);
        // Unchanged ready candidates (no reason to retest them: nothing changed and their result stands) are left
        // out on request; the comparison token still covers them.
        if (!includeUnchangedReady) candidates.RemoveAll(c => c.Reasons.Count == 0);
        // The token is hashed from all parts, including those of candidates removed above. The
        // historical warning appears only when at least one candidate lacks usable evidence.
        return new RetestAnalysis { Plan = plan, ReferenceRun = referenceRun, Candidates = candidates,
            TargetEnvironmentID = environment, TargetTemplateVariantIDs = targetTemplateVariantIDs, User = user, Dashboard = dashboard,
            ComparisonToken = RetestSnapshot.Hash(parts),
            Warnings = candidates.Any(c => c.Reasons.Contains(RetestReason.MissingEvidence))
                ? [Text("HistoricalWarning")] : [] };
    }

    /// <summary>
    /// Locates the candidate's copy in the reference run, adds reasons from its latest result and
    /// evidence, and appends token parts for everything it read.
    /// </summary>
    private static void CompareReference(RetestSnapshot snapshot, RetestCandidate candidate,
        RetestExecutionEvidence current, TestRun? reference, int environmentID, List<string> tokenParts,
        bool dashboard)
    {
        // The primary match uses RetestCaseOrigins rows whose OriginID is this template case. Only
        // linked cases that belong to the reference run are kept.
        DataRow[] cases = reference is null ? [] : snapshot.Rows("RetestCaseOrigins", "OriginID", candidate.PlannedTestCaseID)
            .Select(r => snapshot.Find("RunnableTestCases", RetestSnapshot.Int(r, "RunnableTestCaseID")))
            .Where(r => r is not null && RetestSnapshot.Int(r, "TestRunID") == reference.ID).Cast<DataRow>().ToArray();
        // The fallback by TestCaseID applies only when the reference run has exactly one case with
        // that TestCaseID and its plan has exactly one template case with it.
        if (cases.Length == 0 && reference is not null)
        {
            // Migration fallback only: retain the old unambiguous origin-case match for historical
            // reference runs that do not contain this planned case's explicit retest origin.
            var fallback = snapshot.Rows("RunnableTestCases", "TestRunID", reference.ID, "TestCaseID", candidate.TestCaseID).ToArray();
            var sourceCases = snapshot.Rows("RunnableTestCases", "TestCaseID", candidate.TestCaseID)
                .Count(r => RetestSnapshot.Int(r, "TestPlanID") == reference.TestPlanID
                    && RetestSnapshot.Int(r, "TestRunID") == 0);
            if (fallback.Length == 1 && sourceCases == 1) cases = fallback;
        }
        // A reference variant matches when its origin is this template variant. A variant with no
        // recorded origin (0) matches when it has the same library variant ID.
        var variants = cases.SelectMany(p => snapshot.Rows("RunnableTestCaseVariants", "RunnableTestCaseID", RetestSnapshot.Int(p, "ID")))
            .Where(v => snapshot.OriginVariant(v) == candidate.TemplateVariantID
                || snapshot.OriginVariant(v) == 0 && RetestSnapshot.Int(v, "TestCaseVariantID") == candidate.TestCaseVariantID).ToArray();
        // No match or several matches count as not in the reference, and no further comparison is
        // made.
        if (variants.Length != 1 || reference is null)
        {
            candidate.Reasons.Add(RetestReason.NotInReference);
            return;
        }
        var variant = variants[0];
        var sourceCase = cases.First(c => RetestSnapshot.Int(c, "ID") == RetestSnapshot.Int(variant, "RunnableTestCaseID"));
        candidate.ReferenceVariantID = RetestSnapshot.Int(variant, "ID");
        // The latest result item is the one with the highest ID.
        var result = snapshot.Rows("RunnableTestCaseResultItems", "RunnableTestCaseVariantID",
            RetestSnapshot.Int(variant, "ID")).OrderByDescending(r => RetestSnapshot.Int(r, "ID")).FirstOrDefault();
        candidate.ReferenceResultID = result is null ? 0 : RetestSnapshot.Int(result, "ID");
        var testResult = result is null ? null : snapshot.Find("TestResults", RetestSnapshot.Int(result, "TestResultID"));
        var mode = testResult is null ? TestResultMode.None : (TestResultMode)RetestSnapshot.Int(testResult, "Mode");
        // Dashboard state is recorded and hashed before the environment check, so it is captured
        // even when the environment differs. A result counts as started only if DateStarted is a
        // DateTime later than MinValue.
        if (dashboard)
        {
            var variantId = RetestSnapshot.Int(variant, "ID");
            candidate.SourceCaseID = RetestSnapshot.Int(variant, "RunnableTestCaseID");
            var started = result?["DateStarted"] is DateTime value && value > DateTime.MinValue;
            candidate.SourceFailed = started && mode == TestResultMode.Failure;
            candidate.SourceUntested = !started || mode == TestResultMode.None;
            candidate.SourceBlocked = snapshot.IsSourceBlocked(variantId);
            tokenParts.Add(RetestSnapshot.Hash(new
            { Variant = variantId, candidate.SourceFailed, candidate.SourceBlocked, candidate.SourceUntested }));
        }
        // A reference run in another environment cannot vouch for the target, although
        // ReferenceVariantID stays set.
        if (reference.TestEnvironmentID != environmentID) { candidate.Reasons.Add(RetestReason.NotInReference); return; }
        if (result is null) { candidate.Reasons.Add(RetestReason.NotExecuted); return; }
        // Result identity, revision, mode and start time enter the token, so re-executing or
        // editing the reference result invalidates a preview.
        tokenParts.Add(RetestSnapshot.Hash(new
        {
            Result = RetestSnapshot.Int(result, "ID"), Revision = RetestSnapshot.Int(result, "ExecutionRevision"),
            TestResult = RetestSnapshot.Int(result, "TestResultID"), Mode = mode,
            Started = RetestSnapshot.Str(result, "DateStarted")
        }));
        candidate.PreviousResult = testResult is not null ? RetestSnapshot.Str(testResult, "Name") : "";
        if (mode == TestResultMode.Failure) candidate.Reasons.Add(RetestReason.Failed);
        // Partially passed results and results with an empty start time count as not executed. A
        // failure counts as both Failed and, if unstarted, NotExecuted.
        if (mode is TestResultMode.None or TestResultMode.Partially || RetestSnapshot.Str(result, "DateStarted").Length == 0)
            candidate.Reasons.Add(RetestReason.NotExecuted);
        // Quick cases keep evidence on one detail row per quick row. Other cases keep it on the
        // result item itself.
        var evidenceRows = RetestSnapshot.Int(sourceCase, "IsQuick") != 0
            ? snapshot.Rows("RunnableTestCaseResultItemDetails", "RunnableTestCaseResultItemID", RetestSnapshot.Int(result, "ID")).ToArray()
            : [result];
        var quickRows = snapshot.Rows("RunnableTestCaseQuickRows", "RunnableTestCaseVariantID", RetestSnapshot.Int(variant, "ID")).ToArray();
        // Each quick row needs exactly one detail row pointing at it. For example, with three
        // quick rows and details for only two, the evidence is missing. A quick case with no quick
        // rows also counts as missing.
        if (RetestSnapshot.Int(sourceCase, "IsQuick") != 0
            && (quickRows.Length == 0 || quickRows.Any(q => evidenceRows.Count(e => RetestSnapshot.Int(e, "RunnableTestCaseQuickRowID") == RetestSnapshot.Int(q, "ID")) != 1)))
            AddReason(candidate, RetestReason.MissingEvidence);
        foreach (var evidenceRow in evidenceRows)
        {
            var json = RetestSnapshot.Str(evidenceRow, "RetestEvidence");
            var evidenceResult = snapshot.Find("TestResults", RetestSnapshot.Int(evidenceRow, "TestResultID"));
            // The raw JSON and its result are hashed, so any change to stored evidence changes the
            // token.
            tokenParts.Add(RetestSnapshot.Hash(new { Evidence = RetestSnapshot.Int(evidenceRow, "ID"), Payload = json,
                Revision = RetestSnapshot.Int(evidenceRow, "ExecutionRevision"), Result = RetestSnapshot.Int(evidenceRow, "TestResultID"),
                Mode = evidenceResult is null ? 0 : RetestSnapshot.Int(evidenceResult, "Mode") }));
            var evidence = ReadEvidence(json);
            // Evidence is only compared when it is complete, schema version 1, and bound to
            // exactly this variant, source case, reference run and target environment. Anything
            // else counts as missing.
            if (evidence is null || !evidence.Complete || evidence.SchemaVersion != 1
                || evidence.VariantID != RetestSnapshot.Int(variant, "ID")
                || evidence.PlannedTestCaseID != RetestSnapshot.Int(sourceCase, "ID")
                || evidence.TestRunID != reference.ID || evidence.EnvironmentID != environmentID)
            { AddReason(candidate, RetestReason.MissingEvidence); continue; }
            if (evidence.Specification != current.Specification) AddReason(candidate, RetestReason.TestContentChanged);
            if (evidence.Requirements != current.Requirements)
            {
                AddReason(candidate, RetestReason.RequirementsChanged);
                var previous = evidence.RequirementSources ?? new Dictionary<int, string>();
                var now = current.RequirementSources ?? new Dictionary<int, string>();
                // Changed requirement IDs are the keys whose source differs, with an absent key
                // read as null. For example, previous {1:a, 2:b} and now {2:c, 3:d} give 1, 2 and
                // 3.
                foreach (var id in previous.Keys.Union(now.Keys).Where(id => previous.GetValueOrDefault(id) != now.GetValueOrDefault(id)))
                    if (!candidate.ChangedRequirementIDs.Contains(id)) candidate.ChangedRequirementIDs.Add(id);
            }
            if (evidence.Variant != current.Variant) AddReason(candidate, RetestReason.VariantChanged);
            if (evidence.Prerequisites != current.Prerequisites) AddReason(candidate, RetestReason.PrerequisiteChanged);
        }
        // A quick case without detail rows leaves the loop above empty and is marked as missing
        // evidence.
        if (evidenceRows.Length == 0) AddReason(candidate, RetestReason.MissingEvidence);
        // The `is` pattern binds before &&. A recheck is asked for only for failed, blocked or
        // no-result outcomes whose prerequisite results the snapshot reports as changed.
        if (mode is TestResultMode.Failure or TestResultMode.Blocked or TestResultMode.NoResult
            && snapshot.PrerequisiteResultsChanged(sourceCase, result))
            AddReason(candidate, RetestReason.NeedsRecheck);
    }

    /// <summary>
    /// Keeps Reasons free of duplicates when several evidence rows report the same change.
    /// </summary>
    private static void AddReason(RetestCandidate candidate, RetestReason reason)
    { if (!candidate.Reasons.Contains(reason)) candidate.Reasons.Add(reason); }

    /// <summary>
    /// Breadth-first spread from recommended candidates to cases that list them as prerequisites.
    /// The changed set stops re-queueing, so cycles end. For example, with A recommended, B
    /// requiring A and C requiring B, B records A and C records B.
    /// </summary>
    private static void ExpandDependents(List<RetestCandidate> candidates, CancellationToken cancellation)
    {
        var changed = candidates.Where(c => c.Recommended).Select(c => c.TestCaseID).ToHashSet();
        var dependents = candidates.SelectMany(c => c.PrerequisiteCaseIDs.Select(id => (id, dependent: c)))
            .ToLookup(p => p.id, p => p.dependent);
        var queue = new Queue<int>(changed);
        while (queue.TryDequeue(out var id))
        {
            cancellation.ThrowIfCancellationRequested();
            foreach (var candidate in dependents[id])
            {
                AddReason(candidate, RetestReason.DependentOnChangedTest);
                if (!candidate.ChangedPredecessorCaseIDs.Contains(id)) candidate.ChangedPredecessorCaseIDs.Add(id);
                if (changed.Add(candidate.TestCaseID)) queue.Enqueue(candidate.TestCaseID);
            }
        }
    }

    /// <summary>
    /// The fingerprint <see cref="Analyze"/> gives a candidate, read afresh for any planned variant,
    /// so an executed variant can be matched with the template it still equals. As in
    /// <see cref="BeginExecution"/>, the host's current user decides requirement visibility.
    /// </summary>
    internal static string Fingerprint(PlannedTestCaseVariant variant)
    {
        // The snapshot is scoped to the one execution variant. A missing variant row or case row
        // yields an empty fingerprint.
        var snapshot = new RetestSnapshot(variant.Project, default, executionVariantID: variant.ID);
        var planned = snapshot.Find("RunnableTestCaseVariants", variant.ID);
        var plannedCase = planned is null ? null : snapshot.Find("RunnableTestCases", RetestSnapshot.Int(planned, "RunnableTestCaseID"));
        if (plannedCase is null) return "";
        var evidence = snapshot.Capture(plannedCase, planned!);
        var available = evidence.Complete;
        var specification = snapshot.Specification(plannedCase, planned!, true, ref available);
        var rules = snapshot.LibraryRules(RetestSnapshot.Int(plannedCase, "TestCaseID"));
        return RetestSnapshot.Hash(new
        { evidence.Specification, evidence.Requirements, evidence.Variant,
            evidence.Prerequisites, Library = specification, Rules = rules, Evidence = available });
    }
}
