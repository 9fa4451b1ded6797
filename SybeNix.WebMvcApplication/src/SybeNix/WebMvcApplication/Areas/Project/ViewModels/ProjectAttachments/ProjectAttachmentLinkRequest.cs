/*
 * Request body naming a file path to link as a project attachment.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAttachments;

public sealed class ProjectAttachmentLinkRequest
{
   public string? FilePath { get; set; }
}
