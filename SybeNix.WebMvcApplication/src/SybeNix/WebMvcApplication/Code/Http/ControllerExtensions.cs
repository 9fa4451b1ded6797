/*
 * Helpers that rebuild the full request URL, turn app-relative tilde paths into absolute URLs on
 * the current host, and collect client IP addresses from forwarding headers, falling back to the
 * connection address.
 */
using Microsoft.AspNetCore.Mvc;

namespace SybeNix.WebMvcApplication.Code.Http;

public static class ControllerExtensions
{
    public static string GetFullCurrentUrl(this ControllerBase controller)
    {
        var scheme = controller.Request.Scheme;
        var host = controller.Request.Host.Value;
        var path = controller.Request.Path.Value;
        var queryString = controller.Request.QueryString.Value;

        // The query string already includes its leading question mark, so it is appended directly;
        // with no query it is null and adds nothing.
        var fullUrl = $"{scheme}://{host}{path}{queryString}";
        return fullUrl;
    }

    public static string ReplaceTildeAbsolute(this ControllerBase controller, string url)
    {
        // Null, blank or non-tilde input is returned as is, except that null becomes an empty
        // string.
        if (string.IsNullOrWhiteSpace(url) || !url.StartsWith("~"))
        {
            return url ?? string.Empty;
        }

        var hostPart = $"{controller.Request.Scheme}://{controller.Request.Host}";
        var relativePart = controller.Url.Content(url);
        return hostPart + relativePart;
    }

    public static string[] GetClientIPAddresses(this ControllerBase controller)
    {
        var ipSet = new HashSet<string>();

        // Behind Proxy / Load Balancer: X-Forwarded-For can contain multiple IPs
        var forwardedFor = controller.HttpContext.Request.Headers["X-Forwarded-For"].FirstOrDefault();
        if (!string.IsNullOrEmpty(forwardedFor))
        {
            // Each comma-separated entry is trimmed, so a header of "a, b" yields a and b; the set
            // drops repeats across both headers.
            ipSet.UnionWith(forwardedFor.Split(',').Select(ip => ip.Trim()));
        }

        // NGINX can set X-Real-IP
        var realIp = controller.HttpContext.Request.Headers["X-Real-IP"].FirstOrDefault();
        if (!string.IsNullOrEmpty(realIp))
        {
            ipSet.Add(realIp.Trim());
        }

        // Fallback: Kestrel's direct remote IP (could be a proxy)
        if (!ipSet.Any())
        {
            // Reached only when neither forwarding header produced an entry.
            var directIp = controller.HttpContext.Connection.RemoteIpAddress?.ToString();
            if (!string.IsNullOrEmpty(directIp))
            {
                ipSet.Add(directIp);
            }
        }

        return ipSet.Distinct().ToArray();
    }
}
