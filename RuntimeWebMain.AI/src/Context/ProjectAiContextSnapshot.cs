/*
 * Holds a version string and a list of snapshot references.
 */
namespace RuntimeWebMain.AI.Context;

public sealed record ProjectAiContextSnapshot(
	string Version,
	IReadOnlyList<ProjectAiContextSnapshotReference> References)
{
}
