/*
 * Bundles what an execution submission carries: the client request, optionally its raw JSON,
 * caller context, chosen provider profile, and the configuration version and snapshot JSON used
 * later by the worker, plus creation and expiry times.
 */
using RuntimeWebMain.AI;

using System;
using System.Collections.Generic;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Governance;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Contains the secured client request and the server-side snapshot that is later used by the worker.
    /// </summary>
    public sealed class AiExecutionSubmission
    {
        public required AiExecutionRequestModel Request { get; init; }

        /// <summary>
        /// Optional, unlike the request, context, profile and configuration members.
        /// </summary>
        public string? OriginalRequestJson { get; init; }

        public required AiRequestContext Context { get; init; }

        public required AiProviderProfile Profile { get; init; }

        public required Guid ConfigurationVersion { get; init; }

        public required string ConfigurationSnapshotJson { get; init; }

        /// <summary>
        /// Defaults to an empty array so callers can enumerate without a null check.
        /// </summary>
        public IReadOnlyList<AiGovernancePolicy> GovernancePolicies { get; init; } = Array.Empty<AiGovernancePolicy>();

        public required DateTime CreatedUtc { get; init; }

        public required DateTime ExpiresUtc { get; init; }

        public required DateTime PayloadExpiresUtc { get; init; }
    }
}
