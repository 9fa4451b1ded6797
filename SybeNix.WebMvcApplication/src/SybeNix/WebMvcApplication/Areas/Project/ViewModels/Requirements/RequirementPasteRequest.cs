/*
 * Asks to paste one source item into one target item, with both item kinds and the operation given
 * as strings.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementPasteRequest
{
    public int SourceId { get; set; }

    public int TargetId { get; set; }

    public string SourceItemKind { get; set; } = string.Empty;

    public string TargetItemKind { get; set; } = string.Empty;

    public string Operation { get; set; } = string.Empty;
}
