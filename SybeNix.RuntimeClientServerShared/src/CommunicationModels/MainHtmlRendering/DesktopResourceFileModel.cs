namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;

/// <summary>
/// One image the desktop uploads; Name is the file name the preview HTML refers to.
/// </summary>
public sealed class DesktopResourceFileModel
{
    public string Name { get; set; }

    public byte[] Content { get; set; }

    public string OriginalPath { get; set; }
}
