/*
 * Immutable key for one planning-referenced row: table, numeric ID and captured stable identity.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

internal sealed record ProjectTrashPlanningReference(string Table, int Id, Guid? UniqueId);
