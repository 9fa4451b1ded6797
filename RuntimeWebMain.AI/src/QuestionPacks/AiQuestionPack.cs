using RuntimeWebMain.AI.Investigations;

namespace RuntimeWebMain.AI.QuestionPacks;

/// <summary>Stable facts of the versioned question-pack contract.</summary>
public static class AiQuestionPackContract
{
    /// <summary>Stable payload version.</summary>
    public const string Version = "ai-question-pack/v1";
    /// <summary>Maximum number of success-gated pack steps.</summary>
    public const int MaximumSteps = AiInvestigationContract.MaximumSteps;
    /// <summary>Preview rows repeated by the pack; detailed results remain on each result's existing surface.</summary>
    public const int MaximumPreviewRowsPerStep = 8;
}

/// <summary>Primary audience of a compatible, intentionally grouped step set.</summary>
public enum AiQuestionPackAudience
{
    /// <summary>
    /// Values start at 1, so a default zero never silently reads as a valid audience.
    /// </summary>
    Tester = 1,
    TestManager = 2,
    RequirementManager = 3,
    ProjectManagement = 4,
    Administration = 5,
    Developer = 6,
    ProjectManager = 7
}
