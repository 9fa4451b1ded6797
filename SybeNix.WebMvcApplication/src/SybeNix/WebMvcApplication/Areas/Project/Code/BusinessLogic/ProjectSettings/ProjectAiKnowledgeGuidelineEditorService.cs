/*
 * Builds the settings page model for a project's AI knowledge guidelines and turns save and delete
 * requests into a new version of the project's stored guideline document. Each operation loads the
 * whole document from the settings store first, and stops early when that document is missing or
 * invalid. A write runs in two steps: a public Prepare method checks the request against the
 * loaded revision and contents and builds the changed document, then the store save receives that
 * document together with the client's revision. Active guidelines whose normalized titles occur
 * more than once across project and global guidelines are reported as title conflicts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed class ProjectAiKnowledgeGuidelineEditorService
{
    private readonly IAiKnowledgeGuidelineGlobalStore globalStore;
    private readonly ProjectAiKnowledgeGuidelineSettingsStore store;

    public ProjectAiKnowledgeGuidelineEditorService(
        IAiKnowledgeGuidelineGlobalStore globalStore,
        ProjectAiKnowledgeGuidelineSettingsStore? store = null)
    {
        this.globalStore = globalStore;
        // Callers may omit the store; a default-constructed one is used in that case.
        this.store = store ?? new ProjectAiKnowledgeGuidelineSettingsStore();
    }

    public async Task<ProjectAiKnowledgeGuidelinesIndexViewModel> CreateModelAsync(
        Runtime.Code.BusinessLogic.Projects.Project project,
        bool canManage,
        Guid? edit,
        bool createNew,
        CancellationToken cancellationToken)
    {
        var loaded = this.store.Load(project);
        // An unloadable or invalid document yields a model with no list, revision or editor, only
        // the manage flag and the invalid marker.
        if (!loaded.IsValid || loaded.Document is null)
        {
            return new()
            {
                CanManage = canManage,
                StoredDocumentIsValid = false
            };
        }

        // Global guidelines are read only to detect title conflicts; they never appear in the
        // project's list.
        var global = await this.globalStore.ListAsync(cancellationToken);
        var conflictTitles = FindConflictTitles(
            loaded.Document.Guidelines,
            global.Select(item => item.Guideline));
        // The list shows active items first, then higher priority, then titles compared
        // case-insensitively in the current culture. The conflict flag is set only for active
        // items whose normalized title is in the conflict list.
        var model = new ProjectAiKnowledgeGuidelinesIndexViewModel
        {
            CanManage = canManage,
            StoredDocumentIsValid = true,
            Revision = loaded.Document.Revision,
            ConflictTitles = conflictTitles,
            Guidelines = loaded.Document.Guidelines
                .OrderByDescending(item => item.IsActive)
                .ThenByDescending(item => item.Priority)
                .ThenBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase)
                .Select(item => new ProjectAiKnowledgeGuidelineListItemViewModel(
                    item.Id,
                    item.Title,
                    item.ContentVersion,
                    item.Priority,
                    item.IsActive,
                    item.IsActive && conflictTitles.Contains(NormalizeTitle(item.Title), StringComparer.Ordinal),
                    item.UpdatedUtc))
                .ToArray()
        };

        // Asking for an edit id and a new item at once is treated like a missing guideline: no
        // editor opens, and the not-found flag is set.
        if (edit.HasValue && createNew)
        {
            return Copy(model, true);
        }

        // A known id opens its editor with the document revision, so a later save can be checked
        // against it. An unknown id sets the not-found flag.
        if (edit is Guid id)
        {
            var guideline = loaded.Document.Guidelines.FirstOrDefault(value => value.Id == id);
            return guideline is null
                ? Copy(model, true)
                : Copy(model, false, Editor(guideline, loaded.Document.Revision, conflictTitles));
        }

        // With neither an edit id nor createNew, the plain list model is returned unchanged.
        return createNew
            ? Copy(model, false, NewEditor(loaded.Document.Revision))
            : model;
    }

    public ProjectAiKnowledgeGuidelineMutationResult Save(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectAiKnowledgeGuidelineSaveRequest request)
    {
        // The time comes from the current clock here, while PrepareSave takes it as a parameter.
        var preparation = this.PrepareSave(project, request, DateTime.UtcNow);
        if (!preparation.IsSuccess)
        {
            return preparation.Error!;
        }

        // The prepared document is saved against the request's revision, and FromSave maps the
        // store's outcome, including its conflict case.
        var result = store.Save(project, preparation.Document!, request.Revision);
        // For a new guideline the id comes from the prepared item, because PrepareSave generates
        // it.
        return FromSave(result, preparation.Guideline!.Id, preparation.WasCreated);
    }

    public ProjectAiKnowledgeGuidelineMutationResult Delete(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectAiKnowledgeGuidelineDeleteRequest request)
    {
        var preparation = this.PrepareDelete(project, request);
        if (!preparation.IsSuccess)
        {
            return preparation.Error!;
        }

        var result = store.Save(project, preparation.Document!, request.Revision);
        // A deletion is never reported as a creation.
        return FromSave(result, request.Id, false);
    }

    /// <summary>
    /// HasConflict follows the same rule as the list rows: the item must be active and its
    /// normalized title must be listed as a conflict.
    /// </summary>
    private static ProjectAiKnowledgeGuidelineEditViewModel Editor(
        AiKnowledgeGuideline item,
        long revision,
        IReadOnlyList<string> conflicts) => new()
        {
            Id = item.Id,
            Revision = revision,
            ContentVersion = item.ContentVersion,
            Title = item.Title,
            Content = item.Content,
            Priority = item.Priority,
            IsActive = item.IsActive,
            ValidFromUtc = item.ValidFromUtc,
            ValidUntilUtc = item.ValidUntilUtc,
            ProviderScope = item.ProviderScope,
            Scenarios = Scenarios(item.ScenarioIds),
            HasConflict = item.IsActive && conflicts.Contains(NormalizeTitle(item.Title), StringComparer.Ordinal)
        };

    /// <summary>
    /// ContentVersion 1 matches what PrepareSave assigns to a new item (0 + 1). The Id stays at its
    /// default, which PrepareSave reads as a request to create.
    /// </summary>
    private static ProjectAiKnowledgeGuidelineEditViewModel NewEditor(long revision) => new()
    {
        IsNew = true,
        Revision = revision,
        ContentVersion = 1,
        Scenarios = Scenarios(["project-ai-chat-v1"])
    };

    /// <summary>
    /// Returns one entry per supported scenario, in the contract's order, marked selected when its
    /// id matches ordinally. Selected ids outside the contract are dropped.
    /// </summary>
    private static IReadOnlyList<ProjectAiKnowledgeGuidelineScenarioViewModel> Scenarios(
        IReadOnlyCollection<string> selected) =>
        AiKnowledgeGuidelineContract.SupportedScenarioIds
            .Select(id => new ProjectAiKnowledgeGuidelineScenarioViewModel(
                id,
                ProjectAiKnowledgeGuidelineLocalization.Scenario(id),
                selected.Contains(id, StringComparer.Ordinal)))
            .ToArray();

    /// <summary>
    /// Inactive items are dropped before grouping. For example, an active project item "Tone
    /// Guide" and an active global item "tone guide" both normalize to "tone guide", so that title
    /// is reported. Two active project items with the same title are reported too.
    /// </summary>
    private static IReadOnlyList<string> FindConflictTitles(
        IEnumerable<AiKnowledgeGuideline> project,
        IEnumerable<AiKnowledgeGuideline> global) =>
        project.Concat(global)
            .Where(item => item.IsActive)
            .GroupBy(item => NormalizeTitle(item.Title), StringComparer.Ordinal)
            .Where(group => group.Count() > 1)
            .Select(group => group.Key)
            .OrderBy(value => value, StringComparer.Ordinal)
            .ToArray();

    /// <summary>
    /// Trims, lowercases invariantly, and collapses runs of spaces, tabs, CR and LF into single
    /// spaces, so "  Foo\t\tBar " becomes "foo bar". Other whitespace characters are left in place.
    /// </summary>
    private static string NormalizeTitle(string value) =>
        string.Join(' ', value.Trim().ToLowerInvariant().Split(
            [' ', '\t', '\r', '\n'],
            StringSplitOptions.RemoveEmptyEntries));

    private static ProjectAiKnowledgeGuidelineMutationResult FromSave(
        ProjectAiKnowledgeGuidelineSaveResult result,
        Guid id,
        bool created)
    {
        // A conflict takes precedence over an invalid stored document. Any other failure becomes
        // the generic Invalid result.
        if (!result.IsSuccess)
        {
            return result.IsConflict
                ? ProjectAiKnowledgeGuidelineMutationResult.Conflict()
                : result.StoredDocumentIsInvalid
                    ? ProjectAiKnowledgeGuidelineMutationResult.InvalidStoredDocument()
                    : ProjectAiKnowledgeGuidelineMutationResult.Invalid();
        }

        return ProjectAiKnowledgeGuidelineMutationResult.Success(id, created);
    }

    /// <summary>
    /// Keeps the list, revision and conflicts, and sets the not-found flag and editor anew; both
    /// are cleared when the arguments are omitted.
    /// </summary>
    private static ProjectAiKnowledgeGuidelinesIndexViewModel Copy(
        ProjectAiKnowledgeGuidelinesIndexViewModel source,
        bool requestedEditorNotFound = false,
        ProjectAiKnowledgeGuidelineEditViewModel? editor = null) => new()
        {
            CanManage = source.CanManage,
            StoredDocumentIsValid = source.StoredDocumentIsValid,
            RequestedEditorNotFound = requestedEditorNotFound,
            Revision = source.Revision,
            Guidelines = source.Guidelines,
            ConflictTitles = source.ConflictTitles,
            Editor = editor
        };

    public ProjectAiKnowledgeGuidelineMutationPreparation PrepareSave(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectAiKnowledgeGuidelineSaveRequest request,
        DateTime nowUtc)
    {
        // Null arguments throw instead of returning a failure result.
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(request);
        var loaded = this.store.Load(project);
        if (!loaded.IsValid || loaded.Document is null)
        {
            return Failure(ProjectAiKnowledgeGuidelineMutationResult.InvalidStoredDocument(), loaded.Issues);
        }

        // A revision mismatch is reported as a conflict before any field of the request is
        // checked.
        if (loaded.Document.Revision != request.Revision)
        {
            return Failure(ProjectAiKnowledgeGuidelineMutationResult.Conflict());
        }

        // Requires a defined provider scope and at least one scenario, each one supported by
        // ordinal match. Title and content are not checked here; nulls become empty strings, and
        // the codec validates them later.
        if (!Enum.IsDefined(request.ProviderScope)
            || request.ScenarioIds is null
            || request.ScenarioIds.Length == 0
            || request.ScenarioIds.Any(id =>
                !AiKnowledgeGuidelineContract.SupportedScenarioIds.Contains(id, StringComparer.Ordinal)))
        {
            return Failure(ProjectAiKnowledgeGuidelineMutationResult.Invalid());
        }

        // Guid.Empty means create. A non-empty id must name an existing guideline, so a client
        // cannot choose the id of a new item.
        var existing = request.Id == Guid.Empty
            ? null
            : loaded.Document.Guidelines.FirstOrDefault(item => item.Id == request.Id);
        if (request.Id != Guid.Empty && existing is null)
        {
            return Failure(ProjectAiKnowledgeGuidelineMutationResult.NotFound());
        }

        // A Local or Unspecified time is converted with ToUniversalTime, whereas Utc relabels the
        // validity bounds without converting them.
        var timestamp = nowUtc.Kind == DateTimeKind.Utc ? nowUtc : nowUtc.ToUniversalTime();
        // The scope is always Project. ContentVersion grows by one on each save, for example 3
        // becomes 4, and a new item gets 1. CreatedUtc is kept from the existing item, and the
        // update time is always the new timestamp.
        var item = new AiKnowledgeGuideline(
            existing?.Id ?? Guid.NewGuid(),
            AiKnowledgeGuidelineScopeKind.Project,
            (existing?.ContentVersion ?? 0) + 1,
            request.Title ?? "",
            request.Content ?? "",
            request.Priority,
            request.IsActive,
            Utc(request.ValidFromUtc),
            Utc(request.ValidUntilUtc),
            request.ScenarioIds,
            request.ProviderScope,
            existing?.CreatedUtc ?? timestamp,
            timestamp);
        var guidelines = loaded.Document.Guidelines.ToList();
        if (existing is null)
        {
            guidelines.Add(item);
        }
        else
        {
            // Replacing in place keeps the item's position in the stored list.
            guidelines[guidelines.FindIndex(value => value.Id == existing.Id)] = item;
        }

        // The whole document is validated, not just the changed item. The returned guideline is
        // looked up by id in the validated document rather than taken from item.
        var validation = new ProjectAiKnowledgeGuidelineDocumentCodec().Validate(
            loaded.Document with { Guidelines = guidelines });
        return validation.IsValid && validation.Document is not null
            ? ProjectAiKnowledgeGuidelineMutationPreparation.SaveSuccess(
                validation.Document,
                validation.Document.Guidelines.Single(value => value.Id == item.Id),
                existing is null)
            : Failure(ProjectAiKnowledgeGuidelineMutationResult.Invalid(), validation.Issues);
    }

    public ProjectAiKnowledgeGuidelineMutationPreparation PrepareDelete(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectAiKnowledgeGuidelineDeleteRequest request)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(request);
        var loaded = this.store.Load(project);
        if (!loaded.IsValid || loaded.Document is null)
        {
            return Failure(ProjectAiKnowledgeGuidelineMutationResult.InvalidStoredDocument(), loaded.Issues);
        }

        if (loaded.Document.Revision != request.Revision)
        {
            return Failure(ProjectAiKnowledgeGuidelineMutationResult.Conflict());
        }

        // A missing id gives NotFound. Otherwise the document is rebuilt without that item, and
        // its revision is left as loaded.
        var existing = loaded.Document.Guidelines.FirstOrDefault(item => item.Id == request.Id);
        return existing is null
            ? Failure(ProjectAiKnowledgeGuidelineMutationResult.NotFound())
            : ProjectAiKnowledgeGuidelineMutationPreparation.DeleteSuccess(
                loaded.Document with { Guidelines = loaded.Document.Guidelines.Where(item => item.Id != request.Id).ToArray() },
                existing);
    }

    /// <summary>
    /// Validation issues are passed only for load and codec failures, and are null otherwise.
    /// </summary>
    private static ProjectAiKnowledgeGuidelineMutationPreparation Failure(
        ProjectAiKnowledgeGuidelineMutationResult error,
        IReadOnlyList<AiKnowledgeGuidelineValidationIssue>? issues = null) =>
        ProjectAiKnowledgeGuidelineMutationPreparation.Failure(error, issues);
    /// <summary>
    /// SpecifyKind changes only the kind, not the clock value, so a local 10:00 stays 10:00 marked
    /// UTC. Null passes through.
    /// </summary>
    private static DateTime? Utc(DateTime? value) =>
        value is null ? null : DateTime.SpecifyKind(value.Value, DateTimeKind.Utc);
}
