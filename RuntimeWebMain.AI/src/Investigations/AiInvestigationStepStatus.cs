namespace RuntimeWebMain.AI.Investigations;

/// <summary>Lifecycle state of an individual investigation step.</summary>
public enum AiInvestigationStepStatus
{
    /// <summary>Validated in the investigation plan.</summary>
    Planned = 1,
    /// <summary>Currently executing.</summary>
    Running = 2,
    /// <summary>Completed deterministically.</summary>
    Succeeded = 3,
    /// <summary>Omitted by a logical predicate; not a failure.</summary>
    Skipped = 4,
    /// <summary>Deterministic step failure.</summary>
    Failed = 5,
    /// <summary>Cancelled together with the parent investigation.</summary>
    Cancelled = 6,
    Completed = 7,
    Pending = 8,
    Queued = 9
}
