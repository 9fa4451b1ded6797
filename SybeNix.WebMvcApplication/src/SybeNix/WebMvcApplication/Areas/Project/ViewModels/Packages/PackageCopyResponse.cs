namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

/// <summary>
/// Result of a package copy; the id and title describe the new copy when IsSuccess is true.
/// </summary>
public sealed class PackageCopyResponse
{
	public bool IsSuccess { get; set; }

	public string Message { get; set; } = string.Empty;

	public int CopiedPackageId { get; set; }

	/// <summary>The copied package's id under the name the copy action sets it by.</summary>
	[System.Text.Json.Serialization.JsonIgnore]
	public int PackageId { get => CopiedPackageId; set => CopiedPackageId = value; }

	public string CopiedPackageTitle { get; set; } = string.Empty;
}
