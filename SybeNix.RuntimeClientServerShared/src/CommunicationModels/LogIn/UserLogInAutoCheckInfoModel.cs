/*
 * To-server request carrying a RememberedLoginToken, the same field name the login reply
 * UserLogInResultModel returns.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInAutoCheckInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string RememberedLoginToken { get; set; }
}
