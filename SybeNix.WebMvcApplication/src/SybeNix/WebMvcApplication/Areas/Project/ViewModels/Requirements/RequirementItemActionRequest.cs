/*
 * Identifies one item by integer id and kind string; RequirementItemsActionRequest holds a list of
 * these.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementItemActionRequest
{
    public int Id { get; set; }
    public string ItemKind { get; set; } = string.Empty;
}
