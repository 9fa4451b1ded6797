/*
 * Describes one target item in a child permission removal preview: its id, kind, title, type
 * caption and permission count.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionRemoveChildPreviewTargetViewModel
{
    public int ItemId { get; set; }

    public int PermissionCount { get; set; }

    public string Title { get; set; } = string.Empty;

    public string ItemKind { get; set; } = string.Empty;

    public string TypeCaption { get; set; } = string.Empty;
}
