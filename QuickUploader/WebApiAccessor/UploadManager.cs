/*
 * Uploads a local file to the server's files/upload endpoint as a series of base64-encoded JSON
 * chunks, or sends a single metadata-only request when no file is needed, and returns the links
 * and details the server reports. Upload picks the path, checks the file, and runs the chunked
 * transfer inside ZspSimpleFileAccessProtector so that a failed attempt starts again from the
 * first chunk. Each chunk request repeats all upload options, and the server-assigned id from one
 * response is sent with the next. The translate helpers map client-side model enums to the API
 * enums, and calculateProgressStatistics turns elapsed time and percentage into the speed and
 * remaining time shown to the progress callback.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuickUploader.RuntimeWebApiModels;
using QuickUploader.WebApiAccessor.Base;
using QuickUploader.WebApiAccessor.Internals.Helper;
using QuickUploader.WebApiAccessor.Models;
using QuickUploader.WebApiAccessor.Properties;
using RestSharp;
using ZetaShortPaths;

namespace QuickUploader.WebApiAccessor;

/// <summary>
/// Encapsulates the chunked and direct upload flow against the server's upload API.
/// </summary>
public sealed class UploadManager(ServerInformation si) : BaseManager(si)
{
    /// <summary>
    /// Holds the throughput and time estimate computed for one progress report; a zero in either
    /// field makes the caller fall back to the shorter progress text.
    /// </summary>
    private class ProgressStatistics
    {
        public double MBPerSecond { get; set; }
        public TimeSpan Remaining { get; set; }
    }
    /// <summary>
    ///   Uploads a file to the server and returns the URL.
    /// </summary>
    public async Task<UploadResult> Upload(UploadInformation information, Func<UploadProgressInformation, Task>? progressCallback = null, CancellationToken cancellationToken = default)
    {
        // Both the no-file path and the chunked path run inside this wrapper under the given
        // label, so exceptions thrown below pass through it.
        return await DoCallExceptionWrappedAsync("UploadManager.Upload", async () =>
        {
            // The no-file path is taken only when AllowNoFile is explicitly true and no path is
            // given; it skips the existence check, the retry protector and progress reporting.
            if (information.FurtherOptions?.AllowNoFile == true && string.IsNullOrEmpty(information.FilePath))
                return await uploadWithoutFile(information, cancellationToken);

            // Without AllowNoFile, an empty or null path is rejected before any network call.
            if (string.IsNullOrEmpty(information.FilePath))
                throw new ArgumentNullException(nameof(information.FilePath));

            //File existant ?
            if (!File.Exists(information.FilePath))
                throw new FileNotFoundException(string.Format(Resources.File0NotFound, information.FilePath), information.FilePath);

            var opt = ZspSimpleFileAccessProtectorInformation.Default;

            // Only an explicit UseRetry value overrides the Use flag from the default protector
            // settings.
            if (information.UseRetry.HasValue)
                opt.Use = information.UseRetry.Value;

            return await ZspSimpleFileAccessProtector.ProtectAsync(
                () => DoProtectedUploadAsync(),          // Ausserhalb ist der Timeout, innerhalb dann die ganzen Retries, die aber den gesamten Vorgang zurücksetzen
                opt,
                cancellationToken);

            // All transfer state (client, chunk index, upload id, byte counter, start time) is
            // local to this function, so every attempt made by the protector begins a new upload
            // at chunk 0 with no id and restarts the speed measurement.
            async Task<UploadResult> DoProtectedUploadAsync()
            {
                using var client = await CreateAuthenticatedClientAsync(cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // Each request carries at most this many raw bytes; after base64 encoding the JSON
                // body grows to about four thirds of that.
                const int bufsize = 1024 * 1024; // 1MB

                var fileSize = new FileInfo(information.FilePath).Length;
                // Used only for display and floored at 1, so a 300 KB file is shown as 1 MB.
                var fileSizeMb = Math.Max(1d, fileSize / 1024d / 1024d);
                var start = DateTime.Now;
                // Starting at -1 guarantees the first chunk always produces a report, even at 0%.
                var lastProgressPercentageReported = -1;

                var buffer = new byte[bufsize];

                int chunkIndex = 0;
                long chunkStart = 0;
                int bytesRead;
                UploadResponseApiModel? finalResult = null;

                string? uploadId = null;

                // Chunks lesen und senden
                using (var fileStream = new FileStream(information.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // ReadAsync may return fewer bytes than requested, so bytesRead, not bufsize,
                    // drives the base64 length and the byte counter; an empty file never enters
                    // the loop and ends in the finalResult check below.
                    while ((bytesRead = await fileStream.ReadAsync(buffer.AsMemory(0, bufsize), cancellationToken)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        chunkStart += bytesRead;
                        // The counter already includes the current chunk, so the percentage is
                        // reported before that chunk is sent; for a 2.5 MB file the reports are
                        // 40, 80 and 100.
                        var progressPercentage = (int)((double)chunkStart / fileSize * 100);
                        // Reports are sent only when the whole-number percentage changes; with a
                        // 200 MB file each 1 MB chunk adds 0.5%, so about every second chunk
                        // triggers the callback.
                        if (progressCallback != null && lastProgressPercentageReported != progressPercentage)
                        {
                            var statsData = calculateProgressStatistics(start, progressPercentage, fileSize);

                            // The detailed text needs both a positive speed and a positive
                            // remaining time; at 100% the remaining time is zero, so the last
                            // report uses the short text.
                            await progressCallback.Invoke(new UploadProgressInformation
                            {
                                Stage = "Uploading",
                                ProgressPercentage = progressPercentage,
                                ProgressText =
                                    (statsData.MBPerSecond > 0 && statsData.Remaining > TimeSpan.Zero ?
                                        string.Format(Resources.ProgressUpload2, progressPercentage, fileSizeMb, statsData.MBPerSecond, statsData.Remaining.TotalMinutes, statsData.Remaining.Seconds) :
                                        string.Format(Resources.ProgressUpload1, progressPercentage, fileSizeMb))
                                    + "           ", // Whitespaces zum Überschreiben alter längerer Texte
                            });
                            lastProgressPercentageReported = progressPercentage;
                        }

                        // The first chunk is sent with a null Id; later chunks send the id
                        // returned by the previous response, and every chunk repeats the full set
                        // of options.
                        var request = new RestRequest("files/upload")
                            .AddJsonBody(new UploadRequestApiModel
                            {
                                Id = uploadId,
                                FileName = getFileName(information),
                                EMailRemarks = information.EMailAdditionalRemarks,
                                EMailSubject = information.EMailSubject,
                                EMailReceiverAddresses = information.ReceiverEMailAddresses,
                                SuppressNotificationEMail = information.SuppressNotificationEMail,
                                ChunkIndex = chunkIndex,
                                ChunkData = Convert.ToBase64String(buffer, 0, bytesRead),
                                FileSize = fileSize,
                                UsePasswordProtection = information.PasswordHandling?.Use == true,
                                Password = information.PasswordHandling?.Password?.Trim(),
                                PasswordMode = translatePwMode(information.PasswordHandling?.PasswordMode),
                                AllowBrowse = information.AllowBrowse,
                                AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
                                ValidDurationDays = information.ValidDurationDays,
                                UploadChannelName = information.UploadChannelName,
                                UploadChannelTitle = information.UploadChannelTitle,
                                UploadChannelDescription = information.UploadChannelDescription,
                                NotificationLinkMode = translateNotificationLinkMode(information.NotificationLinkMode),
                                VersionLabel = information.VersionLabel,
                                ReleaseNotes = information.ReleaseNotes,
                                SourceCommitSha = information.SourceCommitSha,
                                ReplyToEMailAddress = information.ReplyToEMailAddress,
                                LanguageCode = information.LanguageCode,
                                EMailRemarksMode = translateEMailAdditionalRemarksMode(information.FurtherOptions?.EMailAdditionalRemarksMode),
                                IsNoFile = false,
                            });

                        // A null result from the post is turned into an exception so that the rest
                        // of the loop can assume a response.
                        var response = await client.IntelliPostAsync<UploadResponseApiModel>(request, cancellationToken)
                                     ?? throw new NullReferenceException();

                        // The server echoes the index it stored; any mismatch aborts the attempt
                        // instead of sending further chunks out of step.
                        if (response.ReceivedChunkIndex != chunkIndex)
                            throw new Exception(string.Format(Resources.ErrorInvalidChunkIndex, chunkIndex, response.ReceivedChunkIndex));

                        // The server decides when the upload is complete; if it does so before the
                        // file is fully read, the loop ends early and the byte-count check below
                        // throws.
                        if (response.IsFinished)
                        {
                            finalResult = response;
                            break; // Upload abgeschlossen
                        }

                        // The id is taken only from responses that are not yet finished, since a
                        // finished response ends the loop.
                        uploadId = response.Id;
                        ++chunkIndex;
                    }
                }

                // Sicherheit: sicherstellen, dass wir mit dem richtigen Byte-Stand enden
                if (chunkStart != fileSize)
                    throw new Exception(string.Format(Resources.ErrorInvalidByteCount, fileSize, chunkStart));
                // Reached when every byte was sent but no response was marked finished, including
                // the case of a zero-length file.
                if (finalResult == null)
                    throw new NullReferenceException(Resources.ErrorResponseIsNull);

                // Ergebnis zurückgeben (wie bisher die URL)
                return new UploadResult
                {
                    Id = finalResult.Id,
                    Url = finalResult.Url,
                    RestDownloadUrl = finalResult.RestDownloadUrl,
                    StableUrl = finalResult.StableUrl,
                    StableRestDownloadUrl = finalResult.StableRestDownloadUrl,
                    UploadChannelPublicId = finalResult.UploadChannelPublicId,
                    UploadChannelRevision = finalResult.UploadChannelRevision,
                    ContentSha256 = finalResult.ContentSha256,
                    ValidUntil = finalResult.ValidUntil,
                };
            }
        });
    }

    /// <summary>
    /// Sends one request with IsNoFile set, FileSize 0, chunk index 0, no id and no chunk data; the
    /// public name is the trimmed FinalPublicFileName as given, without the extension handling in
    /// getFileName.
    /// </summary>
    private async Task<UploadResult> uploadWithoutFile(UploadInformation information, CancellationToken cancellationToken)
    {
        using var client = await CreateAuthenticatedClientAsync(cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();

        var request = new RestRequest("files/upload")
            .AddJsonBody(new UploadRequestApiModel()
            {
                FileName = information.FinalPublicFileName?.Trim(),
                EMailRemarks = information.EMailAdditionalRemarks,
                EMailSubject = information.EMailSubject,
                EMailReceiverAddresses = information.ReceiverEMailAddresses,
                SuppressNotificationEMail = information.SuppressNotificationEMail,
                ChunkIndex = 0,
                FileSize = 0,
                UsePasswordProtection = information.PasswordHandling?.Use == true,
                Password = information.PasswordHandling?.Password?.Trim(),
                PasswordMode = translatePwMode(information.PasswordHandling?.PasswordMode),
                AllowBrowse = information.AllowBrowse,
                AllowShowUploadRemarksOnDownloadPage = information.AllowShowUploadRemarksOnDownloadPage,
                ValidDurationDays = information.ValidDurationDays,
                UploadChannelName = information.UploadChannelName,
                UploadChannelTitle = information.UploadChannelTitle,
                UploadChannelDescription = information.UploadChannelDescription,
                NotificationLinkMode = translateNotificationLinkMode(information.NotificationLinkMode),
                VersionLabel = information.VersionLabel,
                ReleaseNotes = information.ReleaseNotes,
                SourceCommitSha = information.SourceCommitSha,
                ReplyToEMailAddress = information.ReplyToEMailAddress,
                LanguageCode = information.LanguageCode,
                EMailRemarksMode = translateEMailAdditionalRemarksMode(information.FurtherOptions?.EMailAdditionalRemarksMode),
                IsNoFile = true,
            });

        var response = await client.IntelliPostAsync<UploadResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException(Resources.ErrorResponseIsNull);
        // A single request must complete the upload, so any response that is not finished is
        // treated as an error.
        if (!response.IsFinished)
            throw new InvalidOperationException(Resources.ErrorResponseIsNull);

        return new UploadResult()
        {
            Id = response.Id,
            Url = response.Url,
            RestDownloadUrl = response.RestDownloadUrl,
            StableUrl = response.StableUrl,
            StableRestDownloadUrl = response.StableRestDownloadUrl,
            UploadChannelPublicId = response.UploadChannelPublicId,
            UploadChannelRevision = response.UploadChannelRevision,
            ContentSha256 = response.ContentSha256,
            ValidUntil = response.ValidUntil,
        };
    }

    /// <summary>
    /// Keeps the extension of the local file and takes only the file-name part of
    /// FinalPublicFileName; for FilePath "C:\data\report.pdf" and FinalPublicFileName
    /// "sub\Final.docx" the result is "Final.pdf".
    /// </summary>
    private string getFileName(UploadInformation information)
    {
        if (string.IsNullOrEmpty(information.FinalPublicFileName))
            return Path.GetFileName(information.FilePath);

        var ext = Path.GetExtension(information.FilePath);
        return Path.ChangeExtension(Path.GetFileName(information.FinalPublicFileName), ext);
    }

    /// <summary>
    /// Null stays null so the request leaves the mode unset; each named value maps to the API value
    /// of the same name, and any other value throws.
    /// </summary>
    private static UploadPasswordMode? translatePwMode(Models.UploadPasswordMode? passwordMode)
    {
        if (passwordMode == null)
            return null;

        return passwordMode switch
        {
            Models.UploadPasswordMode.DoNotSend => UploadPasswordMode.DoNotSend,
            Models.UploadPasswordMode.IncludeInInfoMail => UploadPasswordMode.IncludeInInfoMail,
            Models.UploadPasswordMode.SendInSeparateMail => UploadPasswordMode.SendInSeparateMail,
            Models.UploadPasswordMode.Enforce => UploadPasswordMode.Enforce,
            Models.UploadPasswordMode.WebSiteUrlPlusId => UploadPasswordMode.WebSiteUrlPlusId,
            Models.UploadPasswordMode.AllowAll => UploadPasswordMode.AllowAll,
            _ => throw new ArgumentOutOfRangeException(nameof(passwordMode), passwordMode, null),
        };
    }

    /// <summary>
    /// A missing mode is sent as Default rather than null; values outside the five named ones
    /// throw.
    /// </summary>
    private static UploadEMailAdditionalRemarksMode translateEMailAdditionalRemarksMode(Models.UploadEMailAdditionalRemarksMode? mode)
    {
        return mode switch
        {
            null => UploadEMailAdditionalRemarksMode.Default,
            Models.UploadEMailAdditionalRemarksMode.Default => UploadEMailAdditionalRemarksMode.Default,
            Models.UploadEMailAdditionalRemarksMode.Automatic => UploadEMailAdditionalRemarksMode.Automatic,
            Models.UploadEMailAdditionalRemarksMode.ProcessAsMarkdown => UploadEMailAdditionalRemarksMode.ProcessAsMarkdown,
            Models.UploadEMailAdditionalRemarksMode.TreatAsHtml => UploadEMailAdditionalRemarksMode.TreatAsHtml,
            Models.UploadEMailAdditionalRemarksMode.TreatAsPlainText => UploadEMailAdditionalRemarksMode.TreatAsPlainText,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null),
        };
    }

    /// <summary>
    /// The parameter is not nullable, so one of the three named modes is always sent; any other
    /// value throws.
    /// </summary>
    private static UploadNotificationLinkMode translateNotificationLinkMode(Models.UploadNotificationLinkMode mode)
    {
        return mode switch
        {
            Models.UploadNotificationLinkMode.Automatic => UploadNotificationLinkMode.Automatic,
            Models.UploadNotificationLinkMode.Channel => UploadNotificationLinkMode.Channel,
            Models.UploadNotificationLinkMode.Upload => UploadNotificationLinkMode.Upload,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null),
        };
    }

    /// <summary>
    /// The estimate is based on the rounded-down percentage rather than the exact byte count, so it
    /// matches what the caller displays.
    /// </summary>
    private static ProgressStatistics calculateProgressStatistics(DateTime start, int progressPercentage, long fileSizeBytes)
    {
        var result = new ProgressStatistics();

        var progress = progressPercentage / 100d;
        // For a 10 MB file at 40%, this gives 4 MB as the amount transferred.
        var actualBytesCount = fileSizeBytes * progress;

        var elapsed = DateTime.Now - start;
        var elapsedSeconds = elapsed.TotalSeconds;
        // A non-positive elapsed time gives a speed of zero; continuing the example, 4 MB after 2
        // seconds gives 2 MB per second.
        var bytesPerSecond = elapsedSeconds <= 0 ? 0d : (actualBytesCount / elapsedSeconds);
        result.MBPerSecond = bytesPerSecond / 1024d / 1024d;

        var remainingRelative = 1 - progress;        // 0..1 verbleibend
        var remainingBytes = fileSizeBytes * remainingRelative;
        // The remaining 6 MB at 2 MB per second gives 3 seconds; with zero speed the result stays
        // zero, which selects the shorter progress text.
        result.Remaining = result.MBPerSecond > 0 ? TimeSpan.FromSeconds(remainingBytes / bytesPerSecond) : TimeSpan.Zero;
        return result;
    }
}
