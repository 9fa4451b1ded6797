/*
 * Records that carry one commit request: the requirement, the target test unit, a confirmation
 * flag and an optional review fingerprint, plus candidate test cases, each with a title, a
 * description, preconditions and action/expected-result steps.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;

public sealed record RequirementTestGenerationCommitCommand(
	int RequirementId,
	int TargetTestUnitId,
	bool Confirmed,
	IReadOnlyList<RequirementTestGenerationCommitCandidateCommand> Candidates,
	string? ReviewFingerprint = null);

public sealed record RequirementTestGenerationCommitCandidateCommand(
	string CandidateId,
	string Title,
	string Description,
	IReadOnlyList<string> Preconditions,
	IReadOnlyList<RequirementTestGenerationCommitStepCommand> Steps);

public sealed record RequirementTestGenerationCommitStepCommand(
	string Action,
	string ExpectedResult);
