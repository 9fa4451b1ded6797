namespace RuntimeWebMain.AI.Feedback;

/// <summary>Kind of feedback for a service-produced successful AI result.</summary>
public enum AiFeedbackSentiment
{
    /// <summary>The person finds the result useful.</summary>
    Positive = 1,
    /// <summary>The person finds the result incorrect, incomplete, less useful, or unsafe.</summary>
    Negative = 2,
    NotHelpful = 3
}
