namespace SybeNix.WebMain.Code.WebServices.Information
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Wird per WCF als Base übergeben.
    /// </summary>
    [DataContract]
    public class SvcBaseInformation
    {
        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        /// <value>
        /// The API key.
        /// </value>
        [DataMember]
        public string ApiKey { get; set; }
    }

    /// <summary>
    /// Wird per WCF als eMailSendInformation übergeben.
    /// </summary>
    [DataContract]
    public class SvcEMailSendInformation : SvcBaseInformation
    {
        /// <summary>
        /// Die E-Mail-Adresses des Empfänger.
        /// </summary>
        [DataMember]
        public string[] ReceiverEMailAddresses { get; set; }

        /// <summary>
        /// Der Betreff der Mail.
        /// </summary>
        [DataMember]
        public string MessageSubject { get; set; }

        /// <summary>
        /// Der Textkörper der Mail.
        /// </summary>
        [DataMember]
        public string MessageBody { get; set; }

        /// <summary>
        /// Standard Mail-Adresse des Absender, wenn keine SmtpUserName/SmtpUserDomain definiert.
        /// </summary>
        [DataMember]
        public string EMailDefaultSenderAddress { get; set; }

        /// <summary>
        /// Standard Anzeigename des Absender.
        /// </summary>
        [DataMember]
        public string EMailDefaultSenderDisplayName { get; set; }

        /// <summary>  
        /// Gets or sets the smtp server information.
        /// </summary>
        /// <value>
        /// Die SMTP-Server Information (z.B. zum Versenden einer E-MAil).
        /// </value>
        [DataMember]
        public SvcSmtpServerInformation SmtpServerInformation { get; set; }

        /// <summary>
        /// Die Anhänge der Mail.
        /// </summary>
        [DataMember]
        public SvcAttachmentInformation[] Attachments { get; set; }
    }

    /// <summary>
    /// Art eims Attachments.
    /// </summary>
    [DataContract]
    public class SvcAttachmentInformation
    {
        /// <summary>
        /// Gets or sets the name of the attachment file.
        /// </summary>
        /// <value>
        /// The name of the attachment file.
        /// </value>
        [DataMember]
        public string AttachmentFileName { get; set; }

        /// <summary>
        /// Gets or sets the content of the attachment.
        /// </summary>
        /// <value>
        /// The content of the attachment.
        /// </value>
        [DataMember]
        public byte[] AttachmentContent { get; set; }
    }

    #region SMTP

    /// <summary>
    /// Settings zum SMTP-Zugriff.
    /// </summary>
    [DataContract]
    public class SvcSmtpServerInformation : SvcBaseInformation
    {
        #region Attribute

        /// <summary>
        /// Ist der Server, den wir benutzen möchten, (im selben Lan). Zeichenfolge aus IP-Adresse (z. B. 192.168.1.1), dem Server-Namen (z. B. Mail.Contoso.com) oder der Loopbackadresse (127.0.0.1). Nachsehen: HowTOFindOut -> Start -> cmd -> IpConfig(Find SubnetMask) -> nach Eintrage 
        /// im Netzwerk kann er danach per 192.168.1.1 oder 192.168.1.255 suchen. 
        /// </summary>
        [DataMember]
        public string SmtpServer { get; set; }

        /// <summary>
        /// Ob Windows Authentifizierung stattfundet (d.h. entweder bei SmtpServer-Verbindung ist UserName/Passwort bekannt, oder bei diesen Werten ist es gemeint.
        /// </summary>
        [DataMember]
        public bool SmtpUseDefaultCredentials { get; set; }

        /// <summary>
        /// Ob SSL verwendet wird.
        /// </summary>
        [DataMember]
        public bool SmtpEnableSsl { get; set; }

        /// <summary>
        /// Der SMTP-Port.
        /// </summary>
        [DataMember]
        public int SmtpPort { get; set; }

        #region Authentification.

        /// <summary>
        /// Kann evt. weggelassen werden, müsste eigentlich rauf Win (Domain/UserName).
        /// </summary>
        [DataMember]
        public string SmtpUserName { get; set; }

        /// <summary>
        /// Die Domain des Benutzers. Mehr machen z. B. www.T-Online.de Evt. weglassen.
        /// </summary>
        [DataMember]
        public string SmtpUserDomain { get; set; }

        /// <summary>
        /// Das Passwort des Benutzers.
        /// </summary>
        [DataMember]
        public string SmtpUserPassword { get; set; }
        #endregion

        #endregion
    }

    #endregion
}
