/*
 * Name, Value and Text strings with no logic, matching
 * ProjectBugTrackerAdvancedSettingsListValueViewModel member for member.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryBugTrackerConfigurationListValueViewModel
{
    public string Name { get; set; }
    public string Value { get; set; }
    public string Text { get; set; }
}
