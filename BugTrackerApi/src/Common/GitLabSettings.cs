using System;
using System.Globalization;

namespace BugTrackerApi.Common;

/// <summary>
/// Portable GitLab settings contract.
/// </summary>
public static class GitLabSettings
{
    /// <summary>Case-sensitive label names, matching the CSV representation already used by DORBEVAN.</summary>
    public const string LabelKey = "labels";
    /// <summary>Singular user identifier assignment.</summary>
    public const string AssigneeKey = "assignee_id";
    /// <summary>Multiple user identifier assignment.</summary>
    public const string AssigneesKey = "assignee_ids";
    /// <summary>Existing milestone identifier.</summary>
    public const string MilestoneKey = "milestone_id";

    /// <summary>Validates the explicit HTTP/HTTPS API endpoint and rejects credentials, query, or fragment data.</summary>
    public static bool IsValidBaseUrl(string address)
    {
        return TryGetBaseAddress(address, out _);
    }

    /// <summary>
    /// Parses 'ProjectId<c>#</c>IssueIID'. GitLab issue references are project-relative, so callers must
    /// persist this qualified value rather than treating either member as globally unique.
    /// </summary>
    public static bool TryParseQualifiedIssueReference(string? reference, out int projectId, out int iid)
    {
        projectId = 0;
        iid = 0;
        ReadOnlySpan<char> value = reference.AsSpan().Trim();
        // There is no prefix here: "12#34" gives project 12 and iid 34, and a leading '#' is
        // rejected.
        int separator = value.IndexOf('#');
        // projectId may already be set when the iid part fails; callers should rely only on the
        // return value.
        return separator > 0
            && TryParseId(value[..separator], out projectId)
            && TryParseId(value[(separator + 1)..], out iid);
    }

    internal static bool TryParseId(ReadOnlySpan<char> value, out int id)
        => int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out id) && id > 0;

    internal static bool TryGetBaseAddress(string? address, out Uri? root)
    {
        // Unlike GitHub, any path is allowed here, so a base URL with a sub-path is kept as is.
        if (Uri.TryCreate(address?.Trim(), UriKind.Absolute, out Uri? uri)
            && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp && uri.IsLoopback)
            && uri.UserInfo.Length == 0
            && uri.Query.Length == 0
            && uri.Fragment.Length == 0
            && uri.Host.Length > 0)
        {
            root = new Uri(uri.AbsoluteUri.TrimEnd('/') + "/");
            return true;
        }
        root = null;
        return false;
    }
}
