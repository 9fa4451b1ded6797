/*
 * Holds a version string and a list of entity references.
 */
namespace RuntimeWebMain.AI.Context;

public sealed record ProjectAiContextEnvelope(
	string Version,
	IReadOnlyList<ProjectAiContextReference> References)
{
}
