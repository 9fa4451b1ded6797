/*
 * Immutable value pairing an owner's Guid identifier with its name.
 */
namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

internal sealed record TeamQueryViewOwner(Guid Id, string Name);
