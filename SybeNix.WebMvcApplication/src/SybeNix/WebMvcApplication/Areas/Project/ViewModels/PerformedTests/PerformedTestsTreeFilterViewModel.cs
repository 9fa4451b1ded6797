/*
 * One tree filter option: object id, label, and whether it is the current one.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsTreeFilterViewModel
{
	public string ObjectId { get; set; } = string.Empty;

	public string Text { get; set; } = string.Empty;

	public bool IsCurrent { get; set; }
}
