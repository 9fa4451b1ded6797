/*
 * Asks to delete one permission entry from an item given by its id and kind.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionDeleteRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public int PermissionId { get; set; }
}
