/*
 * Immutable records hold what one test-generation run was bound to: its execution id, project and
 * user references, requirement identity and versions, request settings, the list of sources used,
 * whether each was truncated, and the UTC creation time.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;

public sealed record RequirementTestGenerationRunBinding(
    Guid ExecutionId,
    string ProjectReference,
    string UserReference,
    int RequirementId,
    string RequirementReference,
    string RequirementTitle,
    string ObjectVersion,
    string ContractVersion,
    string PrimarySourceId,
    int RequestedCandidateCount,
    string OutputLanguage,
    string? Focus,
    bool IsContextTruncated,
    IReadOnlyList<RequirementTestGenerationRunSourceBinding> Sources,
    DateTime CreatedUtc);

public sealed record RequirementTestGenerationRunSourceBinding(
    string SourceId,
    string DisplayName,
    string SourceKind,
    string ObjectReference,
    bool IsTruncated);
