/*
 * A Key and Value string pair, both null until set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerAdvancedSettingViewModel
{
    public string Key { get; set; }
    public string Value { get; set; }
}
