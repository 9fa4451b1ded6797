namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Represents the results of an upload.
/// </summary>
public sealed class UploadResult
{
	/// <summary>
	/// The ID of the upload.
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The public (potentially temporary) description of the upload and download links. Use this for sharing files persistently.
	/// </summary>
	public string Url { get; set; }

	/// <summary>
	/// The actual download link. Use this to download the file via HTTP(S) as fast as possible. Only needed in "intelli" mode.
	/// </summary>
	public string RestDownloadUrl { get; set; }

	/// <summary>
	/// Immutable revision-based URL for Web API v2 update uploads. Use this for Obsidian links that must not move when later
	/// revisions are published.
	/// </summary>
	public string StableUrl { get; set; }

	/// <summary>
	/// Immutable revision-based download URL for Web API v2 update uploads.
	/// </summary>
	public string StableRestDownloadUrl { get; set; }

	/// <summary>
	/// Stable public identifier of the upload channel, when one was used.
	/// </summary>
	public string UploadChannelPublicId { get; set; }

	/// <summary>
	/// Monotonic revision number of the upload channel. Use <see cref="ContentSha256"/> to avoid consuming unchanged
	/// revisions.
	/// </summary>
	public long? UploadChannelRevision { get; set; }

	/// <summary>
	/// Lowercase hexadecimal SHA-256 of the uploaded content. Linux clients can use this as the practical anti-rollback
	/// marker for download state.
	/// </summary>
	public string ContentSha256 { get; set; }

	/// <summary>
	/// If the upload expires and will be removed from the server, this is the point in time when the upload expires. Otherwise the value will be <c>null</c>.
	/// </summary>
	public DateTime? ValidUntil { get; set; }
}
