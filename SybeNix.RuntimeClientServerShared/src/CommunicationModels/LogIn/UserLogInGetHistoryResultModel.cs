/*
 * From-server reply carrying a ProjectUniqueID and a concrete Dictionary of string values, the
 * same shape UserLogInSetHistoryInfoModel sends.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInGetHistoryResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string ProjectUniqueID { get; set; }

    public System.Collections.Generic.Dictionary<string, string> Values { get; set; }
}
