/*
 * Sets the format version and the size limits for project change data. The limits cover counts of
 * manifests, mappings, changed paths and links, and the lengths of text fields. The file also
 * lists the manifest statuses.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

public static class ProjectChangeIntelligenceContract
{
    public const int Version = 1;

    /// <summary>
    /// This is one below long.MaxValue, so a revision at this cap can still be incremented once
    /// without overflowing a long.
    /// </summary>
    public const long MaximumRevision = long.MaxValue - 1;

    public const int MaximumManifests = 100;

    public const int MaximumMappings = 500;

    public const int MaximumChangedPaths = 2_000;

    public const int MaximumLinksPerEntityType = 500;

    public const int MaximumTitleLength = 200;

    public const int MaximumSourceSystemLength = 100;

    public const int MaximumReferenceLength = 300;

    public const int MaximumPathLength = 500;

    public const int MaximumComponentLength = 200;
}

/// <summary>
/// Numbering starts at 1, so a zero value such as default(ProjectChangeManifestStatus) names no
/// member.
/// </summary>
public enum ProjectChangeManifestStatus
{
    Active = 1,
    Archived = 2,
    UnderReview = 3,
    Recorded = 4,
    Valid = 5,
    Planned = 6,
    InDelivery = 7,
    Delivered = 8,
    Verified = 9,
    Abandoned = 10,
}
