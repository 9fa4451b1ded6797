using RuntimeWebMain.AI;

using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Represents a durable provider configuration without exposing a new server secret to browsers.
    /// </summary>
    public sealed class AiStoredProviderProfile
    {
        public required AiProviderProfile Profile { get; init; }

        /// <summary>
        /// The profile version that executions record as ConfigurationVersion.
        /// </summary>
        public Guid ConfigurationVersion { get; init; }

        public DateTime CreatedUtc { get; init; }

        public DateTime ModifiedUtc { get; init; }
    }
}
