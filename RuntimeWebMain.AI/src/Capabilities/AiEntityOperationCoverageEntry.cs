namespace RuntimeWebMain.AI.Capabilities;

/// <summary>
/// One operation row for a candidate entity type.
/// </summary>
public sealed record AiEntityOperationCoverageEntry(
    string EntityType,
    int Tier,
    AiEntityOperation Operation,
    AiEntityOperationCoverageStatus Status,
    string CapabilityId,
    string ReasonCode);
