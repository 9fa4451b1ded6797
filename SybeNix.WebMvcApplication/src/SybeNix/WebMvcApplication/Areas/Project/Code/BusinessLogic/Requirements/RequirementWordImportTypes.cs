/*
 * Declares four immutable positional records that only carry data and hold no logic; being
 * records, each compares by value, member by member.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

public sealed record RequirementWordImportSource(
    string FilePath,
    string OriginalFileName,
    long Length,
    string Sha256
);

/// <summary>
/// Value equality compares SelectedUniques by list reference, not by its items, so two requests
/// with equal but separate lists are unequal.
/// </summary>
public sealed record RequirementWordImportRequest(
    string DestinationKind,
    int DestinationId,
    IReadOnlyList<string> SelectedUniques,
    string ChapterNamePrefix,
    string ChapterNameSuffix,
    string ExistingChapterHandling,
    bool ChangeReviewState,
    string InitialReviewState
);

/// <summary>
/// Nothing here checks that ParentUnique or OriginUnique match another item's Unique.
/// </summary>
public sealed record RequirementWordImportSourceItem(
    string Unique,
    string OriginUnique,
    string ParentUnique,
    string Title,
    int Level,
    bool Selected
);

/// <summary>
/// All members are plain values, so previews with the same counts and flag compare equal.
/// </summary>
public sealed record RequirementWordImportPreview(
    int DocumentCreateCount,
    int ChapterCreateCount,
    int ChapterOverwriteCount,
    int ChapterSkipCount,
    int AttachmentCreateCount,
    int ReviewStateChangeCount,
    bool AreOverwrittenChaptersInUse
);
