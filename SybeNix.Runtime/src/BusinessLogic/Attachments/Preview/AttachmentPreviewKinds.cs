/*
 * Lowercase preview-kind keys; as public constants, their values are compiled into callers.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Attachments.Preview
{
    public static class AttachmentPreviewKinds
    {
        public const string Image = "image";
        public const string Pdf = "pdf";
        public const string Html = "html";
        public const string Video = "video";
    }
}
