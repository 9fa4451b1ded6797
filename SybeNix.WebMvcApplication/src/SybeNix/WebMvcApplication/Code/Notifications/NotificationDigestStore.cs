/*
 * Keeps per-project, per-user digest opt-ins and their pending notification queue in SQLite
 * through Dapper. A preference row gates the queue: TryQueue inserts only while that row exists,
 * and disabling deletes queue and preference together. A sweep calls PendingRecipients, then Read
 * for each recipient, then Acknowledge with the highest id read. DeleteBefore prunes old entries.
 * Guids are stored as "D" strings and times as tick counts, so every query must use the same
 * encodings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;

namespace SybeNix.WebMvcApplication.Code.Notifications;

internal sealed class NotificationDigestStore
{
    /// <summary>
    /// Each method calls the factory once and disposes the result, so it must hand out a connection
    /// the caller may dispose.
    /// </summary>
    private readonly Func<SqliteConnection> connections;

    public NotificationDigestStore(Func<SqliteConnection> connections) => this.connections = connections;

    /// <summary>Production constructor — opens connections against the app storage DB.</summary>
    public NotificationDigestStore() : this(AdminDatabaseStorageHelper.GetConnection) { }

    /// <summary>
    /// Enabled means a preference row exists. Inserts always store a non-null culture, so a null
    /// result only means no row.
    /// </summary>
    internal bool IsEnabled(Guid projectId, Guid userId) =>
        GetCulture(projectId, userId) != null;

    /// <summary>The user's digest culture, or <c>null</c> when not enabled.</summary>
    internal string GetCulture(Guid projectId, Guid userId)
    {
        using var connection = Open();
        // QuerySingleOrDefault returns null when no row matches. The unique (ProjectId, UserId)
        // pair keeps it from seeing two rows.
        return connection.QuerySingleOrDefault<string>(@"SELECT [Culture] FROM [NotificationDigestPreferences]
WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId",
            new { ProjectId = Key(projectId), UserId = Key(userId) });
    }

    internal void SetEnabled(Guid projectId, Guid userId, bool enabled, string culture = null)
    {
        var project = Key(projectId);
        var user = Key(userId);
        using var connection = Open();
        // NormalizeCulture runs before the statement, so an unknown culture throws and nothing is
        // written. A null culture inserts "en" or keeps the stored one.
        if (enabled)
        {
            // ON CONFLICT keeps the stored culture when no new one is given.
            connection.Execute(@"INSERT INTO [NotificationDigestPreferences] ([ProjectId], [UserId], [Culture])
VALUES (@ProjectId, @UserId, COALESCE(@Culture, 'en'))
ON CONFLICT ([ProjectId], [UserId]) DO UPDATE SET [Culture] = COALESCE(@Culture, [Culture])",
                new { ProjectId = project, UserId = user, Culture = NormalizeCulture(culture) });
            return;
        }
        // One transaction: a failed statement mid-way must not leave queued mail that
        // no preference row gates anymore.
        using var transaction = connection.BeginTransaction(false);
        // Queue rows are deleted in the same transaction as the preference. If either delete
        // throws, disposing the uncommitted transaction rolls both back.
        connection.Execute(@"DELETE FROM [NotificationDigestQueue] WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId;
DELETE FROM [NotificationDigestPreferences] WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId;",
            new { ProjectId = project, UserId = user }, transaction);
        transaction.Commit();
    }

    /// <summary>
    /// INSERT ... SELECT WHERE EXISTS inserts zero rows when the user has not opted in. The method
    /// returns true only when exactly one row was added. Null Guids are stored as NULL.
    /// </summary>
    internal bool TryQueue(Guid projectId, Guid userId, ProjectNotification entry)
    {
        using var connection = Open();
        return connection.Execute(@"INSERT INTO [NotificationDigestQueue]
([ProjectId], [UserId], [RecipientId], [Kind], [ActorId], [TargetKind], [TargetId],
 [TargetUniqueId], [CreatedUtc], [DetailId])
SELECT @ProjectId, @UserId, @RecipientId, @Kind, @ActorId, @TargetKind, @TargetId,
       @TargetUniqueId, @CreatedUtc, @DetailId
WHERE EXISTS (SELECT 1 FROM [NotificationDigestPreferences]
              WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId)",
            new
            {
                ProjectId = Key(projectId),
                UserId = Key(userId),
                RecipientId = entry.RecipientId,
                Kind = entry.Kind,
                ActorId = entry.ActorId,
                TargetKind = entry.TargetKind,
                TargetId = entry.TargetId,
                TargetUniqueId = entry.TargetUniqueId?.ToString("D"),
                CreatedUtc = entry.CreatedUtc.Ticks,
                DetailId = entry.DetailId?.ToString("D")
            }) == 1;
    }

    /// <summary>Recipients whose oldest pending digest entry is not newer than <paramref name="cutoffUtc"/>.</summary>
    internal IReadOnlyList<Guid> PendingRecipients(Guid projectId, DateTime cutoffUtc)
    {
        // A user's MIN(Id) row is their oldest entry, and the user is listed only when that
        // entry's CreatedUtc is at or before the cutoff. Example: entries at ids 5 (t=10) and 9
        // (t=30) with cutoff 20 list the user, because id 5 qualifies.
        using var connection = Open();
        return connection.Query<string>(@"SELECT head.[UserId] FROM [NotificationDigestQueue] head
INNER JOIN (
    SELECT MIN([Id]) AS [Id] FROM [NotificationDigestQueue]
    WHERE [ProjectId] = @ProjectId GROUP BY [UserId]
) first ON first.[Id] = head.[Id]
WHERE head.[CreatedUtc] <= @CutoffUtc
ORDER BY head.[UserId]",
            new { ProjectId = Key(projectId), CutoffUtc = cutoffUtc.Ticks })
            .Select(Guid.Parse).ToArray();
    }

    /// <summary>Pending queue entries for a recipient, bounded by the same sweep cutoff
    /// (rows are ordered by id, which is also creation order).</summary>
    internal IReadOnlyList<NotificationDigestEntry> Read(Guid projectId, Guid userId, DateTime cutoffUtc)
    {
        // Returns ids below the first entry newer than the cutoff, or all ids when there is none,
        // using the long.MaxValue fallback. Example: ids 5 (t=10), 7 (t=15), 9 (t=30), 11 (t=12)
        // with cutoff 20 return 5 and 7. Id 11 waits, so the result stays a contiguous prefix that
        // Acknowledge can delete by id.
        using var connection = Open();
        return connection.Query<QueueRow>(@"SELECT [Id], [RecipientId], [Kind], [ActorId], [TargetKind], [TargetId], [TargetUniqueId],
       [CreatedUtc], [DetailId]
FROM [NotificationDigestQueue]
WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId
  AND [Id] < COALESCE((
      SELECT MIN([Id]) FROM [NotificationDigestQueue]
      WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId AND [CreatedUtc] > @CutoffUtc
  ), 9223372036854775807)
ORDER BY [Id]",
            new { ProjectId = Key(projectId), UserId = Key(userId), CutoffUtc = cutoffUtc.Ticks })
            .Select(row => row.ToEntry())
            .ToArray();
    }

    /// <summary>
    /// Pass the last Id returned by Read. Entries queued afterwards have higher ids and survive.
    /// </summary>
    internal void Acknowledge(Guid projectId, Guid userId, long throughId)
    {
        using var connection = Open();
        connection.Execute(@"DELETE FROM [NotificationDigestQueue]
WHERE [ProjectId] = @ProjectId AND [UserId] = @UserId AND [Id] <= @ThroughId",
            new { ProjectId = Key(projectId), UserId = Key(userId), ThroughId = throughId });
    }

    /// <summary>
    /// Drops entries strictly older than the cutoff for every user of the project, whether or not
    /// they were sent.
    /// </summary>
    internal void DeleteBefore(Guid projectId, DateTime cutoffUtc)
    {
        using var connection = Open();
        connection.Execute(@"DELETE FROM [NotificationDigestQueue] WHERE [ProjectId] = @ProjectId AND [CreatedUtc] < @CutoffUtc",
            new { ProjectId = Key(projectId), CutoffUtc = cutoffUtc.Ticks });
    }

    /// <summary>
    /// Opens the connection only if it is not already open. If Open throws, the connection is
    /// disposed here; otherwise the caller's using owns it.
    /// </summary>
    private SqliteConnection Open()
    {
        var connection = connections();
        try
        {
            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            return connection;
        }
        catch { connection.Dispose(); throw; }
    }

    /// <summary>
    /// Lower-case hyphenated form; stored keys compare as text, so every query must format ids this
    /// way.
    /// </summary>
    private static string Key(Guid id) => id.ToString("D");

    /// <summary>
    /// Null stays null so the SQL COALESCE can decide. Whitespace becomes "en". Other values take
    /// the canonical name, e.g. "de-de" becomes "de-DE".
    /// </summary>
    private static string NormalizeCulture(string culture) =>
        culture is null ? null : string.IsNullOrWhiteSpace(culture)
            ? "en" : System.Globalization.CultureInfo.GetCultureInfo(culture).Name;

    /// <summary>
    /// SQLite integers arrive as Int64, so the columns map to long and are narrowed by casts. The
    /// notification is built with 0 as its first argument and false for the boolean.
    /// </summary>
    private sealed record QueueRow(long Id, long RecipientId, long Kind, long ActorId, long TargetKind,
        long TargetId, string TargetUniqueId, long CreatedUtc, string DetailId)
    {
        internal NotificationDigestEntry ToEntry() => new(Id,
            new ProjectNotification(0, (int)RecipientId, (NotificationKind)Kind, (int)ActorId,
                (NotificationTargetKind)TargetKind, (int)TargetId,
                TargetUniqueId is null ? null : Guid.Parse(TargetUniqueId),
                new DateTime(CreatedUtc, DateTimeKind.Utc),
                false, DetailId is null ? null : Guid.Parse(DetailId)));
    }
}

/// <summary>
/// Pairs the queue id with the notification so a caller can acknowledge through the highest id it
/// handled.
/// </summary>
internal sealed record NotificationDigestEntry(long Id, ProjectNotification Notification);
