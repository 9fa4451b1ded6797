namespace SybeNix.Runtime.SybeNixWindowsClientService {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SybeNixWindowsClientService.IWindowsClientService")]
    public interface IWindowsClientService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWindowsClientService/DoWork", ReplyAction="http://tempuri.org/IWindowsClientService/DoWorkResponse")]
        string DoWork(string apiKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWindowsClientService/SendEMailMessage", ReplyAction="http://tempuri.org/IWindowsClientService/SendEMailMessageResponse")]
        void SendEMailMessage(SybeNix.Runtime.SybeNixWindowsClientService.SvcEMailSendInformation information);
    }
}
