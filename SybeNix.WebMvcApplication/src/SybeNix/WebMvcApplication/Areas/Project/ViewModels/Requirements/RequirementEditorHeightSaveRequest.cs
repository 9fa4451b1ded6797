/*
 * Pairs a nullable editor key with an integer height; no range is enforced here.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementEditorHeightSaveRequest
{
    public string? EditorKey { get; set; }
    public int Height { get; set; }
}
