/*
 * Adds no-store caching, no-referrer, noindex, nosniff and a same-origin Content-Security-Policy
 * to responses under the acceptance, shared-status and guest-testing paths, then passes the
 * request on. The header logic is a public static method, so controllers can apply the same set
 * directly.
 */
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Services;

public sealed class AcceptanceInvitationSecurityMiddleware(RequestDelegate next)
{
    public Task InvokeAsync(HttpContext context)
    {
        // StartsWithSegments matches whole segments, ignoring case, so "/Acceptance/x" matches but
        // "/acceptancex" does not.
        if (context.Request.Path.StartsWithSegments("/acceptance") ||
            context.Request.Path.StartsWithSegments("/shared-status") ||
            context.Request.Path.StartsWithSegments("/guest-testing"))
            ApplyHeaders(context.Response);
        return next(context);
    }

    public static void ApplyHeaders(HttpResponse response)
    {
        response.Headers.CacheControl = "no-store, max-age=0";
        response.Headers.Pragma = "no-cache";
        response.Headers["Referrer-Policy"] = "no-referrer";
        response.Headers["X-Robots-Tag"] = "noindex";
        response.Headers["X-Content-Type-Options"] = "nosniff";
        response.Headers["Content-Security-Policy"] =
            "default-src 'self'; script-src 'self'; style-src 'self'; img-src 'self' data:; " +
            "font-src 'self'; frame-ancestors 'none'; form-action 'self'; base-uri 'none'";
    }
}
