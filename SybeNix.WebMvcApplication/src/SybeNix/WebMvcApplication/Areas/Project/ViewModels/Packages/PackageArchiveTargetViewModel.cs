/*
 * One selectable archive target for a package: its id and display text.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageArchiveTargetViewModel
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}
