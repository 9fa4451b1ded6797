/*
 * Points to one entity by type and id, with an optional origin.
 */
namespace RuntimeWebMain.AI.Context;

public sealed record ProjectAiContextReference(
	string Entity,
	string Id,
	string? Origin = null)
{
}
