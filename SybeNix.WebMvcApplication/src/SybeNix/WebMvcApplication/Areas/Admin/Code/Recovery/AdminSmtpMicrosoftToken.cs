/*
 * Gets an OAuth 2.0 client-credentials access token from the Microsoft identity platform for
 * Office 365 SMTP sign-in. One overload uses a shared client, and the other takes any HttpClient.
 * Credentials are checked before any request is sent. The response must be a JSON object with a
 * Bearer token_type and a non-blank access_token.
 */
using System.Net.Http.Headers;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;

internal static class AdminSmtpMicrosoftToken
{
    /// <summary>
    /// One static client is reused across calls. It follows no redirects, keeps no cookies,
    /// replaces pooled connections after 10 minutes, and throws when a buffered body exceeds 65,536
    /// bytes.
    /// </summary>
    private static readonly HttpClient Client = new(new SocketsHttpHandler
    {
        AllowAutoRedirect = false, UseCookies = false,
        PooledConnectionLifetime = TimeSpan.FromMinutes(10)
    }) { MaxResponseContentBufferSize = 65_536 };

    internal static Task<string> GetAsync(string tenantId, string clientId, string clientSecret,
        CancellationToken token) => GetAsync(Client, tenantId, clientId, clientSecret, token);

    internal static async Task<string> GetAsync(HttpClient http, string tenantId, string clientId, string clientSecret,
        CancellationToken token)
    {
        // Both IDs must be nonzero GUIDs in hyphenated "D" form and the secret must not be blank;
        // otherwise the method throws before any network call.
        if (!Guid.TryParseExact(tenantId, "D", out var tenant) || tenant == Guid.Empty ||
            !Guid.TryParseExact(clientId, "D", out var client) || client == Guid.Empty || string.IsNullOrWhiteSpace(clientSecret))
            throw new InvalidOperationException("Invalid Microsoft 365 SMTP application credentials.");
        // The reparsed GUID is sent in canonical form, and the ".default" scope requests the
        // permissions already granted to the app for outlook.office365.com.
        using var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = client.ToString("D"), ["client_secret"] = clientSecret,
            ["scope"] = "https://outlook.office365.com/.default", ["grant_type"] = "client_credentials"
        });
        using var response = await http.PostAsync($"https://login.microsoftonline.com/{tenant:D}/oauth2/v2.0/token",
            form, token);
        // Any non-success status throws HttpRequestException; a body that is not JSON makes
        // JsonDocument.Parse throw.
        response.EnsureSuccessStatusCode();
        var bytes = await response.Content.ReadAsByteArrayAsync(token);
        using var document = JsonDocument.Parse(bytes);
        var root = document.RootElement;
        if (root.ValueKind != JsonValueKind.Object ||
            !root.TryGetProperty("token_type", out var type) || type.ValueKind != JsonValueKind.String ||
            !string.Equals(type.GetString(), "Bearer", StringComparison.OrdinalIgnoreCase) ||
            !root.TryGetProperty("access_token", out var value) || value.ValueKind != JsonValueKind.String ||
            string.IsNullOrWhiteSpace(value.GetString()))
            throw new InvalidDataException("Invalid Microsoft 365 SMTP token response.");
        return value.GetString()!;
    }
}
