/*
 * From-server rendering result: rendered HTML as raw bytes, not a string, plus ViewUrl and
 * ReviewRevisionFingerprint strings.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;

public sealed class MainHtmlRenderingResultModel : ClientServerCommunicationFromServerBaseModel
{
    public byte[] RenderedHtml { get; set; }

    public string ViewUrl { get; set; }

    public string ReviewRevisionFingerprint { get; set; }
}
