namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerImportIssueViewModel
{
    public string FieldValues { get; set; }
}
