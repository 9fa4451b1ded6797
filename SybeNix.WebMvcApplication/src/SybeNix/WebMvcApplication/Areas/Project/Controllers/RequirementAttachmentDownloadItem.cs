/*
 * Pairs an attachment record with the file-system location of its stored content.
 */
using System.IO;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
    public sealed record RequirementAttachmentDownloadItem(Attachment Attachment, FileInfo FilePath);
}
