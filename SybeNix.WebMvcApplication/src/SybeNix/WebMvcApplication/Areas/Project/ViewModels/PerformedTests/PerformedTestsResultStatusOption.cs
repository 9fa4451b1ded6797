/*
 * One selectable result status: integer id and display text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsResultStatusOption
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}
