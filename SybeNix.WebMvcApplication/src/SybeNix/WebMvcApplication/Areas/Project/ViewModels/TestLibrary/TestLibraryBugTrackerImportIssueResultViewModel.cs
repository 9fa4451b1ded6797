/*
 * One issue's import outcome: its Key and Summary, an IsSuccess flag and a Message.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerImportIssueResultViewModel
{
    public string Key { get; set; }
    public string Summary { get; set; }
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
}
