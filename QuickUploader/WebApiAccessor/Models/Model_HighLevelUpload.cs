using System.IO.Compression;

using QuickUploader.WebApiAccessor.Internals.Helper;

namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Represents high-level upload options, that can be used to upload files, folders etc. in one step.
/// </summary>
public sealed class HighLevelUploadFileInformation
{
	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelName"/>.
	/// </summary>
	public string UploadChannelName { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelTitle"/>.
	/// </summary>
	public string UploadChannelTitle { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelDescription"/>.
	/// </summary>
	public string UploadChannelDescription { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.NotificationLinkMode"/>.
	/// </summary>
	public UploadNotificationLinkMode NotificationLinkMode { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.VersionLabel"/>.
	/// </summary>
	public string VersionLabel { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReleaseNotes"/>.
	/// </summary>
	public string ReleaseNotes { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.SourceCommitSha"/>.
	/// </summary>
	public string SourceCommitSha { get; set; }

	/// <summary>
	/// Path of the file to upload. In case uploads are compressed, a local temp folder is used.
	/// </summary>
	public string FilePath { get; init; }

	/// <summary>
	/// See <see cref="UploadInformation.EMailAdditionalRemarks"/>.
	/// </summary>
	public string EMailAdditionalRemarks { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.EMailSubject"/>
	/// </summary>
	public string EMailSubject { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReceiverEMailAddresses"/>.
	/// </summary>
	public string[] ReceiverEMailAddresses { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.SuppressNotificationEMail"/>.
	/// </summary>
	public bool SuppressNotificationEMail { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.LanguageCode"/>.
	/// </summary>
	public string LanguageCode { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.PasswordHandling"/>.
	/// </summary>
	public PasswordHandling PasswordHandling { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.AllowBrowse"/>.
	/// </summary>
	public bool AllowBrowse { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.FinalPublicFileName"/>.
	/// </summary>
	public string FinalPublicFileName { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReplyToEMailAddress"/>.
	/// </summary>
	public string ReplyToEMailAddress { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.AllowShowUploadRemarksOnDownloadPage"/>.
	/// </summary>
	public bool? AllowShowUploadRemarksOnDownloadPage { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ValidDurationDays"/>.
	/// </summary>
	public int? ValidDurationDays { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UseRetry"/>.
	/// </summary>
	public bool? UseRetry { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.FurtherOptions"/>.
	/// </summary>
	public FurtherUploadOptions FurtherOptions { get; set; }
}

/// <summary>
/// Represents high-level upload options, that can be used to upload files, folders etc. in one step.
/// </summary>
public sealed class HighLevelUploadFolderInformation
{
	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelName"/>.
	/// </summary>
	public string UploadChannelName { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelTitle"/>.
	/// </summary>
	public string UploadChannelTitle { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelDescription"/>.
	/// </summary>
	public string UploadChannelDescription { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.NotificationLinkMode"/>.
	/// </summary>
	public UploadNotificationLinkMode NotificationLinkMode { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.VersionLabel"/>.
	/// </summary>
	public string VersionLabel { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReleaseNotes"/>.
	/// </summary>
	public string ReleaseNotes { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.SourceCommitSha"/>.
	/// </summary>
	public string SourceCommitSha { get; set; }

	/// <summary>
	/// Path of the folder to upload. In case uploads are compressed, a local temp folder is used.
	/// </summary>
	public string FolderPath { get; init; }

	/// <summary>
	/// Substrings to use for exclusion. The supported semantics are documented in <see cref="Program.AccessComputeHashesFromFolder"/>.
	/// </summary>
	public string[] ExcludeSubStrings { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.EMailAdditionalRemarks"/>.
	/// </summary>
	public string EMailAdditionalRemarks { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.EMailSubject"/>
	/// </summary>
	public string EMailSubject { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReceiverEMailAddresses"/>.
	/// </summary>
	public string[] ReceiverEMailAddresses { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.SuppressNotificationEMail"/>.
	/// </summary>
	public bool SuppressNotificationEMail { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.LanguageCode"/>.
	/// </summary>
	public string LanguageCode { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.PasswordHandling"/>.
	/// </summary>
	public PasswordHandling PasswordHandling { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.AllowBrowse"/>.
	/// </summary>
	public bool AllowBrowse { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.FinalPublicFileName"/>.
	/// </summary>
	public string FinalPublicFileName { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReplyToEMailAddress"/>.
	/// </summary>
	public string ReplyToEMailAddress { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.AllowShowUploadRemarksOnDownloadPage"/>.
	/// </summary>
	public bool? AllowShowUploadRemarksOnDownloadPage { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ValidDurationDays"/>.
	/// </summary>
	public int? ValidDurationDays { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UseRetry"/>.
	/// </summary>
	public bool? UseRetry { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.FurtherOptions"/>.
	/// </summary>
	public FurtherUploadOptions FurtherOptions { get; set; }
}

/// <summary>
/// Represents high-level upload options, that can be used to upload files, folders etc. in one step.
/// </summary>
public sealed class HighLevelUploadFilesOrFoldersInformation
{
	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelName"/>.
	/// </summary>
	public string UploadChannelName { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelTitle"/>.
	/// </summary>
	public string UploadChannelTitle { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UploadChannelDescription"/>.
	/// </summary>
	public string UploadChannelDescription { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.NotificationLinkMode"/>.
	/// </summary>
	public UploadNotificationLinkMode NotificationLinkMode { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.VersionLabel"/>.
	/// </summary>
	public string VersionLabel { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReleaseNotes"/>.
	/// </summary>
	public string ReleaseNotes { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.SourceCommitSha"/>.
	/// </summary>
	public string SourceCommitSha { get; set; }

	/// <summary>
	/// Path of the files or folders to upload. In case uploads are compressed, a local temp folder is used.
	/// </summary>
	public string[] FileOrFolderPaths { get; init; }

	/// <summary>
	/// Substrings to use for exclusion. The supported semantics are documented in <see cref="Program.AccessComputeHashesFromFolder"/>.
	/// </summary>
	public string[] ExcludeSubStrings { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.EMailAdditionalRemarks"/>.
	/// </summary>
	public string EMailAdditionalRemarks { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.EMailSubject"/>
	/// </summary>
	public string EMailSubject { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReceiverEMailAddresses"/>.
	/// </summary>
	public string[] ReceiverEMailAddresses { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.SuppressNotificationEMail"/>.
	/// </summary>
	public bool SuppressNotificationEMail { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.LanguageCode"/>.
	/// </summary>
	public string LanguageCode { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.PasswordHandling"/>.
	/// </summary>
	public PasswordHandling PasswordHandling { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.AllowBrowse"/>.
	/// </summary>
	public bool AllowBrowse { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.FinalPublicFileName"/>.
	/// </summary>
	public string FinalPublicFileName { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ReplyToEMailAddress"/>.
	/// </summary>
	public string ReplyToEMailAddress { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.AllowShowUploadRemarksOnDownloadPage"/>.
	/// </summary>
	public bool? AllowShowUploadRemarksOnDownloadPage { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.ValidDurationDays"/>.
	/// </summary>
	public int? ValidDurationDays { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.UseRetry"/>.
	/// </summary>
	public bool? UseRetry { get; set; }

	/// <summary>
	/// See <see cref="UploadInformation.FurtherOptions"/>.
	/// </summary>
	public FurtherUploadOptions FurtherOptions { get; set; }
}
