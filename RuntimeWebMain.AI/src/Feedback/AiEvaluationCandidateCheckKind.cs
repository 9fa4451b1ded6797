namespace RuntimeWebMain.AI.Feedback;

/// <summary>Kind of deterministic response check represented by a reviewed evaluation candidate.</summary>
public enum AiEvaluationCandidateCheckKind
{
    /// <summary>A text fragment that a response should contain.</summary>
    RequiredResponseFragment = 1,
    /// <summary>A text fragment that a response should not contain.</summary>
    ForbiddenResponseFragment = 2,
    /// <summary>A source identifier that a response should use as evidence.</summary>
    RequiredSourceId = 3,
    /// <summary>A source identifier that a response should not use.</summary>
    ForbiddenSourceId = 4
}
