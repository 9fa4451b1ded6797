/*
 * Adds a single integer attachment ID to the shared to-server request fields.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

    public sealed class DeleteAttachmentInfoModel : ClientServerCommunicationToServerBaseModel
    {
        public int ID { get; set; }
    }
}
