/*
 * Declares seven snake_case data-gap codes, each made of a no_ prefix followed by the kind of data
 * that is missing.
 */
namespace RuntimeWebMain.AI.TestPlanning;

/// <summary>Complete and unique language-neutral data-gap identifiers for test plan analysis.</summary>
public static class ProjectAiTestPlanDataGaps
{
    /// <summary>
    /// Each literal is distinct, so a new gap needs its own unique code here.
    /// </summary>
    public const string NoRequirements = "no_requirements";
    public const string NoTestPlans = "no_test_plans";
    public const string NoTestRuns = "no_test_runs";
    public const string NoDates = "no_dates";
    public const string NoExternalReference = "no_external_reference";
    public const string NoRiskSignals = "no_risk_signals";
    public const string NoChangeManifest = "no_change_manifest";
}
