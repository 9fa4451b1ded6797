/*
 * From-server reply returning only a ProjectUniqueID string on top of base fields.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogOffResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string ProjectUniqueID { get; set; }
}
