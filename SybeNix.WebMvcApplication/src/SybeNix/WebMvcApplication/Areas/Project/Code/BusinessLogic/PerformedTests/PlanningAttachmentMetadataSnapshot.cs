/*
 * Immutable pair of display name and remarks; as a record it compares by value.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

internal sealed record PlanningAttachmentMetadataSnapshot(string DisplayName, string Remarks);
