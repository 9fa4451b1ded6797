/*
 * Holds one requirement information entry as group, key, value and tooltip strings.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

public sealed class RequirementInformationItemViewModel
{
    public string Group { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public string ToolTip { get; set; }
}
