/*
 * Holds one information entry as group, key, value and tooltip text, all plain strings.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

public sealed class TestLibraryInformationItemViewModel
{
    public string Group { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public string ToolTip { get; set; }
}
