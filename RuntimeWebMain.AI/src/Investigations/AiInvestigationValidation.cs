/*
 * Result types the plan validator returns: a validity flag plus the issues found, each tagged with
 * an optional step id.
 */
namespace RuntimeWebMain.AI.Investigations;

public sealed record AiInvestigationValidationIssue(AiInvestigationValidationCode Code, string? StepId = null);

public sealed record AiInvestigationValidationResult(
    bool IsValid,
    IReadOnlyList<AiInvestigationValidationIssue> Issues)
{
    public static AiInvestigationValidationResult Valid() => new(true, Array.Empty<AiInvestigationValidationIssue>());

    /// <summary>
    /// A failure made this way holds one issue with no step id.
    /// </summary>
    public static AiInvestigationValidationResult Invalid(AiInvestigationValidationCode code) => new(false, [new(code)]);
}
