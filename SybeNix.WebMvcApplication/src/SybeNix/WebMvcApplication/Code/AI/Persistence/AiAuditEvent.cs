/*
 * Carries one AI operation's audit metadata in init-only properties; the audit store fills an
 * empty EventId or default timestamp when writing, so callers may leave both unset.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents non-content metadata for an AI operation.
    /// </summary>
    public sealed class AiAuditEvent
    {
        public Guid EventId { get; init; }

        public DateTime TimeStampUtc { get; init; }

        public string EventKind { get; init; } = string.Empty;

        public Guid? ExecutionId { get; init; }

        public string? ProfileId { get; init; }

        public string? ScenarioId { get; init; }

        public string? UserReference { get; init; }

        public string? ProjectReference { get; init; }

        public string? CorrelationId { get; init; }

        /// <summary>
        /// Defaults to an empty map, never null; the store writes an empty map as NULL JSON.
        /// </summary>
        public IReadOnlyDictionary<string, string> Metadata { get; init; } = new Dictionary<string, string>();
    }
}
