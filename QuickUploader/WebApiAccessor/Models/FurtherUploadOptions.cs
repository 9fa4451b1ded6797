namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Additional behavior for uploads via the Web API v2 <c>/files*</c> endpoint family.
/// All properties are ignored by the v1 endpoint.
/// </summary>
public sealed class FurtherUploadOptions
{
	/// <summary>
	/// How the "Additional remarks" e-mail field is handled by the server.
	/// </summary>
	public UploadEMailAdditionalRemarksMode EMailAdditionalRemarksMode { get; set; }

	/// <summary>
	/// In part II of the upload you may tell the server that there will not be any file binary being uploaded,
	/// so that the server can avoid checks related to a possible no-file upload mode. This might sometimes avoid
	/// an error during upload, if the server's no-file upload mode is disabled.
	/// </summary>
	public bool AllowNoFile { get; set; }
}
