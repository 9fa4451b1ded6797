/*
 * To-server upload bundling HTML, an image root, resource files, a report item and a ReportProject
 * flag.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;

public sealed class DesktopResourceUploadModel : ClientServerCommunicationToServerBaseModel
{
    public string Html { get; set; }

    public string ReportImageRoot { get; set; }

    /// <summary>
    /// Starts as an empty array, so an unset Files is empty, not null.
    /// </summary>
    public DesktopResourceFileModel[] Files { get; set; } = Array.Empty<DesktopResourceFileModel>();

    public MainHtmlRenderingSingleItemInfoModel ReportItem { get; set; }

    public bool ReportProject { get; set; }
}
