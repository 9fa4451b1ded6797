/*
 * Four settable string properties with no logic; each starts null until a caller sets it.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsInformationItemViewModel
{
    public string Group { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public string ToolTip { get; set; }
}
