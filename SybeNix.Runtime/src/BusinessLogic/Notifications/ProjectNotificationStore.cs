/*
 * Writes and reads inbox rows and per-user channel preferences through the project's data querier.
 * Every write runs in its own ReleaseReviewTransaction and commits only after its statements
 * succeed; reads query the data querier directly. Each public method first checks that its table
 * exists: writers throw ProjectSchemaUpgradeRequiredException, readers return empty, null, 0 or
 * false. Recipient id filters every per-user query. Times are stored as DateTime ticks, guids as
 * "D" strings and enums as ints, and ConvertRow reverses this mapping.
 */
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;

namespace SybeNix.Runtime.Code.BusinessLogic.Notifications;

/// <summary>Persists inbox records and per-user channel preferences in project-owned tables.</summary>
public sealed class ProjectNotificationStore(Project project)
{
    /// <summary>
    /// All queries and transactions in this class go through this project's DataQuerier.
    /// </summary>
    private Project drl = project;
    /// <summary>Maximum inbox rows returned by one paging request.</summary>
    public const int MaximumPageSize = 100;
    private const string NotificationsTable = "[ProjectNotifications]";
    private const string PreferencesTable = "[ProjectNotificationPreferences]";
    /// <summary>Adds one notification and returns its store-specific identity.</summary>
    public int Add(ProjectNotification notification)
    {
        // Recipient must be positive while ActorId may be zero, and both enums must be defined
        // members, so a cast such as (NotificationKind)999 is rejected before any database access.
        if (notification.RecipientId <= 0 || notification.ActorId < 0 || !Enum.IsDefined(notification.Kind) || !Enum.IsDefined(notification.TargetKind))
        {
            throw new ArgumentException("Invalid project notification.", nameof(notification));
        }
        if (!drl.DataQuerier.ContainsTable(NotificationsTable))
        {
            throw new ProjectSchemaUpgradeRequiredException();
        }

        // Commit is reached only at the end, so the duplicate return and any thrown exception
        // leave nothing committed.
        using var transaction = new ReleaseReviewTransaction(drl);
        // Ticket-conflict notices are deduplicated per recipient and detail id; the query returns
        // a count despite the variable's name, and a count above zero makes Add return 0 instead
        // of an identity.
        if (notification.Kind == NotificationKind.RequirementTicketConflict && notification.DetailId.HasValue)
        {
            var existingId = transaction.Value(
                "SELECT COUNT(*) FROM [ProjectNotifications] WHERE [RecipientId]=@recipient AND [Kind]=@kind AND [DetailId]=@detail",
                ("@recipient", notification.RecipientId),
                ("@kind", (int)notification.Kind),
                ("@detail", notification.DetailId.Value.ToString("D")));
            if (existingId != null && Convert.ToInt32(existingId) > 0)
            {
                return 0;
            }
        }

        using var command = transaction.Command(
            "INSERT INTO [ProjectNotifications] ([RecipientId],[Kind],[ActorId],[TargetKind],[TargetId],[TargetUniqueId],[CreatedUtc],[WasRead],[DetailId]) VALUES (@recipient,@kind,@actor,@targetKind,@targetId,@targetUniqueId,@created,@read,@detail)",
            ("@recipient", notification.RecipientId),
            ("@kind", (int)notification.Kind),
            ("@actor", notification.ActorId),
            ("@targetKind", (int)notification.TargetKind),
            ("@targetId", notification.TargetId),
            ("@targetUniqueId", notification.TargetUniqueId?.ToString("D")),
            ("@created", notification.CreatedUtc.Ticks),
            ("@read", notification.WasRead),
            ("@detail", notification.DetailId?.ToString("D")));
        // The new identity is written into an output parameter; VistaDB commands use @@IDENTITY,
        // every other provider SCOPE_IDENTITY().
        command.CommandText += command is VistaDB.Provider.VistaDBCommand
            ? " SET @notificationId = @@IDENTITY"
            : " SET @notificationId = SCOPE_IDENTITY()";
        var identity = command.CreateParameter();
        identity.ParameterName = "@notificationId";
        identity.DbType = DbType.Int32;
        identity.Direction = ParameterDirection.Output;
        command.Parameters.Add(identity);
        command.ExecuteNonQuery();
        var value = identity.Value;
        // A null or DBNull output counts as 0, which the next check turns into an exception.
        var identityValue = value is null or DBNull ? 0 : Convert.ToInt32(identity.Value);
        if (identityValue <= 0)
        {
            throw new InvalidOperationException("The notification insert did not return an identity.");
        }
        // Committing only after the identity is verified means a failed identity read never
        // persists the row.
        transaction.Commit();
        return identityValue;
    }

    /// <summary>Returns at most one bounded page of read-only notifications.</summary>
    public IReadOnlyList<ProjectNotification> Read(int recipientId, NotificationKind? kind, int beforeId, int pageSize, DateTime sinceUtc, bool unreadOnly = false)
    {
        // A negative beforeId, a non-positive recipient or a missing table all yield an empty page
        // rather than an error.
        if (recipientId <= 0 || beforeId < 0 || !drl.DataQuerier.ContainsTable(NotificationsTable))
        {
            return [];
        }
        // TOP cannot take a parameter, so the size is clamped and formatted invariantly into the
        // SQL: 0 becomes 1, 500 becomes 100 and 25 stays 25.
        var sql = FormattableString.Invariant($"SELECT TOP {Math.Clamp(pageSize, 1, MaximumPageSize)} * FROM [ProjectNotifications] WHERE [RecipientId]=@recipient AND [CreatedUtc]>=@since");
        var parameters = new List<(string, object?)> { ("@recipient", recipientId), ("@since", sinceUtc.Ticks) };
        if (kind.HasValue)
        {
            sql += " AND [Kind]=@kind";
            parameters.Add(("@kind", (int)kind.Value));
        }
        // beforeId 0 means the newest page; otherwise paging is keyset-based, so passing the
        // lowest ID seen, say 57, returns rows with ID 56 and below.
        if (beforeId > 0)
        {
            sql += " AND [ID]<@before";
            parameters.Add(("@before", beforeId));
        }
        if (unreadOnly)
        {
            sql += " AND [WasRead]=0";
        }
        // Newest first by ID, which is what makes the beforeId cursor work.
        return Rows(sql + " ORDER BY [ID] DESC", parameters).Select(ConvertRow).ToArray();
    }

    /// <summary>Loads one notification only through its recipient, never from an unverified global id.</summary>
    public ProjectNotification? Get(int recipientId, int id)
    {
        if (recipientId <= 0 || id <= 0 || !drl.DataQuerier.ContainsTable(NotificationsTable))
        {
            return null;
        }
        // The recipient filter makes another recipient's id return null, and SingleOrDefault
        // returns null when nothing matches.
        return Rows("SELECT * FROM [ProjectNotifications] WHERE [RecipientId]=@recipient AND [ID]=@id", [("@recipient", recipientId), ("@id", id)])
            .Select(ConvertRow)
            .SingleOrDefault();
    }

    /// <summary>Marks one owned notification read without changing any business-object or acceptance entity.</summary>
    public bool MarkRead(int recipientId, int id) =>
        recipientId > 0 && id > 0 && drl.DataQuerier.ContainsTable(NotificationsTable)
        && Write("UPDATE [ProjectNotifications] SET [WasRead]=1 WHERE [RecipientId]=@recipient AND [ID]=@id AND [WasRead]=0", ("@recipient", recipientId), ("@id", id)) == 1;

    /// <summary>Marks every unread notification owned by one recipient read.</summary>
    public int MarkAllRead(int recipientId)
    {
        if (recipientId <= 0 || !drl.DataQuerier.ContainsTable(NotificationsTable))
        {
            return 0;
        }
        // Returns how many rows flipped from unread to read, which is 0 when all were already
        // read.
        return Write("UPDATE [ProjectNotifications] SET [WasRead]=1 WHERE [RecipientId]=@recipient AND [WasRead]=0", ("@recipient", recipientId));
    }

    /// <summary>Deletes all notifications created before the cutoff.</summary>
    public int DeleteBefore(DateTime cutoffUtc) => drl.DataQuerier.ContainsTable(NotificationsTable) ? Write("DELETE FROM [ProjectNotifications] WHERE [CreatedUtc]<@cutoff", ("@cutoff", cutoffUtc.Ticks)) : 0;

    private IEnumerable<DataRow> Rows(string sql, IEnumerable<(string Name, object? Value)> parameters)
    {
        var db = drl.DataQuerier;
        // A null table result becomes an empty sequence, so callers can enumerate without checks.
        return db.ExecuteTable(sql, db.CreateParameterCollection(parameters.Select(p => db.CreateParameter(p.Name, p.Value)).ToArray()))?.Rows.Cast<DataRow>() ?? [];
    }

    /// <summary>
    /// NULL guid columns become an empty string through Convert.ToString, fail TryParse and map to
    /// null; CreatedUtc ticks are restored with UTC kind.
    /// </summary>
    private static ProjectNotification ConvertRow(DataRow row) => new(
        Convert.ToInt32(row["ID"]),
        Convert.ToInt32(row["RecipientId"]),
        (NotificationKind)Convert.ToInt32(row["Kind"]),
        Convert.ToInt32(row["ActorId"]),
        (NotificationTargetKind)Convert.ToInt32(row["TargetKind"]),
        Convert.ToInt32(row["TargetId"]),
        Guid.TryParse(Convert.ToString(row["TargetUniqueId"]), out var target) ? target : null,
        new DateTime(Convert.ToInt64(row["CreatedUtc"]), DateTimeKind.Utc),
        Convert.ToBoolean(row["WasRead"]),
        Guid.TryParse(Convert.ToString(row["DetailId"]), out var detail) ? detail : null);

    /// <summary>
    /// Each call runs in its own transaction and returns the affected row count after commit.
    /// </summary>
    private int Write(string sql, params (string Name, object? Value)[] parameters)
    {
        using var transaction = new ReleaseReviewTransaction(drl);
        using var command = transaction.Command(sql, parameters);
        var affected = command.ExecuteNonQuery();
        transaction.Commit();
        return affected;
    }

    /// <summary>Returns a recipient preference only when that user explicitly stored one.</summary>
    public NotificationChannels? GetChannels(int recipientId, NotificationKind kind)
    {
        if (recipientId <= 0 || !drl.DataQuerier.ContainsTable(PreferencesTable))
        {
            return null;
        }
        var db = drl.DataQuerier;
        var value = db.ExecuteValue(
            "SELECT [Channels] FROM [ProjectNotificationPreferences] WHERE [RecipientId]=@recipient AND [Kind]=@kind",
            db.CreateParameterCollection(db.CreateParameter("@recipient", recipientId), db.CreateParameter("@kind", (int)kind)));
        // Null means no explicit preference (or no table), which is distinct from a stored mask of
        // 0 that disables every channel.
        return value is null or DBNull ? null : (NotificationChannels)Convert.ToInt32(value);
    }

    /// <summary>Stores one user's channel mask for one notification kind.</summary>
    public void SetChannels(int recipientId, NotificationKind kind, NotificationChannels channels) =>
        SetChannels(recipientId, new Dictionary<NotificationKind, NotificationChannels> { [kind] = channels });

    /// <summary>Stores several preferences in one transaction so one rejected mask cannot partially apply.</summary>
    public void SetChannels(int recipientId, IReadOnlyDictionary<NotificationKind, NotificationChannels> settings)
    {
        // Rejects undefined kinds and any mask with bits outside NotificationChannels.All before
        // touching the database, so a bad entry anywhere throws without writing any entry.
        if (recipientId <= 0 || settings.Any(pair => !Enum.IsDefined(pair.Key) || (pair.Value & ~NotificationChannels.All) != 0))
        {
            throw new ArgumentException("Invalid notification preferences.", nameof(settings));
        }
        if (!drl.DataQuerier.ContainsTable(PreferencesTable))
        {
            throw new ProjectSchemaUpgradeRequiredException();
        }
        using var transaction = new ReleaseReviewTransaction(drl);
        foreach (var (kind, channels) in settings)
        {
            // Upsert per kind: an existing row is updated, otherwise a new one is inserted, all
            // inside the single transaction.
            var exists = transaction.Value("SELECT [Channels] FROM [ProjectNotificationPreferences] WHERE [RecipientId]=@recipient AND [Kind]=@kind", ("@recipient", recipientId), ("@kind", (int)kind));
            transaction.Execute(exists is null or DBNull
                ? "INSERT INTO [ProjectNotificationPreferences] ([RecipientId],[Kind],[Channels]) VALUES (@recipient,@kind,@channels)"
                : "UPDATE [ProjectNotificationPreferences] SET [Channels]=@channels WHERE [RecipientId]=@recipient AND [Kind]=@kind",
                ("@recipient", recipientId), ("@kind", (int)kind), ("@channels", (int)channels));
        }
        // One commit covers every kind, so either all settings apply or none do; an empty
        // dictionary commits without writing.
        transaction.Commit();
    }
}
