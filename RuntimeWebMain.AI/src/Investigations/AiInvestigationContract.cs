namespace RuntimeWebMain.AI.Investigations;

/// <summary>Stable integer limits; reuse compatible values directly.</summary>
public static class AiInvestigationContract
{
    /// <summary>Version literal embedded in the service-injected investigation tool.</summary>
    public const string Version = "ai-investigation/v1";
    /// <summary>Maximum number of steps in one reviewed investigation.</summary>
    public const int MaximumSteps = 4;
    /// <summary>Maximum number of returned detail rows, historical points, or message excerpts.</summary>
    public const int MaximumRows = 400;
    /// <summary>Maximum number of prepared source kinds.</summary>
    public const int MaximumSourceKinds = 4;
    /// <summary>Maximum turn duration of an answer-tool investigation without an active plan.</summary>
    public const int MaximumDurationSeconds = 120;
    /// <summary>One answer-tool investigation uses at most one additional provider call.</summary>
    public const int MaximumProviderCalls = 1;
    /// <summary>Maximum length of the originating question.</summary>
    public const int MaximumQuestionLength = 2000;
    /// <summary>Maximum length of an idempotency key.</summary>
    public const int MaximumIdempotencyKeyLength = 200;
}
