/*
 * Saves a test variant's id and name, and its values as one text block, with both strings possibly
 * null.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantSaveRequest
{
	public int Id { get; set; }

	public string Name { get; set; }

	public string ValuesText { get; set; }
}
