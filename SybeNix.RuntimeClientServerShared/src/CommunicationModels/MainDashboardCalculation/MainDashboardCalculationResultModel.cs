/*
 * From-server dashboard result carrying three tables and a summary as plain strings named
 * XmlSerialized, plus an array of MainDashboardCumulatedRowInfoModel rows and a title.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;

public sealed class MainDashboardCalculationResultModel : ClientServerCommunicationFromServerBaseModel
{
    public string XmlSerializedDistinctTestResultsTable { get; set; }

    public string XmlSerializedSummary { get; set; }

    public string XmlSerializedCumulatedTable { get; set; }

    public MainDashboardCumulatedRowInfoModel[] CumulatedRowInfos { get; set; }

    public string Title { get; set; }
}
