/*
 * Describes one entry of an access tree, placed through Key, ParentKey, Level and HasChildren,
 * with an item type, id, title, badge text and icon class.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

public sealed class ProjectWebAccessInviteAccessItemViewModel
{
    public string Key { get; set; }
    public string ParentKey { get; set; }
    public string ItemType { get; set; }
    public int Id { get; set; }
    public int Level { get; set; }
    public bool HasChildren { get; set; }
    public string Title { get; set; }
    public string BadgeText { get; set; }
    public string IconCssClass { get; set; }
}
