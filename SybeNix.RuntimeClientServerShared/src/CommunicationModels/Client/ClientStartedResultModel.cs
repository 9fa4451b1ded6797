/*
 * Start reply that adds a string-to-string map of extra configuration settings, which stays null
 * until the sender assigns one.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Client
{
    public sealed class ClientStartedResultModel : ClientServerCommunicationFromServerBaseModel
    {
        public Dictionary<string, string> AdditionalConfigurationSettings { get; set; } = null!;
    }
}
