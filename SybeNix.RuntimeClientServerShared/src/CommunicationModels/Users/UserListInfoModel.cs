/*
 * To-server request with one SomethingChanged flag, false when unset.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Users;

public sealed class UserListInfoModel : ClientServerCommunicationToServerBaseModel
{
    public bool SomethingChanged { get; set; }
}
