namespace RuntimeWebMain.AI.Feedback;

/// <summary>Stable reason codes for negative feedback.</summary>
public enum AiFeedbackReason
{
    /// <summary>No reason; valid only for positive feedback.</summary>
    None = 0,
    /// <summary>The intent was understood incorrectly.</summary>
    Misunderstood = 1,
    /// <summary>A wrong project, time range, or scope was used.</summary>
    WrongScope = 2,
    /// <summary>The answer was incomplete.</summary>
    Incomplete = 3,
    /// <summary>The source reference was unsuitable; no source path or source content is transmitted.</summary>
    UnsuitableSource = 4,
    /// <summary>Conclusions were overstated.</summary>
    Overstated = 5,
    /// <summary>The response was too verbose.</summary>
    TooVerbose = 6,
    /// <summary>Dry run or proposed action failed.</summary>
    ActionFailed = 7,
    /// <summary>Other reason; optional comment only.</summary>
    Other = 8
}
