/*
 * Read model of one execution's durable state with typed enums and parsed result or error models;
 * it carries no request body or configuration snapshot JSON, both of which AiExecutionRow stores.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents an execution's durable state without exposing prompts or execution padding.
    /// </summary>
    public sealed class AiStoredExecution
    {
        public Guid ExecutionId { get; init; }

        /// <summary>
        /// RequestKind below returns this same value.
        /// </summary>
        public string ScenarioId { get; init; } = string.Empty;

        /// <summary>
        /// The kind of request is its scenario.
        /// </summary>
        public string RequestKind => ScenarioId;

        public string ProfileId { get; init; } = string.Empty;

        /// <summary>
        /// ProviderKind, DataZone, Status and CallerKind are enums here but plain ints in
        /// AiExecutionRow.
        /// </summary>
        public AiProviderKind ProviderKind { get; init; }

        public AiDataZone DataZone { get; init; }

        public AiExecutionStatus Status { get; init; }

        public AiCallerKind CallerKind { get; init; }

        public string? UserReference { get; init; }

        public string? ProjectReference { get; init; }

        public string? CorrelationId { get; init; }

        public string RequestHash { get; init; } = string.Empty;

        public Guid ConfigurationVersion { get; init; }

        public DateTime CreatedUtc { get; init; }

        public DateTime? StartedUtc { get; init; }

        public DateTime? CompletedUtc { get; init; }

        public DateTime ExpiresUtc { get; init; }

        public DateTime? CancellationRequestedUtc { get; init; }

        public DateTime? ProviderCallStartedUtc { get; init; }

        public int AttemptCount { get; init; }

        /// <summary>
        /// Result and Error are nullable typed models, whereas the row holds them as protected
        /// text.
        /// </summary>
        public AiExecutionResultModel? Result { get; init; }

        public AiErrorModel? Error { get; init; }
    }
}
