/*
 * Sends an action name and arbitrary string key/value pairs to the server; Values may be any
 * IDictionary implementation and may be null.
 */
using System.Collections.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;

public sealed class GenericActionInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string Action { get; set; }

    public IDictionary<string, string> Values { get; set; }
}
