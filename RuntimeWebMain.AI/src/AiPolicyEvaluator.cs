/*
 * Decides whether an AI execution or embedding request may proceed, returning an AiPolicyDecision
 * that is either Allow or a Deny carrying an error code and a German message. Evaluate runs fixed
 * gates on global settings, the resolved provider profile and the scenario policy, then
 * ValidateRequest (which ends in ValidateMessages), and only then ValidateCapabilities. The first
 * failing check returns, so later checks are skipped and only one reason is reported.
 * EvaluateEmbedding repeats the profile and scenario gates inline and adds embedding-specific
 * input checks. The class keeps no state, and every helper is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.RuntimeClientServerShared.CommunicationModels;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.Services;

namespace RuntimeWebMain.AI
{
    /// <summary>
    /// Evaluates server-side AI policy independently of the chat UI.
    /// </summary>
    public sealed class AiPolicyEvaluator
    {
        /// <summary>
        /// Checks run cheapest and broadest first, so a globally disabled feature reports
        /// FeatureDisabled even when the request is also malformed, and capability errors appear
        /// only for requests that are otherwise valid.
        /// </summary>
        public AiPolicyDecision Evaluate(
            IAiSettings settings,
            AiExecutionRequestModel request,
            AiRequestContext context,
            AiScenarioPolicy scenario,
            AiProviderProfile profile,
            AiProviderCapabilitiesModel capabilities)
        {
            // Missing arguments throw ArgumentNullException instead of producing a Deny decision.
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(context);
            ArgumentNullException.ThrowIfNull(scenario);
            ArgumentNullException.ThrowIfNull(profile);
            ArgumentNullException.ThrowIfNull(capabilities);

            if (!settings.Enabled)
                return AiPolicyDecision.Deny(AiErrorCode.FeatureDisabled, "Die KI-Funktionen sind global deaktiviert.");
            if (!profile.IsEnabled)
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das KI-Providerprofil ist deaktiviert.");
            if (profile.ProviderKind == AiProviderKind.Unknown || profile.DataZone == AiDataZone.Unknown)
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Providerart oder Datenzone des KI-Profils ist unbekannt.");
            // A deterministic provider passes only when the profile is marked IsTestOnly and the
            // context also allows test providers. For example, a test-only profile evaluated with
            // AllowTestProvider false is denied.
            if (profile.ProviderKind is AiProviderKind.Deterministic or AiProviderKind.DeterministicTest && (!profile.IsTestOnly || !context.AllowTestProvider))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Der deterministische Provider ist nur für Tests zulässig.");
            // Only the two external zones depend on ExternalEgressEnabled, and they get the
            // distinct ExternalEgressDenied code so callers can tell egress blocking apart from
            // other policy denials.
            if (profile.DataZone is AiDataZone.ExternalEu or AiDataZone.ExternalThirdCountry && !settings.ExternalEgressEnabled)
                return AiPolicyDecision.Deny(AiErrorCode.ExternalEgressDenied, "Externer KI-Datenverkehr ist global deaktiviert.");
            // An empty AllowedDataZones list denies every profile for the scenario.
            if (!scenario.AllowedDataZones.Contains(profile.DataZone))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Die Datenzone des Providerprofils ist für dieses Szenario nicht zulässig.");
            // An empty AllowedProfileIds list lets any profile through this gate. Otherwise the
            // match ignores case, so "Local-Default" matches "local-default".
            if (scenario.AllowedProfileIds.Count > 0
                && !scenario.AllowedProfileIds.Contains(profile.ProfileId, StringComparer.OrdinalIgnoreCase))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das Providerprofil ist für dieses Szenario nicht freigegeben.");

            // Request validation comes before capability checks, so a malformed request gets
            // InvalidRequest rather than an UnsupportedCapability denial.
            AiPolicyDecision requestDecision = ValidateRequest(settings, request, scenario, profile);
            if (!requestDecision.IsAllowed)
                return requestDecision;

            return ValidateCapabilities(request, capabilities);
        }

        /// <summary>
        /// Uses the same gates as Evaluate, but several share one message. Provider support for
        /// embeddings is checked before the request contents, and all request checks are inline
        /// rather than in helpers.
        /// </summary>
        public AiPolicyDecision EvaluateEmbedding(
            IAiSettings settings,
            AiEmbeddingRequestModel request,
            AiRequestContext context,
            AiScenarioPolicy scenario,
            AiProviderProfile profile,
            AiProviderCapabilitiesModel capabilities)
        {
            ArgumentNullException.ThrowIfNull(settings);
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(context);
            ArgumentNullException.ThrowIfNull(scenario);
            ArgumentNullException.ThrowIfNull(profile);
            ArgumentNullException.ThrowIfNull(capabilities);

            if (!settings.Enabled)
                return AiPolicyDecision.Deny(AiErrorCode.FeatureDisabled, "Die KI-Funktionen sind global deaktiviert.");
            if (!profile.IsEnabled || profile.ProviderKind == AiProviderKind.Unknown || profile.DataZone == AiDataZone.Unknown)
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das KI-Providerprofil ist deaktiviert oder ungültig.");
            if (profile.ProviderKind is AiProviderKind.Deterministic or AiProviderKind.DeterministicTest && (!profile.IsTestOnly || !context.AllowTestProvider))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Der deterministische Provider ist nur für Tests zulässig.");
            if (profile.DataZone is AiDataZone.ExternalEu or AiDataZone.ExternalThirdCountry && !settings.ExternalEgressEnabled)
                return AiPolicyDecision.Deny(AiErrorCode.ExternalEgressDenied, "Externer KI-Datenverkehr ist global deaktiviert.");
            if (!scenario.AllowedDataZones.Contains(profile.DataZone)
                || (scenario.AllowedProfileIds.Count > 0
                    && !scenario.AllowedProfileIds.Contains(profile.ProfileId, StringComparer.OrdinalIgnoreCase)))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das Providerprofil ist für dieses Szenario nicht freigegeben.");
            if (!capabilities.SupportsEmbeddings)
                return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, "Der Provider unterstützt keine Embeddings.");
            // The contract version must match exactly, ordinal and case-sensitive. The scenario id
            // must be identifier-shaped and equal the policy's id ignoring case, and the
            // idempotency key must be identifier-shaped.
            if (!string.Equals(request.ContractVersion, "garravio-ai-embedding/v1", StringComparison.Ordinal)
                || !IsValidIdentifier(request.ScenarioId)
                || !string.Equals(request.ScenarioId, scenario.ScenarioId, StringComparison.OrdinalIgnoreCase)
                || !IsValidIdentifier(request.IdempotencyKey))
                return Invalid("Der Embedding-Request besitzt einen ungültigen Vertrag, Zweck oder Idempotency-Key.");
            // One condition covers both permission and match: a non-blank ProfileId is denied
            // unless both settings and scenario allow overrides and it names the resolved profile.
            // A request that repeats the resolved profile id is still denied when overrides are
            // off.
            if (!string.IsNullOrWhiteSpace(request.ProfileId)
                && (!settings.PerRequestProfileOverrideEnabled || !scenario.AllowProfileOverride
                    || !string.Equals(request.ProfileId, profile.ProfileId, StringComparison.OrdinalIgnoreCase)))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das Embedding-Profil darf nicht überschrieben werden.");
            // A blank ModelId, or one equal to the profile's model by ordinal comparison, always
            // passes. A different model passes only if the scenario allows model overrides.
            if (!string.IsNullOrWhiteSpace(request.ModelId)
                && !string.Equals(request.ModelId, profile.ModelId, StringComparison.Ordinal)
                && !scenario.AllowModelOverride)
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das Embedding-Modell darf nicht überschrieben werden.");

            // The embedding input count reuses the grounding-source setting, capped at 500. A
            // setting of 1000 gives 500, and 20 gives 20. A setting below 1 rejects every request,
            // because at least one input is required.
            int maximumInputs = Math.Min(settings.MaximumGroundingSources, 500);
            // Each input needs an identifier-shaped SourceId and non-blank text of at most
            // min(MaximumTextCharactersPerPart, 262144) characters.
            if (request.Inputs.Count < 1 || request.Inputs.Count > maximumInputs
                || request.Inputs.Any(input => !IsValidIdentifier(input.SourceId) || string.IsNullOrWhiteSpace(input.Text)
                    || input.Text.Length > Math.Min(settings.MaximumTextCharactersPerPart, 262144)))
                return Invalid("Embedding-Eingaben sind leer, ungültig oder zu groß.");
            // Uniqueness is ordinal, so "a" and "A" count as different source ids.
            if (request.Inputs.Select(input => input.SourceId).Distinct(StringComparer.Ordinal).Count() != request.Inputs.Count)
                return Invalid("Embedding-Quellen-IDs müssen eindeutig sein.");
            // Sensitivity is compared with >, so an input exactly at the scenario maximum is
            // accepted.
            if (request.Inputs.Any(input => input.Sensitivity > scenario.MaximumSensitivity))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Eine Embedding-Eingabe überschreitet die zulässige Sensitivität.");

            return AiPolicyDecision.Allow();
        }

        /// <summary>
        /// Checks contract, scenario identity, profile and model overrides, output limit, tools,
        /// message and source counts, and the response schema in that order, then hands per-message
        /// checks to ValidateMessages.
        /// </summary>
        private static AiPolicyDecision ValidateRequest(
            IAiSettings settings,
            AiExecutionRequestModel request,
            AiScenarioPolicy scenario,
            AiProviderProfile profile)
        {
            if (!string.Equals(request.ContractVersion, "garravio-ai-execution/v1", StringComparison.Ordinal))
                return Invalid("Die Version des KI-Vertrags wird nicht unterstützt.");
            if (!IsValidIdentifier(request.ScenarioId) || !string.Equals(request.ScenarioId, scenario.ScenarioId, StringComparison.OrdinalIgnoreCase))
                return Invalid("Das KI-Szenario ist ungültig oder stimmt nicht mit der Policy überein.");
            if (!IsValidIdentifier(request.IdempotencyKey))
                return Invalid("Der Idempotency-Key ist ungültig.");
            // Overrides are checked in two steps: first whether a per-request profile is permitted
            // at all, then whether it equals the already resolved profile. A request can therefore
            // confirm the resolved profile but never pick a different one.
            if (!string.IsNullOrWhiteSpace(request.ProfileId)
                && (!settings.PerRequestProfileOverrideEnabled || !scenario.AllowProfileOverride))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Ein Providerprofil darf für dieses Szenario nicht pro Anfrage überschrieben werden.");
            if (!string.IsNullOrWhiteSpace(request.ProfileId)
                && !string.Equals(request.ProfileId, profile.ProfileId, StringComparison.OrdinalIgnoreCase))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das angeforderte Providerprofil stimmt nicht mit dem aufgelösten Profil überein.");
            if (!string.IsNullOrWhiteSpace(request.ModelParameters.ModelId)
                && !string.Equals(request.ModelParameters.ModelId, profile.ModelId, StringComparison.Ordinal)
                && !scenario.AllowModelOverride)
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Das Modell darf für dieses Szenario nicht pro Anfrage überschrieben werden.");
            // The effective limit is the smaller of the global and scenario limits, and a null
            // scenario limit falls back to the global one. Global 4096 with scenario 1024 gives
            // 1024; scenario null gives 4096; scenario 8000 gives 4096. A null requested value
            // skips the check.
            int serverOutputLimit = Math.Min(settings.MaximumOutputTokens, scenario.MaximumOutputTokens ?? settings.MaximumOutputTokens);
            if (request.ModelParameters.MaxOutputTokens is { } requestedOutputTokens
                && (requestedOutputTokens <= 0 || requestedOutputTokens > serverOutputLimit))
                return Invalid("Das angeforderte Output-Token-Limit ist ungültig oder zu groß.");
            // Any requested tool name, or any message with the Tool role, is refused as an
            // unsupported capability.
            if (request.RequestedToolNames.Count > 0 || request.Messages.Any(message => message.Role == AiMessageRole.Tool))
                return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, "Tool-Aufrufe sind in der KI-Foundation v1 deaktiviert.");
            // Valid message counts run from 1 to min(MaximumMessages, 100).
            if (request.Messages.Count is < 1 || request.Messages.Count > Math.Min(settings.MaximumMessages, 100))
                return Invalid("Die Anzahl der KI-Nachrichten ist ungültig.");
            // Zero grounding sources is allowed. Exceeding the count cap or the scenario
            // sensitivity both yield the same PolicyDenied decision.
            if (request.GroundingSources.Count > Math.Min(settings.MaximumGroundingSources, 500)
                || request.GroundingSources.Any(source => source.Sensitivity > scenario.MaximumSensitivity))
                return AiPolicyDecision.Deny(AiErrorCode.PolicyDenied, "Eine Quelle überschreitet die zulässige Sensitivität oder Quellenanzahl.");
            if (request.GroundingSources.Any(source => !IsValidIdentifier(source.SourceId))
                || request.GroundingSources.Select(source => source.SourceId).Distinct(StringComparer.Ordinal).Count() != request.GroundingSources.Count)
                return Invalid("Quellen-IDs müssen gültig und eindeutig sein.");
            // Only the JsonSchema and StructuredJson kinds need a schema id, version and schema
            // text; other response kinds skip this check.
            if (request.ResponseContract.Kind is AiResponseKind.JsonSchema or AiResponseKind.StructuredJson
                && (string.IsNullOrWhiteSpace(request.ResponseContract.SchemaId)
                    || string.IsNullOrWhiteSpace(request.ResponseContract.SchemaVersion)
                    || string.IsNullOrWhiteSpace(request.ResponseContract.JsonSchema)))
                return Invalid("Für eine JSON-Schema-Antwort fehlen Schema-ID, Version oder Schema.");

            return ValidateMessages(settings, request.Messages);
        }

        /// <summary>
        /// Returns at the first bad message or part. Each message must have between 1 and
        /// min(MaximumContentPartsPerMessage, 50) parts.
        /// </summary>
        private static AiPolicyDecision ValidateMessages(IAiSettings settings, IReadOnlyList<AiMessageModel> messages)
        {
            foreach (AiMessageModel message in messages)
            {
                if (message.ContentParts.Count is < 1 || message.ContentParts.Count > Math.Min(settings.MaximumContentPartsPerMessage, 50))
                    return Invalid("Die Anzahl der Inhaltsbestandteile einer KI-Nachricht ist ungültig.");
                foreach (AiContentPartModel part in message.ContentParts)
                {
                    // Text parts must be non-blank and within min(MaximumTextCharactersPerPart,
                    // 262144) characters.
                    if (part.Kind == AiContentPartKind.Text)
                    {
                        if (!string.IsNullOrWhiteSpace(part.Text)
                            && part.Text.Length <= Math.Min(settings.MaximumTextCharactersPerPart, 262144))
                            continue;
                        return Invalid("Ein Textbestandteil ist leer oder zu groß.");
                    }
                    // Every non-text part is treated as an attachment. It needs a non-blank
                    // ReferenceId of at most 200 characters, a ByteLength that is null or
                    // non-negative and not above MaximumAttachmentBytes, and a FileName that is
                    // null or at most 260 characters. A null ByteLength passes both size checks,
                    // because the lifted > yields false.
                    if (!string.IsNullOrWhiteSpace(part.ReferenceId)
                        && part.ReferenceId.Length <= 200
                        && part.ByteLength is null or >= 0
                        && !(part.ByteLength > settings.MaximumAttachmentBytes)
                        && part.FileName?.Length is null or <= 260)
                        continue;
                    return Invalid("Ein Anhangsbestandteil ist ungültig oder zu groß.");
                }
            }
            return AiPolicyDecision.Allow();
        }

        /// <summary>
        /// Runs only after ValidateRequest has allowed the request. It checks every content part
        /// against provider input kinds and size limits, then output kind, structured and
        /// JSON-schema support, and the output token limit.
        /// </summary>
        private static AiPolicyDecision ValidateCapabilities(
            AiExecutionRequestModel request,
            AiProviderCapabilitiesModel capabilities)
        {
            foreach (AiContentPartModel part in request.Messages.SelectMany(message => message.ContentParts))
            {
                AiContentPartKind requiredKind = GetRequiredProviderInputKind(part);
                if (!capabilities.InputKinds.Contains(requiredKind))
                    return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, $"Der Provider unterstützt den Eingabetyp '{requiredKind}' nicht.");
                // The provider size limit applies only when both the part's length and the
                // provider maximum are known.
                if (part.ByteLength.HasValue && capabilities.MaximumAttachmentBytes.HasValue
                    && part.ByteLength.Value > capabilities.MaximumAttachmentBytes.Value)
                    return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, "Ein Anhang überschreitet das Limit des Providers.");
            }

            // Text, PlainText and FreeText need Text output. Every other kind, including
            // JsonSchema, needs Structured output and SupportsStructuredOutput.
            bool plainText = request.ResponseContract.Kind is AiResponseKind.Text or AiResponseKind.PlainText or AiResponseKind.FreeText;
            AiOutputPartKind requiredOutput = plainText
                ? AiOutputPartKind.Text
                : AiOutputPartKind.Structured;
            if (!capabilities.OutputKinds.Contains(requiredOutput))
                return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, $"Der Provider unterstützt den Ausgabetyp '{requiredOutput}' nicht.");
            if (!plainText && !capabilities.SupportsStructuredOutput)
                return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, "Der Provider unterstützt keine strukturierten Antworten.");
            if (request.ResponseContract.Kind is AiResponseKind.JsonSchema or AiResponseKind.StructuredJson && !capabilities.SupportsJsonSchema)
                return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, "Der Provider unterstützt kein JSON-Schema.");
            // A null MaxOutputTokens passes, because both comparisons are false for null. A null
            // provider maximum means no provider-side limit. Requesting 2048 against a provider
            // maximum of 1024 is denied.
            if (request.ModelParameters.MaxOutputTokens is <= 0
                || (capabilities.MaximumOutputTokens.HasValue
                    && request.ModelParameters.MaxOutputTokens > capabilities.MaximumOutputTokens))
                return AiPolicyDecision.Deny(AiErrorCode.UnsupportedCapability, "Das angeforderte Output-Token-Limit wird vom Provider nicht unterstützt.");

            return AiPolicyDecision.Allow();
        }

        /// <summary>
        /// Text and Structured parts keep their own kind. Other parts are mapped by MIME prefix,
        /// ignoring case: "IMAGE/png" becomes Image, while "application/pdf" or a null MimeType
        /// becomes Document.
        /// </summary>
        private static AiContentPartKind GetRequiredProviderInputKind(AiContentPartModel part)
        {
            return part.Kind is AiContentPartKind.Text or AiContentPartKind.Structured
                ? part.Kind
                : part.MimeType?.StartsWith("image/", StringComparison.OrdinalIgnoreCase) == true ? AiContentPartKind.Image
                : part.MimeType?.StartsWith("audio/", StringComparison.OrdinalIgnoreCase) == true ? AiContentPartKind.Audio
                : part.MimeType?.StartsWith("video/", StringComparison.OrdinalIgnoreCase) == true ? AiContentPartKind.Video
                : AiContentPartKind.Document;
        }

        /// <summary>
        /// Accepts non-blank strings of at most 200 characters made of letters, digits (per
        /// char.IsLetterOrDigit) and - _ . / :. For example, "scenario/v1:draft" is valid and "a b"
        /// is not, because of the space.
        /// </summary>
        private static bool IsValidIdentifier(string? value)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Length > 200)
                return false;
            return value.All(character => char.IsLetterOrDigit(character) || character is '-' or '_' or '.' or '/' or ':');
        }

        /// <summary>
        /// Gives malformed input the InvalidRequest code, keeping it distinct from PolicyDenied and
        /// UnsupportedCapability decisions.
        /// </summary>
        private static AiPolicyDecision Invalid(string message) => AiPolicyDecision.Deny(AiErrorCode.InvalidRequest, message);
    }
}
