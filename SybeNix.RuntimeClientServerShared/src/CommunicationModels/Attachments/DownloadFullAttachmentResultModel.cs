/*
 * Carries the whole attachment in memory as one byte array, together with its file name and its
 * ID.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    public sealed class DownloadFullAttachmentResultModel : ClientServerCommunicationFromServerBaseModel
    {
        public byte[] Content { get; set; } = null!;

        public string FileName { get; set; } = null!;

        public int ID { get; set; }
    }
}
