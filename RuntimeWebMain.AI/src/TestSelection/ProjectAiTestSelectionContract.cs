namespace RuntimeWebMain.AI.TestSelection;

/// <summary>Stable owned facts for execution planning.</summary>
public static class ProjectAiTestSelectionContract
{
    /// <summary>
    /// Contract version of the selection payload; the scenario ID below carries no version, so the
    /// two change independently.
    /// </summary>
    public const string Version = "project-ai-test-selection/v3";
    /// <summary>Scenario identifier of the project AI test selection.</summary>
    public const string ScenarioId = "project-ai-test-selection";
    /// <summary>Default number of selected test cases.</summary>
    public const int DefaultSelectedCount = 20;
    /// <summary>Real ExecutionPlan action ceiling.</summary>
    public const int MaximumSelectedCount = 200;
    /// <summary>Selection candidate ceiling before an intentional provider call.</summary>
    public const int MaximumCandidateCount = 2000;
}
