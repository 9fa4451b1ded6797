/*
 * Identifies an attachment by its unique string rather than an integer ID, and carries a
 * destination file path for it.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

    public sealed class DownloadDirectAttachmentInfoModel : ClientServerCommunicationToServerBaseModel
    {
        public string AttachmentUnique { get; set; } = null!;

        public string DestinationFilePath { get; set; } = null!;
    }
}
