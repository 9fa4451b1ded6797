/*
 * From-server reply whose only own field is the RedirectLink string, null when unset.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Url;

public sealed class GarravioRedirectResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string RedirectLink { get; set; }
}
