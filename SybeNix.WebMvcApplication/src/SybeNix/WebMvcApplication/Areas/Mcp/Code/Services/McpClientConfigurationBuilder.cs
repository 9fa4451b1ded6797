namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

/// <summary>
/// Creates the bounded TOML an MCP client can install without exposing or mutating external CLI configuration.
/// </summary>
public static class McpClientConfigurationBuilder
{
    public const string PlaceholderSecret = "garravio_mcp_...";

    public static string CreateToml(
        string serverName,
        string mcpUrl,
        string secret,
        string? projectUniqueId = null)
    {
        // Header values are escaped for TOML basic strings; only backslash and double quote are
        // handled.
        var lines = new List<string>(2)
        {
            $"\"Authorization\" = \"Bearer {EscapeTomlString(secret)}\""
        };
        // The project header is added only for a non-blank id, which limits the list to the two
        // entries it was sized for.
        if (!string.IsNullOrWhiteSpace(projectUniqueId))
        {
            lines.Add($"\"X-GARRAVIO-Project-UniqueId\" = \"{EscapeTomlString(projectUniqueId)}\"");
        }

        return string.Join(Environment.NewLine,
            $"[mcp_servers.{EscapeServerName(serverName)}]",
            $"url = \"{EscapeTomlString(mcpUrl)}\"",
            $"http_headers = {{ {string.Join(", ", lines)} }}");
    }

    /// <summary>
    /// A blank name falls back to the default, and any character other than an ASCII letter, digit, '_' or
    /// '-' becomes '_', so "my server" becomes "my_server" and stays a bare TOML key.
    /// </summary>
    private static string EscapeServerName(string value)
    {
        value = string.IsNullOrWhiteSpace(value) ? "sybenix_management" : value.Trim();
        return new string(value.Select(c => c is (>= 'a' and <= 'z') or (>= 'A' and <= 'Z') or (>= '0' and <= '9') or '_' or '-' ? c : '_').ToArray());
    }

    private static string EscapeTomlString(string? value)
        => (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
}
