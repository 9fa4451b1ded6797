/*
 * Immutable records carry generated test cases through review and commit. Validated candidates go
 * in, and committed items plus a count of possible duplicates come out. Review items list the
 * possible duplicate matches for each candidate. Failures are raised as an exception whose message
 * is its error code's name.
 */
using RuntimeWebMain.AI.TestCaseGeneration;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

public sealed record RequirementTestGenerationValidatedCandidate(
    string CandidateId,
    string Title,
    string Description,
    IReadOnlyList<string> Preconditions,
    IReadOnlyList<RequirementTestGenerationCommitStepCommand> Steps);

public sealed record RequirementTestGenerationCommitResult(
    IReadOnlyList<RequirementTestGenerationCommittedItem> Items,
    int PossibleDuplicateCount);

public sealed record RequirementTestGenerationCommittedItem(
    string CandidateId,
    int TestCaseId,
    string Title,
    bool WasCreated);

public sealed record RequirementTestGenerationReviewResult(
    string ReviewFingerprint,
    string SourceTitle,
    IReadOnlyList<RequirementTestGenerationReviewItem> Items);

public sealed record RequirementTestGenerationReviewItem(
    string CandidateId,
    string Title,
    IReadOnlyList<RequirementTestGenerationDuplicateMatch> PossibleDuplicates);

/// <summary>
/// Exposes the error code as a value, while the message holds only the code's ToString text.
/// </summary>
public sealed class RequirementTestGenerationCommitException(
    RequirementTestGenerationCommitErrorCode code)
    : Exception(code.ToString())
{
    public RequirementTestGenerationCommitErrorCode Code { get; } = code;
}
