/*
 * Archive action result: a success flag and a message that defaults to empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageArchiveResponse
{
	public bool IsSuccess { get; set; }

	public string Message { get; set; } = string.Empty;
}
