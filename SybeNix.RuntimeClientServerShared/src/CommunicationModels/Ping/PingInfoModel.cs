/*
 * To-server ping carrying a single Action string beyond base fields.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Ping;

public sealed class PingInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string Action { get; set; }
}
