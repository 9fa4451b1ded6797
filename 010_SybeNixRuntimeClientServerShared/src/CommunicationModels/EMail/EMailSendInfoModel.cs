using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;

/// <summary>
/// Attachments may be null or empty when there is nothing to attach.
/// </summary>
public sealed class EMailSendInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string[] ReceiverEMailAddresses { get; set; }
    public string MessageSubject { get; set; }
    public string MessageBody { get; set; }
    public EMailAttachmentModel[] Attachments { get; set; }
}
