/*
 * Builds the admin page model for global knowledge guidelines and carries out save and delete
 * against a global store, writing an audit event after each successful change. Listing loads every
 * record, flags active guidelines whose normalized titles collide, sorts them, and can attach an
 * editor for a selected or a new guideline. Saving validates scope and scenarios, loads the
 * existing record when an id is given, and builds a guideline with an incremented content version.
 * The client's revision is passed to the store, which reports optimistic-concurrency conflicts.
 * Audit failures are logged rather than thrown, so they cannot turn an already stored change into
 * an error.
 */
using Microsoft.Extensions.Logging;

using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Localization;


namespace SybeNix.WebMvcApplication.Code.AI.Administration;

using Runtime = SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
/// <summary>
/// Orchestrates global knowledge guideline administration with audit and conflict presentation.
/// </summary>
public sealed class AiKnowledgeGuidelineAdminService
{
    /// <summary>
    /// Source of records paired with their revision; every read and revision-checked write in this
    /// class goes through it.
    /// </summary>
    private readonly IAiKnowledgeGuidelineGlobalStore store;
    private readonly IAiAuditStore auditStore;
    private readonly ILogger<AiKnowledgeGuidelineAdminService> logger;

    public AiKnowledgeGuidelineAdminService(
        IAiKnowledgeGuidelineGlobalStore store,
        IAiAuditStore auditStore,
        ILogger<AiKnowledgeGuidelineAdminService> logger) => (this.store, this.auditStore, this.logger) = (store, auditStore, logger);

    public async Task<AdminAiKnowledgeGuidelinesViewModel> CreateModelAsync(
        Guid? edit,
        bool createNew,
        CancellationToken cancellationToken)
    {
        IReadOnlyList<AiKnowledgeGuidelineGlobalRecord> guidelines = await this.store.ListAsync(cancellationToken).ConfigureAwait(false);
        // Only active guidelines take part, so an inactive duplicate never flags. For example,
        // active titles "Safety Rules" and " safety  rules" both normalize to "safety rules", form
        // a group of two, and that key is flagged.
        HashSet<string> conflicts = guidelines
            .Where(item => item.Guideline.IsActive)
            .GroupBy(item => NormalizeTitle(item.Guideline.Title), StringComparer.Ordinal)
            .Where(group => group.Count() > 1)
            .Select(group => group.Key)
            .ToHashSet(StringComparer.Ordinal);
        // Active guidelines come first, then higher priority, then title ignoring case in the
        // current culture.
        AdminAiKnowledgeGuidelinesViewModel result = new()
        {
            Guidelines = guidelines
                .OrderByDescending(item => item.Guideline.IsActive)
                .ThenByDescending(item => item.Guideline.Priority)
                .ThenBy(item => item.Guideline.Title, StringComparer.CurrentCultureIgnoreCase)
                .Select(item => new AdminAiKnowledgeGuidelineListItemViewModel(
                    item.Guideline.Id,
                    item.Revision,
                    item.Guideline.Title,
                    item.Guideline.ContentVersion,
                    item.Guideline.Priority,
                    item.Guideline.IsActive,
                    item.Guideline.IsActive && conflicts.Contains(NormalizeTitle(item.Guideline.Title)),
                    item.Guideline.UpdatedUtc))
                .ToArray()
        };
        // Asking to edit and to create at once gives no editor and reports the requested editor as
        // not found, whether or not the id exists.
        if (edit.HasValue && createNew)
        {
            return Copy(result, true);
        }
        if (edit.HasValue)
        {
            // An unknown id gives the list with RequestedEditorNotFound set and no editor.
            AiKnowledgeGuidelineGlobalRecord? selected = guidelines.FirstOrDefault(record => record.Guideline.Id == edit.Value);
            return selected == null ? Copy(result, true) : Copy(result, editor: Editor(selected, conflicts));
        }
        return createNew ? Copy(result, editor: NewEditor()) : result;
    }

    public async Task<AiKnowledgeGuidelineAdminMutationResult> SaveAsync(
        AdminAiKnowledgeGuidelineSaveRequest request,
        string actor,
        CancellationToken cancellationToken)
    {
        // The provider scope must be a defined enum member, and there must be at least one
        // scenario id. Each id must appear in the supported list under ordinal, case-sensitive
        // comparison.
        if (!Enum.IsDefined(request.ProviderScope) ||
            request.ScenarioIds.Length == 0 ||
            request.ScenarioIds.Any(id => !Runtime.AiKnowledgeGuidelineContract.SupportedScenarioIds.Contains(
                id,
                StringComparer.Ordinal)))
        {
            return AiKnowledgeGuidelineAdminMutationResult.Invalid();
        }
        // Guid.Empty means create, so no lookup is made.
        AiKnowledgeGuidelineGlobalRecord? existing = request.Id == Guid.Empty
            ? null
            : await this.store.GetAsync(request.Id, cancellationToken).ConfigureAwait(false);
        // A non-empty id that the store does not know is reported as not found rather than created
        // under that id.
        if (request.Id != Guid.Empty && existing == null)
        {
            return AiKnowledgeGuidelineAdminMutationResult.NotFound();
        }
        DateTime now = DateTime.UtcNow;
        // The id and CreatedUtc are kept from the existing record and UpdatedUtc is set to now.
        // ContentVersion goes from 3 to 4 on an edit, or to 1 for a new guideline, matching the
        // version shown by NewEditor.
        Runtime.AiKnowledgeGuideline guideline = new(
            existing?.Guideline.Id ?? Guid.NewGuid(),
            Runtime.AiKnowledgeGuidelineScopeKind.Global,
            (existing?.Guideline.ContentVersion ?? 0) + 1,
            request.Title,
            request.Content,
            request.Priority,
            request.IsActive,
            Utc(request.ValidFromUtc),
            Utc(request.ValidUntilUtc),
            request.ScenarioIds,
            request.ProviderScope,
            existing?.Guideline.CreatedUtc ?? now,
            now);
        // The store compares request.Revision with its own to decide on a conflict.
        AiKnowledgeGuidelineGlobalSaveResult save = await this.store.SaveAsync(guideline, request.Revision, actor, cancellationToken).ConfigureAwait(false);
        if (!save.IsSuccess)
        {
            // Any failure other than a conflict is reported as invalid input.
            return save.IsConflict ? AiKnowledgeGuidelineAdminMutationResult.Conflict() : AiKnowledgeGuidelineAdminMutationResult.Invalid();
        }
        // WasCreated is true only when no existing record was loaded.
        AiKnowledgeGuidelineAdminMutationResult mutation = AiKnowledgeGuidelineAdminMutationResult.Success(guideline.Id, existing == null);
        await this.AuditAsync("ai-global-knowledge-guideline-saved", mutation, actor, cancellationToken).ConfigureAwait(false);
        return mutation;
    }

    public async Task<AiKnowledgeGuidelineAdminMutationResult> DeleteAsync(
        Guid id,
        long revision,
        string actor,
        CancellationToken cancellationToken)
    {
        // Failures other than a revision conflict are reported as not found.
        AiKnowledgeGuidelineGlobalDeleteResult delete = await this.store.DeleteAsync(id, revision, cancellationToken).ConfigureAwait(false);
        if (!delete.IsSuccess)
        {
            return delete.IsConflict ? AiKnowledgeGuidelineAdminMutationResult.Conflict() : AiKnowledgeGuidelineAdminMutationResult.NotFound();
        }
        AiKnowledgeGuidelineAdminMutationResult mutation = AiKnowledgeGuidelineAdminMutationResult.Success(id, false);
        await this.AuditAsync("ai-global-knowledge-guideline-deleted", mutation, actor, cancellationToken).ConfigureAwait(false);
        return mutation;
    }

    /// <summary>
    /// Metadata holds the id in "N" format (32 hex digits, no hyphens) and the created flag as
    /// "True" or "False".
    /// </summary>
    private async Task AuditAsync(string eventKind, AiKnowledgeGuidelineAdminMutationResult mutation, string actor, CancellationToken cancellationToken)
    {
        // Only non-cancellation errors are logged here. A cancellation still reaches the caller,
        // even though the save or delete has already been stored.
        try
        {
            await this.auditStore.WriteAsync(new AiAuditEvent
            {
                EventKind = eventKind,
                ScenarioId = "knowledge-guidelines",
                UserReference = actor,
                Metadata = new Dictionary<string, string>
                {
                    ["guidelineId"] = mutation.Id.ToString("N"),
                    ["created"] = mutation.WasCreated.ToString()
                }
            }, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            this.logger.LogWarning(ex, "Could not write global AI knowledge-guideline audit metadata.");
        }
    }

    /// <summary>
    /// Fills the form from a stored record. As in the list, only an active guideline can be marked
    /// as conflicting.
    /// </summary>
    private static AdminAiKnowledgeGuidelineEditViewModel Editor(AiKnowledgeGuidelineGlobalRecord record, IReadOnlySet<string> conflicts) => new()
    {
        Id = record.Guideline.Id,
        Revision = record.Revision,
        ContentVersion = record.Guideline.ContentVersion,
        Title = record.Guideline.Title,
        Content = record.Guideline.Content,
        Priority = record.Guideline.Priority,
        IsActive = record.Guideline.IsActive,
        ValidFromUtc = record.Guideline.ValidFromUtc,
        ValidUntilUtc = record.Guideline.ValidUntilUtc,
        ProviderScope = record.Guideline.ProviderScope,
        Scenarios = Scenarios(record.Guideline.ScenarioIds),
        HasConflict = record.Guideline.IsActive && conflicts.Contains(NormalizeTitle(record.Guideline.Title))
    };
    /// <summary>
    /// Starts at version 1 with only "project-ai-chat-v1" preselected.
    /// </summary>
    private static AdminAiKnowledgeGuidelineEditViewModel NewEditor() => new()
    {
        IsNew = true,
        ContentVersion = 1,
        Scenarios = Scenarios(["project-ai-chat-v1"])
    };
    /// <summary>
    /// One entry per supported scenario, in contract order, each checked when found in selected by
    /// ordinal comparison; selected ids outside the contract are not shown.
    /// </summary>
    private static IReadOnlyList<ProjectAiKnowledgeGuidelineScenarioViewModel> Scenarios(IReadOnlyCollection<string> selected) =>
        Runtime.AiKnowledgeGuidelineContract.SupportedScenarioIds
            .Select(id => new ProjectAiKnowledgeGuidelineScenarioViewModel(
                id,
                ProjectAiKnowledgeGuidelineLocalization.Scenario(id),
                selected.Contains(id, StringComparer.Ordinal)))
            .ToArray();
    /// <summary>
    /// SpecifyKind relabels without converting, so 10:00 Unspecified becomes 10:00 UTC rather than
    /// being shifted by an offset.
    /// </summary>
    private static DateTime? Utc(DateTime? value) =>
        value == null ? null : DateTime.SpecifyKind(value.Value, DateTimeKind.Utc);
    /// <summary>
    /// Lowercases and collapses runs of spaces, tabs, CR and LF into single spaces, so "
    /// Safety\tRules\n" becomes "safety rules"; other whitespace characters are kept.
    /// </summary>
    private static string NormalizeTitle(string value) =>
        string.Join(' ', value.Trim().ToLowerInvariant().Split([' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries));
    /// <summary>
    /// Returns a new model sharing the same Guidelines array, with the given not-found flag and
    /// editor.
    /// </summary>
    private static AdminAiKnowledgeGuidelinesViewModel Copy(AdminAiKnowledgeGuidelinesViewModel source, bool requestedEditorNotFound = false, AdminAiKnowledgeGuidelineEditViewModel? editor = null) => new()
    {
        Guidelines = source.Guidelines,
        RequestedEditorNotFound = requestedEditorNotFound,
        Editor = editor
    };
}

/// <summary>
/// Failure results always carry Guid.Empty; only Success carries the guideline id.
/// </summary>
public sealed record AiKnowledgeGuidelineAdminMutationResult(
    bool IsSuccess,
    string Code,
    Guid Id,
    bool WasCreated)
{
    /// <summary>
    /// Code is "success", "conflict", "invalid" or "not_found", one per factory.
    /// </summary>
    public static AiKnowledgeGuidelineAdminMutationResult Success(Guid id, bool wasCreated) => new(true, "success", id, wasCreated);
    public static AiKnowledgeGuidelineAdminMutationResult Conflict() => new(false, "conflict", Guid.Empty, false);
    public static AiKnowledgeGuidelineAdminMutationResult Invalid() => new(false, "invalid", Guid.Empty, false);
    public static AiKnowledgeGuidelineAdminMutationResult NotFound() => new(false, "not_found", Guid.Empty, false);
}
