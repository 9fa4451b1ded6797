/*
 * Asks to remove child permissions below one item given by its id and kind.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPermissionRemoveChildRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;
}
