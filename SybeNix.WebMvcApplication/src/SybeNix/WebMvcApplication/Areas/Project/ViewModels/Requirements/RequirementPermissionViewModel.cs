/*
 * Describes one permission row for display: the user group and its category, the allowed
 * permissions as a number and as text, the Entail flag, the source text, and whether the entry is
 * inherited, editable or deletable.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionViewModel
{
    public int PermissionId { get; set; }

    public int UserGroupId { get; set; }

    public string UserGroupName { get; set; } = string.Empty;

    public string UserGroupCategoryName { get; set; } = string.Empty;

    public int AllowedPermissions { get; set; }

    public string AllowedPermissionsText { get; set; } = string.Empty;

    public bool Entail { get; set; }

    public string SourceText { get; set; } = string.Empty;

    public bool IsInherited { get; set; }

    public bool CanEdit { get; set; }

    public bool CanDelete { get; set; }
}
