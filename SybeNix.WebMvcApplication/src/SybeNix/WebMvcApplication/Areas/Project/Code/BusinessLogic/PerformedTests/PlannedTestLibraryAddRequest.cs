namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Immutable input for adding library items to a planned target tree.
/// </summary>
public sealed record PlannedTestLibraryAddRequest(
    string TargetKind,
    int TargetId,
    string SelectionMode,
    bool KeepTreeStructure,
    IReadOnlyCollection<int> TestUnitIds,
    IReadOnlyCollection<int> TestCaseIds,
    IReadOnlyCollection<int> TestCaseVariantIds);
