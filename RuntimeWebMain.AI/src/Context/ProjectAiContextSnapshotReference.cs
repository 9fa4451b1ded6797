/*
 * Names an entity by type and id, with a display name, an object reference and an optional URL.
 */
namespace RuntimeWebMain.AI.Context;

public sealed record ProjectAiContextSnapshotReference(
	string Entity,
	string Id,
	string DisplayName,
	string ObjectReference,
	string? Url)
{
}
