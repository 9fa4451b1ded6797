/*
 * A named, labelled group of navigation items for project menus.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

public sealed record ProjectNavigationGroupViewModel(
    string Key,
    string Label,
    IReadOnlyList<ProjectNavigationItemViewModel> Items);
