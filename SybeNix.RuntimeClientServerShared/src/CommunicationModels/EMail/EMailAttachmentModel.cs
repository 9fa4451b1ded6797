/*
 * Carries one email attachment as a file name with raw byte content.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;

public sealed class EMailAttachmentModel
{
    public string AttachmentFileName { get; set; }
    public byte[] AttachmentContent { get; set; }
}
