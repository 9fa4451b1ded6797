/*
 * Server reply holding arbitrary string key/value pairs, typed as IDictionary so any dictionary
 * implementation can be assigned.
 */
using System.Collections.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;

public sealed class GenericActionResultModel : ClientServerCommunicationFromServerBaseModel
{
    public IDictionary<string, string> Values { get; set; }
}
