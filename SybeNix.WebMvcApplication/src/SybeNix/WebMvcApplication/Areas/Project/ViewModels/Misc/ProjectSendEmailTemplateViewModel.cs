/*
 * A stored email template with ID, name, subject and content; its strings default to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Misc;

public sealed class ProjectSendEmailTemplateViewModel
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Subject { get; set; } = string.Empty;

    public string Content { get; set; } = string.Empty;
}
