/*
 * From-server reply with max and in-use user counts and MustReloadUsers, the same three fields
 * ProjectLoadedResultModel carries.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Users;

public sealed class UserListResultModel : ClientServerCommunicationFromServerBaseModel
{
    public int MaxUserCount { get; set; }

    public int InUseUserCount { get; set; }

    public bool MustReloadUsers { get; set; }
}
