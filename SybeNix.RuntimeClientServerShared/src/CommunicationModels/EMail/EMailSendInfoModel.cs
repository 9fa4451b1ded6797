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

    /// <summary>
    /// The sender and the SMTP server; the server takes them from the project's mail settings.
    /// </summary>
    public string EMailDefaultSenderAddress { get; set; }
    public string EMailDefaultSenderDisplayName { get; set; }
    public EMailSmtpServerModel SmtpServerInformation { get; set; }
}
