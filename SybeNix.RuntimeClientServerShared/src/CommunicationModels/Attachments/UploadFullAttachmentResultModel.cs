/*
 * Upload reply that adds only the integer attachment ID to the shared result fields.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    public sealed class UploadFullAttachmentResultModel : ClientServerCommunicationFromServerBaseModel
    {
        public int ID { get; set; }
    }
}
