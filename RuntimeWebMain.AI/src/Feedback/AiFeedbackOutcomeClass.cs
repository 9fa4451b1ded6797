namespace RuntimeWebMain.AI.Feedback;

/// <summary>Recorded user-visible outcome of the AI result, independent of the current UI language.</summary>
public enum AiFeedbackOutcomeClass
{
    /// <summary>Complete answer.</summary>
    Complete = 1,
    /// <summary>Limited answer, for example because data or budget are incomplete.</summary>
    Limited = 2,
    /// <summary>Request could not be answered.</summary>
    Unavailable = 3,
    /// <summary>Dry run or proposed action passed deterministic validation.</summary>
    ActionSucceeded = 4,
    /// <summary>Dry run or proposed action did not pass deterministic validation.</summary>
    ActionFailed = 5,
    ActionCommitted = 6,
    ChatComplete = 7,
    ChatInsufficient = 8,
    ChatNeedsReview = 9
}
