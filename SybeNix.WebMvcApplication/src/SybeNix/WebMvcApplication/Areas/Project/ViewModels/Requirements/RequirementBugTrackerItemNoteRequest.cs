/*
 * Note payload made of comment text and integer attachment ids, both defaulting to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementBugTrackerItemNoteRequest
{
    public string Comment { get; set; } = string.Empty;
    public List<int> AttachmentIds { get; set; } = new();
}
