/*
 * Gives the investigation report builder its localized interpretation, hypothesis and next-check
 * texts, each resolved by key from the shared resource set. Each property is read again on every
 * access, so the current UI culture at the time of the call picks the language.
 */
using RuntimeWebMain.Localization;

namespace RuntimeWebMain.AI.Investigations;

public static class AiInvestigationLocalization
{
    public static string StepResultInterpretationFormat => Get("AiInvestigationStepResultInterpretationFormat");
    public static string NoMatchesHypothesis => Get("AiInvestigationNoMatchesHypothesis");
    public static string TruncatedHypothesis => Get("AiInvestigationTruncatedHypothesis");
    public static string CausalityHypothesis => Get("AiInvestigationCausalityHypothesis");
    public static string NarrowScopeNextCheck => Get("AiInvestigationNarrowScopeNextCheck");
    public static string CompareScopesNextCheck => Get("AiInvestigationCompareScopesNextCheck");
    public static string VerifySourcesNextCheck => Get("AiInvestigationVerifySourcesNextCheck");

    /// <summary>
    /// When the resource manager finds no entry for the key, the key name itself is returned, so a
    /// missing resource shows up as its identifier instead of null.
    /// </summary>
    private static string Get(string name) => Resources.ResourceManager.GetString(name) ?? name;
}
