using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents a verified, owner-bound attachment reference for an action proposal.
    /// </summary>
    public sealed record AiActionAttachmentTicket(
        string ReferenceId,
        string FileName,
        string MimeType,
        long ByteLength,
        string Sha256,
        DateTime ExpiresUtc);

    /// <summary>
    /// Represents immutable attachment content that has been issued by the attachment API.
    /// </summary>
    public sealed record AiActionAttachmentContent(
        string ReferenceId,
        string FileName,
        string MimeType,
        ReadOnlyMemory<byte> Content,
        string Sha256,
        DateTime ExpiresUtc);
}
