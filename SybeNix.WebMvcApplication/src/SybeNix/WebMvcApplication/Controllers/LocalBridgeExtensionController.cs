/*
 * Serves the Local Bridge browser extension package and its companion files anonymously under
 * local-bridge/extension. Each action rebuilds the hosting info from the artifact under the
 * content root and the configured extension settings. Missing files are answered with 404 and an
 * unready configuration with 503. Otherwise the content goes out with a five-minute public cache
 * header.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using SybeNix.WebMvcApplication.Code.LocalBridge;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Controllers;

[ApiController]
[AllowAnonymous]
[Route("local-bridge/extension")]
public sealed class LocalBridgeExtensionController : ControllerBase
{
    AppSettings settings;
    IWebHostEnvironment webHostEnvironment;
    ILogger<LocalBridgeExtensionController> logger;

    public LocalBridgeExtensionController(AppSettings settings, IWebHostEnvironment webHostEnvironment, ILogger<LocalBridgeExtensionController> logger)
    {
        this.settings = settings;
        this.webHostEnvironment = webHostEnvironment;
        this.logger = logger;
    }

    [HttpGet("updates.xml")]
    public IActionResult Updates()
    {
        if (!TryGetHostingInfo(out var hostingInfo, out var errorResult))
            return errorResult!;
        SetShortPublicCacheHeaders();
        return Content(hostingInfo!.CreateUpdateManifest(), "application/xml; charset=utf-8");
    }

    [HttpGet("sybenix-local-bridge.crx")]
    public IActionResult Crx()
    {
        if (!TryGetHostingInfo(out var hostingInfo, out var errorResult))
            return errorResult!;
        // The CRX's SHA-256 value, in quotes, serves as a strong ETag, so a client that already
        // holds this build gets a 304 with no body.
        var etag = "\"" + hostingInfo!.Artifact.CrxSha256 + "\"";
        SetShortPublicCacheHeaders();
        // The ETag is set before the 304 check, so the not-modified response carries it too.
        Response.Headers.ETag = etag;
        // A header value must equal the tag exactly, so weak tags or several tags in one
        // comma-separated value do not match.
        if (Request.Headers.IfNoneMatch.Any(value => value == etag))
            return StatusCode(StatusCodes.Status304NotModified);
        Response.Headers.XContentTypeOptions = "nosniff";
        return File(hostingInfo.Artifact.CrxContent, "application/x-chrome-extension");
    }

    [HttpGet("SHA256SUMS.txt")]
    public IActionResult Checksums()
    {
        if (!TryGetHostingInfo(out var hostingInfo, out var errorResult))
            return errorResult!;
        SetShortPublicCacheHeaders();
        return Content(hostingInfo!.Artifact.ChecksumsText, "text/plain; charset=utf-8");
    }

    [HttpGet("extension-metadata.json")]
    public IActionResult Metadata()
    {
        if (!TryGetHostingInfo(out var hostingInfo, out var errorResult))
            return errorResult!;
        SetShortPublicCacheHeaders();
        return Content(hostingInfo!.Artifact.MetadataJson, "application/json; charset=utf-8");
    }

    [HttpGet("README-DE.md")]
    public IActionResult Readme()
    {
        if (!TryGetHostingInfo(out var hostingInfo, out var errorResult))
            return errorResult!;
        SetShortPublicCacheHeaders();
        return Content(hostingInfo!.CreateGermanReadme(), "text/markdown; charset=utf-8");
    }

    /// <summary>
    /// No copy is kept between requests, so the artifact is read and the hosting info built again
    /// for every call.
    /// </summary>
    bool TryGetHostingInfo(out LocalBridgeExtensionHostingInfo? hostingInfo, out IActionResult? errorResult)
    {
        try
        {
            var artifact = LocalBridgeExtensionArtifactReader.Read(webHostEnvironment.ContentRootPath);
            hostingInfo = LocalBridgeExtensionHostingInfo.Create(settings.LocalBridgeExtension, artifact);
            errorResult = null;
            return true;
        }
        catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException)
        {
            // A missing file or directory means the package is not installed, which is logged as a
            // warning and answered with 404.
            logger.LogWarning(ex, "The web-hosted Local Bridge extension is not installed.");
            hostingInfo = null;
            errorResult = StatusCode(StatusCodes.Status404NotFound, "The Local Bridge extension package is not installed on this web host.");
            return false;
        }
        catch (Exception ex) when (ex is InvalidDataException or InvalidOperationException or System.Text.Json.JsonException)
        {
            // Corrupt artifact data, invalid state or unreadable JSON are treated as not ready and
            // answered with 503.
            logger.LogWarning(ex, "The web-hosted Local Bridge extension is not ready.");
            hostingInfo = null;
            errorResult = StatusCode(StatusCodes.Status503ServiceUnavailable, "The Local Bridge extension hosting configuration is not ready.");
            return false;
        }
    }

    /// <summary>
    /// Allows public caching for five minutes, and no-transform tells intermediaries not to alter
    /// the payloads.
    /// </summary>
    void SetShortPublicCacheHeaders()
        => Response.Headers[Microsoft.Net.Http.Headers.HeaderNames.CacheControl] = "public,max-age=300,no-transform";
}
