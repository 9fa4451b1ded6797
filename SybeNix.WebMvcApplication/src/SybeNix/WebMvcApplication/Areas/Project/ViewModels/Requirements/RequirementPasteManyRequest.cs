/*
 * Asks to paste several source items, each with its own kind, into one target item using one named
 * operation.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPasteManyRequest
{
    public int TargetId { get; set; }

    public List<RequirementPasteSourceRequest> Items { get; set; } = new();

    public string TargetItemKind { get; set; } = string.Empty;

    public string Operation { get; set; } = string.Empty;
}
