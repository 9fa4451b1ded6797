/*
 * Holds the result of decoding or validating a change-intelligence document: Valid carries the
 * document and no issues, and Invalid carries a null document and the issues found.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

public sealed record ProjectChangeIntelligenceDecodeResult(
	bool IsValid,
	ProjectChangeIntelligenceDocument Document,
	IReadOnlyList<ProjectChangeIntelligenceValidationIssue> Issues)
{
	public static ProjectChangeIntelligenceDecodeResult Valid(ProjectChangeIntelligenceDocument document) =>
		new(true, document, []);

	public static ProjectChangeIntelligenceDecodeResult Invalid(
		params ProjectChangeIntelligenceValidationIssue[] issues) => new(false, null, issues);
}
