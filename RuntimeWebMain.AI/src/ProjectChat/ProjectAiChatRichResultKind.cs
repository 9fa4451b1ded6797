namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Stable, client-local renderer intent for a chat answer. Browser language changes labels, not this whitelist.</summary>
public enum ProjectAiChatRichResultKind
{
    /// <summary>Prominent deterministic metric computed by GARRAVIO.</summary>
    Metric = 1,
    /// <summary>Sortable result table derived deterministically from the same answer.</summary>
    Table = 2,
    /// <summary>Document hits when document content is in scope.</summary>
    DocumentHits = 3,
    /// <summary>Clear distribution chart computed by GARRAVIO.</summary>
    Chart = 4,
    /// <summary>Distribution over time or trend comparison computed by GARRAVIO.</summary>
    TrendChart = 5,
    /// <summary>Failure clusters, evidence, and root-cause hypotheses computed by GARRAVIO.</summary>
    FailureClusters = 6,
    /// <summary>Release risk, confidence, limitations, and signals computed by GARRAVIO.</summary>
    ReleaseRisk = 7,
    /// <summary>Verifiable failure recurrences and distinct evidence computed by GARRAVIO.</summary>
    FailureRecurrences = 8,
    /// <summary>Deterministic sensitivity analysis for release-risk assumptions computed by GARRAVIO.</summary>
    ReleaseRiskCounterfactual = 9,
    /// <summary>Missing GARRAVIO evidence and data-quality entry limits computed by GARRAVIO.</summary>
    BlindSpotRadar = 10,
    /// <summary>Reviewed, read-only answer challenge produced by a fresh GARRAVIO evidence query.</summary>
    AnswerChallenge = 11,
    AiAnswerChallengeResult = 12,
    Grouping = 13,
    History = 14,
    ProtocolCheck = 15
}
