/*
 * Defines the shapes used around MCP API keys: the stored key record, a public view of it without
 * the hash field, the result of creating a key, create and settings-update requests, a validation
 * result, and the key-management page model. The page model derives its effective flags from
 * global and project switches. It also builds an example client configuration on each read through
 * McpClientConfigurationBuilder.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Models {
    public sealed class McpApiKeyRecord {
        /// <summary>
        /// A new record gets a fresh GUID in "N" format, which is 32 hex digits with no hyphens.
        /// Label, by contrast, stays null until it is set.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public string Label { get; set; }

        public string SecretHash { get; set; } = string.Empty;

        public string SecretPrefix { get; set; } = string.Empty;

        /// <summary>
        /// The UTC creation time is stamped when the object is constructed, so it is set even if
        /// the caller never assigns it.
        /// </summary>
        public DateTime CreatedAtUtc { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The four nullable timestamps are null until set. Null is distinct from any date,
        /// including DateTime.MinValue.
        /// </summary>
        public DateTime? ExpiresAtUtc { get; set; }

        public DateTime? RevokedAtUtc { get; set; }

        public DateTime? DeletedAtUtc { get; set; }

        public DateTime? LastUsedAtUtc { get; set; }

        public int UseCount { get; set; }

        public string[] AllowedWriteCapabilities { get; set; } = Array.Empty<string>();

        public bool AllowProjectAccess { get; set; }
    }

    /// <summary>
    /// Mirrors the record without SecretHash or DeletedAtUtc. IsActive is a plain property that
    /// whoever fills this object has to set, not a value computed from the timestamps.
    /// </summary>
    public sealed class McpApiKeyPublicInfo {
        public string Id { get; set; } = string.Empty;

        public string Label { get; set; }

        public string SecretPrefix { get; set; } = string.Empty;

        public DateTime CreatedAtUtc { get; set; }

        public DateTime? ExpiresAtUtc { get; set; }

        public DateTime? RevokedAtUtc { get; set; }

        public DateTime? LastUsedAtUtc { get; set; }

        public int UseCount { get; set; }

        public bool IsActive { get; set; }

        public bool AllowProjectAccess { get; set; }

        public string[] AllowedWriteCapabilities { get; set; } = Array.Empty<string>();

        /// <summary>
        /// True as soon as at least one write capability is listed. For example,
        /// ["project.ci.start"] gives true and an empty array gives false.
        /// </summary>
        public bool AllowsWrites => AllowedWriteCapabilities.Length > 0;
    }

    /// <summary>
    /// Bundles the public view of a key with the Secret string, which the public view does not
    /// carry.
    /// </summary>
    public sealed class McpCreatedApiKey {
        public McpApiKeyPublicInfo Info { get; set; } = new McpApiKeyPublicInfo();

        public string Secret { get; set; } = string.Empty;
    }

    public sealed class McpApiKeyCreateRequest {
        public string Label { get; set; }

        public DateTime? ExpiresAtUtc { get; set; }

        public bool AllowProjectAccess { get; set; }

        public string[] AllowedWriteCapabilities { get; set; } = Array.Empty<string>();
    }

    /// <summary>
    /// Both flags are nullable, so a request can carry either one, both or neither, and null stays
    /// distinguishable from false.
    /// </summary>
    public sealed class McpFeatureSettingsUpdateRequest {
        public bool? IsEnabled { get; set; }
        public bool? WritesEnabled { get; set; }
    }

    public sealed class McpApiKeyValidationResult {
        public bool IsValid { get; set; }

        public string FailureMessage { get; set; }

        public McpApiKeyRecord Record { get; set; }

        public SybeNix.Runtime.Code.BusinessLogic.UserManagement.User User { get; set; }

        public bool IsLegacyAdminKey { get; set; }
    }

    public sealed class McpApiKeysManagementViewModel {
        public string PageTitle { get; set; } = string.Empty;
        public string IntroText { get; set; } = string.Empty;
        public string ListUrl { get; set; } = string.Empty;
        public string CreateUrl { get; set; } = string.Empty;
        public string SettingsUpdateUrl { get; set; } = string.Empty;
        public string RevokeUrlTemplate { get; set; } = string.Empty;
        public string DeleteUrlTemplate { get; set; } = string.Empty;
        public string BackUrl { get; set; } = string.Empty;
        public string BackText { get; set; } = string.Empty;
        public string ProjectApiKeysOverviewUrl { get; set; }
        public string CapabilityExplorerUrl { get; set; } = string.Empty;
        public string AiActionSettingsUrl { get; set; }
        public string ProjectUniqueId { get; set; }
        public string ProjectName { get; set; }
        public bool IsProject { get; set; }
        public string ServerName { get; set; } = string.Empty;
        public string McpUrl { get; set; } = string.Empty;
        public bool CanEditMcpEnabled { get; set; } = true;
        public bool GlobalMcpEnabled { get; set; }
        public bool ProjectMcpEnabled { get; set; }
        public bool GlobalAiActionsEnabled { get; set; }
        public bool ProjectAiActionsEnabled { get; set; }

        /// <summary>
        /// The global switch must be on. For a project the project switch must also be on, while
        /// outside a project it is ignored. With Global true, IsProject true and Project false the
        /// result is false; with IsProject false it is true.
        /// </summary>
        public bool EffectiveMcpEnabled => GlobalMcpEnabled && (!IsProject || ProjectMcpEnabled);
        public bool EffectiveAiActionsEnabled => GlobalAiActionsEnabled && (!IsProject || ProjectAiActionsEnabled);
        public string PlaceholderSecret => "garravio_mcp_...";
        /// <summary>
        /// Recomputed on every read from ServerName, McpUrl, PlaceholderSecret and ProjectUniqueId,
        /// so it always reflects the current property values.
        /// </summary>
        public string PlaceholderConfiguration => Services.McpClientConfigurationBuilder.CreateToml(
            ServerName,
            McpUrl,
            PlaceholderSecret,
            ProjectUniqueId
        );
    }
}
