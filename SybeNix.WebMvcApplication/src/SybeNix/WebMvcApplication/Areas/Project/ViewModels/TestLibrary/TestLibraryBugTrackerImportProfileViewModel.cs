namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

/// <summary>
/// A named, stored set of import mappings.
/// </summary>
public sealed class TestLibraryBugTrackerImportProfileViewModel
{
    public string Name { get; set; } = string.Empty;
    public List<TestLibraryBugTrackerImportMappingRequest> Mappings { get; set; } = new();
}
