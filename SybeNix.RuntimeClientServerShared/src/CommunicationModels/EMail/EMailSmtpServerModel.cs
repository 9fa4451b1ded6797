namespace SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;

/// <summary>
/// The SMTP server an e-mail is sent through; a port of 0 keeps the client's default port.
/// </summary>
public sealed class EMailSmtpServerModel
{
    public string SmtpServer { get; set; }
    public int SmtpPort { get; set; }
    public bool SmtpUseDefaultCredentials { get; set; }
    public bool SmtpEnableSsl { get; set; }
    public string SmtpUserName { get; set; }
    public string SmtpUserPassword { get; set; }
    public string SmtpUserDomain { get; set; }
}
