namespace RuntimeWebMain.AI.Investigations;

/// <summary>Lifecycle state of a persisted investigation.</summary>
public enum AiInvestigationStatus
{
    /// <summary>Validated but not yet executed.</summary>
    Draft = 1,
    /// <summary>Currently executing or recoverable processing remains.</summary>
    Running = 2,
    /// <summary>Executed and all deterministic and logical steps are terminal.</summary>
    Succeeded = 3,
    /// <summary>Cancelled with a cooperative token or by the expired-TTL safeguard.</summary>
    Cancelled = 4,
    /// <summary>Failed with a stable execution reason.</summary>
    Failed = 5,
    Completed = 6,
    PendingApproval = 7,
    Queued = 8
}
