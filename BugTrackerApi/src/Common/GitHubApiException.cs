using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Resources;

namespace BugTrackerApi.Common;

/// <summary>Describes a redacted GitHub failure without carrying interface names or tokens.</summary>
public sealed class GitHubApiException : HttpRequestException
{
    /// <summary>
    /// The resource base name must match the embedded GitHub resource file; a reason with no entry
    /// there yields a null message.
    /// </summary>
    private static readonly ResourceManager Messages = new(
        "BugTrackerAPI.Implementations.GitHub.GitHubResources",
        typeof(GitHubApiException).Assembly
    );

    /// <summary>
    /// The reason is a resource key, not display text; only the localized message, status and inner
    /// exception are kept.
    /// </summary>
    private GitHubApiException(
        string reason,
        HttpStatusCode? status = null,
        Exception? inner = null
#if NETFRAMEWORK
    ) : base(Messages.GetString(reason, CultureInfo.CurrentUICulture), inner) => StatusCode = status;

    // net48's HttpRequestException carries no status code.
    public HttpStatusCode? StatusCode { get; }
#else
    ) : base(Messages.GetString(reason, CultureInfo.CurrentUICulture), inner, status)
    {
    }
#endif

    internal static GitHubApiException ForConfiguration(string reason) => new(reason);
    internal static GitHubApiException InvalidResponse(Exception? inner = null) => new("InvalidResponse", inner: inner);
    internal static GitHubApiException ConnectionFailed(Exception inner) => new("ConnectionFailed", inner: inner);

    /// <summary>
    /// A 403 caused by rate limiting maps to "Throttled" like a 429, so callers can treat both the
    /// same way.
    /// </summary>
    internal static GitHubApiException Rejected(HttpStatusCode status, bool rateLimited = false)
    {
        // Specific statuses are matched before the 3xx range, and anything unlisted, including
        // 5xx, becomes "RemoteFailure".
        string reason = status switch
        {
#if NETFRAMEWORK
            HttpStatusCode.BadRequest or (HttpStatusCode)422 /* UnprocessableEntity, not in net48 */ => "InvalidRequest",
#else
            HttpStatusCode.BadRequest or HttpStatusCode.UnprocessableEntity => "InvalidRequest",
#endif
            HttpStatusCode.Unauthorized => "Unauthorized",
            HttpStatusCode.Forbidden => rateLimited ? "Throttled" : "Forbidden",
            HttpStatusCode.NotFound => "NotFound",
            HttpStatusCode.Gone => "IssuesDisabled",
            HttpStatusCode.RequestEntityTooLarge => "TooLarge",
#if NETFRAMEWORK
            (HttpStatusCode)429 /* TooManyRequests, not in net48 */ => "Throttled",
#else
            HttpStatusCode.TooManyRequests => "Throttled",
#endif
            >= (HttpStatusCode)300 and < (HttpStatusCode)400 => "RedirectRejected",
            _ => "RemoteFailure"
        };
        return new(reason, status);
    }
}
