/*
 * Sends one e-mail described by an EMailInformation object.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.EMails
{
    public interface IEMailSendingProvider
    {
        void SendEMail(EMailInformation information);
    }
}
