/*
 * Flat row shape for one stored AI execution, with enum-like values kept as int columns and the
 * request, result and error held as nullable protected text; AiStoredExecution carries matching
 * fields with enum types and parsed models.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    internal sealed class AiExecutionRow
    {
        public Guid ExecutionId { get; set; }

        public string ScenarioId { get; set; } = string.Empty;

        public string ProfileId { get; set; } = string.Empty;

        public int ProviderKind { get; set; }

        public int DataZone { get; set; }

        /// <summary>
        /// Int form of the status; AiStoredExecution types the same field as AiExecutionStatus.
        /// </summary>
        public int Status { get; set; }

        public int CallerKind { get; set; }

        public string? UserReference { get; set; }

        public string? ProjectReference { get; set; }

        public string? CorrelationId { get; set; }

        public string RequestHash { get; set; } = string.Empty;

        public Guid ConfigurationVersion { get; set; }

        /// <summary>
        /// Together with ConfigurationVersion, this records the settings snapshot that
        /// AiExecutionClaim later deserializes for the worker.
        /// </summary>
        public string ConfigurationSnapshotJson { get; set; } = string.Empty;

        public DateTime CreatedUtc { get; set; }

        public DateTime? StartedUtc { get; set; }

        public DateTime? CompletedUtc { get; set; }

        public DateTime ExpiresUtc { get; set; }

        public DateTime? CancellationRequestedUtc { get; set; }

        public DateTime? ProviderCallStartedUtc { get; set; }

        public int AttemptCount { get; set; }

        public string? ProtectedRequest { get; set; }

        public string? ProtectedResult { get; set; }

        public string? ProtectedError { get; set; }
    }
}
