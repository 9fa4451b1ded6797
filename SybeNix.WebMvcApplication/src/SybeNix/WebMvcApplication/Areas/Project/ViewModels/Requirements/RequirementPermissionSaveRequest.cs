/*
 * Saves one permission entry on an item: the user group, the allowed permissions as an integer,
 * and the Entail flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionSaveRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public int PermissionId { get; set; }

    public int UserGroupId { get; set; }

    public int AllowedPermissions { get; set; }

    public bool Entail { get; set; }
}
