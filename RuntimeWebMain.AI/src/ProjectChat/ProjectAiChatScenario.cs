namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Stable local idempotency and Feedback identity of the operational project chat.</summary>
public static class ProjectAiChatScenario
{
    /// <summary>Version-less ID used for the operational `AiEvaluationFeedback.ScenarioId` and the
    /// client-local idempotency scope. The free-project-question intent is the reviewable
    /// improvement target for follow-up candidates — it is ID, not free text, so synthetic
    /// example/eval synthesis can share one bank. The broad ID spans both contract versions:
    /// feedback from the older v1 contract aggregates together with feedback from the current
    /// v2 contract, which is why this value must never be renamed after Feedback data exists.
    /// </summary>
    public const string Id = "project-ai-chat-v1";
    /// <summary>Least-specific single-question evidence intent where a follow-up candidate applies.</summary>
    public const string FreeQuestionIntentId = "free-project-question";
    /// <summary>Maximum length of one user question transmitted to WebServer.</summary>
    public const int MaximumQuestionLength = 2000;
    /// <summary>Maximum sanitized facts after unsafe and oversized facts are removed.</summary>
    public const int MaximumFacts = 40;
    /// <summary>Maximum length of one sanitized fact before the total fact budget.</summary>
    public const int MaximumFactLength = 320;
}
