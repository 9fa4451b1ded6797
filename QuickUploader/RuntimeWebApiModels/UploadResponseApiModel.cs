/*
 * Reports an upload's state: links to the upload and its channel, a content hash, expiry and chunk
 * progress.
 */
using System;

namespace QuickUploader.RuntimeWebApiModels;

public class UploadResponseApiModel
{
    public string     Id                   { get; set; }
    public string     Url                  { get; set; }
    public string     RestDownloadUrl      { get; set; }
    public string     StableUrl            { get; set; }
    public string     StableRestDownloadUrl { get; set; }
    public string     UploadChannelPublicId { get; set; }
    public long?     UploadChannelRevision { get; set; }
    public string     ContentSha256        { get; set; }
    public DateTime? ValidUntil            { get; set; }
    /// <summary>
    /// Echoes the chunk index that was received, so a reply can be matched to the chunk it answers.
    /// </summary>
    public int        ReceivedChunkIndex   { get; set; }
    public bool       IsFinished           { get; set; }
}
