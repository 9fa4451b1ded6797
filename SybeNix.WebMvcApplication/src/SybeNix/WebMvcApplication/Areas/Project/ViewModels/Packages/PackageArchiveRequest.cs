/*
 * Request body pairing a package id with a target archive id.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageArchiveRequest
{
	public int PackageId { get; set; }

	public int ArchiveId { get; set; }
}
