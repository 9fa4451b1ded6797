using System.Globalization;

namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Represents details about an upload. Use in <see cref="IApiAccessor.UploadFileAsync"/>.
/// </summary>
public sealed class UploadInformation
{
	/// <summary>
	/// The path of a file to upload. This file needs to exist. Use a ZIP file (compress the folder before), if folders
	/// must be uploaded. Be ready to handle telemetry, if wanted by the user.
	/// </summary>
	public string FilePath { get; set; }

	/// <summary>
	/// If anonymous usage is intended, this value has to be the same like
	/// <see cref="UploadChannelName"/>. The maximum allowed length is 254 characters.
	/// The necessary format of the subject is requested via Web server configuration, so
	/// that a "{HASHPREFIX}" place holder is present - somewhere. The question mark
	/// characters ('?') automatically are replaced by the random hash prefix, that is
	/// put also into the necessary place holder. An empty value means default behavior:
	/// <c>String.Empty</c>.
	/// See section 3 of the official Web API Help for more details.
	/// </summary>
	public string EMailSubject { get; set; }

	/// <summary>
	/// An optional string with up to 8000 characters. An empty value means default behavior: <c>String.Empty</c>.
	/// See section 3 of the official Web API Help for more details.
	/// </summary>
	public string EMailAdditionalRemarks { get; set; }

	/// <summary>
	/// A set of e-mail addresses, separated by regular semicolon. An empty value means default behavior: <c>null</c>.
	/// See section 3 of the official Web API Help for more details.
	/// </summary>
	public string[] ReceiverEMailAddresses { get; set; }

	/// <summary>
	/// Allows suppressing the notification e-mail on success. An empty value means default behavior (false = "don't care"): <c>null</c>.
	/// See section 3 of the official Web API Help for more details.
	/// </summary>
	public bool SuppressNotificationEMail { get; set; }

	/// <summary>
	/// A language code. An empty value means default behavior (<see cref="CultureInfo.CurrentUICulture"/> of the .NET runtime): <c>String.Empty</c>.
	/// Use something like "de-de" or "en-gb" or "en-us" to choose the language to use for result e-mail messages.
	/// Currently "en-gb" (British English) and "de-de" (German) are supported.<br/>
	/// <br/>
	/// It's also allowed to pass a two-letter name like "de" or "en", then the correct culture will be taken from the server-side mapping.
	/// See section 8 of the official Web API Help for more details.
	/// </summary>
	public string LanguageCode { get; set; }

	/// <summary>
	/// Provides a password string and defines the method how to handle this password. An empty value means default behavior (use no password): <c>null</c>.
	/// See section 3 of the official Web API Help for more details.
	/// </summary>
	public PasswordHandling PasswordHandling { get; set; }

	/// <summary>
	/// If true, allow the web interface to browse the contents of archives (for ZIP and ODT files).
	/// </summary>
	public bool AllowBrowse { get; set; } = true;

	/// <summary>
	/// If true, allow the presentation of your remarks on the public download page (underneath the file upload information - and not encapsulated in a collapsible section).
	/// </summary>
	public bool? AllowShowUploadRemarksOnDownloadPage { get; set; }

	/// <summary>
	/// The number of days the uploaded file should keep it's validity. Set this to -1 to keep the file forever (unless deleted manually).
	/// </summary>
	public int? ValidDurationDays { get; set; }

	/// <summary>
	/// This parameter needs to be set to an existing upload channel name, if channel-specific upload mode should be used. Leave empty for the standard upload mode.
	/// </summary>
	public string UploadChannelName { get; set; }

	/// <summary>
	/// Sets or updates the upload channel title. Will ignore, if no upload channel name is located.
	/// </summary>
	public string UploadChannelTitle { get; set; }

	/// <summary>
	/// Sets or updates the upload channel description. Will ignore, if no upload channel name is located.
	/// </summary>
	public string UploadChannelDescription { get; set; }

	/// <summary>
	/// Selects how to generate the public download webpage link in notification e-mail and
	/// <c>.quickupload.txt</c> sidecar files.
	/// Web API v2 only — the v1 endpoint silently ignores this setting.
	/// </summary>
	public UploadNotificationLinkMode NotificationLinkMode { get; set; }

	/// <summary>
	/// Optional semantic version label (<c>X.Y.Z</c>) for the upload. Web API v2 only.
	/// </summary>
	public string VersionLabel { get; set; }

	/// <summary>
	/// Optional channel-level release notes shown on the download webpage. Web API v2 only.
	/// </summary>
	public string ReleaseNotes { get; set; }

	/// <summary>
	/// Optional source commit SHA recorded in audit logs. Web API v2 only.
	/// </summary>
	public string SourceCommitSha { get; set; }

	/// <summary>
	/// If set, this name will be used to create a copy of the upload file on the server and provide it as public file. Access this file by using <see cref="UploadResult.RestDownloadUrl"/> (+ "/" + public file name). Helpful for applications using <see cref="UploadChannelName"/>.
	/// </summary>
	public string FinalPublicFileName { get; set; }

	/// <summary>
	/// An optional "Reply-To" e-mail address. An empty value means default behavior: <c>String.Empty</c>.
	/// </summary>
	public string ReplyToEMailAddress { get; set; }

	/// <summary>
	/// Allows to tell the server to retry several times if an error happens and this is retryable. The default configuration of the server might be different for your server instance. An empty value means default behavior: <c>null</c>.
	/// See section 6 of the official Web API Help for more details.
	/// </summary>
	public bool? UseRetry { get; set; }

	/// <summary>
	/// Additional behavior for uploads. This parameter is only used by the Web API v2 endpoint.
	/// </summary>
	public FurtherUploadOptions FurtherOptions { get; set; }

}
