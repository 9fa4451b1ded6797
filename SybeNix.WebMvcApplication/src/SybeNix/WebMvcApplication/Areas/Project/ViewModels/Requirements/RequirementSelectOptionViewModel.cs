/*
 * Holds one select option as an integer value and its display text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementSelectOptionViewModel
{
    public int Value { get; set; }

    public string Text { get; set; } = string.Empty;
}
