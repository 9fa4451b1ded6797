/*
 * Identifies one item by integer ID and table name.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;

public sealed class MainHtmlRenderingSingleItemInfoModel
{
    public int ID { get; set; }

    public string TableName { get; set; }
}
