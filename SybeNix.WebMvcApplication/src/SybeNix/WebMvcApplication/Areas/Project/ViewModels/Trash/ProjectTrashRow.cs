using System;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Trash;

/// <summary>Represents a root entry rendered by the Trash controls.</summary>
/// <param name="Id">Entry identifier for row actions.</param>
/// <param name="Kind">Module kind label.</param>
/// <param name="Title">Deleted root title.</param>
/// <param name="OriginalPath">Full original title path.</param>
/// <param name="DeletedBy">Deleting user display name.</param>
/// <param name="DeletedUtc">UTC deletion time.</param>
/// <param name="ExpiresUtc">UTC automatic purge time.</param>
/// <param name="ObjectCount">Root object count.</param>
/// <param name="CanRestore">Whether the entry can be restored in place.</param>
/// <param name="CanChooseDestination">Whether restore destination choice is allowed.</param>
public sealed record ProjectTrashRow(
    Guid Id,
    string Kind,
    string Title,
    string OriginalPath,
    string DeletedBy,
    DateTime DeletedUtc,
    DateTime ExpiresUtc,
    int ObjectCount,
    bool CanRestore,
    bool CanChooseDestination);
