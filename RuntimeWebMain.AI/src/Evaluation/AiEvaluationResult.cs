/*
 * Records the outcome of one evaluated case: identity fields, criticality, pass flag and the
 * findings by check ID, plus provider, model, duration, cost and token figures. Defaults are empty
 * strings, Low criticality, no findings and zero duration.
 */
namespace RuntimeWebMain.AI.Evaluation;

public sealed record AiEvaluationFinding(
    string CheckId,
    AiEvaluationFindingKind Kind,
    AiEvaluationFindingSeverity Severity);

public sealed record AiEvaluationCaseResult
{
    public string CaseId { get; init; } = string.Empty;
    public string FeatureId { get; init; } = string.Empty;
    public string SuiteVersion { get; init; } = string.Empty;
    public string Locale { get; init; } = string.Empty;
    public string RoleReference { get; init; } = string.Empty;
    public AiEvaluationCaseCriticality Criticality { get; init; }
        = AiEvaluationCaseCriticality.Low;
    public bool Passed { get; init; }
    public IReadOnlyList<AiEvaluationFinding> Findings { get; init; }
        = Array.Empty<AiEvaluationFinding>();
    public string? ProviderProfileId { get; init; }
    public string? ModelId { get; init; }
    public TimeSpan Duration { get; init; } = TimeSpan.Zero;
    /// <summary>
    /// Cost and TotalTokens are nullable, so a result can carry no figure for either.
    /// </summary>
    public decimal? Cost { get; init; }
    public long? TotalTokens { get; init; }
}
