namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>User evaluation of a completed AI test.</summary>
public enum ProjectAiTestOutcome
{
    /// <summary>No or legacy evaluation.</summary>
    None = 0,
    /// <summary>AI result and underlying project data are complete.</summary>
    Success = 1,
    /// <summary>Partially helpful or limited by visibility/data.</summary>
    Partially = 2,
    /// <summary>Incorrect, incomplete, or technically failed.</summary>
    Failure = 3,
    Failed = 4,
    Inconclusive = 5,
    Passed = 6,
    Unknown = 7
}
