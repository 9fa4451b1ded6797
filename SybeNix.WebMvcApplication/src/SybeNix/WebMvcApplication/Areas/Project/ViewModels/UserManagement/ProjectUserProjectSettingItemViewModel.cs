/*
 * Describes one boolean project setting: key, name, description, category, its default and its
 * current value, with every string starting empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

public sealed class ProjectUserProjectSettingItemViewModel
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Category { get; set; } = string.Empty;
    public bool DefaultValue { get; set; }
    public bool Value { get; set; }
}
