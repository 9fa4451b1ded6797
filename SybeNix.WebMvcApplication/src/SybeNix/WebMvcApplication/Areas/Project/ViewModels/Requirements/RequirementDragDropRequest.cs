/*
 * One drag-and-drop move, given by source and target id and kind. DropInsideItem and InsertAfter
 * are independent booleans, so both can be set at once.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementDragDropRequest
{
    public int SourceId { get; set; }
    public string SourceItemKind { get; set; } = string.Empty;
    public int TargetId { get; set; }
    public string TargetItemKind { get; set; } = string.Empty;
    public bool DropInsideItem { get; set; }
    public bool InsertAfter { get; set; }
}
