/*
 * Pairs a visible trash entry with preview items and two restriction flags.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

public sealed record ProjectTrashContents(
    ProjectTrashEntrySummary Entry,
    IReadOnlyList<ProjectTrashContentItem> Items,
    bool LimitReached,
    bool DescendantsRestricted
);
