/*
 * Immutable record that bundles captured tables, files and plan references; the planning
 * references and the chapter sibling index are optional and default to null.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash
{
    internal sealed record ProjectTrashPayload(
        ProjectTrashTable[] Tables,
        ProjectTrashFile[] Files,
        ProjectTrashPlanReference[] PlanReferences,
        ProjectTrashPlanningReference[]? PlanningReferences = null,
        int? ChapterSiblingIndex = null);
}
