/*
 * Declares the data carriers of the AI provider layer: governance details declared for a provider
 * profile, and the request and message shapes passed to a provider adapter. All properties are
 * init-only, and the only logic is the governance completeness check.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI
{
    /// <summary>
    /// Data governance details declared for an AI provider profile.
    /// </summary>
    public sealed class AiProfileDataGovernance
    {
        public string? DataDestination { get; init; }
        public string? DataResidency { get; init; }
        public string? RetentionPolicy { get; init; }
        public string? ResponsibleParty { get; init; }
        /// <summary>
        /// True only when all four governance fields are non-blank. It is ignored by both
        /// System.Text.Json and Newtonsoft serialization, so it is always computed and never read
        /// from or written to JSON.
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsComplete =>
            !string.IsNullOrWhiteSpace(DataDestination)
            && !string.IsNullOrWhiteSpace(DataResidency)
            && !string.IsNullOrWhiteSpace(RetentionPolicy)
            && !string.IsNullOrWhiteSpace(ResponsibleParty);
    }

    /// <summary>
    /// Immutable, provider-neutral content sent to an adapter.
    /// </summary>
    public sealed class AiProviderRequest
    {
        /// <summary>
        /// Required, so every object initializer must set both the original request and the
        /// resolved messages.
        /// </summary>
        public required AiExecutionRequestModel Request { get; init; }

        public required IReadOnlyList<AiProviderMessage> Messages { get; init; }
    }

    /// <summary>
    /// A resolved message with its content parts.
    /// </summary>
    public sealed class AiProviderMessage
    {
        public AiMessageRole Role { get; init; }

        /// <summary>
        /// Defaults to an empty array, so a message created without parts exposes an empty list
        /// rather than null.
        /// </summary>
        public IReadOnlyList<AiProviderContentPart> ContentParts { get; init; }
            = Array.Empty<AiProviderContentPart>();
    }
}
