/*
 * To-server request whose only own field is the GarravioLink string.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Url;

public sealed class GarravioRedirectInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string GarravioLink { get; set; }
}
