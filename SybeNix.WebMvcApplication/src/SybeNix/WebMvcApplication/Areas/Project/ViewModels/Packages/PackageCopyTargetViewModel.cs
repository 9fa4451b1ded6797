/*
 * One package copy destination, with an optional container id, a title and a path.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageCopyTargetViewModel
{
	public int? TargetContainerId { get; set; }

	public string Title { get; set; } = string.Empty;

	public string Path { get; set; } = string.Empty;
}
