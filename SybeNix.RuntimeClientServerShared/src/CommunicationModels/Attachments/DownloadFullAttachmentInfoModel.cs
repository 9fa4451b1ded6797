/*
 * Requests a whole attachment by integer ID; the matching result model returns its bytes, file
 * name and ID.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments
{
    using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

    public sealed class DownloadFullAttachmentInfoModel : ClientServerCommunicationToServerBaseModel
    {
        public int ID { get; set; }
    }
}
