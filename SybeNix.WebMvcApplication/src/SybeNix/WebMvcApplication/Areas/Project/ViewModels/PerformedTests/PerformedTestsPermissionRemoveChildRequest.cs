/*
 * Request naming an item by kind and id for child permission removal.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionRemoveChildRequest
{
	public string ItemKind { get; set; } = string.Empty;

	public int Id { get; set; }
}
