/*
 * Carries the Admin page a user came from through admin links, POST forms and post-redirects, as
 * the adminFrom query parameter, so that a Back link can return to it. While a page renders, the
 * tag helper rewrites the href or action of admin-area anchors and post forms. AdminPageNavigation
 * works out the current page and the origin, and its filter admits only listed admin paths with a
 * small set of query keys. The result filter copies the origin onto RedirectToAction results of
 * POST requests that arrived with the parameter. Origin is taken from the query first, then for
 * GET from a same-host Referer, and otherwise from a fallback section page.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.AspNetCore.WebUtilities;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Http;

// Propagates the shown Admin page to admin links and POST forms so Back can return to it.
[HtmlTargetElement("a", Attributes = "asp-action")]
[HtmlTargetElement("a", Attributes = "href")]
[HtmlTargetElement("form")]
public sealed class AdminOriginTagHelper : TagHelper
{
    /// <summary>
    /// Razor injects the current ViewContext; HtmlAttributeNotBound stops markup from setting it.
    /// </summary>
    [HtmlAttributeNotBound, ViewContext] public ViewContext View { get; set; } = default!;
    /// <summary>
    /// A higher Order runs later, so an href or action that lower-ordered tag helpers generate from
    /// asp-action is already in the output attributes.
    /// </summary>
    public override int Order => 1000;

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        var request = View.HttpContext.Request;
        // Elements outside the Admin area, or carrying data-admin-back or a target attribute, are
        // left as written.
        if (!string.Equals(View.RouteData.Values["area"]?.ToString(), "Admin",
                StringComparison.OrdinalIgnoreCase) ||
            output.Attributes.ContainsName("data-admin-back") ||
            output.Attributes.ContainsName("target"))
            return;
        var isForm = output.TagName == "form";
        var attribute = isForm ? "action" : "href";
        var destination = output.Attributes[attribute]?.Value?.ToString();
        // Only destinations below PathBase + "/admin/" qualify. With PathBase "/app",
        // "/app/admin/smtp" passes, while "/app/admin" and external links are skipped.
        if (string.IsNullOrEmpty(destination) || !destination.StartsWith(request.PathBase + "/admin/",
                StringComparison.OrdinalIgnoreCase))
            return;
        var current = AdminPageNavigation.CurrentPage(request);
        var origin = AdminPageNavigation.Origin(request);
        // The fragment is dropped before filtering; target is null when the destination path is
        // not a listed page.
        var target = AdminPageNavigation.SafePage(request, destination.Split('#')[0]);
        if (isForm)
        {
            // A form with no method attribute, or with method get, gets no parameter.
            if (!string.Equals(output.Attributes["method"]?.Value?.ToString(), "post",
                    StringComparison.OrdinalIgnoreCase))
                return;
            // A form already on the real origin page must not reset its origin.
            if (current == null && !request.Query.ContainsKey(AdminPageNavigation.Parameter)) return;
        }
        else
        {
            // Both ends must be listed pages. On "/admin/users", a link to "/admin/users?page=2"
            // has the same path and keeps the inherited origin, while a link to "/admin/smtp" gets
            // "/admin/users?…" as its origin.
            if (target == null || current == null) return;
            // Links to another page carry the current page as their origin.
            if (!string.Equals(request.Path.Value?.TrimEnd('/'),
                    target.Split('?')[0][(request.PathBase.Value?.Length ?? 0)..],
                    StringComparison.OrdinalIgnoreCase)) origin = current;
        }
        // An origin equal to the admin root is not written, so the destination falls back through
        // its own rule in Origin.
        if (origin == request.PathBase + "/admin") return;
        output.Attributes.SetAttribute(attribute,
            QueryHelpers.AddQueryString(destination, AdminPageNavigation.Parameter, origin));
    }
}

/// <summary>
/// Pages holds the allowed paths relative to PathBase, compared case-insensitively and with no
/// trailing slash.
/// </summary>
public static class AdminPageNavigation
{
    public const string Parameter = "adminFrom";
    private static readonly HashSet<string> Pages = new(StringComparer.OrdinalIgnoreCase)
    {
        "/admin", "/admin/projects", "/admin/opened-projects", "/admin/users", "/admin/settings",
        "/admin/recovery", "/admin/smtp", "/admin/appearance", "/admin/encrypt-string",
        "/admin/update-check", "/admin/ci", "/admin/ai", "/admin/report-data-sources",
        "/admin/local-bridge-extension", "/admin/mcp/api-keys/manage",
        "/admin/mcp/project-api-keys", "/admin/mcp/capabilities", "/admin/system-health",
        "/admin/restore-rehearsal", "/admin/live-statistics", "/admin/log-files",
        "/admin/version-history", "/admin/info", "/admin/ai/usage",
        "/admin/ai/templates", "/admin/ai/template", "/admin/ai/setup",
        "/admin/ai/connection", "/admin/ai/knowledge-guidelines",
        "/admin/ai/health", "/admin/ai/governance", "/admin/ai/assignment",
        "/admin/ai/evaluation", "/admin/ai/chat-context", "/admin/ai/profile",
        "/admin/ai/project-glossary"
    };

    /// <summary>
    /// The fallback depends on the current path: "/admin/ai/template" gives "/admin/ai/templates",
    /// "/admin/ai/usage" gives "/admin/ai", and "/admin/users" gives "/admin", each prefixed with
    /// PathBase.
    /// </summary>
    public static string Origin(HttpRequest request)
    {
        var current = (request.Path.Value ?? "").TrimEnd('/');
        var fallback = request.PathBase + (current.Equals("/admin/ai/template", StringComparison.OrdinalIgnoreCase)
            ? "/admin/ai/templates"
            : current.StartsWith("/admin/ai/", StringComparison.OrdinalIgnoreCase) ? "/admin/ai" : "/admin");
        // Several adminFrom values pass null to SafePage, which yields null and therefore the
        // fallback.
        if (request.Query.TryGetValue(Parameter, out var shown))
            return SafePage(request, shown.Count == 1 ? shown.ToString() : null) ?? fallback;
        if (!HttpMethods.IsGet(request.Method)) return fallback;
        // Otherwise use a same-origin Referer that names another admin page.
        if (!Uri.TryCreate(request.Headers.Referer.ToString(), UriKind.Absolute, out var referer) ||
            !Uri.TryCreate(request.Scheme + "://" + request.Host, UriKind.Absolute, out var self) ||
            Uri.Compare(referer, self, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped,
                StringComparison.OrdinalIgnoreCase) != 0) return fallback;
        var page = SafePage(request, referer.PathAndQuery);
        // A Referer that filters to the current page, for example after a reload, is not taken as
        // the origin.
        return page == CurrentPage(request) ? fallback : page ?? fallback;
    }

    /// <summary>
    /// Yields null whenever the request path itself is not a listed page.
    /// </summary>
    public static string? CurrentPage(HttpRequest request) =>
        SafePage(request, request.PathBase + request.Path + request.QueryString);

    /// <summary>
    /// Returns a canonical PathBase-prefixed page or null. With PathBase "/app",
    /// "/app/admin/users/?page=2&amp;x=1" becomes "/app/admin/users?page=2", and "/apples/admin"
    /// fails because the remainder "les/admin" is not listed.
    /// </summary>
    public static string? SafePage(HttpRequest request, string? value)
    {
        if (string.IsNullOrEmpty(value) || value.Length > 8192 || value[0] != '/' || value.Contains('#') ||
            value.Contains('\\') || value.Any(char.IsControl)) return null;
        var query = value.IndexOf('?');
        var path = (query < 0 ? value : value[..query]).TrimEnd('/');
        var pathBase = request.PathBase.Value ?? "";
        if (!path.StartsWith(pathBase, StringComparison.OrdinalIgnoreCase) ||
            !Pages.Contains(path[pathBase.Length..])) return null;
        if (query < 0) return path;
        // Keep only benign identity parameters; recovery secrets and nested URLs are intentionally ignored.
        var values = QueryHelpers.ParseQuery(value[query..]);
        // Kept keys come out in this array's order, not the input order. Each is kept only when it
        // has one value of 1 to 256 characters with no control characters.
        foreach (var key in new[] { "id", "projectUnique", "keyId", "profileId", "connectionId",
                     "tab", "page", "q", "search" })
            if (values.TryGetValue(key, out var selected) && selected.Count == 1 && selected[0] is { Length: > 0 and <= 256 } parameter &&
                !parameter.Any(char.IsControl)) path = QueryHelpers.AddQueryString(path, key, parameter);
        return path;
    }
}

// POST-Redirect-GET redirects without an explicit return URL would lose context.
[AttributeUsage(AttributeTargets.Class)]
internal sealed class KeepAdminPageOriginAttribute : Microsoft.AspNetCore.Mvc.Filters.ResultFilterAttribute
{
    /// <summary>
    /// Acts only on a POST that already carried adminFrom and ends in RedirectToAction. The origin
    /// then comes from that query value, or from the fallback if the filter rejects it.
    /// </summary>
    public override void OnResultExecuting(Microsoft.AspNetCore.Mvc.Filters.ResultExecutingContext context)
    {
        var request = context.HttpContext.Request;
        if (!Microsoft.AspNetCore.Http.HttpMethods.IsPost(request.Method) ||
            context.Result is not Microsoft.AspNetCore.Mvc.RedirectToActionResult redirect ||
            !request.Query.ContainsKey(AdminPageNavigation.Parameter)) return;
        var target = context.HttpContext.RequestServices
            .GetRequiredService<Microsoft.AspNetCore.Mvc.Routing.IUrlHelperFactory>()
            .GetUrlHelper(context).Action(redirect.ActionName, redirect.ControllerName, redirect.RouteValues);
        // A redirect whose generated URL is null or not a listed page gets no origin. Otherwise
        // the origin becomes a route value, and URL generation emits it as a query parameter.
        if (AdminPageNavigation.SafePage(request, target) == null) return;
        (redirect.RouteValues ??= new Microsoft.AspNetCore.Routing.RouteValueDictionary())[
            AdminPageNavigation.Parameter] = AdminPageNavigation.Origin(request);
    }
}
