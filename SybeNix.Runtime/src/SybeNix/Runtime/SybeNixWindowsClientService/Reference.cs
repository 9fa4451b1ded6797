namespace SybeNix.Runtime.SybeNixWindowsClientService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SvcBaseInformation", Namespace="http://schemas.datacontract.org/2004/07/SybeNix.WebMain.Code.WebServices.Information")]
    [KnownType(typeof(SvcEMailSendInformation))]
    [KnownType(typeof(SvcSmtpServerInformation))]
    public partial class SvcBaseInformation {
        
        [DataMember]
        public string ApiKey { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SvcEMailSendInformation", Namespace="http://schemas.datacontract.org/2004/07/SybeNix.WebMain.Code.WebServices.Information")]
    public partial class SvcEMailSendInformation : SvcBaseInformation {
        
        [DataMember]
        public string[] ReceiverEMailAddresses { get; set; }
        
        [DataMember]
        public string MessageSubject { get; set; }
        
        [DataMember]
        public string MessageBody { get; set; }
        
        [DataMember]
        public string EMailDefaultSenderAddress { get; set; }
        
        [DataMember]
        public string EMailDefaultSenderDisplayName { get; set; }
        
        [DataMember]
        public SvcSmtpServerInformation SmtpServerInformation { get; set; }
        
        [DataMember]
        public SvcAttachmentInformation[] Attachments { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SvcAttachmentInformation", Namespace="http://schemas.datacontract.org/2004/07/SybeNix.WebMain.Code.WebServices.Information")]
    public partial class SvcAttachmentInformation {
        
        [DataMember]
        public string AttachmentFileName { get; set; }
        
        [DataMember]
        public byte[] AttachmentContent { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SvcSmtpServerInformation", Namespace="http://schemas.datacontract.org/2004/07/SybeNix.WebMain.Code.WebServices.Information")]
    public partial class SvcSmtpServerInformation : SvcBaseInformation {
        
        [DataMember]
        public string SmtpServer { get; set; }
        
        [DataMember]
        public bool SmtpUseDefaultCredentials { get; set; }
        
        [DataMember]
        public bool SmtpEnableSsl { get; set; }
        
        [DataMember]
        public string SmtpUserName { get; set; }
        
        [DataMember]
        public string SmtpUserDomain { get; set; }
        
        [DataMember]
        public string SmtpUserPassword { get; set; }
    }
}
