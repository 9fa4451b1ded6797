/*
 * One child item in that preview: kind, id, type caption, title and its permission count.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsPermissionRemoveChildPreviewTargetViewModel
{
	public string ItemKind { get; set; } = string.Empty;

	public int ItemId { get; set; }

	public string TypeCaption { get; set; } = string.Empty;

	public string Title { get; set; } = string.Empty;

	public int PermissionCount { get; set; }
}
