/*
 * To-server request sending a string dictionary, the same shape UserLogInGetHistoryResultModel
 * returns in its Values.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInSetHistoryInfoModel : ClientServerCommunicationToServerBaseModel
{
    public System.Collections.Generic.Dictionary<string, string> Values { get; set; }
}
