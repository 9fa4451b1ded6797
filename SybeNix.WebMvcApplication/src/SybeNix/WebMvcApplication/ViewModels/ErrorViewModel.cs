/*
 * Holds what the error page shows, and Resolve picks the area the page belongs to from the
 * original request path.
 */
namespace SybeNix.WebMvcApplication.ViewModels;

public sealed class ErrorViewModel
{
    public string? RequestId { get; init; }

    public string? ErrorMessage { get; init; }

    public string? TechnicalMessage { get; init; }

    public bool ShowRequestId => !string.IsNullOrEmpty(this.RequestId);

    /// <summary>
    /// A null StatusCode compares false, so only positive codes are shown.
    /// </summary>
    public bool ShowStatusCode => this.StatusCode > 0;

    public bool IsAjaxRequest { get; init; }

    public int? StatusCode { get; init; }

    public ErrorPageSurface Surface { get; init; }
}

public static class ErrorPageSurfaceResolver
{
    public static ErrorPageSurface Resolve(string? originalPath) =>
        StartsWithSegment(originalPath, "/admin")
            ? ErrorPageSurface.Admin
            : StartsWithSegment(originalPath, "/project")
                ? ErrorPageSurface.Project
                : ErrorPageSurface.Default;

    /// <summary>
    /// Only whole segments match, ignoring case: "/admin" and "/Admin/users" match, but
    /// "/administrator" does not. A null path matches nothing, so Resolve returns Default.
    /// </summary>
    private static bool StartsWithSegment(string? path, string segment) =>
        path?.Equals(segment, StringComparison.OrdinalIgnoreCase) == true ||
        path?.StartsWith(segment + "/", StringComparison.OrdinalIgnoreCase) == true;
}
