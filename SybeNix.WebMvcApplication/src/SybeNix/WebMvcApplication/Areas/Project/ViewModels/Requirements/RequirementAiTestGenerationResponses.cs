/*
 * Immutable record shapes describe the state of an AI test-generation execution. Candidate tests,
 * each with ordered action and expected-result steps, are nested inside the status record.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

/// <summary>
/// Positional record, so equality compares every field, but the list fields compare by reference,
/// not content.
/// </summary>
public sealed record RequirementAiTestGenerationStatusResponse(
  Guid ExecutionId,
  SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiExecutionStatus Status,
  bool CanCancel,
  bool IsOutdated,
  string Summary,
  int RequestedCandidateCount,
  IReadOnlyList<RequirementAiTestGenerationCandidateResponse> Candidates,
  IReadOnlyList<RequirementAiTestGenerationSourceResponse> Sources,
  string? ErrorCode,
  bool IsRetryable,
  int? RetryAfterSeconds,
  string ProviderCaption,
  string ModelCaption);

/// <summary>
/// A candidate nests its steps and possible duplicates as read-only lists.
/// </summary>
public sealed record RequirementAiTestGenerationCandidateResponse(
  string CandidateId,
  string TypeCaption,
  string TypeCode,
  string Title,
  string Rationale,
  string Description,
  IReadOnlyList<string> Preconditions,
  IReadOnlyList<RequirementAiTestGenerationStepResponse> Steps,
  double Confidence,
  IReadOnlyList<string> SourceIds,
  bool RequiresHumanDecision,
  IReadOnlyList<RequirementAiTestGenerationDuplicateResponse> PossibleDuplicates);

/// <summary>
/// Each step pairs one action with its expected result.
/// </summary>
public sealed record RequirementAiTestGenerationStepResponse(
  string Action,
  string ExpectedResult);
