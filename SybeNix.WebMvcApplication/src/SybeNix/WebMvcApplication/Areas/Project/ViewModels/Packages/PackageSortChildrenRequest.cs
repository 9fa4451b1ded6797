/*
 * Request body naming the package whose children should be sorted.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageSortChildrenRequest
{
	public int PackageId { get; set; }
}
