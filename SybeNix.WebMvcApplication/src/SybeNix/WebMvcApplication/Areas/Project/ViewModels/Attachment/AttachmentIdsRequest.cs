/*
 * Bound list of attachment ids, starting as an empty array.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;

public sealed class AttachmentIdsRequest {
    public int[] AttachmentIds { get; set; } = [];
}
