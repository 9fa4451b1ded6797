/*
 * Data for creating an item under a parent, with both kinds as strings; RootKind supplies the
 * literal "root" kind.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementCreateRequest
{
    public const string RootKind = "root";

    public int ParentId { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string ParentItemKind { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
}
