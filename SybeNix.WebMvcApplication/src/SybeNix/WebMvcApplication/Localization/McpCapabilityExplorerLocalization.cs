/*
 * Supplies display text for the MCP capability explorer, mostly by forwarding to WorkflowText
 * entries. Most members are fixed labels, and a few methods build text from a key's public info or
 * from availability enums. KeyStatus decides a key's status by checking in a fixed order: active,
 * then revoked, then expired against the current UTC clock, and otherwise inactive. KeyOption
 * joins a display name, the secret prefix and that status into one option string. Reason and
 * Recommendation map the same set of reason values to paired texts, and each falls back to a
 * general text for values it does not list.
 */
using System;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Localization;

public static class McpCapabilityExplorerLocalization
{
    /// <summary>
    /// Every property here is expression-bodied, so each access reads the WorkflowText member again
    /// instead of storing a value captured when the type was first used.
    /// </summary>
    public static string Title => WorkflowText.McpCapabilityExplorer_Title;
    public static string Kicker => WorkflowText.McpCapabilityExplorer_Kicker;
    public static string AdminIntro => WorkflowText.McpCapabilityExplorer_AdminIntro;
    public static string ProjectIntro => WorkflowText.McpCapabilityExplorer_ProjectIntro;
    public static string Breadcrumb => WorkflowText.McpCapabilityExplorer_Breadcrumb;
    public static string Back => WorkflowText.McpCapabilityExplorer_Back;
    public static string ManageKeys => WorkflowText.McpCapabilityExplorer_ManageKeys;
    public static string OpenExplorer => WorkflowText.McpCapabilityExplorer_OpenExplorer;
    public static string DashboardDescription => WorkflowText.McpCapabilityExplorer_DashboardDescription;
    public static string KeySelection => WorkflowText.McpCapabilityExplorer_KeySelection;
    public static string CatalogSelection => WorkflowText.McpCapabilityExplorer_CatalogSelection;
    public static string ApplySelection => WorkflowText.McpCapabilityExplorer_ApplySelection;
    public static string NoKeys => WorkflowText.McpCapabilityExplorer_NoKeys;
    public static string NeutralCatalog => WorkflowText.McpCapabilityExplorer_NeutralCatalog;
    public static string ActiveKey => WorkflowText.McpCapabilityExplorer_ActiveKey;
    public static string InactiveKey => WorkflowText.McpCapabilityExplorer_InactiveKey;
    public static string ExpiredKey => WorkflowText.McpCapabilityExplorer_ExpiredKey;
    public static string RevokedKey => WorkflowText.McpCapabilityExplorer_RevokedKey;
    public static string KeyPrefix => WorkflowText.McpCapabilityExplorer_KeyPrefix;
    public static string ProjectAccess => WorkflowText.McpCapabilityExplorer_ProjectAccess;
    public static string WriteCapabilities => WorkflowText.McpCapabilityExplorer_WriteCapabilities;
    public static string Granted => WorkflowText.McpCapabilityExplorer_Granted;
    public static string NotGranted => WorkflowText.McpCapabilityExplorer_NotGranted;
    public static string SettingsSnapshot => WorkflowText.McpCapabilityExplorer_SettingsSnapshot;
    public static string GlobalMcp => WorkflowText.McpCapabilityExplorer_GlobalMcp;
    public static string ProjectMcp => WorkflowText.McpCapabilityExplorer_ProjectMcp;
    public static string WriteActions => WorkflowText.McpCapabilityExplorer_WriteActions;
    public static string Enabled => WorkflowText.McpCapabilityExplorer_Enabled;
    public static string Disabled => WorkflowText.McpCapabilityExplorer_Disabled;
    public static string Total => WorkflowText.McpCapabilityExplorer_Total;
    public static string Available => WorkflowText.McpCapabilityExplorer_Available;
    public static string Conditional => WorkflowText.McpCapabilityExplorer_Conditional;
    public static string Blocked => WorkflowText.McpCapabilityExplorer_Blocked;
    public static string ReadOnly => WorkflowText.McpCapabilityExplorer_ReadOnly;
    public static string Write => WorkflowText.McpCapabilityExplorer_Write;
    public static string Domains => WorkflowText.McpCapabilityExplorer_Domains;
    public static string SearchLabel => WorkflowText.McpCapabilityExplorer_SearchLabel;
    public static string SearchPlaceholder => WorkflowText.McpCapabilityExplorer_SearchPlaceholder;
    public static string StatusFilter => WorkflowText.McpCapabilityExplorer_StatusFilter;
    public static string TypeFilter => WorkflowText.McpCapabilityExplorer_TypeFilter;
    public static string DomainFilter => WorkflowText.McpCapabilityExplorer_DomainFilter;
    public static string All => WorkflowText.McpCapabilityExplorer_All;
    public static string ShowingCount => WorkflowText.McpCapabilityExplorer_ShowingCount;
    public static string NoMatches => WorkflowText.McpCapabilityExplorer_NoMatches;
    public static string RequiresProject => WorkflowText.McpCapabilityExplorer_RequiresProject;
    public static string RequiresAdmin => WorkflowText.McpCapabilityExplorer_RequiresAdmin;
    public static string CapabilityIds => WorkflowText.McpCapabilityExplorer_CapabilityIds;
    public static string ProtocolMetadata => WorkflowText.McpCapabilityExplorer_ProtocolMetadata;
    public static string ProtocolMetadataHint => WorkflowText.McpCapabilityExplorer_ProtocolMetadataHint;
    public static string Why => WorkflowText.McpCapabilityExplorer_Why;
    public static string NextStep => WorkflowText.McpCapabilityExplorer_NextStep;

    /// <summary>
    /// Builds one entry for a key selection list as name, secret prefix and status, separated by
    /// middle dots. For example, a label of "  CI bot " with prefix "abc" on an active key gives
    /// "CI bot · abc · " followed by the ActiveKey text. key must be non-null, because it is
    /// dereferenced without a check.
    /// </summary>
    public static string KeyOption(McpApiKeyPublicInfo key)
    {
        // A null, empty or whitespace-only label falls back to the generic key option text. Any
        // other label is trimmed so that surrounding spaces do not appear in the option.
        var name = string.IsNullOrWhiteSpace(key.Label)
            ? WorkflowText.McpCapabilityExplorer_KeyOption
            : key.Label.Trim();
        // The status part comes from KeyStatus, so the option shows the same status wording as any
        // other place that calls KeyStatus.
        return $"{name} · {key.SecretPrefix} · {KeyStatus(key)}";
    }

    /// <summary>
    /// The order of checks decides the result. IsActive wins even when revocation or expiry
    /// timestamps are set, and a revoked key is reported as revoked even if it has also expired.
    /// </summary>
    public static string KeyStatus(McpApiKeyPublicInfo key)
    {
        if (key.IsActive)
        {
            return ActiveKey;
        }
        // Once the key is not active, a revocation timestamp with any value counts as revoked. The
        // timestamp is not compared with the current time.
        if (key.RevokedAtUtc.HasValue)
        {
            return RevokedKey;
        }
        // Expiry is compared with the current UTC clock, and the check includes the boundary. An
        // expiry equal to UtcNow counts as expired, while an expiry one minute ahead on an
        // inactive key falls through to inactive.
        if (key.ExpiresAtUtc.HasValue && key.ExpiresAtUtc.Value <= DateTime.UtcNow)
        {
            return ExpiredKey;
        }
        // This is reached for an inactive key that is neither revoked nor past its expiry,
        // including a key that has no expiry set.
        return InactiveKey;
    }

    /// <summary>
    /// Maps the three listed availability states to their labels. Any other value falls back to the
    /// neutral catalog text instead of throwing.
    /// </summary>
    public static string StateLabel(McpCapabilityAvailabilityState state) => state switch
    {
        McpCapabilityAvailabilityState.Available => Available,
        McpCapabilityAvailabilityState.Conditional => Conditional,
        McpCapabilityAvailabilityState.Blocked => Blocked,
        _ => NeutralCatalog
    };

    /// <summary>
    /// Each listed reason maps to its own explanation. A value missing from this switch gets the
    /// general reason text rather than an exception.
    /// </summary>
    public static string Reason(McpCapabilityAvailabilityReason reason) => reason switch
    {
        McpCapabilityAvailabilityReason.NoKeySelected => WorkflowText.McpCapabilityExplorer_Reason_NoKeySelected,
        McpCapabilityAvailabilityReason.GlobalMcpDisabled => WorkflowText.McpCapabilityExplorer_Reason_GlobalMcpDisabled,
        McpCapabilityAvailabilityReason.ProjectMcpDisabled => WorkflowText.McpCapabilityExplorer_Reason_ProjectMcpDisabled,
        McpCapabilityAvailabilityReason.KeyInactive => WorkflowText.McpCapabilityExplorer_Reason_KeyInactive,
        McpCapabilityAvailabilityReason.GlobalKeyProjectAccessDisabled => WorkflowText.McpCapabilityExplorer_Reason_GlobalKeyProjectAccessDisabled,
        McpCapabilityAvailabilityReason.TargetProjectRequired => WorkflowText.McpCapabilityExplorer_Reason_TargetProjectRequired,
        McpCapabilityAvailabilityReason.ProjectContextRequired => WorkflowText.McpCapabilityExplorer_Reason_ProjectContextRequired,
        McpCapabilityAvailabilityReason.AdministratorContextRequired => WorkflowText.McpCapabilityExplorer_Reason_AdministratorContextRequired,
        McpCapabilityAvailabilityReason.WritesDisabled => WorkflowText.McpCapabilityExplorer_Reason_WritesDisabled,
        McpCapabilityAvailabilityReason.PersonalProjectKeyRequired => WorkflowText.McpCapabilityExplorer_Reason_PersonalProjectKeyRequired,
        McpCapabilityAvailabilityReason.ProjectPermissionRequired => WorkflowText.McpCapabilityExplorer_Reason_ProjectPermissionRequired,
        McpCapabilityAvailabilityReason.ProjectFeatureDisabled => WorkflowText.McpCapabilityExplorer_Reason_ProjectFeatureDisabled,
        McpCapabilityAvailabilityReason.WriteCapabilityMissing => WorkflowText.McpCapabilityExplorer_Reason_WriteCapabilityMissing,
        _ => WorkflowText.McpCapabilityExplorer_Reason
    };

    /// <summary>
    /// Lists the same reason values as Reason, so each explained reason also gets a matching
    /// suggested next step. A reason added to only one of the two switches gets specific text there
    /// and the general fallback text in the other.
    /// </summary>
    public static string Recommendation(McpCapabilityAvailabilityReason reason) => reason switch
    {
        McpCapabilityAvailabilityReason.NoKeySelected => WorkflowText.McpCapabilityExplorer_Recommendation_NoKeySelected,
        McpCapabilityAvailabilityReason.GlobalMcpDisabled => WorkflowText.McpCapabilityExplorer_Recommendation_GlobalMcpDisabled,
        McpCapabilityAvailabilityReason.ProjectMcpDisabled => WorkflowText.McpCapabilityExplorer_Recommendation_ProjectMcpDisabled,
        McpCapabilityAvailabilityReason.KeyInactive => WorkflowText.McpCapabilityExplorer_Recommendation_KeyInactive,
        McpCapabilityAvailabilityReason.GlobalKeyProjectAccessDisabled => WorkflowText.McpCapabilityExplorer_Recommendation_GlobalKeyProjectAccessDisabled,
        McpCapabilityAvailabilityReason.TargetProjectRequired => WorkflowText.McpCapabilityExplorer_Recommendation_TargetProjectRequired,
        McpCapabilityAvailabilityReason.ProjectContextRequired => WorkflowText.McpCapabilityExplorer_Recommendation_ProjectContextRequired,
        McpCapabilityAvailabilityReason.AdministratorContextRequired => WorkflowText.McpCapabilityExplorer_Recommendation_AdministratorContextRequired,
        McpCapabilityAvailabilityReason.WritesDisabled => WorkflowText.McpCapabilityExplorer_Recommendation_WritesDisabled,
        McpCapabilityAvailabilityReason.PersonalProjectKeyRequired => WorkflowText.McpCapabilityExplorer_Recommendation_PersonalProjectKeyRequired,
        McpCapabilityAvailabilityReason.ProjectPermissionRequired => WorkflowText.McpCapabilityExplorer_Recommendation_ProjectPermissionRequired,
        McpCapabilityAvailabilityReason.ProjectFeatureDisabled => WorkflowText.McpCapabilityExplorer_Recommendation_ProjectFeatureDisabled,
        McpCapabilityAvailabilityReason.WriteCapabilityMissing => WorkflowText.McpCapabilityExplorer_Recommendation_WriteCapabilityMissing,
        _ => WorkflowText.McpCapabilityExplorer_Recommendation
    };
}
