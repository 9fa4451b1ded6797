/*
 * To-server request identifying a node by integer ID plus table name, with an integer
 * DashboardUsage; both ints default to 0.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;

public sealed class MainDashboardCalculationInfoModel : ClientServerCommunicationToServerBaseModel
{
    public int NodeItemID { get; set; }

    public string NodeItemTableName { get; set; }

    public int DashboardUsage { get; set; }
}
