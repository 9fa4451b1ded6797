/*
 * Bound metadata edit with an optional new display name and remarks.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;

public sealed class AttachmentMetadataUpdateRequest {
    public string? UserReadableName { get; set; }
    public string? Remarks { get; set; }
}
