namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Reports how many test units and test cases an import copied into the project.
/// </summary>
public sealed record TestLibraryProjectImportResult(
    TestLibraryProjectImportCode Code,
    int ImportedTestUnitCount,
    int ImportedTestCaseCount,
    string Fingerprint
);
