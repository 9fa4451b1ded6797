/*
 * Sets the version, revision cap, context count, text lengths and link limits for release
 * contexts, and lists their kinds and statuses.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

public static class ProjectReleaseContextContract
{
    public const int Version = 1;

    /// <summary>
    /// This is one below long.MaxValue, so one increment at the cap stays in range.
    /// </summary>
    public const long MaximumRevision = long.MaxValue - 1;

    public const int MaximumContexts = 100;

    public const int MaximumTitleLength = 200;

    public const int MaximumExternalReferenceLength = 500;

    public const int MaximumLinksPerEntityType = 500;
}

/// <summary>
/// Kinds and statuses both start at 1, so 0 names no member.
/// </summary>
public enum ProjectReleaseContextKind
{
    Release = 1,
    Build = 2,
    Sprint = 3,
    Milestone = 4,
    Version = 5,
}

public enum ProjectReleaseContextStatus
{
    Planned = 1,
    Active = 2,
    Frozen = 3,
    Completed = 4,
    Archived = 5,
}
