/*
 * Builds the view model for a project's glossary tab from the project's stored glossary document
 * and the global glossary entries. If the stored document fails to decode, it returns a model
 * marked invalid, with no entries, and never queries the global store. Otherwise it finds alias
 * keys whose active entries disagree on the canonical term, then lists the project entries with a
 * conflict flag on each. The edit and createNew arguments decide which editor, if any, is
 * attached, and Copy builds that final model.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Glossary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

/// <summary>
/// Loads the project-owned glossary document and checks it against the global
/// glossary for the MVC tab. Creation and editing reuse the same view-model shape.
/// </summary>
public sealed class ProjectGlossaryEditorService
{
    private readonly IProjectGlossaryGlobalStore globalStore;
    private readonly ProjectGlossarySettingsStore store;

    public ProjectGlossaryEditorService(IProjectGlossaryGlobalStore globalStore,
                                        ProjectGlossarySettingsStore? store = null)
    {
        this.globalStore = globalStore;
        // When no store is passed in, a default settings store is created.
        this.store = store ?? new ProjectGlossarySettingsStore();
    }

    public async Task<ProjectGlossaryIndexViewModel> CreateModelAsync(
        Runtime.Code.BusinessLogic.Projects.Project project,
        bool canManage, Guid? edit, bool createNew,
        CancellationToken cancellationToken)
    {
        ProjectGlossaryDecodeResult loaded = store.Load(project);
        if (!loaded.IsValid || loaded.Document is null)
        {
            return new ProjectGlossaryIndexViewModel
            {
                CanManage = canManage,
                StoredDocumentIsValid = false
            };
        }

        IReadOnlyList<ProjectGlossaryGlobalRecord> global = await globalStore.ListAsync(
            cancellationToken);
        IReadOnlyList<string> conflicts = FindConflicts(
            loaded.Document.Entries, global.Select(item => item.Entry));
        ProjectGlossaryIndexViewModel result = new()
        {
            CanManage = canManage,
            StoredDocumentIsValid = true,
            Revision = loaded.Document.Revision,
            ConflictAliases = conflicts,
            Entries = loaded.Document.Entries
                .OrderByDescending(item => item.IsActive)
                .ThenBy(item => item.Alias, StringComparer.CurrentCultureIgnoreCase)
                .Select(item => new ProjectGlossaryListItemViewModel(item.Id,
                    item.Alias, item.CanonicalTerm, item.Kind, item.Locale,
                    item.ContentVersion, item.IsActive,
                    conflicts.Contains(Key(item), StringComparer.Ordinal)))
                .ToArray()
        };
        // A request that both names an entry and asks for a new one opens neither editor; it is
        // reported as a missing editor.
        if (edit.HasValue && createNew)
        {
            return Copy(result, requestedEditorNotFound: true);
        }

        if (edit.HasValue)
        {
            ProjectGlossaryEntry? item = loaded.Document.Entries.FirstOrDefault(
                value => value.Id == edit.Value);
            return item is null
                ? Copy(result, requestedEditorNotFound: true)
                : Copy(result, editor: Editor(item, loaded.Document.Revision,
                    conflicts));
        }

        // With neither edit nor createNew set, the list is returned without an editor.
        return createNew
            ? Copy(result, editor: new ProjectGlossaryEditViewModel
            {
                IsNew = true, Revision = loaded.Document.Revision
            })
            : result;
    }

    private static ProjectGlossaryEditViewModel Editor(ProjectGlossaryEntry item,
        long revision, IReadOnlyList<string> conflicts)
    {
        // HasConflict uses the same key format and ordinal comparison as the list items, so the
        // editor and the list agree.
        return new ProjectGlossaryEditViewModel
        {
            Id = item.Id,
            Revision = revision,
            ContentVersion = item.ContentVersion,
            Kind = item.Kind,
            Locale = item.Locale,
            Alias = item.Alias,
            CanonicalTerm = item.CanonicalTerm,
            Description = item.Description,
            Priority = item.Priority,
            IsActive = item.IsActive,
            HasConflict = conflicts.Contains(Key(item), StringComparer.Ordinal)
        };
    }

    private static IReadOnlyList<string> FindConflicts(
        IEnumerable<ProjectGlossaryEntry> project,
        IEnumerable<ProjectGlossaryEntry> global)
    {
        // Only active entries, project and global together, are grouped by locale plus normalized
        // alias. A key counts as a conflict when its group holds more than one distinct normalized
        // canonical term. For example, an active project entry and an active global entry that
        // share a key but map to different terms give that key once. Two entries with the same
        // term, or one inactive side, give nothing. Keys come back sorted ordinally.
        return project.Concat(global).Where(item => item.IsActive)
            .GroupBy(Key, StringComparer.Ordinal)
            .Where(group => group.Select(
                item => ProjectGlossaryDocumentCodec.NormalizeKey(item.CanonicalTerm))
                .Distinct(StringComparer.Ordinal).Count() > 1)
            .Select(group => group.Key)
            .OrderBy(value => value, StringComparer.Ordinal)
            .ToArray();
    }

    /// <summary>
    /// The locale is lowercased with the invariant culture, so locales that differ only in case
    /// produce the same key.
    /// </summary>
    private static string Key(ProjectGlossaryEntry item) =>
        item.Locale.ToLowerInvariant() + ":" +
        ProjectGlossaryDocumentCodec.NormalizeKey(item.Alias);

    /// <summary>
    /// Builds a new index model that reuses the source's lists and revision but takes
    /// RequestedEditorNotFound and Editor only from the arguments.
    /// </summary>
    private static ProjectGlossaryIndexViewModel Copy(
        ProjectGlossaryIndexViewModel source,
        bool requestedEditorNotFound = false,
        ProjectGlossaryEditViewModel? editor = null) => new()
    {
        CanManage = source.CanManage,
        StoredDocumentIsValid = source.StoredDocumentIsValid,
        RequestedEditorNotFound = requestedEditorNotFound,
        Revision = source.Revision,
        Entries = source.Entries,
        ConflictAliases = source.ConflictAliases,
        Editor = editor
    };
}
