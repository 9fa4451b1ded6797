/*
 * Holds a single string value, which stays null until it is set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;

public sealed class TestLibraryBugTrackerImportFieldViewModel
{
    public string Value { get; set; }
}
