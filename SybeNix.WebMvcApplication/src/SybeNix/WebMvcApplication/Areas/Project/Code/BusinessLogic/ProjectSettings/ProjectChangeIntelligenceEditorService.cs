/*
 * Builds the project settings page model for change manifests and path mappings, and applies saves
 * and deletes to a settings document held by a store. Each mutation follows the same steps: load
 * the document, compare its revision with the request, check the input, and build a new document
 * with a `with` copy. The public Save and Delete methods then hand that document to the store
 * together with the request revision, and turn the store outcome into one mutation result. What
 * the user can see among requirements and test cases is computed per request through tree
 * controllers. It drives both the list counts and which link ids a mapping save may change.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

/// <summary>Project-scoped change-intelligence editing helper.</summary>
public sealed class ProjectChangeIntelligenceEditorService
{
    /// <summary>
    /// Every public operation reloads the document from this store, so no document state is kept
    /// between calls.
    /// </summary>
    private readonly ProjectChangeIntelligenceSettingsStore store;

    /// <summary>
    /// Without an injected store, a default-constructed store is used.
    /// </summary>
    public ProjectChangeIntelligenceEditorService(ProjectChangeIntelligenceSettingsStore? store = null)
        => this.store = store ?? new ProjectChangeIntelligenceSettingsStore();

    /// <summary>
    /// At most one editor is opened, and a manifest id takes precedence: the mapping editor is
    /// considered only when manifestEditorId is null. Guid.Empty asks for a blank editor. For
    /// example, manifestEditorId = Guid.Empty gives manifest = null and RequestedEditorNotFound =
    /// false, so ManifestEditor(null, …) yields an IsNew editor. An unknown non-empty mapping id
    /// with a null manifest id sets RequestedEditorNotFound and opens no editor.
    /// </summary>
    public ProjectChangeIntelligenceIndexViewModel CreateModel(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        bool canManage,
        Guid? manifestEditorId,
        Guid? mappingEditorId)
    {
        var loaded = this.store.Load(project);
        // An unreadable stored document yields a bare model with only CanManage and the invalid
        // flag, so no lists or editors are built.
        if (!loaded.IsValid || loaded.Document is null) return new() { CanManage = canManage, StoredDocumentIsValid = false };
        // Visibility is computed once here and shared by every mapping list item and the mapping
        // editor.
        var options = VisibleOptions(project, user);
        var administrator = UserManager.UserHasRole(user, UserRole.Administrator);
        // One matcher instance is reused for every manifest's path counting.
        var matcher = new RuntimeWebMain.AI.ChangeIntelligence.ProjectPathPatternMatcher();
        var model = new ProjectChangeIntelligenceIndexViewModel
        {
            CanManage = canManage, StoredDocumentIsValid = true, Revision = loaded.Document.Revision,
            Manifests = loaded.Document.Manifests.OrderByDescending(item => item.ChangedUtc).Select(item =>
                ManifestListItem(item, loaded.Document!.Mappings, matcher)).ToList(),
            Mappings = loaded.Document.Mappings.OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase)
                .Select(item => MappingListItem(item, options, administrator)).ToList(),
        };
        // Guid.Empty and null both leave manifest null, but only a non-empty id that misses counts
        // as not found.
        var manifest = manifestEditorId is null || manifestEditorId == Guid.Empty ? null
            : loaded.Document.Manifests.FirstOrDefault(item => item.Id == manifestEditorId);
        // The mapping clause applies only when no manifest id was given, matching the precedence
        // used when choosing the editor below.
        model.RequestedEditorNotFound = (manifestEditorId is not null && manifestEditorId != Guid.Empty && manifest is null)
            || (manifestEditorId is null && mappingEditorId is not null && mappingEditorId != Guid.Empty
                && loaded.Document.Mappings.FirstOrDefault(item => item.Id == mappingEditorId) is null);
        // Guid.Empty passes this check with manifest null, which opens the new-manifest editor.
        if (!model.RequestedEditorNotFound && manifestEditorId is not null)
            model.ManifestEditor = ManifestEditor(manifest, loaded.Document.Revision);
        var mapping = mappingEditorId is null || mappingEditorId == Guid.Empty ? null
            : loaded.Document.Mappings.FirstOrDefault(item => item.Id == mappingEditorId);
        // Checking that manifestEditorId is null keeps a mapping editor from opening alongside a
        // manifest editor.
        if (!model.RequestedEditorNotFound && manifestEditorId is null && mappingEditorId is not null)
            model.MappingEditor = MappingEditor(mapping, loaded.Document.Revision, options);
        return model;
    }

    /// <summary>
    /// The revision the client sent is passed again to the store's Save, and the store outcome is
    /// mapped by FromSave. A failed preparation returns its error without calling Save.
    /// </summary>
    public ProjectChangeIntelligenceMutationResult SaveManifest(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectChangeManifestSaveRequest request)
    {
        var preparation = this.PrepareSaveManifest(project, request);
        return preparation.IsSuccess
            ? FromSave(this.store.Save(project, preparation.Document!, request.Revision), preparation.Manifest!.Id, ProjectChangeEntityKind.Manifest, preparation.WasCreated)
            : preparation.Error!;
    }

    /// <summary>
    /// Mirrors SaveManifest, but the user is needed so that link ids can be checked against what
    /// that user can see.
    /// </summary>
    public ProjectChangeIntelligenceMutationResult SaveMapping(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        ProjectChangeMappingSaveRequest request)
    {
        var preparation = this.PrepareSaveMapping(project, user, request);
        return preparation.IsSuccess
            ? FromSave(this.store.Save(project, preparation.Document!, request.Revision), preparation.Mapping!.Id, ProjectChangeEntityKind.Mapping, preparation.WasCreated)
            : preparation.Error!;
    }

    /// <summary>
    /// The result echoes request.Id and reports created as false, since a delete never creates an
    /// entity.
    /// </summary>
    public ProjectChangeIntelligenceMutationResult Delete(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectChangeEntityDeleteRequest request,
        ProjectChangeEntityKind kind)
    {
        var preparation = this.PrepareDelete(project, request, kind);
        return preparation.IsSuccess
            ? FromSave(this.store.Save(project, preparation.Document!, request.Revision), request.Id, kind, false)
            : preparation.Error!;
    }

    /// <summary>
    /// MappedPathCount counts changed paths matched by at least one mapping pattern. For example,
    /// with paths [a, b, c] and patterns matching a and c, it is 2. This makes paths × mappings
    /// matcher calls per manifest.
    /// </summary>
    private static ProjectChangeManifestListItemViewModel ManifestListItem(
        ProjectChangeManifest manifest,
        IReadOnlyList<ProjectChangeMapping> mappings,
        RuntimeWebMain.AI.ChangeIntelligence.ProjectPathPatternMatcher matcher) => new()
    {
        Id = manifest.Id, Title = manifest.Title, SourceSystem = manifest.SourceSystem, ExternalId = manifest.ExternalId,
        ChangedUtc = manifest.ChangedUtc, Status = manifest.Status, ChangedPathCount = manifest.ChangedPaths.Count,
        MappedPathCount = manifest.ChangedPaths.Count(path => mappings.Any(mapping => matcher.IsMatch(mapping.PathPattern, path))),
    };

    private static ProjectChangeMappingListItemViewModel MappingListItem(
        ProjectChangeMapping mapping,
        VisibleProjectObjects options,
        bool administrator)
    {
        // These sets are rebuilt for each mapping listed.
        var requirements = options.Requirements.Select(item => item.Id).ToHashSet();
        var testCases = options.TestCases.Select(item => item.Id).ToHashSet();
        // Only linked ids inside the visible sets are counted. For example, RequirementIds [4, 9]
        // with visible {4} gives VisibleRequirementCount 1. For an administrator
        // HasUnavailableLinksForAdministrator is true, while for other users it stays false.
        return new()
        {
            Id = mapping.Id, Title = mapping.Title, PathPattern = mapping.PathPattern, Component = mapping.Component,
            VisibleRequirementCount = mapping.RequirementIds.Count(requirements.Contains),
            VisibleTestCaseCount = mapping.TestCaseIds.Count(testCases.Contains),
            HasUnavailableLinksForAdministrator = administrator
                && (mapping.RequirementIds.Any(id => !requirements.Contains(id)) || mapping.TestCaseIds.Any(id => !testCases.Contains(id))),
        };
    }

    /// <summary>
    /// Defaults for a new manifest: source "Generic", the current UTC time, status UnderReview and
    /// no paths. Paths are joined by newlines, which PrepareSaveManifest splits back into a list.
    /// </summary>
    private static ProjectChangeManifestEditorViewModel ManifestEditor(ProjectChangeManifest? item, long revision) => new()
    {
        IsNew = item is null, Id = item?.Id ?? Guid.Empty, Revision = revision, Title = item?.Title ?? string.Empty,
        SourceSystem = item?.SourceSystem ?? "Generic", ExternalId = item?.ExternalId ?? string.Empty,
        BuildReference = item?.BuildReference ?? string.Empty, Branch = item?.Branch ?? string.Empty,
        CommitSha = item?.CommitSha ?? string.Empty,
        ChangedUtc = item?.ChangedUtc ?? DateTime.UtcNow, Status = item?.Status ?? ProjectChangeManifestStatus.UnderReview,
        ChangedPathsText = string.Join(Environment.NewLine, item?.ChangedPaths ?? Array.Empty<string>()),
    };

    /// <summary>
    /// The option lists hold only visible objects, so a link to a hidden object never appears as
    /// selected.
    /// </summary>
    private static ProjectChangeMappingEditorViewModel MappingEditor(
        ProjectChangeMapping? item,
        long revision,
        VisibleProjectObjects options) => new()
    {
        IsNew = item is null, Id = item?.Id ?? Guid.Empty, Revision = revision, Title = item?.Title ?? string.Empty,
        PathPattern = item?.PathPattern ?? string.Empty, Component = item?.Component ?? string.Empty,
        Requirements = Select(options.Requirements, item?.RequirementIds), TestCases = Select(options.TestCases, item?.TestCaseIds),
    };

    /// <summary>
    /// Copies every option and marks the ones whose id is in selectedIds. A null selectedIds leaves
    /// nothing selected.
    /// </summary>
    private static List<ProjectChangeObjectOptionViewModel> Select(
        IReadOnlyList<ProjectChangeObjectOptionViewModel> options,
        IReadOnlyList<int>? selectedIds)
    {
        var selected = selectedIds?.ToHashSet() ?? [];
        return options.Select(option => new ProjectChangeObjectOptionViewModel
        {
            Id = option.Id, Title = option.Title, IsSelected = selected.Contains(option.Id),
        }).ToList();
    }

    /// <summary>
    /// Keeps existing links the user cannot see and replaces the visible ones with the selection,
    /// then removes duplicates and sorts ascending. For example, existing [2, 5, 7], visible {2, 5,
    /// 8} and selected [8] give [7, 8].
    /// </summary>
    private static IReadOnlyList<int> MergeLinks(
        IReadOnlyList<int>? existing,
        IReadOnlyList<int> selected,
        IReadOnlyList<ProjectChangeObjectOptionViewModel> visible)
    {
        var visibleIds = visible.Select(item => item.Id).ToHashSet();
        return (existing ?? Array.Empty<int>()).Where(id => !visibleIds.Contains(id)).Concat(selected).Distinct().Order().ToArray();
    }

    /// <summary>
    /// Rejects a selection of more than 500 ids, any id that is not positive, any id outside the
    /// visible set, and duplicates. An empty selection passes.
    /// </summary>
    private static bool AreVisible(IReadOnlyList<int> selected, IReadOnlyList<ProjectChangeObjectOptionViewModel> visible)
    {
        var visibleIds = visible.Select(item => item.Id).ToHashSet();
        return selected.Count <= 500 && selected.All(id => id > 0 && visibleIds.Contains(id)) && selected.Distinct().Count() == selected.Count;
    }

    /// <summary>
    /// Requirements are empty when the project has requirements disabled, while test cases are
    /// always gathered. Both lists keep only items the user's tree controller allows and are sorted
    /// by title.
    /// </summary>
    private static VisibleProjectObjects VisibleOptions(Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        var checker = new ReqChapterTreeController(project, user);
        var testCaseChecker = new TestCaseTreeController(project, user);
        var requirements = project.Settings.RequirementsEnabled ? project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(checker.CanViewChapter)
            .Select(item => Option(item.ID, item.TitleIntelligent)).OrderBy(item => item.Title).ToArray() : [];
        var testCases = project.TestCaseManager.GetAllTestCasesDeepFlat(false, cancelable: null).Where(testCaseChecker.CanViewTestCase)
            .Select(item => Option(item.ID, item.TitleIntelligent)).OrderBy(item => item.Title).ToArray();
        return new(requirements, testCases);
    }

    /// <summary>
    /// A null title becomes an empty string.
    /// </summary>
    private static ProjectChangeObjectOptionViewModel Option(int id, string? title) => new() { Id = id, Title = title ?? string.Empty };

    /// <summary>
    /// Holds the visible requirement and test case options for one user and project.
    /// </summary>
    private sealed record VisibleProjectObjects(
        IReadOnlyList<ProjectChangeObjectOptionViewModel> Requirements,
        IReadOnlyList<ProjectChangeObjectOptionViewModel> TestCases);

    /// <summary>Single domain-neutral controller result; neither raw exception strings nor project catalogs are exposed.</summary>
    private static ProjectChangeIntelligenceMutationResult FromSave(
        ProjectChangeIntelligenceSaveResult result,
        Guid id,
        ProjectChangeEntityKind kind,
        bool created)
    {
        // Conflict is checked before the invalid-stored flag, and any other failure is reported as
        // an invalid request.
        if (!result.IsSuccess)
            return result.IsConflict ? ProjectChangeIntelligenceMutationResult.Conflict()
                : result.StoredDocumentIsInvalid ? ProjectChangeIntelligenceMutationResult.InvalidStored()
                : ProjectChangeIntelligenceMutationResult.InvalidRequest();
        return ProjectChangeIntelligenceMutationResult.Success(id, kind, created);
    }

    /// <summary>Prepares a revision-checked manifest document without mutating or writing any project file.</summary>
    public ProjectChangeIntelligenceMutationPreparation PrepareSaveManifest(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectChangeManifestSaveRequest request)
    {
        // Steps run in order and the first failure returns: stored document, revision, status
        // value, existence, then validation of the whole document.
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(request);
        var loaded = this.store.Load(project);
        if (!loaded.IsValid || loaded.Document is null) return Failure(ProjectChangeIntelligenceMutationResult.InvalidStored());
        // A revision mismatch is reported as Conflict before any request field is looked at.
        if (loaded.Document.Revision != request.Revision) return Failure(ProjectChangeIntelligenceMutationResult.Conflict());
        // This rejects undefined numeric status values before the cast in the constructor call
        // below.
        if (!Enum.IsDefined(typeof(ProjectChangeManifestStatus), request.Status)) return Failure(ProjectChangeIntelligenceMutationResult.InvalidRequest());
        // Guid.Empty means create. A non-empty id that is not in the document returns NotFound
        // instead of creating a new entry.
        var existing = request.Id == Guid.Empty ? null : loaded.Document.Manifests.FirstOrDefault(item => item.Id == request.Id);
        if (request.Id != Guid.Empty && existing is null) return Failure(ProjectChangeIntelligenceMutationResult.NotFound());
        // Splitting on both CR and LF, with empty and trimmed entries removed, handles CRLF and
        // blank lines. For example, "a.cs\r\n\r\n  b.cs " becomes [a.cs, b.cs].
        var canonical = (request.ChangedPathsText ?? string.Empty)
            .Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // A Local or Unspecified kind is relabelled as UTC without shifting the clock value.
        var utc = request.ChangedUtc.Kind == DateTimeKind.Utc ? request.ChangedUtc : DateTime.SpecifyKind(request.ChangedUtc, DateTimeKind.Utc);
        // An edit keeps the existing id, and a create gets a fresh Guid.
        var candidate = new ProjectChangeManifest(existing?.Id ?? Guid.NewGuid(), request.Title ?? string.Empty,
            request.SourceSystem ?? string.Empty, request.ExternalId ?? string.Empty, request.BuildReference ?? string.Empty,
            request.Branch ?? string.Empty, request.CommitSha ?? string.Empty, utc, (ProjectChangeManifestStatus)request.Status, canonical);
        // Works on a copy so the loaded document's list is not changed. A replaced manifest keeps
        // its position.
        var manifests = loaded.Document.Manifests.ToList();
        if (existing is null) manifests.Add(candidate);
        else manifests[manifests.FindIndex(item => item.Id == existing.Id)] = candidate;
        // The whole document is validated, not just the candidate. On success, the manifest
        // returned is the one from the validated document. On failure, the codec's issues go back
        // with InvalidRequest.
        var validated = new ProjectChangeIntelligenceDocumentCodec().Validate(loaded.Document with { Manifests = manifests });
        return validated is { IsValid: true, Document: not null }
            ? ProjectChangeIntelligenceMutationPreparation.ManifestSuccess(
                validated.Document,
                validated.Document.Manifests.Single(item => item.Id == candidate.Id),
                existing is null)
            : Failure(ProjectChangeIntelligenceMutationResult.InvalidRequest(), validated.Issues);
    }

    /// <summary>Prepares a revision-checked mapping document without leaking unavailable project object IDs.</summary>
    public ProjectChangeIntelligenceMutationPreparation PrepareSaveMapping(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        ProjectChangeMappingSaveRequest request)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(request);
        var loaded = this.store.Load(project);
        if (!loaded.IsValid || loaded.Document is null) return Failure(ProjectChangeIntelligenceMutationResult.InvalidStored());
        if (loaded.Document.Revision != request.Revision) return Failure(ProjectChangeIntelligenceMutationResult.Conflict());
        // Visibility is computed for this user before the ids are checked.
        var options = VisibleOptions(project, user);
        // All submitted ids must be visible, so this user cannot add hidden ids and cannot learn
        // whether they exist. This check runs before the existence check of the mapping.
        if (!AreVisible(request.RequirementIds, options.Requirements) || !AreVisible(request.TestCaseIds, options.TestCases))
            return Failure(ProjectChangeIntelligenceMutationResult.InvalidRequest());
        var existing = request.Id == Guid.Empty ? null : loaded.Document.Mappings.FirstOrDefault(item => item.Id == request.Id);
        if (request.Id != Guid.Empty && existing is null) return Failure(ProjectChangeIntelligenceMutationResult.NotFound());
        // MergeLinks carries over the existing mapping's links that this user cannot see, so
        // saving does not drop them.
        var candidate = new ProjectChangeMapping(existing?.Id ?? Guid.NewGuid(), request.Title ?? string.Empty,
            request.PathPattern ?? string.Empty, request.Component ?? string.Empty,
            MergeLinks(existing?.RequirementIds, request.RequirementIds, options.Requirements),
            MergeLinks(existing?.TestCaseIds, request.TestCaseIds, options.TestCases));
        var mappings = loaded.Document.Mappings.ToList();
        if (existing is null) mappings.Add(candidate);
        else mappings[mappings.FindIndex(item => item.Id == existing.Id)] = candidate;
        // Validation and the result follow the same pattern as the manifest path, with the mapping
        // taken from the validated document.
        var validated = new ProjectChangeIntelligenceDocumentCodec().Validate(loaded.Document with { Mappings = mappings });
        return validated is { IsValid: true, Document: not null }
            ? ProjectChangeIntelligenceMutationPreparation.MappingSuccess(
                validated.Document,
                validated.Document.Mappings.Single(item => item.Id == candidate.Id),
                existing is null)
            : Failure(ProjectChangeIntelligenceMutationResult.InvalidRequest(), validated.Issues);
    }

    /// <summary>Prepares a revision-checked deletion; committing the returned document remains a later save step.</summary>
    public ProjectChangeIntelligenceMutationPreparation PrepareDelete(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectChangeEntityDeleteRequest request,
        ProjectChangeEntityKind kind)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(request);
        var loaded = this.store.Load(project);
        if (!loaded.IsValid || loaded.Document is null) return Failure(ProjectChangeIntelligenceMutationResult.InvalidStored());
        if (loaded.Document.Revision != request.Revision) return Failure(ProjectChangeIntelligenceMutationResult.Conflict());
        // An undefined kind value is rejected before either list is searched.
        if (!Enum.IsDefined(kind)) return Failure(ProjectChangeIntelligenceMutationResult.InvalidRequest());
        // Only the list matching kind is searched, so an id of the other kind returns NotFound.
        var manifest = kind == ProjectChangeEntityKind.Manifest
            ? loaded.Document.Manifests.FirstOrDefault(item => item.Id == request.Id)
            : null;
        var mapping = kind == ProjectChangeEntityKind.Mapping
            ? loaded.Document.Mappings.FirstOrDefault(item => item.Id == request.Id)
            : null;
        if (manifest is null && mapping is null) return Failure(ProjectChangeIntelligenceMutationResult.NotFound());
        // Removes every entry with the id and leaves the other list unchanged.
        var document = kind == ProjectChangeEntityKind.Manifest
            ? loaded.Document with { Manifests = loaded.Document.Manifests.Where(item => item.Id != request.Id).ToArray() }
            : loaded.Document with { Mappings = loaded.Document.Mappings.Where(item => item.Id != request.Id).ToArray() };
        // The removed manifest or mapping is returned with the new document, and the other one is
        // null.
        return ProjectChangeIntelligenceMutationPreparation.DeleteSuccess(document, manifest, mapping);
    }

    /// <summary>
    /// Wraps an error, with any validation issues, as a failed preparation.
    /// </summary>
    private static ProjectChangeIntelligenceMutationPreparation Failure(
        ProjectChangeIntelligenceMutationResult error,
        IReadOnlyList<ProjectChangeIntelligenceValidationIssue>? validationIssues = null)
        => ProjectChangeIntelligenceMutationPreparation.Failure(error, validationIssues);
}
