/*
 * Posted review email text; FromState and ToState are nullable, while Subject and Content are
 * declared non-nullable.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectReviewEmailTextSaveRequest
{
    public string? FromState { get; set; }
    public string? ToState { get; set; }
    public string Subject { get; set; }
    public string Content { get; set; }
}
