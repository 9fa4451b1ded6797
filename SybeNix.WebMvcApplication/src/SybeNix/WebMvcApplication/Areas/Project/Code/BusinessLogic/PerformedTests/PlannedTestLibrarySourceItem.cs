namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Immutable source library entity.
/// </summary>
public sealed record PlannedTestLibrarySourceItem(
    int Id,
    string Kind,
    string Title,
    string Path);
