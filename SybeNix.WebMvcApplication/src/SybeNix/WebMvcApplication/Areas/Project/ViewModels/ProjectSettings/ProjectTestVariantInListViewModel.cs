/*
 * One row of the test-variant list. It holds the id and name, the values both as a preview and as
 * full text with their count, and the order position. It also holds four move flags and a list of
 * information items that starts empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantInListViewModel
{
	public int Id { get; set; }

	public string Name { get; set; } = string.Empty;

	public string ValuesPreview { get; set; } = string.Empty;

	public string ValuesText { get; set; } = string.Empty;

	public int ValueCount { get; set; }

	public int OrderPosition { get; set; }

	public bool CanMoveFirst { get; set; }

	public bool CanMoveUp { get; set; }

	public bool CanMoveDown { get; set; }

	public bool CanMoveLast { get; set; }

	public List<ProjectTestVariantInformationItemViewModel> InformationItems { get; set; } = [];
}
