/*
 * Sends a whole file in one message as a byte array with its name, and ties it to an owner by
 * integer ID and type string; the matching result model returns the attachment ID.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    public sealed class UploadFullAttachmentInfoModel : ClientServerCommunicationToServerBaseModel
    {
        public byte[] Content { get; set; } = null!;

        public string FileName { get; set; } = null!;

        public bool LinkDynamically { get; set; }

        public string? DynamicallyLinkedFilePath { get; set; }

        public int ExistingID { get; set; }

        public int OwnerID { get; set; }

        public string OwnerType { get; set; } = null!;
    }
}
