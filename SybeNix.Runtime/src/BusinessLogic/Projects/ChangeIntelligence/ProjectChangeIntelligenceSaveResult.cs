/*
 * Reports how a save ended. Success carries the stored document and its revision, and Conflict
 * carries the revision actually stored. The two invalid cases separate a corrupt stored document
 * from a rejected candidate, and both report revision -1.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

public sealed record ProjectChangeIntelligenceSaveResult(
	bool IsSuccess, bool IsConflict, bool StoredDocumentIsInvalid, long CurrentRevision,
	ProjectChangeIntelligenceDocument Document, IReadOnlyList<ProjectChangeIntelligenceValidationIssue> Issues)
{
	public static ProjectChangeIntelligenceSaveResult Success(ProjectChangeIntelligenceDocument document) =>
		new(true, false, false, document.Revision, document, []);
	public static ProjectChangeIntelligenceSaveResult Conflict(long revision) =>
		new(false, true, false, revision, null, []);
	public static ProjectChangeIntelligenceSaveResult InvalidStoredDocument(
		IReadOnlyList<ProjectChangeIntelligenceValidationIssue> issues) => new(false, false, true, -1, null, issues);
	public static ProjectChangeIntelligenceSaveResult InvalidCandidate(
		IReadOnlyList<ProjectChangeIntelligenceValidationIssue> issues) => new(false, false, false, -1, null, issues);
}
