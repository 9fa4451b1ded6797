/*
 * Reads a project's stored release-context document, turns it into list and editor view models,
 * and checks and applies create, update and delete requests to it. Each change runs in two stages.
 * A Prepare method reloads the document, compares the caller's revision with the stored one, and
 * builds the new document in memory. Save or Delete then writes that document through the store
 * with the same revision and maps the store's outcome to a mutation result. Which test plans, test
 * runs and requirement chapters count as visible is worked out again from tree controllers on each
 * call, and saving leaves links the user cannot see untouched.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
public sealed class ProjectReleaseContextEditorService
{
    /// <summary>
    /// All reads and writes go through this one store instance, so tests or callers can pass their
    /// own store through the constructor.
    /// </summary>
    private readonly ProjectReleaseContextSettingsStore store;
    public ProjectReleaseContextEditorService(ProjectReleaseContextSettingsStore? store = null)
        => this.store = store ?? new ProjectReleaseContextSettingsStore();
    public ProjectReleaseContextsIndexViewModel CreateModel(Project project,
        User user, bool canManage, Guid? editorId)
    {
        var result = store.Load(project);
        // When the stored document is unreadable, the model carries only CanManage and the invalid
        // flag, with no contexts, revision or editor.
        if (!result.IsValid || result.Document is null)
            return new() { CanManage = canManage, StoredDocumentIsValid = false };
        var options = VisibleOptions(project, user);
        var administrator = UserManager.UserHasRole(user, UserRole.Administrator);
        var model = new ProjectReleaseContextsIndexViewModel
        {
            CanManage = canManage,
            StoredDocumentIsValid = true,
            Revision = result.Document.Revision,
            Contexts = result.Document.Contexts
                .Select(context => ListItem(context, options, administrator)).ToList()
        };
        // A null editorId means no editor is shown. Guid.Empty opens a blank editor for a new
        // context. Any other id opens that context, or sets RequestedEditorNotFound and leaves
        // Editor unset when no context has that id.
        if (editorId.HasValue)
        {
            var selected = editorId.Value == Guid.Empty ? null : result.Document.Contexts
                .FirstOrDefault(item => item.Id == editorId.Value);
            model.RequestedEditorNotFound = editorId.Value != Guid.Empty && selected is null;
            if (!model.RequestedEditorNotFound)
                model.Editor = Editor(selected, result.Document.Revision, options);
        }
        return model;
    }
    /// <summary>
    /// The request's revision is passed to the store as well as checked in PrepareSave, so the
    /// store itself can report a conflict if the document changed between preparation and write.
    /// </summary>
    public ProjectReleaseContextMutationResult Save(Project project,
        User user, ProjectReleaseContextSaveRequest request)
    {
        var preparation = PrepareSave(project, user, request);
        if (!preparation.IsSuccess) return preparation.Error!;
        var saved = store.Save(project, preparation.Document!, request.Revision);
        return FromSave(saved, preparation.Context!.Id,
            preparation.Context.Kind, preparation.WasCreated);
    }
    private static ProjectReleaseContextMutationResult FromSave(
        ProjectReleaseContextSaveResult result, Guid id,
        ProjectReleaseContextKind kind, bool wasCreated)
    {
        // Conflict is checked before the invalid-document flag, and any other failure is reported
        // as an invalid request.
        if (!result.IsSuccess)
        {
            if (result.IsConflict) return ProjectReleaseContextMutationResult.Conflict();
            return result.StoredDocumentIsInvalid
                ? ProjectReleaseContextMutationResult.InvalidStoredDocument()
                : ProjectReleaseContextMutationResult.InvalidRequest();
        }
        return ProjectReleaseContextMutationResult.Success(id, kind, wasCreated);
    }
    /// <summary>
    /// Deletion needs no user because PrepareDelete does no visibility checks and removes the
    /// context with all its links.
    /// </summary>
    public ProjectReleaseContextMutationResult Delete(Project project,
        ProjectReleaseContextDeleteRequest request)
    {
        var preparation = PrepareDelete(project, request);
        if (!preparation.IsSuccess) return preparation.Error!;
        var saved = store.Save(project, preparation.Document!, request.Revision);
        return FromSave(saved, preparation.Context!.Id, preparation.Context.Kind, false);
    }
    /// <summary>
    /// Counts only the links the current user can see. For administrators, plans and runs are never
    /// filtered, so the flag marks links to ids missing from the project's lists or to requirement
    /// chapters that are filtered out or disabled. For example, test plan links [3, 7] with only
    /// plan 3 visible give a count of 1 and, for an administrator, the flag set.
    /// </summary>
    private static ProjectReleaseContextListItemViewModel ListItem(
        ProjectReleaseContext context, VisibleProjectObjects options,
        bool administrator)
    {
        var plans = options.TestPlans.Select(item => item.Id).ToHashSet();
        var runs = options.TestRuns.Select(item => item.Id).ToHashSet();
        var requirements = options.Requirements.Select(item => item.Id).ToHashSet();
        return new()
        {
            Id = context.Id,
            Title = context.Title,
            Kind = context.Kind,
            Status = context.Status,
            StartDate = context.StartDate,
            EndDate = context.EndDate,
            ExternalReference = context.ExternalReference,
            VisibleTestPlanCount = context.TestPlanIds.Count(plans.Contains),
            VisibleTestRunCount = context.TestRunIds.Count(runs.Contains),
            VisibleRequirementCount = context.RequirementIds.Count(requirements.Contains),
            HasUnavailableLinksForAdministrator = administrator &&
                (context.TestPlanIds.Any(id => !plans.Contains(id)) ||
                 context.TestRunIds.Any(id => !runs.Contains(id)) ||
                 context.RequirementIds.Any(id => !requirements.Contains(id)))
        };
    }
    /// <summary>
    /// A null context yields a new-context editor with General kind, Planned status, empty text and
    /// nothing selected.
    /// </summary>
    private static ProjectReleaseContextEditorViewModel Editor(ProjectReleaseContext? context,
        long revision, VisibleProjectObjects options) => new()
    {
        IsNew = context is null,
        Id = context?.Id ?? Guid.Empty,
        Revision = revision,
        Title = context?.Title ?? string.Empty,
        Kind = context?.Kind ?? ProjectReleaseContextKind.General,
        Status = context?.Status ?? ProjectReleaseContextStatus.Planned,
        StartDate = context?.StartDate,
        EndDate = context?.EndDate,
        ExternalReference = context?.ExternalReference ?? string.Empty,
        TestPlans = Select(options.TestPlans, context?.TestPlanIds),
        TestRuns = Select(options.TestRuns, context?.TestRunIds),
        Requirements = Select(options.Requirements, context?.RequirementIds),
    };
    private sealed record VisibleProjectObjects(
        IReadOnlyList<ProjectReleaseContextOptionViewModel> TestPlans,
        IReadOnlyList<ProjectReleaseContextOptionViewModel> TestRuns,
        IReadOnlyList<ProjectReleaseContextOptionViewModel> Requirements);
    /// <summary>
    /// Returns one entry per visible option, in the options' title order. Stored ids that are not
    /// among the options do not appear in the editor at all.
    /// </summary>
    private static List<ProjectReleaseContextOptionViewModel> Select(
        IReadOnlyList<ProjectReleaseContextOptionViewModel> options,
        IReadOnlyList<int>? selectedIds)
    {
        var selected = selectedIds?.ToHashSet() ?? [];
        return options.Select(option => new ProjectReleaseContextOptionViewModel
        {
            Id = option.Id,
            Title = option.Title,
            IsSelected = selected.Contains(option.Id)
        }).ToList();
    }
    /// <summary>
    /// Keeps every existing link the user cannot see and replaces the visible ones with the user's
    /// selection. The result is distinct and sorted. Example: existing [2, 5, 9], visible {5, 9,
    /// 12}, selected [12] gives [2, 12].
    /// </summary>
    private static IReadOnlyList<int> MergeLinks(IReadOnlyList<int>? existing, IReadOnlyList<int> selected,
        IReadOnlyList<ProjectReleaseContextOptionViewModel> visible)
    {
        var visibleIds = visible.Select(item => item.Id).ToHashSet();
        return (existing ?? []).Where(id => !visibleIds.Contains(id)).Concat(selected)
            .Distinct().OrderBy(id => id).ToArray();
    }
    /// <summary>
    /// A selection is accepted only if it has at most 500 ids, each id is positive and visible, and
    /// there are no duplicates. An empty selection passes.
    /// </summary>
    private static bool AreVisible(IReadOnlyList<int> selected,
        IReadOnlyList<ProjectReleaseContextOptionViewModel> visible)
    {
        var visibleIds = visible.Select(item => item.Id).ToHashSet();
        return selected.Count <= 500 && selected.All(id => id > 0 && visibleIds.Contains(id))
            && selected.Distinct().Count() == selected.Count;
    }
    private static VisibleProjectObjects VisibleOptions(
        Project project, User user)
    {
        // Administrators skip the plan and run view checks but not the chapter check. When
        // requirements are disabled, the requirement list is empty.
        var administrator = UserManager.UserHasRole(user, UserRole.Administrator);
        var planController = new TestPlanTreeController(project, user);
        var runController = new TestRunTreeController(project, user);
        var requirementController = new ReqChapterTreeController(project, user);
        return new(project.TestPlanManager.GetAllTestPlansDeepFlat()
                .Where(plan => administrator || planController.CanViewTestPlan(plan))
                .Select(plan => Option(plan.ID, plan.TitleIntelligent))
                .OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).ToArray(),
            project.TestRunManager.GetAllTestRunsDeepFlat()
                .Where(run => administrator || runController.CanViewTestRun(run))
                .Select(run => Option(run.ID, run.TitleIntelligent))
                .OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).ToArray(),
            project.Settings.RequirementsEnabled
                ? project.RequirementsManager.GetAllReqChaptersDeepFlat()
                    .Where(requirementController.CanViewChapter)
                    .Select(chapter => Option(chapter.ID, chapter.TitleIntelligent))
                    .OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).ToArray()
                : [
                    ]);
    }
    /// <summary>
    /// A null title becomes an empty string so option titles are never null.
    /// </summary>
    private static ProjectReleaseContextOptionViewModel Option(int id, string? title)
        => new() { Id = id, Title = title ?? string.Empty };

    public ProjectReleaseContextMutationPreparation PrepareSave(Project project, User user,
        ProjectReleaseContextSaveRequest request)
    {
        ArgumentNullException.ThrowIfNull(project); ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(request);
        var stored = store.Load(project);
        if (!stored.IsValid || stored.Document is null)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.InvalidStoredDocument());
        // A revision mismatch is reported as Conflict before any field of the request is checked.
        if (stored.Document.Revision != request.Revision)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.Conflict());
        // Kind and status are checked against the defined enum values before the casts below, so
        // undefined numbers are rejected rather than stored.
        if (!Enum.IsDefined(typeof(ProjectReleaseContextKind), request.Kind)
            || !Enum.IsDefined(typeof(ProjectReleaseContextStatus), request.Status))
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.InvalidRequest());
        // Every id the user submits must be one they can currently see. Links they cannot see are
        // kept through MergeLinks instead of being sent by the client.
        var options = VisibleOptions(project, user);
        if (!AreVisible(request.TestPlanIds, options.TestPlans)
            || !AreVisible(request.TestRunIds, options.TestRuns)
            || !AreVisible(request.RequirementIds, options.Requirements))
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.InvalidRequest());
        // Guid.Empty means create. Any other id must match a stored context, or the result is
        // NotFound rather than a new context.
        var existing = request.Id == Guid.Empty ? null
            : stored.Document.Contexts.FirstOrDefault(item => item.Id == request.Id);
        if (request.Id != Guid.Empty && existing is null)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.NotFound());
        // An update keeps the stored id, while a create gets a fresh Guid. Null title and external
        // reference become empty strings.
        var context = new ProjectReleaseContext(existing?.Id ?? Guid.NewGuid(), request.Title ?? string.Empty,
            (ProjectReleaseContextKind)request.Kind, (ProjectReleaseContextStatus)request.Status,
            request.StartDate, request.EndDate,
            request.ExternalReference ?? string.Empty,
            MergeLinks(existing?.TestPlanIds, request.TestPlanIds, options.TestPlans),
            MergeLinks(existing?.TestRunIds, request.TestRunIds, options.TestRuns),
            MergeLinks(existing?.RequirementIds, request.RequirementIds, options.Requirements));
        // The list is copied so the loaded document is not changed, and an updated context
        // replaces the old one at the same position, keeping list order.
        var contexts = stored.Document.Contexts.ToList();
        if (existing is null) contexts.Add(context);
        else contexts[contexts.FindIndex(item => item.Id == existing.Id)] = context;
        var document = stored.Document with { Contexts = contexts };
        // The whole resulting document must pass the codec's validation. Any failure is reported
        // as InvalidRequest, and nothing is written.
        if (!new ProjectReleaseContextDocumentCodec().Validate(document).IsValid)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.InvalidRequest());
        // The last argument is true only for a new context and is passed on to the success result
        // by Save.
        return ProjectReleaseContextMutationPreparation.Success(document, context, existing is null);
    }
    public ProjectReleaseContextMutationPreparation PrepareDelete(Project project,
        ProjectReleaseContextDeleteRequest request)
    {
        ArgumentNullException.ThrowIfNull(project); ArgumentNullException.ThrowIfNull(request);
        var stored = store.Load(project);
        if (!stored.IsValid || stored.Document is null)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.InvalidStoredDocument());
        // As in PrepareSave, a stale revision gives Conflict before the id is looked up.
        if (stored.Document.Revision != request.Revision)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.Conflict());
        // A Guid.Empty id finds a context only if one is stored with that id, so it normally gives
        // NotFound.
        var context = stored.Document.Contexts.FirstOrDefault(item => item.Id == request.Id);
        if (context is null)
            return ProjectReleaseContextMutationPreparation.Failure(
                ProjectReleaseContextMutationResult.NotFound());
        // The removed context is returned with the new document so Delete can report its id and
        // kind.
        return ProjectReleaseContextMutationPreparation.Success(
            stored.Document with { Contexts = stored.Document.Contexts
                .Where(item => item.Id != request.Id).ToArray() }, context, wasCreated: false);
    }
}
