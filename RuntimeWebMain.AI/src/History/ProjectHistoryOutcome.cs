namespace RuntimeWebMain.AI.History;

/// <summary>Outcome dimension of saved project AI tests.</summary>
public enum ProjectHistoryOutcome
{
    /// <summary>Unrated or legacy execution.</summary>
    None = 0,
    /// <summary>Successful execution.</summary>
    Success = 1,
    /// <summary>Partial success.</summary>
    Partially = 2,
    /// <summary>Failed execution.</summary>
    Failure = 3
}
