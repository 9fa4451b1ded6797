/*
 * Builds the list and editor view models for a project's stored AI test plans, and saves or
 * deletes those plans. Each entry point loads the stored document from the settings store. Viewing
 * and saving also ask the materializer for the release contexts and packages the user currently
 * has. Each sync/async pair differs only in how the materializer is called, then hands off to a
 * shared core method. Plans are shown or edited only when their release context is in the current
 * materialized set. Writes use a revision check: the request's revision must equal the loaded one,
 * and that revision is passed to the store again on save.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestPlanning;
using SybeNix.WebMvcApplication.Code.AI.TestPlanning;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlanning;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class ProjectAiTestPlanningEditorService
{
    private readonly ProjectAiTestPlanningMaterializer materializer;
    /// <summary>
    /// Falls back to a fresh settings store when the constructor receives none, so callers may pass
    /// only the materializer.
    /// </summary>
    private readonly ProjectAiTestPlanningSettingsStore store;

    public ProjectAiTestPlanningEditorService(
        ProjectAiTestPlanningMaterializer materializer,
        ProjectAiTestPlanningSettingsStore? store = null)
    {
        this.materializer = materializer;
        this.store = store ?? new ProjectAiTestPlanningSettingsStore();
    }

    /// <summary>
    /// editorId opens an existing plan and newForContext opens a blank plan for a release context;
    /// passing neither returns only the list.
    /// </summary>
    public ProjectAiTestPlansIndexViewModel CreateModel(
        Project project,
        User user,
        bool canManage,
        Guid? editorId,
        Guid? newForContext,
        CancellationToken cancellationToken)
    {
        var loaded = store.Load(project);
        var current = materializer.Create(project, user, cancellationToken);
        return CreateModelCore(canManage, editorId, newForContext, loaded, current);
    }

    public async Task<ProjectAiTestPlansIndexViewModel> CreateModelAsync(
        Project project,
        User user,
        bool canManage,
        Guid? editorId,
        Guid? newForContext,
        CancellationToken cancellationToken)
    {
        var loaded = store.Load(project);
        var current = await materializer.CreateAsync(project, user, cancellationToken);
        return CreateModelCore(canManage, editorId, newForContext, loaded, current);
    }

    private static ProjectAiTestPlansIndexViewModel CreateModelCore(
        bool canManage,
        Guid? editorId,
        Guid? newForContext,
        ProjectAiTestPlanningDecodeResult loaded,
        ProjectAiTestPlanMaterializedContext current)
    {
        // A broken stored document or invalid stored release contexts yields a bare model: no
        // plans, contexts or revision, just CanManage and the invalid flag.
        if (!loaded.IsValid
            || loaded.Document is null
            || !current.StoredReleaseContextsAreValid)
        {
            return new ProjectAiTestPlansIndexViewModel
            {
                CanManage = canManage,
                StoredDocumentIsValid = false
            };
        }

        // Keyed by context id, both to filter plans and to look up each plan's context;
        // ToDictionary throws on a duplicate id.
        var contexts = current.ReleaseContexts.ToDictionary(item => item.Context.Id);
        var model = new ProjectAiTestPlansIndexViewModel
        {
            CanManage = canManage,
            StoredDocumentIsValid = true,
            Revision = loaded.Document.Revision,
            ReleaseContexts = current.ReleaseContexts
                .Select(item => new ProjectAiTestPlanReleaseContextOptionViewModel(
                    item.Context.Id,
                    item.Context.Title,
                    ProjectReleaseContextWebLocalization.Kind(item.Context.Kind)
                        + " · "
                        + ProjectReleaseContextWebLocalization.Status(item.Context.Status)))
                .ToList(),
            Plans = loaded.Document.Plans
                .Where(plan => contexts.ContainsKey(plan.ReleaseContextId))
                .OrderByDescending(plan => plan.UpdatedUtc)
                .Select(plan => ListItem(plan, contexts[plan.ReleaseContextId], current.VisiblePackages))
                .ToList()
        };

        // Asking for both an existing plan and a new one at once is reported as not found rather
        // than picking one.
        if (editorId is not null && newForContext is not null)
        {
            return WithNotFound(model);
        }

        if (editorId is { } selectedId)
        {
            // Searched in the full stored list, but the context lookup below rejects the same
            // plans the list filter dropped, so a hidden plan cannot be opened by id.
            var plan = loaded.Document.Plans.FirstOrDefault(item => item.Id == selectedId);
            if (plan is null || !contexts.TryGetValue(plan.ReleaseContextId, out var context))
            {
                return WithNotFound(model);
            }

            // A new model is built that carries the same list fields plus the editor.
            model = CopyWithEditor(
                model,
                Editor(plan, loaded.Document.Revision, context, current.VisiblePackages));
        }
        else if (newForContext is { } contextId)
        {
            if (!contexts.TryGetValue(contextId, out var context))
            {
                return WithNotFound(model);
            }

            model = CopyWithEditor(
                model,
                NewEditor(loaded.Document.Revision, context, current.VisiblePackages));
        }

        return model;
    }

    /// <summary>
    /// Saving needs the materialized context so the chosen release context and packages can be
    /// checked against what the user currently has.
    /// </summary>
    public ProjectAiTestPlanMutationResult Save(
        Project project,
        User user,
        ProjectAiTestPlanSaveRequest request,
        CancellationToken cancellationToken)
    {
        var loaded = store.Load(project);
        var current = materializer.Create(project, user, cancellationToken);
        return SaveCore(project, request, loaded, current);
    }

    public async Task<ProjectAiTestPlanMutationResult> SaveAsync(
        Project project,
        User user,
        ProjectAiTestPlanSaveRequest request,
        CancellationToken cancellationToken)
    {
        var loaded = store.Load(project);
        var current = await materializer.CreateAsync(project, user, cancellationToken);
        return SaveCore(project, request, loaded, current);
    }

    private ProjectAiTestPlanMutationResult SaveCore(
        Project project,
        ProjectAiTestPlanSaveRequest request,
        ProjectAiTestPlanningDecodeResult loaded,
        ProjectAiTestPlanMaterializedContext current)
    {
        // Checks run in a fixed order: stored document, revision, status value, stored contexts,
        // then request contents. A stale revision is therefore reported as a conflict before any
        // field is validated.
        if (!loaded.IsValid || loaded.Document is null)
        {
            return ProjectAiTestPlanMutationResult.InvalidStoredDocument();
        }

        if (loaded.Document.Revision != request.Revision)
        {
            return ProjectAiTestPlanMutationResult.Conflict();
        }

        // Rejects a status value that matches no member of ProjectAiTestPlanStatus, so the cast
        // below always yields a named status.
        if (!Enum.IsDefined(typeof(ProjectAiTestPlanStatus), request.Status))
        {
            return ProjectAiTestPlanMutationResult.InvalidRequest();
        }

        if (!current.StoredReleaseContextsAreValid)
        {
            return ProjectAiTestPlanMutationResult.InvalidStoredDocument();
        }

        // The release context must be one in the current materialized set; any other id is an
        // invalid request.
        var context = current.ReleaseContexts.FirstOrDefault(
            item => item.Context.Id == request.ReleaseContextId);
        if (context is null)
        {
            return ProjectAiTestPlanMutationResult.InvalidRequest();
        }

        // Only packages suggested by this context's proposal may be chosen.
        var visiblePackageIds = context.Proposal.SuggestedTestPlanIds.ToHashSet();
        // Deduplicated and sorted ascending for storage.
        var packageIds = request.TestPlanIds.Distinct().OrderBy(id => id).ToArray();
        // A duplicate makes the lengths differ: [a, a, b] gives 3 against 2 and is rejected. More
        // than 100 packages is also rejected, while an empty list passes.
        if (request.TestPlanIds.Length != packageIds.Length
            || packageIds.Any(id => !visiblePackageIds.Contains(id))
            || packageIds.Length > 100)
        {
            return ProjectAiTestPlanMutationResult.InvalidRequest();
        }

        // Guid.Empty means create; any other id must match a stored plan or the result is
        // NotFound.
        var existing = request.Id == Guid.Empty
            ? null
            : loaded.Document.Plans.FirstOrDefault(item => item.Id == request.Id);
        if (request.Id != Guid.Empty && existing is null)
        {
            return ProjectAiTestPlanMutationResult.NotFound();
        }

        // An existing plan cannot be moved to another release context.
        if (existing is not null && existing.ReleaseContextId != request.ReleaseContextId)
        {
            return ProjectAiTestPlanMutationResult.InvalidRequest();
        }

        // One timestamp serves as UpdatedUtc, and also as CreatedUtc for a new plan.
        var now = DateTime.UtcNow;
        // On update the stored sources and data-gap codes are kept as they are; only a new plan
        // takes them from the proposal, converted through Source, which throws on an unknown
        // evidence kind.
        var plan = new ProjectAiTestPlanDraft(
            existing?.Id ?? Guid.NewGuid(),
            request.Title,
            (ProjectAiTestPlanStatus)request.Status,
            context.Context.Id,
            packageIds,
            request.Goals,
            request.InScope,
            request.OutOfScope,
            request.TestTypes,
            request.Environments,
            request.Risks,
            request.Assumptions,
            request.EntryCriteria,
            request.ExitCriteria,
            existing?.Sources
                ?? context.Proposal.Sources.Select(Source).ToArray(),
            existing?.DataGapCodes
                ?? context.Proposal.DataGapCodes,
            existing?.CreatedUtc ?? now,
            now);

        // Works on a copy; replacing by index keeps the plan's position. The index always exists
        // because existing came from this same list.
        var plans = loaded.Document.Plans.ToList();
        if (existing is null)
        {
            plans.Add(plan);
        }
        else
        {
            plans[plans.FindIndex(item => item.Id == existing.Id)] = plan;
        }

        // The with expression yields a new document with the same revision and other fields and
        // the new plan list. The store is given the revision the request was checked against.
        var document = loaded.Document with { Plans = plans };
        var result = store.Save(project, document, request.Revision);
        // created is true only when no stored plan was replaced.
        return FromSave(result, plan.Id, created: existing is null);
    }

    /// <summary>
    /// Uses only the stored document, with no user or materialized context, so it follows the same
    /// revision and not-found checks as Save but no context checks.
    /// </summary>
    public ProjectAiTestPlanMutationResult Delete(
        Project project,
        ProjectAiTestPlanDeleteRequest request)
    {
        var loaded = store.Load(project);
        if (!loaded.IsValid || loaded.Document is null)
        {
            return ProjectAiTestPlanMutationResult.InvalidStoredDocument();
        }

        if (loaded.Document.Revision != request.Revision)
        {
            return ProjectAiTestPlanMutationResult.Conflict();
        }

        if (!loaded.Document.Plans.Any(item => item.Id == request.Id))
        {
            return ProjectAiTestPlanMutationResult.NotFound();
        }

        // Removes every entry with the requested id.
        var plans = loaded.Document.Plans.Where(item => item.Id != request.Id).ToArray();
        var result = store.Save(project, loaded.Document with { Plans = plans }, request.Revision);
        return FromSave(result, request.Id, created: false);
    }

    /// <summary>
    /// Reuses CreateModel with canManage false and no new-plan context, returning the editor for
    /// the plan or null when the document is invalid or the plan is not visible.
    /// </summary>
    public ProjectAiTestPlanEditorViewModel? GetVisiblePlan(
        Project project,
        User user,
        Guid id,
        CancellationToken cancellationToken)
    {
        var model = CreateModel(project, user, false, id, null, cancellationToken);
        return model.StoredDocumentIsValid && !model.RequestedEditorNotFound
            ? model.Editor
            : null;
    }

    public async Task<ProjectAiTestPlanEditorViewModel?> GetVisiblePlanAsync(
        Project project,
        User user,
        Guid id,
        CancellationToken cancellationToken)
    {
        var model = await CreateModelAsync(project, user, false, id, null, cancellationToken);
        return model.StoredDocumentIsValid && !model.RequestedEditorNotFound
            ? model.Editor
            : null;
    }

    /// <summary>
    /// VisiblePackageCount counts the plan's packages still among the visible packages. SourceCount
    /// counts sources whose kind:reference key is still in the current proposal: a plan with three
    /// sources, two of them still proposed, shows 2.
    /// </summary>
    private static ProjectAiTestPlanListItemViewModel ListItem(
        ProjectAiTestPlanDraft plan,
        ProjectAiTestPlanMaterializedReleaseContext context,
        IReadOnlyList<ProjectAiTestPlanVisiblePackage> packages)
    {
        var packageIds = packages.Select(item => item.Id).ToHashSet();
        var sourceKeys = context.Proposal.Sources.Select(Key).ToHashSet(StringComparer.Ordinal);
        return new ProjectAiTestPlanListItemViewModel
        {
            Id = plan.Id,
            Title = plan.Title,
            Status = plan.Status,
            ReleaseContextTitle = context.Context.Title,
            VisiblePackageCount = plan.TestPlanIds.Count(packageIds.Contains),
            SourceCount = plan.Sources.Count(source => sourceKeys.Contains(Key(source))),
            DataGapCount = plan.DataGapCodes.Count,
            UpdatedUtc = plan.UpdatedUtc
        };
    }

    /// <summary>
    /// Offers visible packages that the proposal permits and marks those the plan already selected.
    /// A stored package no longer permitted or visible drops out of the options.
    /// </summary>
    private static ProjectAiTestPlanEditorViewModel Editor(
        ProjectAiTestPlanDraft plan,
        long revision,
        ProjectAiTestPlanMaterializedReleaseContext context,
        IReadOnlyList<ProjectAiTestPlanVisiblePackage> packages)
    {
        // Sources missing from the current proposal are hidden, and if any are missing,
        // "source_unavailable" is added once to the data-gap codes; Distinct stops it repeating if
        // the plan already stores that code.
        var permitted = context.Proposal.SuggestedTestPlanIds.ToHashSet();
        var selected = plan.TestPlanIds.ToHashSet();
        var sourceKeys = context.Proposal.Sources.Select(Key).ToHashSet(StringComparer.Ordinal);
        var model = new ProjectAiTestPlanEditorViewModel
        {
            Id = plan.Id,
            Revision = revision,
            ReleaseContextId = plan.ReleaseContextId,
            ReleaseContextTitle = context.Context.Title,
            Title = plan.Title,
            Status = plan.Status,
            Goals = plan.Goals,
            InScope = plan.InScope,
            OutOfScope = plan.OutOfScope,
            TestTypes = plan.TestTypes,
            Environments = plan.Environments,
            Risks = plan.Risks,
            Assumptions = plan.Assumptions,
            EntryCriteria = plan.EntryCriteria,
            ExitCriteria = plan.ExitCriteria,
            Packages = packages
                .Where(item => permitted.Contains(item.Id))
                .Select(item => new ProjectAiTestPlanPackageOptionViewModel(
                    item.Id,
                    item.Hash,
                    item.Title,
                    selected.Contains(item.Id)))
                .ToList(),
            Sources = plan.Sources
                .Where(source => sourceKeys.Contains(Key(source)))
                .Select(source => new ProjectAiTestPlanSourceViewModel(
                    source.Kind,
                    source.Title,
                    source.ObservedUtc))
                .ToList(),
            DataGapCodes = plan.DataGapCodes
                .Concat(plan.Sources.Any(source => !sourceKeys.Contains(Key(source)))
                    ? ["source_unavailable"]
                    : [])
                .Distinct()
                .ToList()
        };

        return model;
    }

    /// <summary>
    /// Prefills a draft from the proposal. Every permitted visible package starts selected. Scope
    /// and risk facts become bullet lines, so facts ["A", "B"] give "- A" and "- B" on separate
    /// lines.
    /// </summary>
    private static ProjectAiTestPlanEditorViewModel NewEditor(
        long revision,
        ProjectAiTestPlanMaterializedReleaseContext context,
        IReadOnlyList<ProjectAiTestPlanVisiblePackage> packages)
    {
        var proposal = context.Proposal;
        var permitted = proposal.SuggestedTestPlanIds.ToHashSet();
        return new ProjectAiTestPlanEditorViewModel
        {
            IsNew = true,
            Revision = revision,
            ReleaseContextId = context.Context.Id,
            ReleaseContextTitle = context.Context.Title,
            Title = proposal.SuggestedTitle,
            Status = ProjectAiTestPlanStatus.Draft,
            Goals = ProjectAiTestPlanningLocalization.InitialGoals(context.Context.Title),
            InScope = string.Join(Environment.NewLine,
                proposal.SuggestedScopeFacts.Select(item => "- " + item)),
            TestTypes = ProjectAiTestPlanningLocalization.InitialTestTypes,
            Risks = string.Join(Environment.NewLine,
                proposal.SuggestedRiskFacts.Select(item => "- " + item)),
            Packages = packages
                .Where(item => permitted.Contains(item.Id))
                .Select(item => new ProjectAiTestPlanPackageOptionViewModel(
                    item.Id,
                    item.Hash,
                    item.Title,
                    true))
                .ToList(),
            Sources = proposal.Sources.Select(source => new ProjectAiTestPlanSourceViewModel(
                SourceKind(source.Kind),
                source.Title,
                source.ObservedUtc)).ToList(),
            DataGapCodes = proposal.DataGapCodes.ToList()
        };
    }

    /// <summary>
    /// Both Key overloads build the same "Kind:Reference" text so stored sources and proposal
    /// evidence can be matched ordinally. Here Kind is the enum and prints its member name.
    /// </summary>
    private static string Key(ProjectAiTestPlanSource source) =>
        $"{source.Kind}:{source.Reference}";

    /// <summary>
    /// Maps the evidence kind string through SourceKind first so its key uses the enum name like
    /// the stored form; an unknown kind throws here too.
    /// </summary>
    private static string Key(RuntimeWebMain.AI.TestPlanning.ProjectAiTestPlanEvidence source) =>
        $"{SourceKind(source.Kind)}:{source.Reference}";

    private static ProjectAiTestPlanSource Source(
        RuntimeWebMain.AI.TestPlanning.ProjectAiTestPlanEvidence source) =>
        new(SourceKind(source.Kind), source.Reference, source.Title, source.ObservedUtc);

    /// <summary>
    /// Any evidence kind outside this set throws InvalidDataException, which aborts the whole model
    /// build or save that met it.
    /// </summary>
    private static ProjectAiTestPlanSourceKind SourceKind(string kind) =>
        kind switch
        {
            "ReleaseContext" => ProjectAiTestPlanSourceKind.ReleaseContext,
            "Requirement" => ProjectAiTestPlanSourceKind.Requirement,
            "TestPlan" => ProjectAiTestPlanSourceKind.TestPlan,
            "TestRun" => ProjectAiTestPlanSourceKind.TestRun,
            "ReleaseRisk" => ProjectAiTestPlanSourceKind.ReleaseRisk,
            "ChangeManifest" => ProjectAiTestPlanSourceKind.ChangeManifest,
            "KnowledgeGuideline" => ProjectAiTestPlanSourceKind.KnowledgeGuideline,
            _ => throw new InvalidDataException("Unknown test-planning evidence kind.")
        };

    /// <summary>
    /// Translates the store's outcome: success carries the plan id and created flag, then conflict,
    /// then invalid stored document; anything else becomes an invalid request.
    /// </summary>
    private static ProjectAiTestPlanMutationResult FromSave(
        ProjectAiTestPlanningSaveResult result,
        Guid id,
        bool created)
    {
        if (result.IsSuccess)
        {
            return ProjectAiTestPlanMutationResult.Success(id, created);
        }

        if (result.IsConflict)
        {
            return ProjectAiTestPlanMutationResult.Conflict();
        }

        return result.StoredDocumentIsInvalid
            ? ProjectAiTestPlanMutationResult.InvalidStoredDocument()
            : ProjectAiTestPlanMutationResult.InvalidRequest();
    }

    /// <summary>
    /// Keeps the list, contexts and revision so the page can still show the list, while flagging
    /// the requested editor as not found and leaving Editor unset.
    /// </summary>
    private static ProjectAiTestPlansIndexViewModel WithNotFound(
        ProjectAiTestPlansIndexViewModel model) =>
        new()
        {
            CanManage = model.CanManage,
            StoredDocumentIsValid = model.StoredDocumentIsValid,
            RequestedEditorNotFound = true,
            Revision = model.Revision,
            Plans = model.Plans,
            ReleaseContexts = model.ReleaseContexts
        };

    /// <summary>
    /// Copies the list-level fields and attaches the editor; RequestedEditorNotFound is not set
    /// here.
    /// </summary>
    private static ProjectAiTestPlansIndexViewModel CopyWithEditor(
        ProjectAiTestPlansIndexViewModel model,
        ProjectAiTestPlanEditorViewModel editor) =>
        new()
        {
            CanManage = model.CanManage,
            StoredDocumentIsValid = model.StoredDocumentIsValid,
            Revision = model.Revision,
            Plans = model.Plans,
            ReleaseContexts = model.ReleaseContexts,
            Editor = editor
        };
}
