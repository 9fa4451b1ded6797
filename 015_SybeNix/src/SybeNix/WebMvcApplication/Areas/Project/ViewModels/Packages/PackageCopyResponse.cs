namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

/// <summary>
/// Result of a package copy; the id and title describe the new copy when IsSuccess is true.
/// </summary>
public sealed class PackageCopyResponse
{
	public bool IsSuccess { get; set; }

	public string Message { get; set; } = string.Empty;

	public int CopiedPackageId { get; set; }

	public string CopiedPackageTitle { get; set; } = string.Empty;
}
