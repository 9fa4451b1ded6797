/*
 * Saves one permission entry: item kind and id, entry id, user group, integer permissions and
 * Entail.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionSaveRequest
{
	public string ItemKind { get; set; } = string.Empty;

	public int Id { get; set; }

	public int PermissionId { get; set; }

	public int UserGroupId { get; set; }

	public int AllowedPermissions { get; set; }

	public bool Entail { get; set; }
}
