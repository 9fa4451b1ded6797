/*
 * Row shape for one temporary attachment, with public setters, holding its owner scope hash, file
 * details and content as text.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents the sensitive Dapper row for one temporary attachment content part.
    /// </summary>
    internal sealed class AiExecutionAttachmentRow
    {
        public Guid ReferenceId { get; set; }

        /// <summary>
        /// Nullable, so an attachment row can exist without being linked to an execution.
        /// </summary>
        public Guid? ExecutionId { get; set; }

        public string OwnerScopeHash { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        public string MimeType { get; set; } = string.Empty;

        public long ByteLength { get; set; }

        /// <summary>
        /// Content is held as text, so its size is kept separately in ByteLength.
        /// </summary>
        public string ProtectedContent { get; set; } = string.Empty;

        public DateTime CreatedUtc { get; set; }

        public DateTime ExpiresUtc { get; set; }
    }
}
