/*
 * Defines the settings keys for labels, assignees and milestone, checks a GitHub API base address,
 * and converts issue references between the 'github:repositoryId#issueNumber' text and its two
 * positive integer ids. FormatIssueReference and TryParseQualifiedIssueReference share the prefix
 * and TryParseId, so formatting two positive ids and parsing the result gives back the same pair.
 */
using System;
using System.Globalization;

namespace BugTrackerApi.Common;

/// <summary>Canonical GitHub settings and endpoint contract.</summary>
public static class GitHubSettings
{
    /// <summary>Case-sensitive label names, matching the CSV representation used by DORBEVAN.</summary>
    public const string LabelKey = "labels";
    /// <summary>Case-sensitive assignee login names.</summary>
    public const string AssigneesKey = "assignees";
    /// <summary>Existing numeric repository milestone identifier.</summary>
    public const string MilestoneKey = "milestone";

    private const string ReferencePrefix = "github:";

    /// <summary>Validates the explicit HTTPS API endpoint or loopback HTTP test endpoint.</summary>
    public static bool IsValidBaseUrl(string address) => TryGetBaseAddress(address, out _);

    /// <summary>
    /// Parses '<c>github:</c>repositoryDatabaseId<c>#</c>issueNumber'.
    /// </summary>
    public static bool TryParseQualifiedIssueReference(string? reference, out int repositoryId, out int issueNumber)
    {
        repositoryId = 0;
        issueNumber = 0;
        // A null reference becomes an empty span and fails the prefix check, and the prefix match
        // ignores case, so 'GitHub:42#7' is accepted as repository 42, issue 7.
        ReadOnlySpan<char> value = reference.AsSpan().Trim();
        if (!value.StartsWith(ReferencePrefix.AsSpan(), StringComparison.OrdinalIgnoreCase)) return false;
        value = value[ReferencePrefix.Length..];
        // The first '#' splits the ids: '#7' fails because the repository part is empty, and
        // '42#7#1' fails because '7#1' is not a number.
        int separator = value.IndexOf('#');
        if (separator <= 0
            || !TryParseId(value[..separator], out int parsedRepositoryId)
            || !TryParseId(value[(separator + 1)..], out int parsedIssueNumber)) return false;
        repositoryId = parsedRepositoryId;
        issueNumber = parsedIssueNumber;
        return true;
    }

    internal static string FormatIssueReference(int repositoryId, int issueNumber)
        => FormattableString.Invariant($"{ReferencePrefix}{repositoryId}#{issueNumber}");

    /// <summary>
    /// NumberStyles.None allows digits only and zero is refused, so '007' gives 7 but '+7', ' 7'
    /// and '0' fail.
    /// </summary>
    internal static bool TryParseId(ReadOnlySpan<char> value, out int id)
        => int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out id) && id > 0;

    internal static bool TryGetBaseAddress(string? address, out Uri? root)
    {
        root = null;
        if (!Uri.TryCreate(address?.Trim(), UriKind.Absolute, out Uri? uri)
            || (uri.Scheme != Uri.UriSchemeHttps && (uri.Scheme != Uri.UriSchemeHttp || !uri.IsLoopback))
            || uri.UserInfo.Length != 0
            || uri.Query.Length != 0
            || uri.Fragment.Length != 0
            || uri.Host.Length == 0
            || uri.AbsolutePath != "/") return false;
        if (uri.IdnHost.Equals("github.com", StringComparison.OrdinalIgnoreCase))
        {
            if (!uri.IsDefaultPort) return false;
            root = new Uri("https://github.com/");
            return true;
        }
        root = uri;
        return true;
    }
}
