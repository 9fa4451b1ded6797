/*
 * Request to paste a list of permission ids onto the item given by kind and id.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionPasteRequest
{
	public string ItemKind { get; set; } = string.Empty;

	public int Id { get; set; }

	public List<int> PermissionIds { get; set; } = [];
}
