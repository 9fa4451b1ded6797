/*
 * A Value and Text string pair with no logic, both null until set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsSynchronizeKindViewModel
{
    public string Value { get; set; }
    public string Text { get; set; }
}
