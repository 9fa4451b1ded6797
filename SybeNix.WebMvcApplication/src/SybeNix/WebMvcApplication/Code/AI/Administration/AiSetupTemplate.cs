/*
 * Describes a setup template through a TemplateKey and an optional CustomTemplateId, display and
 * guidance text, optional defaults for base URL, data zone, secret source and API mode, grouping
 * and ranking hints, and model routing preferences. All properties are init-only. Nullable
 * defaults such as DefaultDataZone stay null when unset. The routing settings start strict: zero
 * data retention and required parameters are on, data collection is denied, and provider fallbacks
 * are allowed.
 */
using System;
using System.Collections.Generic;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Administration {

    public sealed class AiSetupTemplate {

        public required string TemplateKey { get; init; }

        public Guid? CustomTemplateId { get; init; }

        public required string DisplayName { get; init; }

        public string? DefaultDisplayName { get; init; }

        public required AiProviderKind ProviderKind { get; init; }

        public required string Description { get; init; }

        public string? DocumentationUrl { get; init; }

        public string? DefaultBaseUrl { get; init; }

        public AiDataZone? DefaultDataZone { get; init; }

        public AiSecretSourceKind? DefaultSecretSourceKind { get; init; }

        public AiOpenAiApiMode? DefaultOpenAiApiMode { get; init; }

        public bool RequiresProtectedSecret { get; init; }

        public string? GuidanceTitle { get; init; }

        public string? GuidanceIntro { get; init; }

        public IReadOnlyList<string> GuidanceItems { get; init; } = [];

        public AiSetupTemplateGroup Group { get; init; }

        public bool IsFeatured { get; init; }

        /// <summary>
        /// A template left unranked holds int.MaxValue, which places it after every ranked template
        /// in any ascending sort by this value.
        /// </summary>
        public int PopularityRank { get; init; } = int.MaxValue;

        public string? ModelId { get; init; }

        public AiModelSelectionStrategy SelectionStrategy { get; init; } = AiModelSelectionStrategy.Recommended;

        public bool IsBuiltIn { get; init; }

        public bool IsRecommended { get; init; }

        public bool RequireZeroDataRetention { get; init; } = true;

        public AiOpenRouterDataCollectionMode DataCollectionMode { get; init; } = AiOpenRouterDataCollectionMode.Deny;

        public bool AllowProviderFallbacks { get; init; } = true;

        public bool RequireParameters { get; init; } = true;

        public IReadOnlyList<string> ProviderOrder { get; init; } = [];

        public IReadOnlyList<string> AllowedProviders { get; init; } = [];

    }

}
