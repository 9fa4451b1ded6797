/*
 * Names one item to paste by its id and item kind.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPasteSourceRequest
{
    public int SourceId { get; set; }

    public string SourceItemKind { get; set; } = string.Empty;
}
