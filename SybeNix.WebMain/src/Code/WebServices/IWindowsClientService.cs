using System.ServiceModel;
using SybeNix.WebMain.Code.WebServices.Information;

namespace SybeNix.WebMain.Code.WebServices
{
    /// <summary>
    /// The service the desktop client calls (its generated client is in the runtime's
    /// SybeNixWindowsClientService): a ping and e-mail sending, both checked against the API key.
    /// </summary>
    [ServiceContract]
    public interface IWindowsClientService
    {
        [OperationContract]
        string DoWork(string apiKey);

        [OperationContract]
        void SendEMailMessage(SvcEMailSendInformation information);
    }
}
