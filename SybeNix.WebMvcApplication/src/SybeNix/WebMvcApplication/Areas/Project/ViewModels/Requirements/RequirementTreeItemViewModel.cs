/*
 * Describes one node of the requirements tree. It holds a string id and parent id, the numeric
 * item id, kind and table name, the display title, type caption and icon, the review state, and a
 * long set of independent flags that tell the client which actions the node allows.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementTreeItemViewModel
{
    /// <summary>
    /// The three kind constants are plain strings. ItemKind accepts any string, so a comparison
    /// against these constants must match their spelling and case exactly.
    /// </summary>
    public const string FolderKind = "folder";
    public const string DocumentKind = "document";
    public const string ChapterKind = "chapter";

    public string Id { get; set; } = string.Empty;

    public int ItemId { get; set; }

    /// <summary>
    /// ParentId has no default and can stay null, while Id starts as an empty string.
    /// </summary>
    public string ParentId { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public string ItemTableName { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public string TypeCaption { get; set; } = string.Empty;

    public string IconCssClass { get; set; } = string.Empty;

    public string ReviewState { get; set; } = string.Empty;

    public bool FromIssueTracker { get; set; }

    public bool HasDynamicAttributes { get; set; }

    public bool CanEdit { get; set; }

    public bool CanAddFolder { get; set; }

    public bool CanAddDocument { get; set; }

    public bool CanAddChapter { get; set; }

    public bool CanCopy { get; set; }

    public bool CanCut { get; set; }

    public bool CanDrag { get; set; }

    public bool CanDelete { get; set; }

    public bool CanMove { get; set; }

    public bool CanMoveUp { get; set; }

    public bool CanMoveDown { get; set; }

    public bool CanMoveFirst { get; set; }

    public bool CanMoveLast { get; set; }

    public bool CanPasteFolderInto { get; set; }

    public bool CanPasteDocumentInto { get; set; }

    public bool CanPasteChapterInto { get; set; }

    public bool CanCreateTestCases { get; set; }

    public bool CanImportWord { get; set; }

    public bool CanPrepareWord { get; set; }

    public bool CanExportWord { get; set; }

    public bool CanExportReport { get; set; }

    public bool CanShowLinkedItems { get; set; }

    public bool CanLinkToTestCase { get; set; }

    public bool CanCopyLink { get; set; }
}
