namespace RuntimeWebMain.AI.FailureAnalysis;

/// <summary>Relative recurrence strength of a failure cluster.</summary>
public enum ProjectFailureRecurrenceStrength
{
    /// <summary>A small failure group.</summary>
    Low = 1,
    /// <summary>A material failure group.</summary>
    Medium = 2,
    /// <summary>One of the strongest failure groups.</summary>
    High = 3
}

/// <summary>Strength of the grouping signal, not an aggregate result-label count.</summary>
public enum ProjectFailureGroupingStrength
{
    /// <summary>Only individual result fields exist.</summary>
    Low = 1,
    /// <summary>All visible related results correspond to one complete normalized evidence body.</summary>
    Medium = 2,
    /// <summary>All visible related results use the same complete defect-reference set.</summary>
    High = 3,
    AnalyzedSingleFailure = 4,
    MatchingNormalizedEvidence = 5,
    MultipleExactDefectReferences = 6
}

/// <summary>Basis of a verifiable recurrence.</summary>
public enum ProjectFailureRecurrenceBasis
{
    /// <summary>Multiple results reference an identical complete and non-empty defect-reference set.</summary>
    ExactDefectReferenceSet = 1,
    /// <summary>Multiple results have identical complete and non-empty normalized evidence.</summary>
    ExactNormalizedEvidence = 2,
    /// <summary>The result can only be shown individually.</summary>
    IndividualResult = 3
}

/// <summary>Support level of a root-cause hypothesis.</summary>
public enum ProjectFailureRootCauseStatus
{
    /// <summary>No hypothesis can be proven from GARRAVIO cluster and result data.</summary>
    Unconfirmed = 1,
    /// <summary>The hypothesis is confirmed by an external source.</summary>
    ConfirmedBySource = 2
}
