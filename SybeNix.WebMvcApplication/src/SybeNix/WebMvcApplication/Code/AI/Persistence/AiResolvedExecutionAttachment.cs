using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents one decrypted attachment content part that must be consumed immediately by the worker.
    /// </summary>
    public sealed class AiResolvedExecutionAttachment
    {
        public string FileName { get; init; } = string.Empty;

        public string MimeType { get; init; } = string.Empty;

        /// <summary>
        /// Decrypted bytes; they must not be persisted again.
        /// </summary>
        public ReadOnlyMemory<byte> Content { get; init; }
    }
}
