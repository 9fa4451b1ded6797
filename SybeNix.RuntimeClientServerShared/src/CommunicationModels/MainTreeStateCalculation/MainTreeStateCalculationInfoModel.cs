/*
 * To-server request naming one node by integer ID and table name; an unset NodeItemID stays 0.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;

public sealed class MainTreeStateCalculationInfoModel : ClientServerCommunicationToServerBaseModel
{
    public int NodeItemID { get; set; }

    public string NodeItemTableName { get; set; }
}
