/*
 * Keeps a SQLite ledger of guest tester invitation slots that caps how many unrevoked invitations
 * can exist at once. TryReserve prunes stale rows and inserts a pending slot that lapses after
 * five minutes unless Activate clears its pending time. IsActive then accepts only activated,
 * unexpired, unrevoked slots, and Revoke withdraws a slot. Each method opens its own connection,
 * and all times are stored as UTC ticks from the injected clock.
 */
using System;
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.GuestTesting;

/// <summary>Server-side active invitation ledger preventing unlimited guest accounts.</summary>
internal sealed class GuestTesterInvitationSlots
{
    /// <summary>
    /// Called once per operation, and each connection it returns is disposed by the calling
    /// method's using statement.
    /// </summary>
    private readonly Func<SqliteConnection> connections;
    private readonly TimeProvider time;

    /// <summary>Initializes the reservation ledger with an injectable clock.</summary>
    public GuestTesterInvitationSlots(Func<SqliteConnection>? connections = null, TimeProvider? clock = null)
    {
        this.connections = connections ?? AdminDatabaseStorageHelper.GetConnection;
        time = clock ?? TimeProvider.System;
    }

    /// <summary>Reserves one pending active slot; idempotently returns the same slot on retry.</summary>
    internal bool TryReserve(Guid projectId, Guid invitationId, DateTimeOffset expires, int limit)
    {
        var now = time.GetUtcNow();
        // Expiry must lie in the future and no more than 30 days ahead, so now plus 31 days
        // throws.
        if (projectId == Guid.Empty || invitationId == Guid.Empty || expires <= now || expires > now.AddDays(30))
        {
            throw new ArgumentException("Invalid guest tester invitation reservation.");
        }
        using var connection = Open();
        // Taking the write lock at the start keeps another writer from running between the count
        // check and the insert.
        using var transaction = connection.BeginTransaction(deferred:false);
        var parameters = new
        {
            Project = projectId.ToString("D"), Invitation = invitationId.ToString("D"), Expires = expires.UtcTicks,
            Now = now.UtcTicks, PendingUntil = now.AddMinutes(5).UtcTicks, Limit = limit
        };
        // Drops expired rows and unrevoked reservations whose five-minute pending window has
        // passed. Revoked rows stay until their expiry but are not counted against the limit.
        connection.Execute("""
DELETE FROM [GuestTesterInvitationSlots]
WHERE [ExpiresUtc] <= @Now OR ([Revoked] = 0 AND [PendingUntilUtc] <= @Now);
""", parameters, transaction);
        // Null means no row has this invitation id. A retry gives 1 only when the project and
        // expiry match an unrevoked row; otherwise it gives 0 and nothing is inserted.
        var existing = connection.QuerySingleOrDefault<int?>("""
SELECT CASE WHEN [ProjectId] = @Project AND [ExpiresUtc] = @Expires AND [Revoked] = 0 THEN 1 ELSE 0 END
FROM [GuestTesterInvitationSlots] WHERE [InvitationId] = @Invitation;
""", parameters, transaction);
        // The insert adds a row only while unrevoked rows number fewer than the limit. With a
        // limit of 3 and 3 unrevoked rows, nothing is inserted and the result is false.
        var reserved = existing.HasValue ? existing.Value == 1 : connection.Execute("""
INSERT INTO [GuestTesterInvitationSlots] ([InvitationId], [ProjectId], [ExpiresUtc], [PendingUntilUtc])
SELECT @Invitation, @Project, @Expires, @PendingUntil
WHERE (SELECT COUNT(*) FROM [GuestTesterInvitationSlots] WHERE [Revoked] = 0) < @Limit;
""", parameters, transaction) == 1;
        transaction.Commit();
        return reserved;
    }

    /// <summary>Activates a reservation only after user creation and assignment succeed.</summary>
    internal bool Activate(Guid projectId, Guid invitationId)
    {
        using var connection = Open();
        // This also returns true for a slot that is already active, since a null pending time
        // passes the check.
        return connection.Execute("""
UPDATE [GuestTesterInvitationSlots] SET [PendingUntilUtc] = NULL
WHERE [ProjectId] = @Project AND [InvitationId] = @Invitation AND [Revoked] = 0
  AND [ExpiresUtc] > @Now AND ([PendingUntilUtc] IS NULL OR [PendingUntilUtc] > @Now);
""", Key(projectId, invitationId)) == 1;
    }

    /// <summary>Confirms a previously activated invitation without extending, waiting at, or trusting the browser expiry.</summary>
    internal bool IsActive(Guid projectId, Guid invitationId)
    {
        using var connection = Open();
        return connection.ExecuteScalar<int>("""
SELECT EXISTS (
    SELECT 1 FROM [GuestTesterInvitationSlots]
    WHERE [ProjectId] = @Project AND [InvitationId] = @Invitation AND [Revoked] = 0
      AND [ExpiresUtc] > @Now AND [PendingUntilUtc] IS NULL
);
""", Key(projectId, invitationId)) == 1;
    }

    /// <summary>Marks an invitation as unavailable before deleting its user.</summary>
    internal void Revoke(Guid projectId, Guid invitationId)
    {
        using var connection = Open();
        connection.Execute("""
UPDATE [GuestTesterInvitationSlots] SET [Revoked] = 1
WHERE [ProjectId] = @Project AND [InvitationId] = @Invitation;
""", Key(projectId, invitationId));
    }

    /// <summary>
    /// Now is read on each call, so every query compares against the current clock.
    /// </summary>
    private object Key(Guid projectId, Guid invitationId) => new
    {
        Project = projectId.ToString("D"), Invitation = invitationId.ToString("D"), Now = time.GetUtcNow().UtcTicks
    };

    private SqliteConnection Open()
    {
        var connection = connections();
        try
        {
            if (connection.State != ConnectionState.Open) connection.Open();
            return connection;
        }
        catch
        {
            // If opening fails, the connection is disposed, so callers only ever receive open
            // connections.
            connection.Dispose();
            throw;
        }
    }
}
