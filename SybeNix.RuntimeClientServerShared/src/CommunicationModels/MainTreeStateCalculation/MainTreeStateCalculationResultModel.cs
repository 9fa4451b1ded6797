/*
 * From-server tree-state result: three integer IDs default to 0 and CumulationRelevantDate to
 * DateTime.MinValue when unset, since none are nullable.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;

public sealed class MainTreeStateCalculationResultModel : ClientServerCommunicationFromServerBaseModel
{
    public int TestResultID { get; set; }

    public DateTime CumulationRelevantDate { get; set; }

    public int TestCaseID { get; set; }

    public int TestCaseVariantID { get; set; }
}
