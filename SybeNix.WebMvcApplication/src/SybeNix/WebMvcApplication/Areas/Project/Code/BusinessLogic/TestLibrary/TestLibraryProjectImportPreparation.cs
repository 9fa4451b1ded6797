using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Immutable validation result for a project library import. Holds the resolved
/// project target, the library test units and test cases to copy, the preview and
/// a fingerprint of the prepared state.
/// </summary>
public sealed record TestLibraryProjectImportPreparation(
    TestLibraryProjectImportCode Code,
    TestLibraryProjectImportRequest Request,
    TestUnit Target,
    IReadOnlyList<TestUnit> SourceUnits,
    IReadOnlyList<TestCase> SourceCases,
    TestLibraryProjectImportPreview Preview,
    string Fingerprint
);
