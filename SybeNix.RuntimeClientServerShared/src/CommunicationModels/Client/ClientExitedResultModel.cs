/*
 * Reply with no fields of its own; the base carries outcome and error.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Client
{
    public sealed class ClientExitedResultModel : ClientServerCommunicationFromServerBaseModel
    {
    }
}
