/*
 * To-server rendering request: a template path and file name, items as ID/table-name pairs, and a
 * ForReview flag that defaults to false.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;

public sealed class MainHtmlRenderingInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string RelativeTemplateFilePath { get; set; }

    public MainHtmlRenderingSingleItemInfoModel[] Items { get; set; }

    public bool ForReview { get; set; }

    public string ReportTemplateFileName { get; set; }
}
