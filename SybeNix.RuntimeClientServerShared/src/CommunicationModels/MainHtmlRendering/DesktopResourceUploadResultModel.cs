/*
 * From-server reply whose only own field is the BaseUrl string, null when unset.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;

public sealed class DesktopResourceUploadResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string BaseUrl { get; set; }
}
