/*
 * Distinguishes ordinary attachments from images embedded inline.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Attachments
{
    public enum AttachmentType
    {
        Normal,

        InlineImage
    }
}
