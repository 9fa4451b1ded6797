/*
 * Identifies an item linked to a chapter by its integer id plus a nullable table name string.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementLinkedItemActionRequest
{
    public int ChapterId { get; set; }
    public int ItemId { get; set; }
    public string? ItemTableName { get; set; }
}
