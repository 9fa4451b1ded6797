/*
 * Stores triage state for a project's failure groups as one JSON dictionary in the project
 * settings, keyed by group ID. Read and Save both go through ReadDocument, which loads the single
 * settings row and rejects the whole document if any entry breaks the field rules. Save validates
 * its input first. Then, inside a ReleaseReviewTransaction, it rereads the document, checks the
 * caller's expected revision, replaces the group's entry with the next revision, and writes the
 * serialized dictionary before committing. Caps limit the document to 2000 entries and 4 MiB of
 * characters.
 */
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.RuntimeClientServerShared.QualityReports;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.FailureGroups;

public static class FailureGroupTriageStore
{
    /// <summary>
    /// These public limits are checked again on every stored entry through IsValidTicketUrl and
    /// IsException.
    /// </summary>
    public const int MaximumTicketUrlLength = 2048;
    public const int MaximumExceptionReasonLength = 1000;
    private const int MaximumEntries = 2000;
    private const int MaximumDocumentLength = 1024 * 1024 * 4;

    /// <summary>
    /// With these options, duplicate or unknown properties and missing required constructor
    /// parameters make deserialization throw JsonException, and nesting deeper than 4 is refused.
    /// ReadDocument turns any JsonException into FailureGroupTriageUnavailable.
    /// </summary>
    private static readonly JsonSerializerOptions jsonOptions = new()
    {
        AllowDuplicateProperties = false,
        MaxDepth = 4,
        RespectRequiredConstructorParameters = true,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow
    };

    /// <summary>
    /// One key per project, built from its UniqueID formatted as 32 digits without hyphens.
    /// </summary>
    private static string SettingsKey(Project project) =>
        "FailureGroupTriageV1." + project.UniqueID.ToString("N");

    /// <summary>
    /// Returns an empty dictionary when no document is stored, and throws InvalidOperationException
    /// when the stored document is malformed.
    /// </summary>
    public static IReadOnlyDictionary<string, FailureGroupTriage> Read(Project project) =>
        ReadDocument(project);

    /// <summary>
    /// Uses optimistic concurrency: ExpectedRevision is the revision the caller last read, and 0
    /// means no entry is expected yet. Returns the stored entry, whose revision is one higher.
    /// </summary>
    public static FailureGroupTriage Save(
        Project project, string groupId, FailureGroupTriageChange change, int actorId, DateTime nowUtc)
    {
        if (!IsGroupId(groupId))
        {
            throw new ArgumentException("Invalid group ID.", nameof(groupId));
        }
        ArgumentNullException.ThrowIfNull(change);
        ArgumentOutOfRangeException.ThrowIfNegative(change.ExpectedRevision);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(actorId);
        // Local and Unspecified kinds are refused, and so is the default DateTime.MinValue.
        if (nowUtc.Kind != DateTimeKind.Utc || nowUtc == DateTime.MinValue)
        {
            throw new ArgumentException("A UTC timestamp is required.", nameof(nowUtc));
        }
        // A null assignee is allowed; only IDs of zero or below fail.
        if (change.AssigneeId is <= 0)
        {
            throw new ArgumentException("Invalid assignee.", nameof(change.AssigneeId));
        }
        if (!IsStatus(change.Status))
        {
            throw new ArgumentException("Invalid triage status.", nameof(change.Status));
        }
        // An empty URL is normalized to null, which IsValidTicketUrl accepts.
        var ticketUrl = string.IsNullOrEmpty(change.TicketUrl) ? null : change.TicketUrl;
        if (!IsValidTicketUrl(ticketUrl))
        {
            throw new ArgumentException("Invalid ticket URL.", nameof(change.TicketUrl));
        }
        // The reason is trimmed before validation, so "  x  " is stored as "x".
        var reason = string.IsNullOrWhiteSpace(change.ExceptionReason)
            ? null
            : change.ExceptionReason.Trim();
        if (!IsException(change.ExceptionUntilUtc, reason))
        {
            throw new ArgumentException(
                "An exception requires a UTC expiry and a reason.", nameof(change.ExceptionUntilUtc));
        }

        // The read, the revision check and the write all happen inside one transaction.
        using (var transaction = new ReleaseReviewTransaction(project))
        {
            var current = ReadDocument(project);
            var currentValue = current.GetValueOrDefault(groupId);
            var currentRevision = currentValue?.Revision ?? 0;
            // Example: the stored revision is 3 and the caller expected 2. The conflict exception
            // carries 3 so the caller can reload.
            if (currentRevision != change.ExpectedRevision)
            {
                throw new FailureGroupTriageConflictException(currentRevision);
            }
            // The expiry window applies only when the expiry or the reason differs from the stored
            // one, so resaving an unchanged exception passes even after it has expired. A new or
            // changed exception must end after nowUtc and no more than 365 days later.
            if (change.ExceptionUntilUtc is DateTime until
                && (until != currentValue?.ExceptionUntilUtc
                    || reason != currentValue?.ExceptionReason)
                && (until <= nowUtc || until - nowUtc > TimeSpan.FromDays(365)))
            {
                throw new ArgumentException(
                    "A new exception must expire within the next 365 days.",
                    nameof(change.ExceptionUntilUtc));
            }
            // The entry cap blocks only new groups. Existing groups can still be updated when 2000
            // entries are stored.
            if (currentValue == null && current.Count >= MaximumEntries)
            {
                throw new InvalidOperationException("FailureGroupTriageLimit");
            }

            // checked makes a revision past int.MaxValue throw OverflowException instead of
            // wrapping.
            var updated = new FailureGroupTriage(
                checked(currentRevision + 1), change.AssigneeId, change.Status, ticketUrl,
                change.ExceptionUntilUtc, reason, nowUtc, actorId);
            current[groupId] = updated;
            // The whole dictionary is serialized, and the size limit counts string characters.
            var serialized = JsonSerializer.Serialize(current, jsonOptions);
            if (serialized.Length > MaximumDocumentLength)
            {
                throw new InvalidOperationException("FailureGroupTriageLimit");
            }
            var settings = new PersistentDynamicSettings(
                project, project, false, PersistentDynamicSettings.SettingsModes.Global);
            settings[SettingsKey(project)] = serialized;
            transaction.Commit();
            return updated;
        }
    }

    /// <summary>
    /// Null means no ticket and is valid. Otherwise the URL must be an absolute, well-formed https
    /// URL of at most 2048 characters, with no query, fragment, whitespace, control characters or
    /// user info.
    /// </summary>
    public static bool IsValidTicketUrl(string? url)
    {
        if (url == null)
        {
            return true;
        }
        if (url.Length > MaximumTicketUrlLength
            || !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
            || url.Contains('?') || url.Contains('#')
            || url.Any(c => char.IsWhiteSpace(c) || char.IsControl(c))
            || !Uri.TryCreate(url, UriKind.Absolute, out var uri)
            || !uri.IsWellFormedOriginalString()
            || uri.Host.Length == 0
            || uri.UserInfo.Length != 0)
        {
            return false;
        }

        var authority = url.AsSpan("https://".Length);
        var separator = authority.IndexOf('/');
        if (separator >= 0)
        {
            authority = authority[..separator];
        }
        return !authority.Contains('@');
    }

    private static Dictionary<string, FailureGroupTriage> ReadDocument(Project project)
    {
        var querier = project.DataQuerier;
        // TOP 2 lets a second matching settings row be detected instead of one being picked.
        var table = querier.ExecuteTable(
            "SELECT TOP 2 [Value] FROM [Settings] WHERE [Name]=@Name AND [ScopeElementID]=@Project "
            + "AND ([Scope]='Project' OR [Scope]='RuntimeType') AND ([UserName] IS NULL OR [UserName]='') "
            + "AND ([ComputerName] IS NULL OR [ComputerName]='')",
            querier.CreateParameterCollection(
                querier.CreateParameter("@Name", SettingsKey(project)),
                querier.CreateParameter("@Project", project.ID)));
        if (table == null || table.Rows.Count == 0)
        {
            return [];
        }
        // A second row, a non-string value, an empty value or one over the size cap makes the
        // store unavailable instead of being read as empty.
        if (table.Rows.Count != 1 || table.Rows[0][0] is not string serialized
            || serialized.Length is <= 0 or > MaximumDocumentLength)
        {
            throw new InvalidOperationException("FailureGroupTriageUnavailable");
        }
        try
        {
            var entries = JsonSerializer.Deserialize<Dictionary<string, FailureGroupTriage>>(
                serialized, jsonOptions);
            // Every entry is checked against the same rules Save applies, so one bad entry rejects
            // the whole document.
            if (entries == null || entries.Count > MaximumEntries || entries.Any(entry =>
                !IsGroupId(entry.Key)
                || entry.Value is not { } triage || triage.Revision <= 0 || triage.UpdatedByUserId <= 0
                || triage.UpdatedUtc.Kind != DateTimeKind.Utc || triage.UpdatedUtc == DateTime.MinValue
                || triage.AssigneeId is <= 0
                || !IsStatus(triage.Status) || !IsValidTicketUrl(triage.TicketUrl)
                || !IsException(triage.ExceptionUntilUtc, triage.ExceptionReason)))
            {
                throw new InvalidOperationException("FailureGroupTriageUnavailable");
            }
            return entries;
        }
        catch (JsonException exception)
        {
            throw new InvalidOperationException("FailureGroupTriageUnavailable", exception);
        }
    }

    /// <summary>
    /// Accepts exactly 64 lowercase hexadecimal characters; uppercase letters fail.
    /// </summary>
    private static bool IsGroupId(string? groupId) =>
        groupId is { Length: 64 }
        && groupId.All(c => c is >= '0' and <= '9' or >= 'a' and <= 'f');

    private static bool IsStatus(string? status) =>
        status is "Open" or "InProgress" or "Resolved";

    /// <summary>
    /// Both null means no exception. Otherwise both must be set: a UTC expiry that is not MinValue,
    /// and a reason of 1 to 1000 characters that is not all whitespace.
    /// </summary>
    private static bool IsException(DateTime? untilUtc, string? reason) =>
        untilUtc == null
            ? reason == null
            : untilUtc is { Kind: DateTimeKind.Utc } until && until != DateTime.MinValue
              && reason is { Length: > 0 and <= MaximumExceptionReasonLength }
              && !string.IsNullOrWhiteSpace(reason);
}
