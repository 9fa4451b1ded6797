/*
 * An id and text pair that lists one text-editor mode as a choice.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTextEditorModeOptionViewModel
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}
