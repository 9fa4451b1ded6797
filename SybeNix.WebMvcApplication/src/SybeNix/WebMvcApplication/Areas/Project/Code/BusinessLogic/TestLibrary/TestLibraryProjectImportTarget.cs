namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Describes a project test unit that a library import can target, and whether
/// test units or test cases can be added below it.
/// </summary>
public sealed record TestLibraryProjectImportTarget(
    int TestUnitId,
    string Path,
    bool CanAddTestUnit,
    bool CanAddTestCase
);
