/*
 * Start notice that sends only the inherited client, session and project identity.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Client
{
    public sealed class ClientStartedInfoModel : ClientServerCommunicationToServerBaseModel
    {
    }
}
