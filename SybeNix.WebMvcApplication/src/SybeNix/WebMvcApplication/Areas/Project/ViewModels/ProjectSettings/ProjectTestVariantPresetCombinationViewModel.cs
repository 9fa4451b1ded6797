/*
 * Displays one preset combination: its order, primary flag, value ids and summary text. It also
 * holds the values as strings keyed by variant id.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantPresetCombinationViewModel
{
	public int Id { get; set; }

	public int OrderPosition { get; set; }

	public bool IsPrimary { get; set; }

	public List<int> ValueIds { get; set; } = [];

	public string Summary { get; set; } = string.Empty;

	public Dictionary<string, string> ValuesByVariantId { get; set; } = [];
}
