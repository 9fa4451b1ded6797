using Microsoft.AspNetCore.Http;
using SybeNix.WebMvcApplication.Code.Http;

namespace SybeNix.WebMvcApplication.Areas.Client.Code;

/// <summary>
/// Shared parts of the services the Windows client calls.
/// </summary>
public static class BaseWindowsClientServiceController
{
    /// <summary>
    /// The server's root URL as the client reached it, e.g. "http://127.0.0.1:5080/".
    /// </summary>
    public static string GetBaseUrl(HttpContext httpContext) => httpContext.ReplaceTildeAbsolute("~/");
}
