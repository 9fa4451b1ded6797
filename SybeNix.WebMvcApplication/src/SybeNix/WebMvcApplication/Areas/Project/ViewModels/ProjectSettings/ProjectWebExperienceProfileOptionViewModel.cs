/*
 * Value, Text, Description and IconCssClass strings for one option, with no logic.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectWebExperienceProfileOptionViewModel
{
    public string Value { get; set; }
    public string Text { get; set; }
    public string Description { get; set; }
    public string IconCssClass { get; set; }
}
