namespace QuickUploader.WebApiAccessor.Internals.Compression;

/// <summary>
/// Represents the intended structure of a ZIP file which contains files and folders our of place.
/// </summary>
internal sealed class CompressHeterogeneousInfos
{
	/// <summary>
	/// The items to include at their relative paths.
	/// </summary>
	public List<CompressHeterogeneousInfo> Items { get; } = [];

	/// <summary>
	///	If true, <see cref="Password"/> is used for encryption.
	/// </summary>
	public bool IsPasswordProtected { get; set; }

	/// <summary>
	/// The comression level to be used for filling the ZIP.
	/// </summary>
	public int Level { get; init; } = 9;

	/// <summary>
	/// Password to be used for encryption.
	/// </summary>
	public string Password { get; set; }
}

/// <summary>
/// Represents a single unit to Add to the <see cref="CompressHeterogeneousInfos"/>.
/// </summary>
internal sealed class CompressHeterogeneousInfo
{
	/// <summary>
	/// The complete path to the file or folder on the local file system.
	/// </summary>
	public string FilePath { get; init; }

	/// <summary>
	/// The relative path of the file or folder that is to be stored within the ZIP file.
	/// </summary>
	public string RelativeFilePath { get; init; }
}
