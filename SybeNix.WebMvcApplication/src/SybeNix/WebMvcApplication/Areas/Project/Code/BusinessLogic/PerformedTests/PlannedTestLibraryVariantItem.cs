namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Immutable variant source entity.
/// </summary>
public sealed record PlannedTestLibraryVariantItem(
    int Id,
    string Title,
    string ValuesCaption,
    bool IsPrimary);
