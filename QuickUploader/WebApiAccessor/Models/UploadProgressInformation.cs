namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Represents information about the progress of the current upload.
/// </summary>
public sealed class UploadProgressInformation
{
	/// <summary>
	/// A description of the current stage of the upload process, e.g. "Validating API key",
	/// "Getting server information", "Sending file".
	/// </summary>
	public string Stage { get; set; }

	/// <summary>
	/// Percentage of upload progress, estimated. Valid: 0..100.
	/// </summary>
	public int ProgressPercentage { get; set; }

	/// <summary>
	/// Explaining the current progress percentage or a current transfer rate, formatted in the given culture.
	/// </summary>
	public string ProgressText { get; set; }
}
