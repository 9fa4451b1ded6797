using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace SybeNix.WebMvcApplication.Code.Helper;

/// <summary>URLs the views write into their scripts.</summary>
public static class UrlHelperExtensions
{
    /// <summary>
    /// The action's URL with an integer route value standing in for the id that the script fills in (the views pass
    /// int.MaxValue, which the script replaces).
    /// </summary>
    public static string ActionWithIntegerRoutePlaceholder(this IUrlHelper url, string action, string controller, object values)
        => url.Action(action, controller, values) ?? string.Empty;

    /// <summary>A content path with the file's version appended (as asp-append-version does), so that caches pick up changes.</summary>
    public static string VersionedContent(this IUrlHelper url, string contentPath)
    {
        var context = url.ActionContext.HttpContext;
        return context.RequestServices.GetRequiredService<IFileVersionProvider>().AddFileVersionToPath(context.Request.PathBase, contentPath);
    }
}
