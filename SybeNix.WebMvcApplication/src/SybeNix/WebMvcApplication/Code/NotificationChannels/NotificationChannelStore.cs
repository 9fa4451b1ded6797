/*
 * Stores a project's notification channels in SQLite and runs a durable delivery queue for them.
 * Save, reached through Create and Update, and Delete change channel rows under an optimistic
 * revision check, with each destination encrypted by a data protector. Publish fans an event out
 * as one delivery row per subscribed channel, dropping duplicate keys and folding repeated test
 * failures into one batch; QueueTest queues a single test message. Claim leases the next due
 * delivery, ReadDispatch decrypts its destination and message, and Finish logs the attempt, then
 * reschedules or removes the delivery. History returns the newest logged attempts of one channel.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.NotificationChannels;

public sealed class NotificationChannelStore
{
   /// <summary>
   /// Attempt counter limit checked in Finish; together with the five retry delays below, attempt n
   /// (1 to 5) waits retryDelays[n - 1] before the next try.
   /// </summary>
   internal const int MaximumAttempts = 6;
   /// <summary>
   /// Channel kinds accepted by Save, compared ordinally and so case-sensitively.
   /// </summary>
   private static readonly string[] kinds = ["teams", "slack", "webhook"];
   /// <summary>
   /// Event names a channel may subscribe to and Publish accepts; the "test_message" kind used by
   /// QueueTest is deliberately outside this list.
   /// </summary>
   internal static IReadOnlyList<string> EventKinds { get; } =
   [
      "run_completed", "run_handed_over", "release_decision", "acceptance_answered",
      "issue_created", "automation_import_completed", "test_failed"
   ];
   /// <summary>
   /// Test failures are held this long before sending, and their deduplication key lives exactly as
   /// long, so repeats inside the window only raise the Occurrences count of the pending batch.
   /// </summary>
   private static readonly TimeSpan failureWindow = TimeSpan.FromMinutes(5);
   /// <summary>
   /// Lifetime of a deduplication key for every other event kind; a repeated key inside it is
   /// dropped.
   /// </summary>
   private static readonly TimeSpan deduplicationRetention = TimeSpan.FromDays(30);
   private static readonly TimeSpan[] retryDelays =
   [
      TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(2),
      TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30)
   ];
   /// <summary>
   /// Separate protector purposes keep destination and payload ciphertexts from being unprotected
   /// with each other's protector.
   /// </summary>
   private readonly IDataProtector destinationProtector;
   private readonly IDataProtector payloadProtector;
   /// <summary>
   /// Factory for a connection per operation; Open accepts either an opened or an unopened
   /// connection.
   /// </summary>
   private readonly Func<SqliteConnection> connections;
   private readonly TimeProvider clock;

   /// <summary>
   /// Production constructor with the shared admin connection factory and the system clock.
   /// </summary>
   public NotificationChannelStore(IDataProtectionProvider protection) :
      this(protection, AdminDatabaseStorageHelper.GetConnection, TimeProvider.System) { }

   /// <summary>
   /// Lets callers supply their own connection factory and clock, which drives due times, leases
   /// and key expiry.
   /// </summary>
   internal NotificationChannelStore(IDataProtectionProvider protection,
      Func<SqliteConnection> connections, TimeProvider clock)
   {
      destinationProtector = protection.CreateProtector(
         "SybeNixManagement.NotificationChannel.Destination.v1");
      payloadProtector = protection.CreateProtector(
         "SybeNixManagement.NotificationChannel.Payload.v1");
      this.connections = connections;
      this.clock = clock;
   }

   /// <summary>
   /// Lists a project's channels ordered by name then id; the Destination column is not read, so no
   /// decryption happens.
   /// </summary>
   internal IReadOnlyList<NotificationChannelInfo> List(Guid projectId)
   {
      using var db = Open();
      return [.. db.Query<ChannelRow>(
         @"SELECT [Id], [Name], [Kind], [Events], [Revision]
FROM [NotificationChannels] WHERE [ProjectId]=@ProjectId ORDER BY [Name], [Id]",
         new { ProjectId = Key(projectId) }).Select(row => row.ToInfo())];
   }

   /// <summary>
   /// Creates (revision 0) or updates (revision above 0, id required) a channel and returns its new
   /// revision. Example: name "  Ops  " becomes "Ops" and events ["test_failed", "run_completed",
   /// "test_failed"] become ["run_completed", "test_failed"].
   /// </summary>
   internal NotificationChannelSaveResult Save(Guid projectId, Guid? id, long revision,
      string name, string kind, string[] events, string address)
   {
      name = name?.Trim() ?? "";
      string[] selected = events?.Distinct(StringComparer.Ordinal)
         .Order(StringComparer.Ordinal).ToArray();
      // Every rule failure maps to the same "Invalid" code, which Outcome turns into a result
      // instead of an exception.
      if (projectId == Guid.Empty || (id.HasValue && id.Value == Guid.Empty) ||
         revision < 0 || (revision > 0 && !id.HasValue) || name.Length is 0 or > 120 ||
         name.Any(char.IsControl) || !kinds.Contains(kind, StringComparer.Ordinal) ||
         selected is not { Length: > 0 } || selected.Any(value =>
            !EventKinds.Contains(value, StringComparer.Ordinal)))
         throw new NotificationChannelStoreException("Invalid");

      // A blank address becomes null, meaning on update "keep the stored destination"; on create
      // it is rejected further down.
      address = string.IsNullOrWhiteSpace(address) ? null : address.Trim();
      if (address is not null && !NotificationChannelTransport.IsValidAddress(address))
         throw new NotificationChannelStoreException("Invalid");
      using var db = Open();
      using var tx = db.BeginTransaction();
      var projectKey = Key(projectId);
      var channelId = id ?? Guid.NewGuid();
      // The id check for a new channel spans all projects, so a generated id already used anywhere
      // reports Conflict.
      if (revision == 0 && db.ExecuteScalar<int>("SELECT COUNT(*) FROM [NotificationChannels] WHERE [Id]=@Id",
         new { Id = Key(channelId) }, tx) != 0)
         throw new NotificationChannelStoreException("Conflict");
      // For an update, RequireCurrent throws NotFound or Conflict when the row is missing or was
      // saved in between.
      var current = revision == 0 ? null : RequireCurrent(db, tx, projectKey, channelId, revision);
      // The kind is fixed after creation because the stored destination was encrypted for that
      // kind.
      if (current is not null && current.Kind != kind)
         throw new NotificationChannelStoreException("Invalid");
      if (address is null && current is null)
         throw new NotificationChannelStoreException("Invalid");
      // The old destination is decrypted only when the address changes, so that its signing secret
      // can be carried over.
      var currentDestination = current is null || address is null
         ? null : Decode<NotificationChannelDestination>(destinationProtector, current.Destination);
      // Only a new webhook gets a secret: 32 random bytes as 64 hex characters, returned once in
      // the save result; other kinds store an empty secret.
      var generatedSecret = current is null && kind == "webhook"
         ? Convert.ToHexString(RandomNumberGenerator.GetBytes(32)) : null;
      var destination = address is null ? current.Destination
         : Encode(destinationProtector, new NotificationChannelDestination(kind, address,
            generatedSecret ?? currentDestination?.SigningSecret ?? ""));
      // Stored revision becomes revision + 1, e.g. saving at 3 writes 4, which the caller must
      // send with its next change.
      var info = new NotificationChannelInfo(channelId, name, kind, selected, revision + 1);
      var row = new
      {
         Id = Key(info.Id), ProjectId = projectKey, Name = name, Kind = kind,
         Events = JsonSerializer.Serialize(selected), Revision = info.Revision,
         Destination = destination
      };
      if (current is null)
         db.Execute(@"INSERT INTO [NotificationChannels] ([Id], [ProjectId], [Name], [Kind], [Events], [Revision], [Destination])
VALUES (@Id, @ProjectId, @Name, @Kind, @Events, @Revision, @Destination)", row, tx);
      else
      {
         db.Execute(@"UPDATE [NotificationChannels] SET [Name]=@Name, [Events]=@Events, [Revision]=@Revision,
    [Destination]=@Destination WHERE [Id]=@Id AND [ProjectId]=@ProjectId", row, tx);
         // Pending deliveries of the channel are dropped on update; they carry the old revision,
         // which ReadDispatch would no longer match.
         db.Execute("DELETE FROM [NotificationChannelDeliveries] WHERE [ChannelId]=@Id", row, tx);
      }
      tx.Commit();
      return new NotificationChannelSaveResult(info, generatedSecret);
   }

   /// <summary>
   /// Creates a channel under the id the form generated. An invalid draft or a taken id is reported, not
   /// thrown.
   /// </summary>
   internal NotificationChannelOutcome Create(Guid projectId, Guid id, string name, string kind, string[] events, string address) =>
      Outcome(() => Save(projectId, id, 0, name, kind, events, address));

   /// <summary>
   /// Updates the channel loaded at the given revision; a null address keeps the destination. A missing
   /// channel still throws NotFound.
   /// </summary>
   internal NotificationChannelOutcome Update(Guid projectId, Guid id, long revision, string name, string kind, string[] events, string address) =>
      Outcome(() => Save(projectId, id, revision, name, kind, events, address));

   /// <summary>
   /// Converts the Invalid and Conflict codes into results; any other code, such as NotFound, keeps
   /// propagating.
   /// </summary>
   private static NotificationChannelOutcome Outcome(Func<NotificationChannelSaveResult> save)
   {
      try
      {
         return new NotificationChannelOutcome(NotificationChannelResult.Success, save());
      }
      catch (NotificationChannelStoreException exception) when (exception.Code is "Invalid" or "Conflict")
      {
         return new NotificationChannelOutcome(exception.Code == "Conflict"
            ? NotificationChannelResult.Conflict : NotificationChannelResult.Invalid, null);
      }
   }

   /// <summary>
   /// Removes a channel with its queued deliveries and attempt log in one transaction;
   /// RequireCurrent throws NotFound or Conflict, so reaching the return means it was deleted.
   /// </summary>
   internal bool Delete(Guid projectId, Guid id, long revision)
   {
      using var db = Open();
      using var tx = db.BeginTransaction();
      var projectKey = Key(projectId);
      RequireCurrent(db, tx, projectKey, id, revision);
      // Delete by row identifier, never by LIKE/GLOB text.
      var row = new { Id = Key(id), ProjectId = projectKey };
      db.Execute("DELETE FROM [NotificationChannelDeliveries] WHERE [ChannelId]=@Id", row, tx);
      db.Execute("DELETE FROM [NotificationChannelAttempts] WHERE [ChannelId]=@Id", row, tx);
      db.Execute("DELETE FROM [NotificationChannels] WHERE [Id]=@Id AND [ProjectId]=@ProjectId", row, tx);
      tx.Commit();
      return true;
   }

   internal IReadOnlyList<NotificationChannelHistoryItem> History(Guid projectId, Guid id)
   {
      using var db = Open();
      // The existence check is scoped to the project, so a channel of another project reports
      // NotFound rather than an empty history.
      if (db.ExecuteScalar<int>("SELECT COUNT(*) FROM [NotificationChannels] WHERE [Id]=@Id AND [ProjectId]=@ProjectId",
         new { Id = Key(id), ProjectId = Key(projectId) }) == 0)
         throw new NotificationChannelStoreException("NotFound");
      // Newest first by Sequence, capped at 50, the same bound Finish trims to.
      return [.. db.Query<AttemptRow>(
         @"SELECT a.[DeliveryId], a.[EventKind], a.[StartedUtc], a.[Attempt], a.[StatusCode], a.[Outcome]
FROM [NotificationChannelAttempts] a INNER JOIN [NotificationChannels] c ON c.[Id]=a.[ChannelId]
WHERE c.[ProjectId]=@ProjectId AND c.[Id]=@Id ORDER BY a.[Sequence] DESC LIMIT 50",
         new { ProjectId = Key(projectId), Id = Key(id) })
         .Select(row => new NotificationChannelHistoryItem(Guid.Parse(row.DeliveryId),
            row.EventKind, DateTimeOffset.FromUnixTimeMilliseconds(row.StartedUtc), row.Attempt,
            row.StatusCode, row.Outcome))];
   }

   /// <summary>
   /// Dapper row shape for channel queries; Destination stays empty when a query does not select
   /// it.
   /// </summary>
   private sealed class ChannelRow
   {
      public string Id { get; set; } = "";
      public string Name { get; set; } = "";
      public string Kind { get; set; } = "";
      public string Events { get; set; } = "";
      public long Revision { get; set; }
      public string Destination { get; set; } = "";
      /// <summary>
      /// Events holds the JSON array written by Save; a JSON null turns into an empty list.
      /// </summary>
      internal NotificationChannelInfo ToInfo() => new(Guid.Parse(Id), Name, Kind,
         JsonSerializer.Deserialize<string[]>(Events) ?? [], Revision);
   }

   /// <summary>
   /// Optimistic concurrency gate: the row must exist in the project and still be at the revision
   /// the caller loaded.
   /// </summary>
   private static ChannelRow RequireCurrent(SqliteConnection db, SqliteTransaction tx,
      string projectId, Guid id, long revision)
   {
      var row = db.QuerySingleOrDefault<ChannelRow>(
         @"SELECT [Id], [Name], [Kind], [Events], [Revision], [Destination]
FROM [NotificationChannels] WHERE [ProjectId]=@ProjectId AND [Id]=@Id",
         new { ProjectId = projectId, Id = Key(id) }, tx);
      if (row is null)
         throw new NotificationChannelStoreException("NotFound");
      if (row.Revision != revision)
         throw new NotificationChannelStoreException("Conflict");
      return row;
   }

   /// <summary>
   /// Opens the connection only if needed and disposes it when opening fails, so callers get an
   /// open connection or an exception.
   /// </summary>
   private SqliteConnection Open()
   {
      var db = connections();
      try
      {
         if (db.State != ConnectionState.Open)
            db.Open();
         return db;
      }
      catch
      {
         db.Dispose();
         throw;
      }
   }

   private static string Encode<T>(IDataProtector protector, T value) =>
      protector.Protect(JsonSerializer.Serialize(value));

   /// <summary>
   /// Unprotect throws on foreign or altered ciphertext; a payload that deserializes to null is
   /// reported the same way.
   /// </summary>
   private static T Decode<T>(IDataProtector protector, string protectedValue) =>
      JsonSerializer.Deserialize<T>(protector.Unprotect(protectedValue))
         ?? throw new CryptographicException("Stored notification channel data is unavailable.");

   /// <summary>
   /// Every key column is written in this hyphenated lowercase 36-character form, so text equality
   /// in SQL matches Guid equality.
   /// </summary>
   private static string Key(Guid id) => id.ToString("D");

   /// <summary>
   /// Idempotent schema. Times are Unix milliseconds. Attempts use an INTEGER PRIMARY KEY, so
   /// Sequence is the rowid and grows with insert order, which History and Finish rely on.
   /// </summary>
   internal const string Schema = @"CREATE TABLE IF NOT EXISTS [NotificationChannels] (
    [Id] TEXT PRIMARY KEY NOT NULL,
    [ProjectId] TEXT NOT NULL,
    [Name] TEXT NOT NULL,
    [Kind] TEXT NOT NULL,
    [Events] TEXT NOT NULL,
    [Revision] INTEGER NOT NULL,
    [Destination] TEXT NOT NULL
);
CREATE INDEX IF NOT EXISTS [IX_NotificationChannels_ProjectId] ON [NotificationChannels] ([ProjectId]);

CREATE TABLE IF NOT EXISTS [NotificationChannelDeliveries] (
    [Id] TEXT PRIMARY KEY NOT NULL,
    [ChannelId] TEXT NOT NULL,
    [ProjectId] TEXT NOT NULL,
    [Revision] INTEGER NOT NULL,
    [EventKind] TEXT NOT NULL,
    [Payload] TEXT NOT NULL,
    [DueUtc] INTEGER NOT NULL,
    [Attempt] INTEGER NOT NULL DEFAULT 0,
    [StartedUtc] INTEGER NULL,
    [LeaseUtc] INTEGER NULL,
    [BatchId] TEXT NULL,
    [Occurrences] INTEGER NOT NULL DEFAULT 1
);
CREATE INDEX IF NOT EXISTS [IX_NotificationChannelDeliveries_DueUtc] ON [NotificationChannelDeliveries] ([DueUtc]);
CREATE INDEX IF NOT EXISTS [IX_NotificationChannelDeliveries_ChannelId] ON [NotificationChannelDeliveries] ([ChannelId]);
CREATE INDEX IF NOT EXISTS [IX_NotificationChannelDeliveries_BatchId] ON [NotificationChannelDeliveries] ([BatchId]);

CREATE TABLE IF NOT EXISTS [NotificationChannelAttempts] (
    [Sequence] INTEGER PRIMARY KEY,
    [DeliveryId] TEXT NOT NULL,
    [ChannelId] TEXT NOT NULL,
    [EventKind] TEXT NOT NULL,
    [StartedUtc] INTEGER NOT NULL,
    [Attempt] INTEGER NOT NULL,
    [StatusCode] INTEGER NULL,
    [Outcome] TEXT NOT NULL
);
CREATE INDEX IF NOT EXISTS [IX_NotificationChannelAttempts_ChannelId] ON [NotificationChannelAttempts] ([ChannelId], [Sequence]);

CREATE TABLE IF NOT EXISTS [NotificationChannelEventKeys] (
    [ProjectId] TEXT NOT NULL,
    [EventKind] TEXT NOT NULL,
    [EventKey] TEXT NOT NULL,
    [ExpiresUtc] INTEGER NOT NULL,
    [BatchId] TEXT NULL,
    PRIMARY KEY ([ProjectId], [EventKind], [EventKey])
);
CREATE INDEX IF NOT EXISTS [IX_NotificationChannelEventKeys_ExpiresUtc] ON [NotificationChannelEventKeys] ([ExpiresUtc]);";

   /// <summary>
   /// Queues one delivery per channel subscribed to the event and returns that count, or 0 when
   /// nothing was queued. A test_failed event needs a deduplication key; keys longer than 180
   /// characters are rejected.
   /// </summary>
   internal int Publish(Guid projectId, NotificationChannelEvent message,
      string deduplicationKey = null)
   {
      var failure = message.Kind == "test_failed";
      if (projectId == Guid.Empty || !EventKinds.Contains(message.Kind, StringComparer.Ordinal) ||
         (deduplicationKey is not null && deduplicationKey.Length > 180) ||
         (failure && string.IsNullOrWhiteSpace(deduplicationKey)))
         throw new NotificationChannelStoreException("Invalid");
      using var db = Open();
      var projectKey = Key(projectId);
      // Cheap check before opening a transaction for projects without channels.
      if (db.ExecuteScalar<long>("SELECT EXISTS(SELECT 1 FROM [NotificationChannels] WHERE [ProjectId]=@ProjectId)",
         new { ProjectId = projectKey }) == 0)
         return 0;

      using var tx = db.BeginTransaction();
      var targets = db.Query<ChannelRow>(
         "SELECT [Id], [Name], [Kind], [Events], [Revision] FROM [NotificationChannels] WHERE [ProjectId]=@ProjectId",
         new { ProjectId = projectKey }, tx)
         .Where(row => row.ToInfo().Events.Contains(message.Kind, StringComparer.Ordinal)).ToArray();
      // Returning inside the transaction without Commit rolls it back on dispose; nothing was
      // written yet here.
      if (targets.Length == 0)
         return 0;
      var now = clock.GetUtcNow();
      string batchId = null;
      if (!string.IsNullOrWhiteSpace(deduplicationKey))
      {
         // Expired keys are purged first so that an old key never blocks or joins a new event.
         db.Execute("DELETE FROM [NotificationChannelEventKeys] WHERE [ExpiresUtc]<=@Now",
            new { Now = now.ToUnixTimeMilliseconds() }, tx);
         var key = new { ProjectId = projectKey, EventKind = message.Kind, EventKey = deduplicationKey };
         if (failure)
         {
            var existingBatchId = db.QuerySingleOrDefault<string>(
               @"SELECT [BatchId] FROM [NotificationChannelEventKeys]
WHERE [ProjectId]=@ProjectId AND [EventKind]=@EventKind AND [EventKey]=@EventKey", key, tx);
            // A repeat failure inside the window raises Occurrences on the batch's deliveries that
            // have not been attempted yet; Occurrences is capped at the int maximum. Example:
            // failures at 10:00 and 10:02 leave one delivery due at 10:05 with Occurrences 2.
            if (existingBatchId is not null)
            {
               db.Execute("UPDATE [NotificationChannelDeliveries] SET [Occurrences]=MIN([Occurrences]+1, 2147483647)\r\n" +
                  "WHERE [BatchId]=@BatchId AND [Attempt]=0", new { BatchId = existingBatchId }, tx);
               tx.Commit();
               return 0;
            }
            batchId = Key(Guid.NewGuid());
         }
         // A conflict means the key is still live, so the event is a duplicate; returning
         // uncommitted also rolls back the expiry purge.
         if (db.Execute(
            @"INSERT INTO [NotificationChannelEventKeys] ([ProjectId], [EventKind], [EventKey], [ExpiresUtc], [BatchId])
VALUES (@ProjectId, @EventKind, @EventKey, @ExpiresUtc, @BatchId) ON CONFLICT DO NOTHING",
            new
            {
               key.ProjectId, key.EventKind, key.EventKey, BatchId = batchId,
               ExpiresUtc = now.Add(failure ? failureWindow : deduplicationRetention).ToUnixTimeMilliseconds()
            }, tx) == 0)
            return 0;
      }
      // The event is encrypted once and the same ciphertext is stored in each target's delivery
      // row.
      var payload = Encode(payloadProtector, message);
      foreach (var target in targets)
         Queue(db, tx, projectKey, target, message.Kind, payload, failure ? now.Add(failureWindow) : now, batchId);
      tx.Commit();
      return targets.Length;
   }

   /// <summary>
   /// Queues a "test_message" delivery for one channel at its current revision, due immediately and
   /// without deduplication.
   /// </summary>
   internal bool QueueTest(Guid projectId, Guid id, long revision, NotificationChannelEvent message)
   {
      using var db = Open();
      using var tx = db.BeginTransaction();
      var projectKey = Key(projectId);
      var target = RequireCurrent(db, tx, projectKey, id, revision);
      var payload = Encode(payloadProtector, message with { Kind = "test_message" });
      Queue(db, tx, projectKey, target, "test_message", payload, clock.GetUtcNow());
      tx.Commit();
      return true;
   }

   /// <summary>
   /// Each delivery records the channel revision it was queued for; ReadDispatch uses it to drop
   /// work for a changed or deleted channel.
   /// </summary>
   private static void Queue(SqliteConnection db, SqliteTransaction tx,
      string projectId, ChannelRow target, string eventKind, string payload, DateTimeOffset due,
      string batchId = null) =>
      db.Execute(@"INSERT INTO [NotificationChannelDeliveries]
([Id], [ChannelId], [ProjectId], [Revision], [EventKind], [Payload], [DueUtc], [BatchId])
VALUES (@Id, @ChannelId, @ProjectId, @Revision, @EventKind, @Payload, @DueUtc, @BatchId)",
         new
         {
            Id = Key(Guid.NewGuid()), ChannelId = target.Id, ProjectId = projectId,
            Revision = target.Revision, EventKind = eventKind, Payload = payload,
            DueUtc = due.ToUnixTimeMilliseconds(), BatchId = batchId
         }, tx);

   /// <summary>
   /// Leases the earliest due delivery whose lease is free or expired; returns null when none is
   /// due.
   /// </summary>
   internal NotificationChannelDispatch Claim(DateTimeOffset now)
   {
      using var db = Open();
      using var tx = db.BeginTransaction();
      var nowMilliseconds = now.ToUnixTimeMilliseconds();
      while (true)
      {
         var row = db.QueryFirstOrDefault<NotificationChannelDispatch>(
            @"SELECT [Id], [ProjectId], [ChannelId], [Revision], [EventKind], [Payload], [Attempt], [StartedUtc], [Occurrences]
FROM [NotificationChannelDeliveries]
WHERE [DueUtc]<=@Now AND ([LeaseUtc] IS NULL OR [LeaseUtc]<=@Now)
ORDER BY [DueUtc], rowid LIMIT 1", new { Now = nowMilliseconds }, tx);
         if (row is null)
         {
            tx.Commit();
            return null;
         }
         // StartedUtc is still set only when an earlier claim's lease ran out before Finish; that
         // attempt is logged as a retryable "interrupted" one. The delivery is then rescheduled
         // into the future or deleted, so the loop cannot pick it again.
         if (row.StartedUtc.HasValue)
         {
            Finish(db, tx, row, new NotificationChannelAttempt(null, "interrupted", true), now);
            continue;
         }
         // The returned row carries the new Attempt and StartedUtc; Finish matches on both, so a
         // late Finish from an older claim is ignored.
         row.Attempt++;
         row.StartedUtc = nowMilliseconds;
         db.Execute(@"UPDATE [NotificationChannelDeliveries] SET [Attempt]=@Attempt, [StartedUtc]=@StartedUtc, [LeaseUtc]=@LeaseUtc
WHERE [Id]=@Id", new
         {
            row.Attempt, row.StartedUtc, LeaseUtc = now.AddMinutes(2).ToUnixTimeMilliseconds(), row.Id
         }, tx);
         tx.Commit();
         return row;
      }
   }

   /// <summary>
   /// Returns null when the channel is gone or was saved since queuing; otherwise the decrypted
   /// destination and the message with the delivery's current occurrence count.
   /// </summary>
   internal (NotificationChannelDestination Destination, NotificationChannelEvent Message)? ReadDispatch(NotificationChannelDispatch row)
   {
      using var db = Open();
      var payload = db.QuerySingleOrDefault<string>(@"SELECT [Destination] FROM [NotificationChannels]
WHERE [Id]=@ChannelId AND [ProjectId]=@ProjectId AND [Revision]=@Revision",
         new { row.ChannelId, row.ProjectId, row.Revision });
      return payload is null
         ? null
         : (Decode<NotificationChannelDestination>(destinationProtector, payload),
            Decode<NotificationChannelEvent>(payloadProtector, row.Payload) with { Occurrences = row.Occurrences });
   }

   /// <summary>
   /// Records an attempt result in its own transaction.
   /// </summary>
   internal void Finish(NotificationChannelDispatch row, NotificationChannelAttempt result, DateTimeOffset now)
   {
      using var db = Open();
      using var tx = db.BeginTransaction();
      Finish(db, tx, row, result, now);
      tx.Commit();
   }

   private static void Finish(SqliteConnection db, SqliteTransaction tx,
      NotificationChannelDispatch row, NotificationChannelAttempt result, DateTimeOffset now)
   {
      // A row that was never claimed has nothing to record.
      if (row.StartedUtc is null)
         return;
      // The insert copies from the delivery only if it still has this attempt and start time; zero
      // rows means the delivery was removed or claimed again, so nothing else changes.
      if (db.Execute(@"INSERT INTO [NotificationChannelAttempts] ([DeliveryId], [ChannelId], [EventKind], [StartedUtc], [Attempt], [StatusCode], [Outcome])
SELECT [Id], [ChannelId], [EventKind], [StartedUtc], [Attempt], @StatusCode, @Outcome
FROM [NotificationChannelDeliveries] WHERE [Id]=@Id AND [Attempt]=@Attempt AND [StartedUtc]=@StartedUtc",
         new { row.Id, row.Attempt, row.StartedUtc, result.StatusCode, result.Outcome }, tx) == 0)
         return;
      // A retryable delivery may run up to six times.
      if (result.Retryable && row.Attempt < MaximumAttempts)
         db.Execute(@"UPDATE [NotificationChannelDeliveries] SET [StartedUtc]=NULL, [LeaseUtc]=NULL, [DueUtc]=@DueUtc WHERE [Id]=@Id",
            new { row.Id, DueUtc = now.Add(retryDelays[row.Attempt - 1]).ToUnixTimeMilliseconds() }, tx);
      else
         db.Execute("DELETE FROM [NotificationChannelDeliveries] WHERE [Id]=@Id", new { row.Id }, tx);
      // Keep only the fixed recent-history bound; deliveries are durable queue
      // records, while history is an observability window.
      db.Execute(@"DELETE FROM [NotificationChannelAttempts] WHERE [ChannelId]=@ChannelId AND [Sequence] NOT IN
  (SELECT [Sequence] FROM [NotificationChannelAttempts] WHERE [ChannelId]=@ChannelId ORDER BY [Sequence] DESC LIMIT 50)",
         new { row.ChannelId }, tx);
   }

   /// <summary>
   /// Dapper row shape for the History query.
   /// </summary>
   private sealed class AttemptRow
   {
      public string DeliveryId { get; set; } = "";
      public string EventKind { get; set; } = "";
      public long StartedUtc { get; set; }
      public int Attempt { get; set; }
      public int? StatusCode { get; set; }
      public string Outcome { get; set; } = "";
   }
}
