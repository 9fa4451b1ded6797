/*
 * Asks to paste a list of permission ids onto one item given by its id and kind.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionPasteRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public List<int> PermissionIds { get; set; } = new();
}
