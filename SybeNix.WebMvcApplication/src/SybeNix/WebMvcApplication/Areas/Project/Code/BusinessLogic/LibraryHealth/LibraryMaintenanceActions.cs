/*
 * Runs a two-step preview-then-execute workflow for library maintenance requests. A request either
 * synchronizes planned test cases from the library ("sync") or creates a retest run ("retest").
 * Preview inspects the request, stores a PreviewState in the memory cache under project, user and
 * request id, and returns a fingerprint. Execute must then get the same request and fingerprint
 * before the 30-minute entry expires. Both paths call Inspect, which uses Resolve to re-check the
 * user and map each finding, then sorts findings into selected template variant ids or skipped
 * entries. Options builds the plan/run, tester and environment choices offered beforehand.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public static class LibraryMaintenanceActions
{
    /// <summary>
    /// Performs, or replays, the action previewed under request.RequestId. It throws
    /// LibraryMaintenanceException with "expired" when the cache entry is gone. It throws
    /// "conflict" when the request, the echoed fingerprint or the current library state differs
    /// from the preview. It throws "invalid" when a fresh inspection cannot execute, and
    /// "forbidden" on access failures.
    /// </summary>
    public static LibraryMaintenanceReceipt Execute(Microsoft.Extensions.Caching.Memory.IMemoryCache cache,
        Project project, User user, LibraryMaintenanceActionRequest request)
    {
        // Resolve runs first so the user and access checks apply before any cached state is read;
        // it throws on failure.
        var resolved = Resolve(project, user, request);
        var key = CacheKey(project, user, request.RequestId);
        var state = cache.Get<PreviewState>(key) ?? throw new LibraryMaintenanceException("expired");
        // Locking the cached state object serializes concurrent Execute calls for the same
        // preview, so only one of them reaches the action and sets Receipt. Preview takes the same
        // lock.
        lock (state)
        {
            // RequestHash ignores Fingerprint, so this compares every other request field with the
            // previewed request, and separately checks the fingerprint the client sent back.
            if (RequestHash(state.Request) != RequestHash(request) || state.Fingerprint != request.Fingerprint)
                throw new LibraryMaintenanceException("conflict");
            var actionPlan = ResolveActionPlan(project, user, request);
            // The project lock on the action plan is held across the re-inspection and the change.
            // The using block releases it on return and on exceptions.
            using (project.LockManager.Lock(actionPlan))
            {
                // A stored receipt means the action already ran, and returning it makes retries
                // repeat nothing. For a retest receipt, the created run must still exist and be
                // visible to this user; otherwise "forbidden" is thrown instead of handing back
                // the run id.
                if (state.Receipt != null)
                {
                    if (state.Receipt.RunId > 0
                        && (project.TestRunManager.GetTestRunByID(state.Receipt.RunId) is not { ID: > 0 } createdRun
                            || !new TestRunTreeController(project, user).CanViewTestRun(createdRun)))
                        throw new LibraryMaintenanceException("forbidden");
                    return state.Receipt;
                }
                // Inspection is repeated under the lock because the plan or library may have
                // changed since Preview. A different fingerprint means the user approved a
                // different outcome.
                var inspection = Inspect(project, user, request);
                if (inspection.Preview.Fingerprint != state.Fingerprint)
                    throw new LibraryMaintenanceException("conflict");
                if (!inspection.Preview.CanExecute)
                    throw new LibraryMaintenanceException("invalid");
                if (request.Action == "sync")
                {
                    // Synchronization is non-null here because Inspect prepares it for sync
                    // whenever selected is non-empty, and CanExecute already required a non-empty
                    // selection.
                    var preparation = inspection.Synchronization!;
                    // The callback re-inspects from inside the synchronizer and throws "conflict"
                    // if the fingerprint moved. The cancel wrapper's delegate returns false, so no
                    // cancellation is ever signalled.
                    new TestCaseSynchronizer(project).SynchronizePreparedTargetsAtomically(
                        new PlannedTestCaseCollection(preparation.TargetCases),
                        new AsynchronousCancelWrapper(() => false),
                        () =>
                        {
                            var current = Inspect(project, user, request);
                            if (current.Preview.Fingerprint != state.Fingerprint)
                                throw new LibraryMaintenanceException("conflict");
                        });
                    // A sync receipt has RunId 0 and no link, so a replay skips the run visibility
                    // check. Its count is the template case count from the preparation impact.
                    return state.Receipt = new LibraryMaintenanceReceipt(true, 0, null,
                        preparation.Impact.TemplateCaseCount, inspection.Skipped, "");
                }
                // Retest path: build a creation request for the whole plan with the default title
                // and the chosen environment, in CreateOnly mode. These are the same parameters
                // that Inspect's dry run used.
                var service = new Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationService();
                var emptyContext = service.CreateContext(project, user, actionPlan.ID);
                var creation = service.Prepare(project, user,
                    new Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationRequest(
                        actionPlan.ID, emptyContext.DefaultTitle, request.Environment,
                        Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationSelectionMode.All,
                        Array.Empty<int>(),
                        Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationSelectionMode.All,
                        Array.Empty<int>(),
                        Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationExecutionMode.CreateOnly));
                // A failed preparation surfaces as "creation-" followed by the code name, e.g.
                // "creation-ActiveRunConflict".
                if (creation.Code != Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.Succeeded)
                    throw new LibraryMaintenanceException("creation-" + creation.Code);
                // CreateRun receives the analysis, the selected template variant ids and the
                // request id, and calls the delegate to produce the run.
                var run = RetestAnalysisService.CreateRun(inspection.Analysis, inspection.Selected,
                    request.RequestId,
                    _ =>
                    {
                        // The delegate creates the run with RegisterCreatedRun as a callback, then
                        // hands it to the chosen tester. A non-success code or a missing run
                        // throws.
                        var result = service.Execute(project, user, creation, RetestAnalysisService.RegisterCreatedRun);
                        if (result.Code != Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.Succeeded
                            || result.TestRun == null)
                            throw new LibraryMaintenanceException("creation-" + result.Code);
                        RunHandoverService.AssignCreatedRun(project, user, result.TestRun, request.TesterId);
                        return result.TestRun;
                    });
                // The retest receipt keeps the new run id and its details path, so a replay can
                // re-check visibility of that run.
                return state.Receipt = new LibraryMaintenanceReceipt(true, run.ID, "/Project/TestRun/Details/" + run.ID,
                    inspection.Preview.Count, inspection.Skipped, "");
            }
        }
    }

    /// <summary>
    /// The key includes project and user, so the same request id used by another user or project
    /// maps to a different entry.
    /// </summary>
    private static string CacheKey(Project project, User user, Guid id) =>
        $"library-maintenance:{project.UniqueID}:{user.ID}:{id}";

    /// <summary>
    /// SHA-256 of the Json.NET serialization, returned as a 64-character uppercase hex string.
    /// Equal values serialized with the same property order give equal hashes.
    /// </summary>
    private static string Hash(object value) => Convert.ToHexString(
        SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));

    /// <summary>
    /// Fingerprint is cleared because the fingerprint itself is derived from this hash. Without
    /// clearing, the hash would change once the client echoes the fingerprint back.
    /// </summary>
    private static string RequestHash(LibraryMaintenanceActionRequest request)
        => Hash(request with { Fingerprint = null });

    /// <summary>
    /// Returns the inspection preview and registers its state. Calling it again with the same id
    /// succeeds only while nothing changed. A differing request, a changed fingerprint or an
    /// already executed preview raises "conflict".
    /// </summary>
    public static LibraryMaintenancePreview Preview(Microsoft.Extensions.Caching.Memory.IMemoryCache cache,
        Project project, User user, LibraryMaintenanceActionRequest request)
    {
        // A missing id gets a fresh one. The returned preview carries it, and Execute must be
        // called with that id.
        if (request.RequestId == Guid.Empty)
            request = request with { RequestId = Guid.NewGuid() };
        var inspection = Inspect(project, user, request);
        PreviewState state;
        // The shared gate makes get-or-insert atomic. Concurrent previews for one key therefore
        // share a single PreviewState instead of the later insert replacing the earlier one.
        lock (PreviewInsertionGate)
        {
            var key = CacheKey(project, user, request.RequestId);
            // Set returns the stored value. The 30-minute lifetime is absolute from insertion, not
            // sliding.
            state = cache.Get<PreviewState>(key) ?? cache.Set(key,
                new PreviewState(request, inspection.Preview.Fingerprint), TimeSpan.FromMinutes(30));
        }
        // An existing state is checked under its own lock, so a concurrent Execute cannot set
        // Receipt while the comparison runs.
        lock (state)
            if (state.Receipt != null || state.Fingerprint != inspection.Preview.Fingerprint
                || RequestHash(state.Request) != RequestHash(request))
                throw new LibraryMaintenanceException("conflict");
        return inspection.Preview;
    }

    /// <summary>
    /// Builds the preview. It resolves findings, checks the plan and optional run, analyses the
    /// plan's candidates and routes each finding to selected template variant ids or a skip reason.
    /// The fingerprint covers the request, the analysis comparison token, the selection, the skips
    /// and, for sync, the target cases' modification dates. A change in any of these yields a new
    /// fingerprint.
    /// </summary>
    private static Inspection Inspect(Project project, User user, LibraryMaintenanceActionRequest request)
    {
        var resolved = Resolve(project, user, request);
        var service = new Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationService();
        var plan = ResolveActionPlan(project, user, request);
        // A retest always needs an explicit run; sync may go without one.
        if (request.Action == "retest" && request.RunId <= 0)
            throw new LibraryMaintenanceException("invalid");
        var selectedRun = request.RunId > 0 ? project.TestRunManager.GetTestRunByID(request.RunId) : null;
        // A given run must exist, belong to the resolved plan and be visible to the user.
        if (request.RunId > 0 && (selectedRun is not { ID: > 0 }
            || selectedRun.TestPlanID != plan.ID
            || !new TestRunTreeController(project, user).CanViewTestRun(selectedRun)))
            throw new LibraryMaintenanceException("forbidden");
        // Only retest needs the creation context. For sync, context and environment stay null and
        // environmentId becomes 0.
        var context = request.Action == "sync"
            ? null : service.CreateContext(project, user, plan.ID);
        // The match is case-insensitive but keeps the context's own spelling of the environment
        // name.
        var environment = context?.Environments.FirstOrDefault(e =>
            string.Equals(e, request.Environment, StringComparison.OrdinalIgnoreCase));
        // A retest needs a known environment and a tester from the eligible list.
        if (request.Action == "retest"
            && (environment == null || EligibleTesters(project, plan).All(t => t.Id != request.TesterId)))
            throw new LibraryMaintenanceException("invalid");
        var environmentId = environment == null ? 0
            : project.TestEnvironmentManager.GetTestEnvironmentByName(plan, environment)?.ID ?? 0;
        var analysis = RetestAnalysisService.Analyze(plan, selectedRun, null, environmentId, default, user);
        // For sync, these are the planned case ids the synchronization service offers as
        // candidates. Planned cases outside the set are skipped as "unchanged".
        var synchronized = request.Action != "sync"
            ? null
            : new PlannedTestCaseSynchronizationService()
                .CreateContext(project, user, plan.ID)
                .Candidates
                .Select(c => c.Id)
                .ToHashSet();
        var selected = new HashSet<int>();
        var skipped = new List<LibraryMaintenanceSkipped>();
        // Each finding ends either in skipped, with its index and a reason, or adds its matching
        // template variant ids to selected. Duplicates collapse in the HashSet.
        foreach (var item in resolved)
        {
            // Since && binds tighter than ||, a finding is foreign when it names another plan, or,
            // for retest only, another run.
            if (item.Error != null) skipped.Add(new(item.Index, item.Error));
            else if (item.PlanId > 0 && item.PlanId != plan.ID
                || request.Action == "retest" && item.RunId > 0 && item.RunId != request.RunId)
                skipped.Add(new(item.Index, "foreign-context"));
            else
            {
                // Sync needs a planned case that is not part of a run, so library-only and
                // run-side findings are skipped.
                if (request.Action == "sync" && (item.PlannedCaseId == 0 || item.RunId > 0))
                {
                    skipped.Add(new(item.Index, "no-template"));
                    continue;
                }
                // synchronized is non-null only for sync, where the library case must also exist
                // and be visible.
                if (synchronized != null && (project.TestCaseManager.GetTestCaseByID(item.CaseId)
                    is not { ID: > 0 } libraryCase
                    || !new TestCaseTreeController(project, user).CanViewTestCase(libraryCase)))
                {
                    skipped.Add(new(item.Index, "source-unavailable"));
                    continue;
                }
                if (synchronized != null && !synchronized.Contains(item.PlannedCaseId))
                {
                    skipped.Add(new(item.Index, "unchanged"));
                    continue;
                }
                var matches = MatchCandidates(analysis, item.CaseId, item.VariantId,
                    item.TemplateCaseId, item.TemplateVariantId);
                if (matches.Length == 0)
                {
                    skipped.Add(new(item.Index, "no-template"));
                    continue;
                }
                // A run-side finding with no template link is matched by library case. This can
                // hit variants of several planned cases. Unless all matches come from exactly one
                // planned case, it is ambiguous and skipped. Example: case 7 planned twice as 11
                // and 12 gives two distinct ids, so it is skipped.
                if (item.RunId > 0 && item.TemplateCaseId == 0
                    && matches.Select(id => analysis.Candidates.First(c => c.TemplateVariantID == id).PlannedTestCaseID)
                        .Distinct().Count() != 1)
                {
                    skipped.Add(new(item.Index, "no-template"));
                    continue;
                }
                selected.UnionWith(matches);
            }
        }
        var validation = RetestAnalysisService.ValidateSelection(analysis, selected);
        // Sync takes the analysis candidates whose variant was selected. Retest takes the
        // candidates returned by ValidateSelection.
        var candidates = request.Action == "sync" ? analysis.Candidates.Where(c => selected.Contains(c.TemplateVariantID)).ToArray() : validation.Candidates.ToArray();
        var tree = new PlannedTestCaseTreeController(project, user);
        // One invisible planned case fails the whole inspection rather than yielding a partial
        // preview.
        if (candidates.Any(c => project.TestRunManager.GetPlannedTestCaseByID(c.PlannedTestCaseID) is not { ID: > 0 } candidate || !tree.CanViewPlannedTestCase(candidate)))
            throw new LibraryMaintenanceException("forbidden");
        // Preparation runs only for a non-empty sync selection, with each planned case id once and
        // the Update kind. Any non-success code is reported as "forbidden".
        var synchronization = request.Action == "sync" && selected.Count > 0
            ? new PlannedTestCaseSynchronizationService().Prepare(project, user,
                new PlannedTestCaseSynchronizationRequest(plan.ID,
                    candidates.Select(c => c.PlannedTestCaseID).Distinct().ToArray(),
                    TestCaseSynchronizeKind.Update))
            : null;
        if (synchronization is { Code: not PlannedTestCaseSynchronizationCode.Succeeded })
            throw new LibraryMaintenanceException("forbidden");
        var outdated = candidates.Count(c => c.TemplateDiffersFromLibrary);
        // Anonymous members are serialized in declaration order, and selected is sorted, so the
        // same inputs give the same fingerprint.
        var fingerprint = Hash(new
        {
            request = RequestHash(request),
            comparisonToken = analysis.ComparisonToken,
            selected = selected.Order(),
            skipped,
            sources = synchronization?.TargetCases.Select(c => new
            {
                c.ID,
                PlannedModified = c.DateModified,
                LibraryModified = c.TestCase?.DateModified
            }).ToArray()
        });
        // Retest also needs a valid selection and either no outdated templates or
        // AcceptOldTemplate. Example: 3 selected, 1 outdated, AcceptOldTemplate false gives false.
        var canExecute = selected.Count > 0 && (request.Action == "sync" || validation.IsValid && (outdated == 0 || request.AcceptOldTemplate));
        // Validation errors are joined with single spaces; sync ignores them.
        var message = validation.IsValid || request.Action == "sync" ? "" : string.Join(" ", validation.Errors);
        if (request.Action == "retest")
        {
            // This dry run uses the same parameters as Execute, so creation errors such as an
            // active run conflict block the preview with a localized message.
            var empty = service.Prepare(project, user,
                new Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationRequest(plan.ID,
                    context!.DefaultTitle, request.Environment,
                    Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationSelectionMode.All,
                    Array.Empty<int>(), Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationSelectionMode.All,
                    Array.Empty<int>(), Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationExecutionMode.CreateOnly));
            if (empty.Code != Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.Succeeded)
            {
                canExecute = false;
                message = CreationError(empty.Code);
            }
        }
        // Sync lists each planned case once with an empty variant title. Retest lists each
        // candidate variant.
        var items = request.Action == "sync"
            ? candidates.DistinctBy(c => c.PlannedTestCaseID).Select(c => new LibraryMaintenanceItem(c.Title, "")).ToArray()
            : candidates.Select(c => new LibraryMaintenanceItem(c.Title, c.VariantTitle)).ToArray();
        // RequiredTemplateVariantIDs is reported only for retest; sync gets 0.
        return new Inspection(analysis, selected.Order().ToArray(), skipped.ToArray(),
            new LibraryMaintenancePreview(fingerprint, request.RequestId, items.Length,
                request.Action == "sync" ? 0 : validation.RequiredTemplateVariantIDs.Count,
                outdated, skipped.ToArray(), items, canExecute, message), synchronization);
    }

    /// <summary>
    /// Maps a creation code to its localized message. Codes not listed fall back to the generic
    /// invalid-selection text.
    /// </summary>
    public static string CreationError(
        Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode code)
        => code switch
        {
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.ActiveRunConflict => Resources.TestRunRes.OnlyOneActiveTestRunAllowed,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.EnvironmentRequired => Localization.WebUiRes.UiTheTestEnvironmentIsRequired_D06824FE,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.EnvironmentNotAllowed => Localization.WebUiRes.UiTheTestEnvironmentIsNotAllowedForThis_668172A8,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.EnvironmentTooLong => Localization.ProjectAiChatLocalization.TestRunCreationEnvironmentTooLong,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.TitleRequired => Localization.ProjectAiChatLocalization.TestRunCreationTitleRequired,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.TitleTooLong => Localization.ProjectAiChatLocalization.TestRunCreationTitleTooLong,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.EffectiveCaseLimitExceeded => Localization.ProjectAiChatLocalization.TestRunCreationEffectiveCaseLimit,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.NoEffectiveCases => Localization.ProjectAiChatLocalization.TestRunCreationNoEffectiveCases,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.CaseNotFoundOrDenied => Localization.ProjectAiChatLocalization.TestRunCreationCaseUnavailable,
            Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationCode.VariantNotFoundOrDenied => Localization.ProjectAiChatLocalization.TestRunCreationVariantUnavailable,
            _ => Localization.ProjectAiChatLocalization.TestRunCreationInvalidSelection
        };

    /// <summary>
    /// Re-reads the user and permissions, validates the request shape, checks tab access and maps
    /// each finding by index. A finding that cannot be located or seen gets all ids 0 and the
    /// "source-unavailable" error, which Inspect turns into a skip.
    /// </summary>
    private static ResolvedFinding[] Resolve(Project project, User user, LibraryMaintenanceActionRequest request)
    {
        var cache = project.DataQuerier.CacheManager;
        // Cached user and permission data is dropped first, so deactivation or permission changes
        // apply to this request rather than stale values.
        cache.InvalidateData(["Users", "UserMemberships", "UserGroups", "ObjectPermissions"]);
        ((Runtime.Code.Caching.IActivatableCache)project.ObjectPermissionManager).ClearCache();
        var freshUser = project.UserManager.GetUserByID(user.ID);
        // The stored user must still be active with the same UniqueID. The passed user must have a
        // positive id, be active and belong to this project.
        if (freshUser is not { IsActive: true } || freshUser.UniqueID != user.UniqueID)
            throw new LibraryMaintenanceException("forbidden");
        if (user is not { ID: > 0, IsActive: true } || user.Project != project)
            throw new LibraryMaintenanceException("forbidden");
        // The action must be "retest" or "sync", there must be 1 to 200 findings, and no finding
        // may be null or carry a negative id.
        if (request is null or not { Action: "retest" or "sync" } || request.Findings is not { Length: > 0 } or { Length: > 200 }
            || request.Findings.Any(f => f == null || f.CaseId < 0 || f.VariantId < 0 || f.ResultId < 0
                || f.PlannedCaseId < 0 || f.PlanId < 0 || f.RunId < 0))
            throw new LibraryMaintenanceException("invalid");
        // A retest without a tab whose findings all carry only a result id bypasses the tab access
        // check. Any other id or a tab makes the check apply.
        var retestFromPlanResults = request.Tab == null && request.Action == "retest"
            && request.Findings.All(f => f.ResultId > 0 && f.CaseId == 0 && f.VariantId == 0
                && f.PlannedCaseId == 0 && f.PlanId == 0 && f.RunId == 0);
        if (!retestFromPlanResults)
        {
            var access = LibraryMaintenance.LibraryMaintenanceAccess.For(project, user);
            if (!access.Any || (request.Tab != null && !access.Allows(request.Tab)))
                throw new LibraryMaintenanceException("forbidden");
        }
        var plannedTree = new PlannedTestCaseTreeController(project, user);
        var libraryTree = new TestCaseTreeController(project, user);
        return request.Findings.Select((f, index) =>
        {
            PlannedTestCase? source = null;
            PlannedTestCaseVariant? sourceVariant = null;
            // A result id wins over PlannedCaseId and also supplies the exact planned variant.
            if (f.ResultId > 0)
            {
                if (project.TestRunManager.GetPlannedTestCaseResultItemByID(f.ResultId) is not { ID: > 0 } result)
                    return Unavailable();
                source = result.PlannedTestCase;
                sourceVariant = result.PlannedTestCaseVariant;
            }
            else if (f.PlannedCaseId > 0)
                source = project.TestRunManager.GetPlannedTestCaseByID(f.PlannedCaseId);
            // Every id the client supplied must agree with the located planned case, so a finding
            // cannot mix ids from different sources.
            if (f.ResultId > 0 || f.PlannedCaseId > 0)
            {
                if (source is not { ID: > 0 } || !plannedTree.CanViewPlannedTestCase(source)
                    || f.PlannedCaseId > 0 && f.PlannedCaseId != source.ID
                    || f.PlanId > 0 && f.PlanId != source.TestPlanID
                    || f.RunId > 0 && f.RunId != source.TestRunID
                    || f.CaseId > 0 && f.CaseId != source.TestCaseID
                    || sourceVariant != null && f.VariantId > 0 && f.VariantId != sourceVariant.TestCaseVariantID)
                    return Unavailable();
                // A run-side planned case also requires its run to be visible.
                if (source.TestRunID > 0 && (source.TestRun is not { ID: > 0 } run
                    || !new TestRunTreeController(project, user).CanViewTestRun(run)))
                        return Unavailable();
                // A template-context planned case is its own template. Otherwise the origin
                // template ids are used, and the variant falls back to the requested VariantId.
                return new ResolvedFinding(index, source.TestCaseID,
                    sourceVariant?.TestCaseVariantID ?? f.VariantId, source.ID,
                    sourceVariant?.ID ?? 0, source.TestPlanID, source.TestRunID,
                    source.IsTemplateContext ? source.ID : source.OriginTemplateCaseID,
                    sourceVariant == null ? 0
                        : source.IsTemplateContext ? sourceVariant.ID : sourceVariant.OriginTemplateVariantID);
            }
            // A library-only finding keeps just case and variant; the zero planned ids make
            // Inspect match it by library case.
            var libraryCase = f.CaseId > 0 ? project.TestCaseManager.GetTestCaseByID(f.CaseId) : null;
            if (libraryCase is not { ID: > 0 } || !libraryTree.CanViewTestCase(libraryCase))
                return Unavailable();
            return new ResolvedFinding(index, libraryCase.ID, f.VariantId, 0, 0, 0, 0, 0, 0);
            ResolvedFinding Unavailable() => new(index, 0, 0, 0, 0, 0, 0, 0, 0,
                "source-unavailable");
        }).ToArray();
    }

    /// <summary>
    /// Lists the plan/run contexts where the findings apply. It picks the one matching the
    /// request's PlanId and RunId, or the only one, and derives testers, environments and defaults
    /// from it.
    /// </summary>
    public static LibraryMaintenanceOptions Options(Project project, User user, LibraryMaintenanceActionRequest request)
    {
        var resolved = Resolve(project, user, request);
        var service = new Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationService();
        var contexts = new List<LibraryMaintenanceContext>();
        foreach (var plan in request.Action == "sync"
            ? new PlannedTestCaseSynchronizationService().FindAvailablePlans(project, user, null)
                .Select(p => project.TestPlanManager.GetTestPlanByID(p.Id)!).ToArray()
            : service.GetAvailablePlans(project, user))
        {
            var cases = service.GetAvailableCases(project, user, plan);
            // A finding fits a plan when it names that plan, or names no plan and the plan offers
            // its library case.
            var matching = resolved.Where(f => f.Error == null && (f.PlanId == plan.ID
                || f.PlanId == 0 && cases.Any(c => c.TestCaseID == f.CaseId))).ToArray();
            var sourceRuns = plan.GetAllTestRunsDeepFlat(new Runtime.Code.BusinessLogic.AdHocBusinessLogicCache())
                .Where(r => new TestRunTreeController(project, user).CanViewTestRun(r)).ToArray();
            // For sync, every finding yields 0, so after Distinct each plan gives one plan-level
            // context. For retest, a finding without a run expands to every visible run of the
            // plan containing its case.
            var sourceRunIds = request.Action == "sync" ? matching.Select(_ => 0) : matching
                .SelectMany<ResolvedFinding, int>(f => f.RunId <= 0
                    ? sourceRuns.Where(r => r.GetAllPlannedTestCases().Any(c => c.TestCaseID == f.CaseId)).Select(r => r.ID)
                    : [f.RunId]);
            foreach (var runId in sourceRunIds.Distinct())
            {
                if (request.Action == "sync" && new PlannedTestCaseSynchronizationService()
                    .CreateContext(project, user, plan.ID) == null)
                    continue;
                var r = runId > 0 ? project.TestRunManager.GetTestRunByID(runId) : null;
                contexts.Add(new(plan.ID, runId, r == null ? plan.TitleIntelligent : $"{plan.TitleIntelligent} / {r.TitleIntelligent}"));
            }
        }
        // An exact match wins; otherwise a single context is chosen automatically, and with
        // several nothing is selected.
        var selected = contexts.FirstOrDefault(c => c.PlanId == request.PlanId && c.RunId == request.RunId)
            ?? (contexts.Count == 1 ? contexts[0] : null);
        var context = selected == null ? null : service.CreateContext(project, user, selected.PlanId);
        var plan2 = selected == null || request.Action == "sync" ? null : service.ResolvePlan(project, user, selected.PlanId);
        // Testers are only offered for retest.
        var testers = plan2 == null ? [] : EligibleTesters(project, plan2);
        // Falls back from the requested tester to the current user, then to 0 when neither is
        // eligible.
        var testerId = testers.Any(t => t.Id == request.TesterId) ? request.TesterId
            : testers.Any(t => t.Id == user.ID) ? user.ID : 0;
        var runEnvironment = selected is not { RunId: > 0 } ? null : project.TestRunManager
            .GetTestRunByID(selected.RunId)?.TestEnvironment?.Name;
        // The selected run's environment is preferred when the context offers it. An explicit
        // request.Environment overrides both.
        var preferredEnvironment = runEnvironment is not null && context is not null
            && context.Environments.Contains(runEnvironment, StringComparer.OrdinalIgnoreCase)
            ? runEnvironment : context?.SelectedEnvironment;
        return new(contexts.ToArray(), testers, context?.Environments.ToArray() ?? [],
            request.Environment ?? preferredEnvironment,
            testerId, selected?.PlanId ?? 0, selected?.RunId ?? 0);
    }

    /// <summary>
    /// Active users who can see the plan, view the plan root and continue a not-started run of this
    /// plan, ordered by display title.
    /// </summary>
    private static LibraryMaintenancePerson[] EligibleTesters(Project project, Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan)
    {
        return project.UserManager.GetAllUsers()
            .Where(u => u.IsActive && new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlanController(project).CanUserSeeTestPlan(u, plan)
                && new RootNodeTreeController(project, u).CanViewTestPlanRoot()
                && new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunUserActionsController(project, u)
                    .CanContinueTestRun(AssignmentProbe(plan)))
            .Select(u => new LibraryMaintenancePerson(u.ID, u.NameIntelli))
            .OrderBy(u => u.Title).ToArray();
    }

    /// <summary>
    /// Builds a not-started run of the plan that serves only as the subject of the
    /// continue-permission check.
    /// </summary>
    private static TestRun AssignmentProbe(Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan plan)
    {
        var probe = plan.Project.TestRunManager.CreateNewTestRun();
        probe.TestPlan = plan;
        probe.State = TestRunState.NotStarted;
        probe.UserLastEdited = plan.Project.Context.Host.CurrentUser;
        return probe;
    }

    /// <summary>
    /// Sync needs a synchronization context for the plan; retest needs the creation service to
    /// resolve it. Failure in either case is "forbidden".
    /// </summary>
    private static Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan ResolveActionPlan(Project project, User user, LibraryMaintenanceActionRequest request)
    {
        if (request.Action == "sync")
        {
            if (new PlannedTestCaseSynchronizationService().CreateContext(project, user, request.PlanId) == null)
                throw new LibraryMaintenanceException("forbidden");
            return project.TestPlanManager.GetTestPlanByID(request.PlanId);
        }
        return new Areas.Project.Code.BusinessLogic.PerformedTests.TestRunCreationService().ResolvePlan(project, user,
            request.PlanId) ?? throw new LibraryMaintenanceException("forbidden");
    }

    /// <summary>
    /// The conditional operator binds loosest, so a template variant id alone decides the match,
    /// and the variant filter applies only otherwise. Example: template ids 0, caseId 5, variantId
    /// 0 returns every candidate of library case 5, distinct and sorted.
    /// </summary>
    internal static int[] MatchCandidates(RetestAnalysis analysis, int caseId, int variantId,
        int templateCaseId, int templateVariantId)
        => analysis.Candidates.Where(c => templateVariantId > 0 ? c.TemplateVariantID == templateVariantId
            : (templateCaseId > 0 ? c.PlannedTestCaseID == templateCaseId : c.TestCaseID == caseId)
            && (variantId == 0 || c.TestCaseVariantID == variantId)).Select(c => c.TemplateVariantID).Distinct().Order().ToArray();

    /// <summary>
    /// A single gate is shared by all projects and users; it only guards cache insertion.
    /// </summary>
    private static readonly object PreviewInsertionGate = new();

    /// <summary>
    /// Request and Fingerprint are fixed at preview time. Receipt is set once by Execute while
    /// holding the instance's lock.
    /// </summary>
    private sealed class PreviewState(LibraryMaintenanceActionRequest request, string fingerprint)
    {
        public LibraryMaintenanceActionRequest Request { get; } = request;
        public string Fingerprint { get; } = fingerprint;
        public LibraryMaintenanceReceipt? Receipt { get; set; }
    }
    /// <summary>
    /// Index is the finding's position in the request; zero ids mean "not known".
    /// </summary>
    private sealed record ResolvedFinding(int Index, int CaseId, int VariantId, int PlannedCaseId, int PlannedVariantId,
        int PlanId, int RunId, int TemplateCaseId, int TemplateVariantId, string? Error = null);

    private sealed record Inspection(RetestAnalysis Analysis, int[] Selected, LibraryMaintenanceSkipped[] Skipped,
        LibraryMaintenancePreview Preview, Areas.Project.Code.BusinessLogic.PerformedTests.PlannedTestCaseSynchronizationPreparation? Synchronization);
}
