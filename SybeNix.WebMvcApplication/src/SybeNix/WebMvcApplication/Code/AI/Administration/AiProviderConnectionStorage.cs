/*
 * Stored shapes for a configured provider connection, and for a binding that ties a profile to a
 * connection and a template key. Both are classes with init-only properties, so any change means
 * building a new instance. A binding points at its connection only through the ConnectionId
 * string.
 */
using System;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Administration {
    public sealed class AiProviderConnection {

        public required string ConnectionId { get; init; }

        public required string DisplayName { get; init; }

        public required AiProviderKind ProviderKind { get; init; }

        public required AiDataZone DataZone { get; init; }

        public string? BaseUrl { get; init; }

        public string? InternalNotes { get; init; }
        public string? DocumentationUrl { get; init; }
        /// <summary>
        /// Starts as a fresh governance object, so it is non-null unless an initializer sets null.
        /// </summary>
        public AiProfileDataGovernance DataGovernance { get; init; } = new AiProfileDataGovernance();

        public AiSecretSourceKind SecretSourceKind { get; init; } = AiSecretSourceKind.External;

        public required string SecretReference { get; init; }

        /// <summary>
        /// Null means no probe result is recorded, while true or false gives the last outcome, with
        /// LastProbeMessage and LastProbeUtc alongside it.
        /// </summary>
        public bool? LastProbeSucceeded { get; init; }

        public string? LastProbeMessage { get; init; }

        public DateTime? LastProbeUtc { get; init; }

        public DateTime CreatedUtc { get; init; }

        public DateTime ModifiedUtc { get; init; }

    }

    public sealed class AiProviderProfileBinding {

        public required string ProfileId { get; init; }

        public required string ConnectionId { get; init; }

        public required string TemplateKey { get; init; }

        public DateTime CreatedUtc { get; init; }

        public DateTime ModifiedUtc { get; init; }

    }

}
