/*
 * One stored review email text with no logic; each state comes as a raw value plus its own display
 * text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReviewEmailTextViewModel
{
    public int Id { get; set; }
    public string FromState { get; set; }
    public string FromStateText { get; set; }
    public string ToState { get; set; }
    public string ToStateText { get; set; }
    public string Subject { get; set; }
    public string Content { get; set; }
}
