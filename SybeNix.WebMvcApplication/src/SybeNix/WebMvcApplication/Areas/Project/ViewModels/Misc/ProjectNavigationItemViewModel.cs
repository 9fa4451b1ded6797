/*
 * A navigation link with its route target, icon, label and activating controllers.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

public sealed record ProjectNavigationItemViewModel(
    string Key,
    string Area,
    string Controller,
    string Action,
    string IconCssClass,
    string Label,
    IReadOnlySet<string> ActiveControllers)
{
    public bool IsActive(string area, string controller)
    {
        // The area compares case-insensitively, the controller test uses the set's own comparer,
        // and a null controller never matches.
        return string.Equals(area, Area, StringComparison.OrdinalIgnoreCase)
            && controller is not null
            && ActiveControllers.Contains(controller);
    }
}
