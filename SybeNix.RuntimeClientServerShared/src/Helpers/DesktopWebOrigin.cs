/*
 * Decides whether desktop navigation URLs stay inside a configured backend and which backend page
 * they lead to. Contains is the common gate: both URLs must pass TryHttpUri, then scheme, host and
 * port must match and the unescaped path must equal or sit below the backend path. ViewDestination
 * follows the first returnUrl query value, resolved against the navigation URL, and accepts it
 * only under /desktop/views/. PrintDestination tries ViewDestination first, then accepts only a
 * query-free /desktop/resources/<64 hex digits>/preview.html URL. IsProjectLogin compares against
 * the backend's /project/account/login path case-insensitively, ignoring a trailing slash.
 */
using System.Net;

namespace SybeNix.RuntimeClientServerShared.Helpers;

public static class DesktopWebOrigin
{
    public static string? PrintDestination(string backend, string navigationUrl)
    {
        var view = ViewDestination(backend, navigationUrl);
        if (view != null) return view;
        var prefix = backend.TrimEnd('/') + "/desktop/resources/";
        if (!Contains(prefix, navigationUrl)) return null;
        var uri = new Uri(navigationUrl);
        // With no query allowed, GetLeftPart(Query) below returns the URL without its fragment.
        if (uri.Query.Length != 0) return null;
        var path = new Uri(prefix).AbsolutePath;
        if (!uri.AbsolutePath.StartsWith(path, StringComparison.Ordinal)) return null;
        // A valid remainder splits into exactly the hash segment and preview.html; any extra or
        // missing segment changes the part count.
        var parts = uri.AbsolutePath[path.Length..].Split('/');
        if (parts.Length != 2 || parts[1] != "preview.html" || parts[0].Length != 64 ||
            !Array.TrueForAll(parts[0].ToCharArray(), Uri.IsHexDigit)) return null;
        return uri.GetLeftPart(UriPartial.Query);
    }

    public static string? ViewDestination(string backend, string navigationUrl)
    {
        if (!Contains(backend, navigationUrl)) return null;
        var uri = new Uri(navigationUrl);
        foreach (var segment in uri.Query.TrimStart('?').Split('&'))
            if (segment.StartsWith("returnUrl=", StringComparison.Ordinal))
            {
                // Skips the ten characters of "returnUrl="; without such a segment the navigation
                // URL itself is checked below.
                var raw = WebUtility.UrlDecode(segment[10..]);
                if (!Uri.TryCreate(uri, raw, out var returned)) return null;
                uri = returned;
                break;
            }
        return Contains(backend.TrimEnd('/') + "/desktop/views/", uri.AbsoluteUri) ? uri.AbsoluteUri : null;
    }

    public static bool IsProjectLogin(string backend, string destination) =>
        Contains(backend, destination) &&
        string.Equals(new Uri(destination).AbsolutePath.TrimEnd('/'),
            new Uri(backend.TrimEnd('/') + "/project/account/login").AbsolutePath,
            StringComparison.OrdinalIgnoreCase);

    public static bool Contains(string serverUrl, string destination)
    {
        if (!TryHttpUri(serverUrl, out var server) || !TryHttpUri(destination, out var candidate)) return false;
        if (!string.Equals(server.Scheme, candidate.Scheme, StringComparison.OrdinalIgnoreCase) ||
            !string.Equals(server.IdnHost, candidate.IdnHost, StringComparison.OrdinalIgnoreCase) ||
            server.Port != candidate.Port) return false;
        // Comparing against root plus "/" keeps a backend at /app from matching /application.
        var root = Uri.UnescapeDataString(server.AbsolutePath).TrimEnd('/');
        var path = Uri.UnescapeDataString(candidate.AbsolutePath);
        return string.Equals(path, root, StringComparison.Ordinal) ||
            path.StartsWith(root + "/", StringComparison.Ordinal);
    }

    private static bool TryHttpUri(string? value, out Uri uri)
    {
        uri = null!;
        // Backslashes, control characters, non-http schemes and user info in the URL all fail the
        // check.
        if (string.IsNullOrWhiteSpace(value) || value.Contains('\\') ||
            value.IndexOfAny(['\r', '\n', '\t']) >= 0 || !Uri.TryCreate(value, UriKind.Absolute, out var created) ||
            created.Scheme is not ("http" or "https") || !string.IsNullOrEmpty(created.UserInfo)) return false;
        var escaped = created.AbsolutePath;
        // Encoded slash, backslash or percent are refused before unescaping, so unescaping cannot
        // create new separators or a second decoding layer.
        if (escaped.Contains("%2f", StringComparison.OrdinalIgnoreCase) ||
            escaped.Contains("%5c", StringComparison.OrdinalIgnoreCase) ||
            escaped.Contains("%25", StringComparison.OrdinalIgnoreCase)) return false;
        var path = Uri.UnescapeDataString(escaped);
        if (path.IndexOfAny(['\0', '\r', '\n', '\t']) >= 0 ||
            Array.Exists(path.Split('/'), s => s is "." or "..")) return false;
        uri = created;
        return true;
    }
}
