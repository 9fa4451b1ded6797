/*
 * Immutable description of one AI provider offering, with required keys and display text, an
 * optional default base URL and init-only capability flags. Because this is a record, two entries
 * with equal property values compare equal, but SupportedDataZones is compared by list reference.
 */
using System.Collections.Generic;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Administration {

    public sealed record AiProviderCatalogEntry {

        public required string CatalogKey { get; init; }

        public required AiProviderKind ProviderKind { get; init; }

        public required string DisplayName { get; init; }

        public required string Description { get; init; }

        public required string DocumentationUrl { get; init; }

        public required string IconCssClass { get; init; }

        public string? DefaultBaseUrl { get; init; }

        public bool SupportsQuickSetup { get; init; }

        public bool SupportsModelDiscovery { get; init; }

        public bool SupportsManualModelEntry { get; init; }

        public bool RequiresBaseUrl { get; init; }

        public bool SupportsAzureEntraAuthentication { get; init; }

        public bool SupportsAnonymousAuthentication { get; init; }

        public AiOpenAiApiMode DefaultOpenAiApiMode { get; init; } = AiOpenAiApiMode.ChatCompletions;

        /// <summary>
        /// Starts as an empty list rather than null unless an initializer assigns null.
        /// </summary>
        public IReadOnlyList<AiDataZone> SupportedDataZones { get; init; } = [];

    }

}
