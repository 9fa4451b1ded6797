/*
 * Empty from-server ping reply; all its data comes from the base model.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Ping;

public sealed class PingResultModel : ClientServerCommunicationFromServerBaseModel
{
}
