namespace RuntimeWebMain.AI.Feedback;

/// <summary>Lifecycle state of a reviewable evaluation candidate derived from anonymous feedback.</summary>
public enum AiEvaluationCandidateStatus
{
    /// <summary>Awaits review; no scenario contract change has been accepted yet.</summary>
    Draft = 1,
    /// <summary>Reviewed and accepted as a possible contract improvement.</summary>
    Approved = 2,
    /// <summary>Reviewed and rejected.</summary>
    Rejected = 3,
    /// <summary>The candidate store's name for Rejected.</summary>
    Denied = Rejected
}
