/*
 * A project's Id and name with its import capabilities, which stay null unless set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerImportProjectViewModel
{
    public int ProjectId { get; set; }
    public string ProjectName { get; set; }
    public TestLibraryBugTrackerImportCapabilitiesViewModel Capabilities { get; set; }
}
