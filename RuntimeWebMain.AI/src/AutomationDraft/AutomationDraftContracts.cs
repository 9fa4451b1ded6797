/*
 * Settings for drafted test automation: the target framework, the step intents, the scenario
 * identifiers and a cap of 100 steps.
 */
#nullable disable
namespace RuntimeWebMain.AI.AutomationDraft;

/// <summary>
/// TypeScript and Manual are both 0, so unset values default to them.
/// </summary>
public enum AutomationDraftFramework {
    TypeScript = 0,
    DotNet = 1
}

public enum AutomationDraftIntent {
    Manual = 0,
    OpenPage = 1,
    Click = 2,
    Fill = 3,
    AssertVisible = 4
}

public static class AutomationDraftScenario {
    public const string Id = "automation-draft";
    public const string SchemaId = "garravio-automation-draft";
    public const string Version = "v1";
    public const int MaximumSteps = 100;
}
