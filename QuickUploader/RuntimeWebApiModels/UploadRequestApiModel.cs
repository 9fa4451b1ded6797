/*
 * Describes one upload request: file identity and size, notification e-mail settings, password
 * protection, validity period, upload channel and release metadata, plus one chunk's index and
 * data. The long texts carry MaxLength limits that take effect when DataAnnotations validation
 * runs.
 */
using System.ComponentModel.DataAnnotations;
using QuickUploader.WebApiAccessor.Models;

namespace QuickUploader.RuntimeWebApiModels;

public sealed class UploadRequestApiModel
{
    public string Id { get; set; }
    public string FileName { get; set; }
    public string EMailSubject { get; set; }
    public string EMailRemarks { get; set; }
    public string[] EMailReceiverAddresses { get; set; }
    public bool SuppressNotificationEMail { get; set; }
    public string LanguageCode { get; set; }
    public bool UsePasswordProtection { get; set; }
    public string Password { get; set; }
    /// <summary>
    /// Null leaves the delivery mode unset rather than selecting IncludeInInfoMail, which is the
    /// enum's zero value.
    /// </summary>
    public UploadPasswordMode? PasswordMode { get; set; }
    public bool AllowBrowse { get; set; }
    public bool? AllowShowUploadRemarksOnDownloadPage { get; set; }
    public int? ValidDurationDays { get; set; }

    [MaxLength(100)]
    public string UploadChannelName { get; set; }

    [MaxLength(200)]
    public string UploadChannelTitle { get; set; }

    [MaxLength(2000)]
    public string UploadChannelDescription { get; set; }

    /// <summary>
    /// This property is not nullable, so an omitted value becomes Automatic (0).
    /// </summary>
    public UploadNotificationLinkMode NotificationLinkMode { get; set; }

    [MaxLength(100)]
    public string VersionLabel { get; set; }

    [MaxLength(10_000)]
    public string ReleaseNotes { get; set; }

    [MaxLength(100)]
    public string SourceCommitSha { get; set; }

    public string ReplyToEMailAddress { get; set; }
    /// <summary>
    /// An omitted value falls to Default (0), unlike the nullable PasswordMode.
    /// </summary>
    public UploadEMailAdditionalRemarksMode EMailRemarksMode { get; set; }
    public bool IsNoFile { get; set; }
    public long FileSize { get; set; }
    /// <summary>
    /// Tells which chunk ChunkData holds within a file of FileSize bytes.
    /// </summary>
    public int ChunkIndex { get; set; }
    public string ChunkData { get; set; }
}
