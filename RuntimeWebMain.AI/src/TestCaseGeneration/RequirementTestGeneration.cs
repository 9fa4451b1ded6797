namespace RuntimeWebMain.AI.TestCaseGeneration;

/// <summary>Authoritative inputs and bounds of the reviewed candidate contract.</summary>
public static class RequirementTestGenerationContract
{
    /// <summary>Candidate-generation scenario; explicitly distinct from requirement review.</summary>
    public const string ScenarioId = "generate/tests-from-requirement-v1";
    /// <summary>WebServer acceptance marker independent of a model's self-description.</summary>
    public const string Version = "requirement-test-generation/v1";
    /// <summary>Independent schema marker of candidate responses.</summary>
    public const string SchemaId = "garravio-requirement-test-generation";
    /// <summary>Minimum candidate count required to avoid one copied positive case.</summary>
    public const int MinimumCandidates = 2;
    /// <summary>End-to-end generation ceiling.</summary>
    public const int MaximumCandidates = 10;
    /// <summary>Precondition ceiling after value-specific classification.</summary>
    public const int MaximumPreconditions = 10;
    /// <summary>Executable-step ceiling after value-specific classification.</summary>
    public const int MaximumSteps = 20;
    /// <summary>Maximum pre-authorized source references bound to one turn.</summary>
    public const int MaximumSources = 12;
    /// <summary>Maximum traceable source references of one candidate.</summary>
    public const int MaximumSourceReferencesPerCandidate = 6;
    /// <summary>Maximum owned content excerpt of one source after value-specific classification.</summary>
    public const int MaximumSourceContentCharacters = 16000;
}

/// <summary>Stable uncommitted candidate types.</summary>
public enum RequirementTestGenerationCandidateType
{
    /// <summary>
    /// Values start at 1; with MinimumCandidates of 2, a response of only one Positive case is
    /// below the floor.
    /// </summary>
    Positive = 1,
    Negative = 2,
    Boundary = 3,
    Error = 4,
    Permission = 5,
    Regression = 6
}
