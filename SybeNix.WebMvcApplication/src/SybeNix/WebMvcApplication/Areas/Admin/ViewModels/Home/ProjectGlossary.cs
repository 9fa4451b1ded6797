/*
 * Shapes the admin glossary page: a list of entries, an optional editor and a flag for an editor
 * that was requested but not found, plus the posted save request. List items and the editor carry
 * a Revision, which the save request posts back together with the Id.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminProjectGlossaryViewModel
{
    public IReadOnlyList<AdminProjectGlossaryListItem> Entries { get; init; }
        = Array.Empty<AdminProjectGlossaryListItem>();

    /// <summary>
    /// Has no default, so it is null when no entry is open for editing.
    /// </summary>
    public AdminProjectGlossaryEditViewModel Editor { get; init; }

    public bool RequestedEditorNotFound { get; init; }
}

public sealed record AdminProjectGlossaryListItem(
    Guid Id,
    string Alias,
    string CanonicalTerm,
    ProjectGlossaryTermKind Kind,
    string Locale,
    int ContentVersion,
    bool IsActive,
    long Revision);

public sealed class AdminProjectGlossaryEditViewModel
{
    public bool IsNew { get; init; }

    public Guid Id { get; init; }

    public long Revision { get; init; }

    public string Alias { get; init; } = string.Empty;

    public string CanonicalTerm { get; init; } = string.Empty;

    public ProjectGlossaryTermKind Kind { get; init; } = ProjectGlossaryTermKind.Term;

    /// <summary>
    /// "*" is the default locale for both a new editor and a save request.
    /// </summary>
    public string Locale { get; init; } = "*";

    public string Description { get; init; }

    public int Priority { get; init; }

    public bool IsActive { get; init; } = true;

    public int ContentVersion { get; init; } = 1;
}

public sealed class AdminProjectGlossarySaveRequest
{
    public Guid Id { get; set; }

    public long Revision { get; set; }

    /// <summary>
    /// Required rejects a missing or empty locale, and StringLength(16) rejects a 17-character one.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(16)]
    public string Locale { get; set; } = "*";

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(160)]
    public string Alias { get; set; } = string.Empty;

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(240)]
    public string CanonicalTerm { get; set; } = string.Empty;

    public ProjectGlossaryTermKind Kind { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(1000)]
    public string Description { get; set; }

    /// <summary>
    /// The range is inclusive, so -100 and 100 pass and 101 fails validation.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Range(-100, 100)]
    public int Priority { get; set; }

    /// <summary>
    /// Defaults to false here but to true on the editor, so a posted form that omits the field
    /// binds as inactive.
    /// </summary>
    public bool IsActive { get; set; }
}
