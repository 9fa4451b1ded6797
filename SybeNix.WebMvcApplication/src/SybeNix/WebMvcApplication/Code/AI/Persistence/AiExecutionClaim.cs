using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents one durable execution attempt owned by a specific worker.
    /// </summary>
    public sealed class AiExecutionClaim
    {
        public required AiStoredExecution Execution { get; init; }

        public required AiExecutionRequestModel Request { get; init; }

        public required string ConfigurationSnapshotJson { get; init; }

        /// <summary>
        /// The configuration snapshot the run was accepted with, read from its JSON.
        /// </summary>
        public SybeNix.WebMvcApplication.Code.AI.Execution.AiExecutionConfigurationSnapshot Snapshot
            => SybeNix.WebMvcApplication.Code.AI.Execution.AiExecutionConfigurationSnapshot.Deserialize(ConfigurationSnapshotJson);

        /// <summary>
        /// Identifies the worker that owns this attempt.
        /// </summary>
        public required string WorkerId { get; init; }

        /// <summary>
        /// Once this time passes, the claim is no longer held by this worker.
        /// </summary>
        public required DateTime LeaseExpiresUtc { get; init; }
    }
}
