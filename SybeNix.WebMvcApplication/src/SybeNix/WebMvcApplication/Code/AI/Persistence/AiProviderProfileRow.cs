/*
 * Row shape for a stored provider profile, with enum-like settings as ints and structured options,
 * governance, fallback models and capabilities as optional JSON text columns.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    internal sealed class AiProviderProfileRow
    {
        public string ProfileId { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public int ProviderKind { get; set; }

        public int DataZone { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTestOnly { get; set; }

        public string? BaseUrl { get; set; }

        public string? ModelId { get; set; }

        public int OpenAiApiMode { get; set; }

        public string? OpenRouterOptionsJson { get; set; }

        public string? DataGovernanceJson { get; set; }

        public string? FallbackModelIdsJson { get; set; }

        public string? CapabilitiesJson { get; set; }

        public int? SecretSourceKind { get; set; }

        public string? SecretReference { get; set; }

        /// <summary>
        /// Marks a deleted profile while the row itself remains in the table.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Same kind of version value that execution rows and AiStoredProviderProfile carry.
        /// </summary>
        public Guid ConfigurationVersion { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime ModifiedUtc { get; set; }
    }
}
