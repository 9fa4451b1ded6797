/*
 * Keeps prepared mutation drafts under random tokens and lets a later commit run the caller's
 * delegate, returning the stored result as a replay on repeat commits. Prepare deduplicates by a
 * hash of actor and idempotency key: it returns the earlier token when the request fingerprint
 * matches and throws when it differs. Two concurrent dictionaries, token to entry and index to
 * token, act as a cache over the optional persistence layer, and a local miss hydrates the row
 * from it. Commit moves an entry from Prepared to Committing, then to Committed or Failed, under
 * that entry's own lock. When persistence is configured, it first claims the durable row, then
 * runs the delegate outside the lock.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Holds server-owned mutation drafts. The browser receives only an opaque one-time token, never capability arguments.
/// </summary>
public sealed class AiActionPreviewStore
{
   /// <summary>
   /// Committed receipts are retained long enough for bounded client replay after a lost commit response.
   /// </summary>
   private static readonly TimeSpan CommittedReceiptRetention = TimeSpan.FromMinutes(30);

   /// <summary>
   /// Upper bound on how long a second caller in this process waits for a local in-progress commit
   /// on the same entry before being told it is still in progress.
   /// </summary>
   private static readonly TimeSpan InFlightCommitWait = TimeSpan.FromSeconds(5);

   private readonly TimeProvider _timeProvider;
   /// <summary>
   /// Null when built with the single-argument constructor; every persistence call is then skipped
   /// through the null-conditional operator, leaving the store process-local.
   /// </summary>
   private readonly IAiActionPreviewPersistence? _persistence;
   private readonly ILogger<AiActionPreviewStore> _logger;
   /// <summary>
   /// Token to entry; every lookup checks this before falling back to persistence.
   /// </summary>
   private readonly ConcurrentDictionary<string, Entry> _entries = new(StringComparer.Ordinal);
   /// <summary>
   /// Idempotency index hash to token, so a repeated Prepare with the same actor and key finds the
   /// earlier draft; Remove clears both maps together.
   /// </summary>
   private readonly ConcurrentDictionary<string, string> _idempotencyTokens = new(StringComparer.Ordinal);

   /// <summary>
   /// Preserves simple in-process test construction without a database-backed receipt contract.
   /// </summary>
   public AiActionPreviewStore(TimeProvider timeProvider)
   {
      _timeProvider = timeProvider;
      // The logger is only used when a persistence call throws, and this constructor has no
      // persistence, so a no-op logger is enough.
      _logger = Microsoft.Extensions.Logging.Abstractions.NullLogger<AiActionPreviewStore>.Instance;
   }

   /// <summary>
   /// Creates a store backed by project-database receipts shared by all application processes.
   /// </summary>
   public AiActionPreviewStore(TimeProvider timeProvider, IAiActionPreviewPersistence persistence, ILogger<AiActionPreviewStore> logger)
   {
      _timeProvider = timeProvider;
      _persistence = persistence;
      _logger = logger;
   }

   /// <summary>
   /// Returns a handle to either a fresh draft or, for a repeated actor and key with an identical
   /// fingerprint, the earlier draft flagged as replay.
   /// </summary>
   public AiActionPreviewHandle Prepare(AiActionPreviewDraft draft)
   {
      ValidateDraft(draft);
      // Purging expired entries first lets an idempotency key whose retention has ended be reused
      // for a new draft below.
      CleanupExpired();

      var requestFingerprint = CreateRequestFingerprint(draft);
      var idempotencyIndex = CreateIdempotencyIndex(draft.Actor, draft.IdempotencyKey);
      // Loops because an expired match is removed and the lookup repeated; a live match either
      // replays or conflicts and leaves the loop.
      while (TryGetByIdempotencyIndex(idempotencyIndex, out var existingToken, out var existingEntry))
      {
         lock (existingEntry!.SyncRoot)
         {
            var now = _timeProvider.GetUtcNow();
            // Compares against RetainUntilUtc, not ExpiresAtUtc: with a 10-minute lifetime created
            // at t, commits stop at t+10 min but the key stays held until t+40 min.
            if (existingEntry.RetainUntilUtc <= now)
            {
               Remove(existingToken, existingEntry);
               continue;
            }

            // The same key with a different capability, target or arguments is rejected rather
            // than returning the other draft.
            if (!string.Equals(existingEntry.RequestFingerprint, requestFingerprint, StringComparison.Ordinal))
               throw new AiActionException(AiActionErrorCode.IdempotencyConflict);

            return CreatePreviewHandle(existingToken, existingEntry, true);
         }
      }

      var token = CreateToken();
      var now1 = _timeProvider.GetUtcNow();
      // Deep clones keep later changes to the caller's JObjects from altering the stored,
      // fingerprinted draft.
      var storedDraft = draft with
      {
         Arguments = (JObject)draft.Arguments.DeepClone(),
         Preview = (JObject)draft.Preview.DeepClone()
      };
      // Commits are accepted until ExpiresAtUtc; the entry and its key stay until RetainUntilUtc,
      // 30 minutes later, so a committed result can still be replayed.
      var entry = new Entry(
         storedDraft,
         requestFingerprint,
         idempotencyIndex,
         now1,
         now1 + draft.Lifetime,
         now1 + draft.Lifetime + CommittedReceiptRetention);
      // When the durable insert is refused, Prepare starts over so the lookup at the top can find
      // a row that now holds this idempotency index.
      if (_persistence is not null && !_persistence.TryInsert(entry.ToPersistenceRecord(token)))
         return Prepare(draft);

      // The durable store is authoritative when configured. A persistence failure intentionally fails closed instead
      // of issuing a client-resumable receipt that another process could not honor.
      if (!_entries.TryAdd(token, entry))
      {
         // A same-process retry may already have hydrated this durable row under the same token.
         if (_persistence is null || !_entries.TryGetValue(token, out var hydrated))
            throw new AiActionException(AiActionErrorCode.Execution);
         // Returns the hydrated entry, not the one just built, as a non-replay handle.
         return CreatePreviewHandle(token, hydrated, false);
      }
      if (!_idempotencyTokens.TryAdd(idempotencyIndex, token))
      {
         // A concurrent prepare with the same stable key won the durable index. Removing the fresh local draft makes
         // the winning token, not a duplicate proposal, visible to both callers.
         _entries.TryRemove(token, out _);
         return Prepare(draft);
      }

      return CreatePreviewHandle(token, entry, false);
   }

   /// <summary>
   /// Requires the actor and capability the draft was prepared with. It returns the delegate's
   /// result, or on an already committed entry the stored result flagged as replay after optional
   /// validateReplay.
   /// </summary>
   public AiActionCommitHandle Commit(
      string token,
      AiActionActorBinding actor,
      string capabilityId,
      Func<AiActionPreviewDraft, JObject> commit,
      Action<AiActionPreviewDraft, JObject>? validateReplay = null)
   {
      // A local miss falls back to persistence through TryGetEntry, so a token minted by another
      // process can still be committed here.
      if (string.IsNullOrWhiteSpace(token) || !TryGetEntry(token, out var entry))
         throw new AiActionException(AiActionErrorCode.InvalidToken);

      lock (entry!.SyncRoot)
      {
         // Binding is checked before any state branch, so a different actor or capability gets
         // BindingMismatch even on a committed entry.
         ValidateBinding(entry.Draft, actor, capabilityId);
         // Monitor.Wait inside this releases the lock while waiting, letting the committing thread
         // take it to record its result and pulse.
         WaitForLocalCommit(entry);

         // A hydrated Committing entry may since have been completed by another process.
         if (entry.WasHydrated
            && entry.State == AiActionPreviewState.Committing
            && _persistence?.FindByToken(token) is { State: AiActionPreviewState.Committed, Result: not null } committed)
         {
            entry.Result = (JObject)committed.Result.DeepClone();
            entry.State = AiActionPreviewState.Committed;
         }

         if (entry.State == AiActionPreviewState.Committed)
         {
            // validateReplay receives the stored draft and result and can throw to stop the replay
            // before a copy is returned.
            validateReplay?.Invoke(entry.Draft, entry.Result!);

            // Commit is stateful precisely so the same reviewed proposal cannot be applied twice after a client retry.
            return new AiActionCommitHandle(entry.Draft.CapabilityId, (JObject)entry.Result!.DeepClone(), true);
         }

         // Expiry is checked only after the committed branch, so a result stays replayable past
         // ExpiresAtUtc until the entry is purged.
         if (entry.ExpiresAtUtc <= _timeProvider.GetUtcNow())
            throw new AiActionException(AiActionErrorCode.Expired);
         // A local Committing entry that outlasted the 5-second wait is still running here; a
         // hydrated one belongs to work whose outcome this process cannot see.
         if (entry.State == AiActionPreviewState.Committing)
            throw new AiActionException(entry.WasHydrated ? AiActionErrorCode.PreviewStateUnknown : AiActionErrorCode.PreviewOperationInProgress);
         if (entry.State == AiActionPreviewState.Failed)
            throw new AiActionException(AiActionErrorCode.PreviewFailed);

         // The durable conditional claim decides across processes which caller runs the delegate;
         // a refused claim is resolved from the stored row.
         if (_persistence is not null && !_persistence.TryBeginCommit(token, _timeProvider.GetUtcNow()))
         {
            var durable = _persistence.FindByToken(token);
            if (durable is { State: AiActionPreviewState.Committed, Result: not null })
            {
               validateReplay?.Invoke(entry.Draft, durable.Result!);
               entry.Result = (JObject)durable.Result.DeepClone();
               entry.State = AiActionPreviewState.Committed;
               return new AiActionCommitHandle(entry.Draft.CapabilityId, (JObject)entry.Result.DeepClone(), true);
            }

            // Always throws, so a refused claim never reaches the state change below.
            ThrowForDurableCommitState(durable);
         }

         // Setting Committing before the lock is released makes concurrent callers in this process
         // wait or fail instead of running the delegate again.
         entry.State = AiActionPreviewState.Committing;
      }

      try
      {
         // The delegate runs outside the lock so a long mutation does not block other callers; a
         // null result is treated as an Execution failure.
         var result = commit(entry.Draft) ?? throw new AiActionException(AiActionErrorCode.Execution);
         // Runs before the local state changes, so waiters see Committed only after the durable
         // write was attempted.
         PersistCommittedBestEffort(token, result);
         lock (entry.SyncRoot)
         {
            entry.Result = (JObject)result.DeepClone();
            entry.State = AiActionPreviewState.Committed;
            // Wakes every thread blocked in WaitForLocalCommit on this entry so it can return the
            // replay result.
            Monitor.PulseAll(entry.SyncRoot);
         }
         return new AiActionCommitHandle(entry.Draft.CapabilityId, (JObject)result.DeepClone(), false);
      }
      catch (AiActionException)
      {
         // The entry becomes Failed, and later commits on this token throw PreviewFailed rather
         // than retrying.
         MarkFailed(token, entry);
         throw;
      }
      catch (Exception ex)
      {
         MarkFailed(token, entry);
         // Other exceptions are wrapped as Execution, keeping the original as the inner exception.
         throw new AiActionException(AiActionErrorCode.Execution, ex);
      }
   }

   private static void ValidateDraft(AiActionPreviewDraft draft)
   {
      ArgumentNullException.ThrowIfNull(draft);
      // Example: an IdempotencyKey of 129 characters or a Lifetime of 15 minutes and 1 second is
      // rejected; exactly 128 characters or 15 minutes passes.
      if (string.IsNullOrWhiteSpace(draft.Actor.ProjectId)
         || draft.Actor.UserId <= 0
         || string.IsNullOrWhiteSpace(draft.Actor.CredentialId)
         || string.IsNullOrWhiteSpace(draft.CapabilityId)
         || string.IsNullOrWhiteSpace(draft.IdempotencyKey)
         || draft.IdempotencyKey.Length > 128
         || draft.Lifetime <= TimeSpan.Zero
         || draft.Lifetime > TimeSpan.FromMinutes(15))
         throw new AiActionException(AiActionErrorCode.InvalidRequest);
   }

   private static void ValidateBinding(AiActionPreviewDraft draft, AiActionActorBinding actor, string capabilityId)
   {
      // The actor uses the binding type's != operator, while the capability comparison ignores
      // case.
      if (draft.Actor != actor
         || !draft.CapabilityId.Equals(capabilityId, StringComparison.OrdinalIgnoreCase))
         throw new AiActionException(AiActionErrorCode.BindingMismatch);
   }

   private void MarkFailed(string token, Entry entry)
   {
      // Local state is set and waiters are woken before the durable write, so a persistence error
      // cannot leave them blocked.
      lock (entry.SyncRoot)
      {
         entry.State = AiActionPreviewState.Failed;
         Monitor.PulseAll(entry.SyncRoot);
      }

      try
      {
         _persistence?.MarkFailed(token, _timeProvider.GetUtcNow());
      }
      catch (Exception ex)
      {
         _logger.LogError(ex, "Could not persist the failed state of an AI project action.");
      }
   }

   private static void WaitForLocalCommit(Entry entry)
   {
      // Hydrated entries are skipped: their Committing state came from persistence, so no local
      // thread will pulse them.
      if (entry.State != AiActionPreviewState.Committing || entry.WasHydrated)
         return;

      var waitTimestamp = Stopwatch.GetTimestamp();
      var remaining = InFlightCommitWait;
      while (entry.State == AiActionPreviewState.Committing && remaining > TimeSpan.Zero)
      {
         // Use an absolute-remaining wait so repeated pulses cannot extend the caller's total deadline.
         Monitor.Wait(entry.SyncRoot, remaining);
         // Example: woken after 2 seconds while still Committing, the next wait is 3 seconds.
         remaining = InFlightCommitWait - Stopwatch.GetElapsedTime(waitTimestamp);
      }
   }

   /// <summary>
   /// Hands out a clone of the preview so callers cannot change the stored draft.
   /// </summary>
   private static AiActionPreviewHandle CreatePreviewHandle(string token, Entry entry, bool isReplay)
   {
      return new AiActionPreviewHandle(
         token,
         entry.Draft.CapabilityId,
         entry.ExpiresAtUtc,
         (JObject)entry.Draft.Preview.DeepClone(),
         isReplay);
   }

   /// <summary>
   /// Mints an unguessable one-time preview token.
   /// </summary>
   private static string CreateToken()
   {
      // 32 random bytes in unpadded Base64Url give 43 URL-safe characters after the prefix.
      return "garravio_action_" + WebEncoders.Base64UrlEncode(RandomNumberGenerator.GetBytes(32));
   }

   /// <summary>
   /// Joins capability, target fingerprint and compact JSON arguments with newlines. Property order
   /// counts, so the same arguments in another order hash differently and produce an
   /// IdempotencyConflict on the same key.
   /// </summary>
   private static string CreateRequestFingerprint(AiActionPreviewDraft draft)
   {
      return Hash(string.Join(
         '\u000A',
         draft.CapabilityId,
         draft.TargetFingerprint,
         draft.Arguments.ToString(Formatting.None)));
   }

   /// <summary>
   /// Includes Surface and the credential, so the same key used from another surface or credential
   /// gets its own draft.
   /// </summary>
   private static string CreateIdempotencyIndex(AiActionActorBinding actor, string idempotencyKey)
   {
      return Hash(string.Join(
         '\u000A',
         actor.ProjectId,
         actor.UserId,
         actor.CredentialId,
         actor.Surface,
         idempotencyKey));
   }

   /// <summary>
   /// Uppercase hex of the SHA-256 digest, 64 characters.
   /// </summary>
   private static string Hash(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));

   /// <summary>
   /// Runs on every Prepare; removing while enumerating a ConcurrentDictionary does not throw.
   /// </summary>
   private void CleanupExpired()
   {
      var now = _timeProvider.GetUtcNow();
      _persistence?.DeleteExpired(now);
      foreach (var item in _entries)
      {
         if (item.Value.RetainUntilUtc <= now)
            Remove(item.Key, item.Value);
      }
   }

   private void Remove(string token, Entry entry)
   {
      _entries.TryRemove(token, out _);
      _idempotencyTokens.TryRemove(entry.IdempotencyIndex, out _);
   }

   private bool TryGetByIdempotencyIndex(string idempotencyIndex, out string token, out Entry? entry)
   {
      // Loops because an index whose token has vanished is dropped and the lookup retried, in case
      // another thread has just re-added it.
      while (_idempotencyTokens.TryGetValue(idempotencyIndex, out token!))
      {
         if (TryGetEntry(token, out entry))
            return true;

         _idempotencyTokens.TryRemove(idempotencyIndex, out _);
      }

      // On a local miss the durable row is hydrated and cached in both maps; TryAdd leaves any
      // mapping another thread added first in place.
      var durable = _persistence?.FindByIdempotencyIndex(idempotencyIndex);
      if (durable is null)
      {
         token = string.Empty;
         entry = null;
         return false;
      }

      token = durable.Token;
      entry = Hydrate(durable);
      _entries.TryAdd(token, entry);
      _idempotencyTokens.TryAdd(idempotencyIndex, token);
      return true;
   }

   private bool TryGetEntry(string token, out Entry? entry)
   {
      if (_entries.TryGetValue(token, out entry))
         return true;

      // Same hydrate-and-cache path as TryGetByIdempotencyIndex, keyed by token instead of index.
      var durable = _persistence?.FindByToken(token);
      if (durable is null)
      {
         entry = null;
         return false;
      }

      entry = Hydrate(durable);
      _entries.TryAdd(token, entry);
      _idempotencyTokens.TryAdd(entry.IdempotencyIndex, token);
      return true;
   }

   /// <summary>
   /// Marking the entry hydrated makes Commit treat its Committing state as unresolved work
   /// elsewhere rather than a local thread to wait for.
   /// </summary>
   private static Entry Hydrate(AiActionPreviewPersistenceRecord durable)
   {
      return new Entry(
         durable.Draft with
         {
            Arguments = (JObject)durable.Draft.Arguments.DeepClone(),
            Preview = (JObject)durable.Draft.Preview.DeepClone()
         },
         durable.RequestFingerprint,
         durable.IdempotencyIndex,
         durable.CreatedUtc,
         durable.ExpiresAtUtc,
         durable.RetainUntilUtc,
         durable.State,
         durable.Result is null ? null : (JObject)durable.Result.DeepClone(),
         wasHydrated: true);
   }

   /// <summary>
   /// Maps the durable state found after a failed conditional claim to an error. Only a durable result is
   /// reportable as complete; execution failures are terminal.
   /// </summary>
   private static void ThrowForDurableCommitState(AiActionPreviewPersistenceRecord? durable)
   {
      // A missing row maps to InvalidToken; a Prepared row means the claim was refused though no
      // commit had started, reported as in progress.
      var error = durable?.State switch
      {
         AiActionPreviewState.Committing => AiActionErrorCode.PreviewStateUnknown,
         AiActionPreviewState.Failed => AiActionErrorCode.PreviewFailed,
         AiActionPreviewState.Prepared => AiActionErrorCode.PreviewOperationInProgress,
         _ => AiActionErrorCode.InvalidToken
      };
      throw new AiActionException(error);
   }

   /// <summary>
   /// The mutation has already happened. A receipt-persistence outage must not turn that outcome into a client retry;
   /// instead, losing the receipt only costs exact replay across retention or process boundaries.
   /// </summary>
   private void PersistCommittedBestEffort(string token, JObject result)
   {
      try
      {
         _persistence?.MarkCommitted(token, result, _timeProvider.GetUtcNow());
      }
      catch (Exception ex)
      {
         _logger.LogError(ex, "The AI project action succeeded, but its durable replay receipt could not be stored.");
      }
   }

   /// <summary>
   /// Per-token state. State and Result change under SyncRoot in Commit and MarkFailed, while the
   /// other properties stay fixed after construction.
   /// </summary>
   private sealed class Entry(
      AiActionPreviewDraft draft,
      string requestFingerprint,
      string idempotencyIndex,
      DateTimeOffset createdUtc,
      DateTimeOffset expiresAtUtc,
      DateTimeOffset retainUntilUtc,
      AiActionPreviewState state = AiActionPreviewState.Prepared,
      JObject? result = null,
      bool wasHydrated = false)
   {
      public object SyncRoot { get; } = new();
      public AiActionPreviewDraft Draft { get; } = draft;
      public string RequestFingerprint { get; } = requestFingerprint;
      public string IdempotencyIndex { get; } = idempotencyIndex;
      public DateTimeOffset CreatedUtc { get; } = createdUtc;
      public DateTimeOffset ExpiresAtUtc { get; } = expiresAtUtc;
      public DateTimeOffset RetainUntilUtc { get; } = retainUntilUtc;
      public AiActionPreviewState State { get; set; } = state;
      public JObject? Result { get; set; } = result;
      public bool WasHydrated { get; } = wasHydrated;

      /// <summary>
      /// Snapshot used for TryInsert; Draft and Result are passed as references, not cloned here.
      /// </summary>
      public AiActionPreviewPersistenceRecord ToPersistenceRecord(string token)
      {
         return new AiActionPreviewPersistenceRecord(
            token,
            IdempotencyIndex,
            RequestFingerprint,
            Draft,
            State,
            Result,
            CreatedUtc,
            ExpiresAtUtc,
            RetainUntilUtc);
      }
   }
}
