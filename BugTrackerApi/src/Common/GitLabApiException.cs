using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Resources;

namespace BugTrackerApi.Common;

/// <summary>Describes a redacted GitLab failure without carrying interface names or tokens.</summary>
public sealed class GitLabApiException : HttpRequestException
{
    /// <summary>
    /// The resource base name must match the embedded GitLab resource file; a reason with no entry
    /// there yields a null message.
    /// </summary>
    private static readonly ResourceManager Messages = new(
        "BugTrackerAPI.Implementations.GitLab.GitLabResources",
        typeof(GitLabApiException).Assembly
    );

    private GitLabApiException(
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

    internal static GitLabApiException ForConfiguration(string reason) => new(reason);
    internal static GitLabApiException InvalidResponse(Exception? inner = null) => new("InvalidResponse", inner: inner);
    internal static GitLabApiException ConnectionFailed(Exception inner) => new("ConnectionFailed", inner: inner);

    /// <summary>
    /// Unlike the GitHub mapping there is no rate-limit flag, 410 case or 3xx case, so these all
    /// become "RemoteFailure".
    /// </summary>
    internal static GitLabApiException Rejected(HttpStatusCode status) => new(status switch
    {
#if NETFRAMEWORK
        HttpStatusCode.BadRequest or (HttpStatusCode)422 /* UnprocessableEntity, not in net48 */ => "InvalidRequest",
#else
        HttpStatusCode.BadRequest or HttpStatusCode.UnprocessableEntity => "InvalidRequest",
#endif
        HttpStatusCode.Unauthorized => "Unauthorized",
        HttpStatusCode.Forbidden => "Forbidden",
        HttpStatusCode.NotFound => "NotFound",
        HttpStatusCode.RequestEntityTooLarge => "TooLarge",
#if NETFRAMEWORK
        (HttpStatusCode)429 /* TooManyRequests, not in net48 */ => "Throttled",
#else
        HttpStatusCode.TooManyRequests => "Throttled",
#endif
        _ => "RemoteFailure"
    }, status);
}
