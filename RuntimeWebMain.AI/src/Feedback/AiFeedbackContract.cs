namespace RuntimeWebMain.AI.Feedback;

/// <summary>Stable constants of the optional AI-result feedback contract.</summary>
public static class AiFeedbackContract
{
    /// <summary>Version of the service-owned AI-result feedback payload.</summary>
    public const string Version = "ai-feedback/v1";

    /// <summary>Minimum retention of a technically validated feedback observation in days.</summary>
    public const int RetentionDays = 180;

    /// <summary>No aggregate is released before at least three distinct actors support it.</summary>
    public const int MinimumDistinctActorsForAggregation = 3;
}
