namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>Locally rendered origin of an ordinary user chat turn.</summary>
public enum ProjectAiChatTurnOriginKind
{
    /// <summary>The user edited the original question in the reviewed input draft.</summary>
    EditedQuestion = 1,
    /// <summary>The user retried the exact retained original question.</summary>
    Retry = 2,
    /// <summary>The user executed the exact server-produced follow-up question.</summary>
    SuggestedAction = 3,
    /// <summary>The user explicitly asked to reconsider Matching; only re-disclosed evidence from that one prior answer is attached.</summary>
    AnswerChallenge = 4,
    Challenge = 5,
    Regenerate = 6
}
