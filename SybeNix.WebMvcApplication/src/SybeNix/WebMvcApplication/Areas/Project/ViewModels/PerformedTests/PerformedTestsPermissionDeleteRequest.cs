/*
 * Request to remove one permission entry from the item given by kind and id.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionDeleteRequest
{
	public string ItemKind { get; set; } = string.Empty;

	public int Id { get; set; }

	public int PermissionId { get; set; }
}
