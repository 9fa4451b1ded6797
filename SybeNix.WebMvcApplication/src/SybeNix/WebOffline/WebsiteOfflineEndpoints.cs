/*
 * Maps anonymous endpoints that give the site an offline mode: a probe, a service-worker script
 * with its configuration prepended, a fallback HTML page, and that page's script and stylesheet.
 * Every response carries no-store and nosniff headers, so browsers keep none of them in the HTTP
 * cache. The worker script and the assets are read from embedded resources on every request.
 */
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SybeNix.WebOffline;

public static class WebsiteOfflineEndpoints
{
    /// <summary>
    /// Passed to the worker script as its version value.
    /// </summary>
    public const string Version = "20261121-1";
    /// <summary>
    /// The fixed value the probe endpoint returns as its marker.
    /// </summary>
    public const string ProbeMarker = "garravio-web-available-v1";

    public static void MapWebsiteOffline(this IEndpointRouteBuilder endpoints, WebsiteOfflineOptions options)
    {
        endpoints.MapGet("/_offline/probe", (HttpContext context) =>
        {
            NoStore(context);
            return Results.Json(new { marker = ProbeMarker });
        }).AllowAnonymous();

        endpoints.MapGet("/garravio-offline-sw.js", (HttpContext context) =>
        {
            NoStore(context);
            // A path base of "/app/" or "/app" gives "/app/". An empty or null base gives "/",
            // because null + "/" is "/".
            var scope = context.Request.PathBase.Value?.TrimEnd('/') + "/";
            // Allows the worker to register with the whole path base as its scope.
            context.Response.Headers["Service-Worker-Allowed"] = scope;
            // Normalizes route paths, so "/Projects/List/" becomes "projects/list".
            var routes = options.Routes.Select(route => new
            {
                path = route.Path.ToLowerInvariant().Trim('/'), query = route.QueryNames
            });
            var configuration = JsonSerializer.Serialize(new
            {
                basePath = scope, version = Version, applicationId = options.ApplicationId, routes
            });
            // The configuration is prepended as a const declaration, so worker.js can read
            // offlineConfig.
            return Results.Text("const offlineConfig = " + configuration + ";\n" + Asset("worker.js"),
                "text/javascript");
        }).AllowAnonymous();

        endpoints.MapGet("/_offline/offline.html", (HttpContext context) =>
        {
            NoStore(context);
            // The product name is HTML-encoded because it goes into both the title and the page
            // body.
            var title = HtmlEncoder.Default.Encode(options.ProductName);
            // English text is written inline, and each data-offline-text attribute names the key
            // of the string it shows.
            var localization = OfflineMarkup.Render(context.Request.PathBase.Value, "en", "light");
            var document = $$"""
                             <!doctype html><html lang="en"><head><meta charset="utf-8">
                             <meta name="viewport" content="width=device-width, initial-scale=1">
                             <meta name="robots" content="noindex"><title>{{title}}</title>{{localization}}</head>
                             <body class="garravio-offline-page" data-offline-fallback>
                             <main class="garravio-offline-card"><div class="garravio-offline-brand">{{title}}</div>
                             <div class="garravio-offline-symbol" aria-hidden="true">↻</div>
                             <h1 data-offline-text="Title">{{OfflineMarkup.English("Title")}}</h1><p data-offline-text="Description">{{OfflineMarkup.English("Description")}}</p>
                             <p class="garravio-offline-progress" role="status" aria-live="polite" id="garravio-offline-status"></p>
                             <button type="button" id="garravio-offline-retry" data-offline-text="Retry">{{OfflineMarkup.English("Retry")}}</button>
                             <p class="garravio-offline-note" data-offline-text="NoReplay">{{OfflineMarkup.English("NoReplay")}}</p>
                             </main></body></html>
                             """;
            return Results.Content(document, "text/html; charset=utf-8");
        }).AllowAnonymous();

        // Both assets share one handler shape, and the content type follows the file extension.
        foreach (var file in new[] { "offline.js", "offline.css" })
        {
            // The foreach variable is a fresh variable on each pass, so each endpoint captures and
            // serves its own file.
            endpoints.MapGet("/_offline/" + file, (HttpContext context) =>
            {
                NoStore(context);
                return Results.Text(Asset(file), file.EndsWith(".css", StringComparison.Ordinal)
                    ? "text/css"
                    : "text/javascript");
            }).AllowAnonymous();
        }
    }

    private static void NoStore(HttpContext context)
    {
        context.Response.Headers.CacheControl = "no-store";
        context.Response.Headers["X-Content-Type-Options"] = "nosniff";
    }

    private static string Asset(string file)
    {
        // Resource names are the fixed prefix plus the file name, and a missing resource throws
        // InvalidOperationException.
        using var stream = typeof(WebsiteOfflineEndpoints).Assembly
            .GetManifestResourceStream("SybeNix.WebOffline.Assets." + file)
            ?? throw new InvalidOperationException("Missing embedded offline asset: " + file);
        using var reader = new StreamReader(stream, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}

public sealed record OfflineRoute(string Path, string[] QueryNames);

public sealed record WebsiteOfflineOptions(
    string ApplicationId,
    string ProductName,
    OfflineRoute[] Routes);
