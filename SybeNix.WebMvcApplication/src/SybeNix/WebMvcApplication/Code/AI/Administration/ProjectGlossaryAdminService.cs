/*
 * Backs an admin screen for globally scoped project glossary entries. It builds the list and
 * editor view model from the global store, and it saves or deletes entries against a
 * client-supplied revision. CreateModelAsync loads every record once, then attaches an editor for
 * an existing entry, an editor for a new one, or a not-found flag. SaveAsync and DeleteAsync turn
 * store outcomes into ProjectGlossaryAdminMutationResult codes. They write an audit event only
 * after the store call succeeds.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Administration;

using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

public sealed class ProjectGlossaryAdminService (
    IProjectGlossaryGlobalStore store,
    TimeProvider timeProvider,
    IAiAuditStore auditStore,
    Microsoft.Extensions.Logging.ILogger<ProjectGlossaryAdminService> logger)
{
    public async Task<AdminProjectGlossaryViewModel> CreateModelAsync (Guid? edit, bool createNew, CancellationToken cancellationToken)
    {
        var entries = await store.ListAsync(cancellationToken);
        // OrderByDescending on a bool puts active entries before inactive ones. Within each group,
        // entries are sorted by alias, ignoring case under the current culture.
        var model = new AdminProjectGlossaryViewModel {
            Entries = entries
                .OrderByDescending(static item => item.Entry.IsActive)
                .ThenBy(static item => item.Entry.Alias, StringComparer.CurrentCultureIgnoreCase)
                .Select(static item => new AdminProjectGlossaryListItem(
                    item.Entry.Id,
                    item.Entry.Alias,
                    item.Entry.CanonicalTerm,
                    item.Entry.Kind,
                    item.Entry.Locale,
                    item.Entry.ContentVersion,
                    item.Entry.IsActive,
                    item.Revision))
                .ToArray()
        };

        // A request for both an edit and a new entry is contradictory, so it is answered as not
        // found with no editor.
        if (edit.HasValue && createNew)
        {
            return Copy(model, notFound: true);
        }

        if (edit.HasValue)
        {
            // The lookup uses the list already loaded, so the editor's revision matches the listed
            // row without a second store call.
            var record = entries.FirstOrDefault(item => item.Entry.Id == edit.Value);
            return record == null ? Copy(model, notFound: true) : Copy(model, Editor(record));
        }

        return createNew
            ? Copy(model, new AdminProjectGlossaryEditViewModel { IsNew = true })
            : model;
    }

    public async Task<ProjectGlossaryAdminMutationResult> SaveAsync (
        AdminProjectGlossarySaveRequest request,
        string actor,
        CancellationToken cancellationToken)
    {
        // Enum.IsDefined rejects numeric values cast to the enum that match no declared member,
        // before the store is touched.
        if (!Enum.IsDefined(request.Kind))
        {
            return ProjectGlossaryAdminMutationResult.Invalid();
        }

        ProjectGlossaryGlobalRecord? existing = null;
        // Guid.Empty means create. A non-empty id that no longer exists returns NotFound instead
        // of silently creating a new entry.
        if (request.Id != Guid.Empty)
        {
            existing = await store.GetAsync(request.Id, cancellationToken);
            if (existing == null)
            {
                return ProjectGlossaryAdminMutationResult.NotFound();
            }
        }

        var updated = timeProvider.GetUtcNow().UtcDateTime;
        // ContentVersion goes from 3 to 4 for an existing entry. For a new one, null + 1 stays
        // null, so ?? yields 1. CreatedUtc is kept on edits; a new entry gets the same timestamp
        // for created and updated.
        var entry = new ProjectGlossaryEntry(
            existing?.Entry.Id ?? Guid.NewGuid(),
            ProjectGlossaryScopeKind.Global,
            existing?.Entry.ContentVersion + 1 ?? 1,
            request.Kind,
            request.Locale,
            request.Alias,
            request.CanonicalTerm,
            request.Description,
            request.Priority,
            request.IsActive,
            existing?.Entry.CreatedUtc ?? updated,
            updated);

        // The store checks request.Revision to decide conflicts. Any other failure is reported to
        // the caller as invalid.
        var save = await store.SaveAsync(entry, request.Revision, actor, cancellationToken);
        if (!save.IsSuccess)
        {
            return save.IsConflict
                ? ProjectGlossaryAdminMutationResult.Conflict()
                : ProjectGlossaryAdminMutationResult.Invalid();
        }

        var mutation = ProjectGlossaryAdminMutationResult.Success(entry.Id);
        await AuditAsync("ai-global-project-glossary-saved", mutation, actor, cancellationToken);
        return mutation;
    }

    public async Task<ProjectGlossaryAdminMutationResult> DeleteAsync (
        Guid id,
        long revision,
        string actor,
        CancellationToken cancellationToken)
    {
        // A delete failure that is not a revision conflict is reported as not found.
        var delete = await store.DeleteAsync(id, revision, cancellationToken);
        if (!delete.IsSuccess)
        {
            return delete.IsConflict
                ? ProjectGlossaryAdminMutationResult.Conflict()
                : ProjectGlossaryAdminMutationResult.NotFound();
        }

        var mutation = ProjectGlossaryAdminMutationResult.Success(id);
        await AuditAsync("ai-global-project-glossary-deleted", mutation, actor, cancellationToken);
        return mutation;
    }

    private async Task AuditAsync (
        string eventKind,
        ProjectGlossaryAdminMutationResult mutation,
        string actor,
        CancellationToken cancellationToken)
    {
        // An audit failure is logged rather than thrown, so a save or delete that already happened
        // is still reported as a success. The filter lets cancellation propagate.
        try
        {
            // The "N" format writes the id as 32 hex digits without hyphens.
            await auditStore.WriteAsync(new AiAuditEvent {
                EventKind = eventKind,
                ScenarioId = "project-glossary",
                UserReference = actor,
                Metadata = new Dictionary<string, string> {
                    ["entryId"] = mutation.Id.ToString("N")
                }
            }, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Could not write global project-glossary audit metadata.");
        }
    }

    /// <summary>
    /// Copies the store revision into the form, so a later save can send it back to SaveAsync for
    /// the conflict check.
    /// </summary>
    private static AdminProjectGlossaryEditViewModel Editor (ProjectGlossaryGlobalRecord record)
    {
        return new AdminProjectGlossaryEditViewModel {
            Id = record.Entry.Id,
            Revision = record.Revision,
            ContentVersion = record.Entry.ContentVersion,
            Kind = record.Entry.Kind,
            Locale = record.Entry.Locale,
            Alias = record.Entry.Alias,
            CanonicalTerm = record.Entry.CanonicalTerm,
            Description = record.Entry.Description,
            Priority = record.Entry.Priority,
            IsActive = record.Entry.IsActive
        };
    }

    /// <summary>
    /// Builds a new model that shares the source's Entries array and sets only the editor and the
    /// not-found flag.
    /// </summary>
    private static AdminProjectGlossaryViewModel Copy (
        AdminProjectGlossaryViewModel source,
        AdminProjectGlossaryEditViewModel? editor = null,
        bool notFound = false)
    {
        return new AdminProjectGlossaryViewModel {
            Entries = source.Entries,
            Editor = editor,
            RequestedEditorNotFound = notFound
        };
    }
}

/// <summary>
/// Every failure result carries Guid.Empty as its id. Callers tell outcomes apart by IsSuccess and
/// by the Code string.
/// </summary>
public sealed record ProjectGlossaryAdminMutationResult (
    bool IsSuccess,
    string Code,
    Guid Id)
{
    public static ProjectGlossaryAdminMutationResult Success (Guid id) => new(true, "success", id);
    public static ProjectGlossaryAdminMutationResult Conflict () => new(false, "conflict", Guid.Empty);
    public static ProjectGlossaryAdminMutationResult Invalid () => new(false, "invalid", Guid.Empty);
    public static ProjectGlossaryAdminMutationResult NotFound () => new(false, "not_found", Guid.Empty);
}
