/*
 * Describes the admin overview of project MCP API keys. It holds the global switch and aggregate
 * counts, plus one row per key that joins project, user and key lifecycle fields.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminProjectMcpApiKeysViewModel
{
    public bool GlobalMcpEnabled { get; set; }

    public int ProjectCount { get; set; }

    public int UnresolvedProjectCount { get; set; }

    public int ActiveKeyCount { get; set; }

    /// <summary>
    /// Defaults to an empty list, so a page with no keys renders without null checks.
    /// </summary>
    public IReadOnlyList<AdminProjectMcpApiKeyInListViewModel> Keys { get; set; }
        = Array.Empty<AdminProjectMcpApiKeyInListViewModel>();
}

public sealed class AdminProjectMcpApiKeyInListViewModel
{
    public string ProjectName { get; set; }

    public string ProjectUniqueId { get; set; } = string.Empty;

    public string ProjectFolderPath { get; set; }

    public bool ProjectMcpEnabled { get; set; }

    public int UserId { get; set; }

    public string UserName { get; set; }

    public string UserSamName { get; set; }

    public string UserEmail { get; set; }

    public bool UserIsActive { get; set; }

    public string Label { get; set; }

    /// <summary>
    /// Only a prefix of the secret is carried, never the full key.
    /// </summary>
    public string SecretPrefix { get; set; } = string.Empty;

    public DateTime CreatedAtUtc { get; set; }

    /// <summary>
    /// Expiry, revocation and last use are nullable. IsActive is a separate settable flag and is
    /// not computed from them here.
    /// </summary>
    public DateTime? ExpiresAtUtc { get; set; }

    public DateTime? RevokedAtUtc { get; set; }

    public DateTime? LastUsedAtUtc { get; set; }

    public int UseCount { get; set; }

    public bool IsActive { get; set; }
}
