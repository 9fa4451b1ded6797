/*
 * Guards logins by keeping per-account and per-IP failure counts, cooldowns and rate windows in
 * one JSON file under a state directory. Begin loads that state and refuses admission while a
 * cooldown, an in-flight lease or a full IP window is active. Otherwise it reserves a lease on the
 * account entry and returns a LoginAttempt whose callback calls Finish. Finish clears the account
 * on success or adds a failure with exponential backoff; a lease left unfinished past
 * InFlightSeconds is counted as a failure on a later prune. Every read-modify-write goes through
 * WithState, and store errors become a denied, unavailable attempt.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SybeNix.WebLoginProtection;

/// <summary>Reserved login admission result; disposing an incomplete request records a failure.</summary>
public sealed class LoginAttempt : IDisposable {
    /// <summary>
    /// Holds the one-shot completion callback; it is set only for allowed attempts and is taken
    /// atomically so it runs at most once.
    /// </summary>
    private Func<bool, bool>? _complete;
    internal LoginAttempt(bool allowed, int retryAfterSeconds = 0, bool unavailable = false,
            Func<bool, bool>? complete = null) {
        IsAllowed = allowed;
        RetryAfterSeconds = retryAfterSeconds;
        IsUnavailable = unavailable;
        // Denied attempts get no callback, so Complete on them returns false and does nothing; an
        // allowed attempt without a callback completes trivially.
        _complete = allowed ? complete ?? (_ => true) : null;
    }
    public bool IsAllowed { get; }
    public int RetryAfterSeconds { get; }
    public bool IsUnavailable { get; private set; }
    public bool Complete(bool success) {
        // Exchange makes repeated or concurrent calls, such as Complete followed by Dispose, run
        // the callback once; every later call returns false.
        var action = Interlocked.Exchange(ref _complete, null);
        if(action == null) return false;
        var completed = action(success);
        // A callback returning false (lease lost or store failure) marks the attempt unavailable,
        // so callers can tell the outcome was not recorded.
        if(!completed) IsUnavailable = true;
        return completed;
    }
    /// <summary>
    /// Disposing without a prior Complete records a failure, so an exception in the caller's login
    /// path still counts against the account.
    /// </summary>
    public void Dispose() => Complete(false);
}

/// <summary>Deterministic policy settings; all values must be within the documented limits.</summary>
public sealed class LoginProtectionOptions {
    public bool Enabled { get; set; } = true;
    public bool EnableBackoff { get; set; } = true;
    public int FreeAttempts { get; set; } = 5;
    public int IpFreeAttempts { get; set; } = 20;
    public int BaseDelaySeconds { get; set; } = 2;
    public int MaxDelaySeconds { get; set; } = 300;
    public int EntryExpirationMinutes { get; set; } = 30;
    public int IpPermitLimit { get; set; } = 30;
    public int IpWindowSeconds { get; set; } = 60;
    public int MaxEntries { get; set; } = 10_000;
    public int InFlightSeconds { get; set; } = 120;
    /// <summary>
    /// The service keeps this validated memberwise copy, so later edits to the caller's options
    /// object do not change its policy.
    /// </summary>
    internal LoginProtectionOptions ValidatedCopy() { Validate(); return (LoginProtectionOptions)MemberwiseClone(); }
    public void Validate() {
        Check(FreeAttempts, 0, 10_000, nameof(FreeAttempts)); Check(IpFreeAttempts, 0, 10_000, nameof(IpFreeAttempts));
        // MaxDelaySeconds has BaseDelaySeconds as its lower bound, so the cap is never below the
        // first delay.
        Check(BaseDelaySeconds, 1, 3600, nameof(BaseDelaySeconds)); Check(MaxDelaySeconds, BaseDelaySeconds, 86400, nameof(MaxDelaySeconds));
        Check(EntryExpirationMinutes, 1, 10080, nameof(EntryExpirationMinutes)); Check(IpPermitLimit, 1, 10000, nameof(IpPermitLimit));
        Check(IpWindowSeconds, 1, 86400, nameof(IpWindowSeconds));
        Check(MaxEntries, 2, 100_000, nameof(MaxEntries)); Check(InFlightSeconds, 1, 3600, nameof(InFlightSeconds));
        // Idle entries are pruned after EntryExpirationMinutes, so retention must outlast the
        // longest cooldown, IP window and lease; e.g. 30 minutes gives 1800 s, which covers
        // defaults of 300, 60 and 120.
        if (EntryExpirationMinutes * 60 < Math.Max(MaxDelaySeconds, Math.Max(IpWindowSeconds, InFlightSeconds)))
            throw new ArgumentOutOfRangeException(nameof(EntryExpirationMinutes), "State retention must cover the maximum cooldown, IP window and in-flight lease.");
    }
    static void Check(int value, int minimum, int maximum, string name) {
        if (value < minimum || value > maximum) throw new ArgumentOutOfRangeException(name, value, $"Expected {minimum} through {maximum}.");
    }
}

/// <summary>File-backed authentication guard with reserved failure accounting.</summary>
public sealed partial class LoginProtectionService {
    readonly LoginProtectionOptions _options;
    readonly string _directory;
    readonly TimeProvider _time;
    readonly ILogger<LoginProtectionService> _logger;
    public LoginProtectionService(LoginProtectionOptions options, string stateDirectory,
            TimeProvider? timeProvider = null, ILogger<LoginProtectionService>? logger = null) {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentException.ThrowIfNullOrWhiteSpace(stateDirectory);
        // The directory is made absolute once, so a later change of working directory does not
        // move the state file.
        _options = options.ValidatedCopy(); _directory = Path.GetFullPath(stateDirectory);
        _time = timeProvider ?? TimeProvider.System;
        _logger = logger ?? NullLogger<LoginProtectionService>.Instance;
    }
    public LoginAttempt Begin(string scope, string account, string remoteIp,
            int? maximumAccountFreeAttempts = null) {
        // Only a null account is rejected; an empty account is accepted and maps to an empty
        // identity.
        ArgumentException.ThrowIfNullOrWhiteSpace(scope); ArgumentNullException.ThrowIfNull(account);
        if (maximumAccountFreeAttempts is < 0 or > 10_000)
            throw new ArgumentOutOfRangeException(nameof(maximumAccountFreeAttempts));
        // With protection disabled and no per-account limit, admission is granted without touching
        // the file; a per-account limit still goes through the store.
        if (!_options.Enabled && maximumAccountFreeAttempts == null) return new LoginAttempt(true);
        // Account names are trimmed and upper-cased, so " admin" and "ADMIN" share one entry; the
        // key is a hash, so the file holds no raw names.
        var accountKey = IdentityKey("a", scope, account.Trim().ToUpperInvariant());
        // IP entries use a fixed scope, so one address shares its counters across every scope; all
        // unparsable addresses collapse into a single "unknown" entry.
        var ipKey = IdentityKey("i", "installation", CanonicalIp(remoteIp));
        try {
            return WithState((state, now) => {
                state.Entries.TryGetValue(accountKey, out var accountEntry);
                state.Entries.TryGetValue(ipKey, out var ip);
                // The IP cooldown only counts when protection and backoff are both enabled.
                var retryAt = _options.Enabled && _options.EnableBackoff ? ip?.BlockedUntil ?? default : default;
                // A per-account policy deliberately narrower than the global policy must
                // also enforce its own cooldown.
                if (_options.EnableBackoff || maximumAccountFreeAttempts != null) {
                    retryAt = Later(retryAt, accountEntry?.BlockedUntil ?? default);
                }
                // An unexpired lease blocks a second concurrent attempt on the same account until
                // it completes or LeaseUntil passes.
                retryAt = Later(retryAt, accountEntry?.LeaseUntil ?? default);
                // Once IpPermitLimit attempts were admitted in the current window, admission waits
                // for the window's end; e.g. limit 30, window 60 s: an attempt 10 s after
                // WindowStart gets RetryAfterSeconds 50.
                if (_options.Enabled && ip != null && ip.WindowCount >= _options.IpPermitLimit &&
                        now < ip.WindowStart.AddSeconds(_options.IpWindowSeconds))
                    retryAt = Later(retryAt, ip.WindowStart.AddSeconds(_options.IpWindowSeconds));
                // A denial leaves the entries unchanged, though WithState still saves whatever
                // pruning it did.
                if (retryAt > now) return new LoginAttempt(false, RetrySeconds(retryAt, now));
                var newEntries = (accountEntry == null ? 1 : 0) + (ip == null ? 1 : 0);
                // Only entries that would be created count against capacity; the IOException is a
                // store failure, so the caller receives an unavailable denial.
                if (state.Entries.Count + newEntries > _options.MaxEntries)
                    throw new IOException("Login protection state capacity exhausted.");
                accountEntry ??= state.Entries[accountKey] = new();
                ip ??= state.Entries[ipKey] = new();
                // A fresh IP entry has a default WindowStart, so its first attempt starts a window
                // just like an elapsed one does.
                if (now >= ip.WindowStart.AddSeconds(_options.IpWindowSeconds)) {
                    ip.WindowStart = now;
                    ip.WindowCount = 0;
                }
                ip.WindowCount++;
                accountEntry.LastActivity = ip.LastActivity = now;
                // A new lease id per admission lets Finish ignore a completion belonging to an
                // older lease that has already expired.
                accountEntry.LeaseId = Guid.NewGuid().ToString("N");
                accountEntry.LeaseUntil = now.AddSeconds(_options.InFlightSeconds);
                accountEntry.IpKey = ipKey;
                // The per-account limit is capped at the global FreeAttempts, so it can only
                // tighten the policy.
                accountEntry.LeaseAccountFreeAttempts = maximumAccountFreeAttempts == null
                        ? null : Math.Min(maximumAccountFreeAttempts.Value, _options.FreeAttempts);
                string leaseId = accountEntry.LeaseId;
                // The callback captures the key and lease id rather than the entry, because Finish
                // reloads the state from the file.
                return new LoginAttempt(true, 0, false, success => Finish(accountKey, leaseId, success));
            });
        } catch (Exception exception) when (IsStoreFailure(exception)) {
            _logger.LogError(exception, "Login protection admission failed; authentication denied.");
            // Store failures deny with a one-second retry and IsUnavailable set, so the caller can
            // report an outage instead of a lockout.
            return new LoginAttempt(false, 1, true);
        }
    }
    bool Finish(string accountKey, string leaseId, bool success) {
        try {
            return WithState((state, now) => {
                // If the lease was replaced or already expired and pruned, the completion is
                // ignored and reported as not completed.
                if (!state.Entries.TryGetValue(accountKey, out var account) || account.LeaseId != leaseId) return false;
                // Success removes the whole account entry, resetting its failures and cooldown;
                // the IP entry keeps its counts.
                if (success) state.Entries.Remove(accountKey); else RecordFailure(state, account, now);
                return true;
            });
        } catch (Exception exception) when (IsStoreFailure(exception)) {
            // The lease stays on a store error; once it expires, Prune counts it as a failure.
            _logger.LogError(exception, "Login protection completion failed; reservation retained.");
            return false;
        }
    }
    void RecordFailure(State state, Entry account, DateTimeOffset now) {
        // Account failures count when backoff is on, or when the lease carried a per-account limit
        // even with backoff off.
        if (_options.EnableBackoff || account.LeaseAccountFreeAttempts != null) {
            AddFailure(account, account.LeaseAccountFreeAttempts ?? _options.FreeAttempts, now);
        }
        if (_options.EnableBackoff && account.IpKey != null &&
                state.Entries.TryGetValue(account.IpKey, out var ip))
            AddFailure(ip, _options.IpFreeAttempts, now);
        // Clearing every lease field keeps the entry acceptable to ValidateState, which rejects
        // lease data without a LeaseId.
        account.LeaseId = account.IpKey = null; account.LeaseAccountFreeAttempts = null; account.LeaseUntil = default;
    }
    void AddFailure(Entry entry, int freeAttempts, DateTimeOffset now) {
        // Capping at freeAttempts + 31 keeps the exponent at most 30; e.g. FreeAttempts 5,
        // BaseDelaySeconds 2: the 6th failure blocks 2 s, the 7th 4 s, the 9th 16 s, until
        // MaxDelaySeconds caps it.
        entry.Failures = Math.Min(entry.Failures + 1, freeAttempts + 31);
        entry.LastActivity = Later(entry.LastActivity, now);
        if (entry.Failures > freeAttempts) {
            var delay = Math.Min((double)_options.MaxDelaySeconds,
                _options.BaseDelaySeconds * Math.Pow(2, entry.Failures - freeAttempts - 1));
            // Later keeps an existing longer cooldown instead of shortening it.
            entry.BlockedUntil = Later(entry.BlockedUntil, now.AddSeconds(delay));
        }
    }
    static string CanonicalIp(string remoteIp) {
        if (!IPAddress.TryParse(remoteIp, out var address)) return "unknown";
        // IPv4-mapped IPv6 addresses become plain IPv4, so both forms of one address share an
        // entry.
        if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
        return address.ToString();
    }
    /// <summary>
    /// The prefix, an underscore and 64 hex digits of SHA-256 form the 66-character keys ValidKey
    /// expects; hashing scope and identity as a JSON array keeps distinct pairs from colliding
    /// through plain concatenation.
    /// </summary>
    static string IdentityKey(string kind, string scope, string identity) => kind + "_" +
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
            JsonSerializer.Serialize(new[] { scope.Trim().ToUpperInvariant(), identity }))));
    static DateTimeOffset Later(DateTimeOffset left, DateTimeOffset right) => left > right ? left : right;
    /// <summary>
    /// Rounds up and never returns less than 1; e.g. 2.1 s remaining gives 3.
    /// </summary>
    static int RetrySeconds(DateTimeOffset until, DateTimeOffset now) =>
        (int)Math.Min(int.MaxValue, Math.Max(1, Math.Ceiling((until - now).TotalSeconds)));
    T WithState<T>(Func<State, DateTimeOffset, T> action) {
        Directory.CreateDirectory(_directory);
        // The guard is disposed only when the method returns, so the read, the change and the
        // write all happen while it is held.
        using var guard = AcquireLock();
        var file = Path.Combine(_directory, "login-state.json"); var temp = Path.Combine(_directory, "login-state.tmp");
        State state;
        if (File.Exists(file)) {
            using var input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            // A file larger than 1 KiB plus 1 KiB per allowed entry is refused before parsing.
            if (input.Length > 1024L + _options.MaxEntries * 1024L)
                throw new InvalidDataException("Login protection state exceeds its size limit.");
            state = (JsonSerializer.Deserialize<State>(input))
                ?? throw new InvalidDataException("Login protection state is empty.");
            // Invalid state throws InvalidDataException, which callers treat as a store failure,
            // denying logins rather than resetting the counters.
            ValidateState(state);
        } else state = new State();
        // The clock is read once, so pruning and the action see the same instant.
        var now = _time.GetUtcNow();
        Prune(state, now);
        // If the action throws, as on exhausted capacity, nothing is written and this call's
        // pruning is discarded too.
        var result = action(state, now);
        using (var output = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None)) {
            // The temp file is flushed to disk before the swap, so the state file is never
            // replaced by partly written content.
            JsonSerializer.Serialize(output, state); output.Flush(flushToDisk: true);
        }
        // File.Replace needs an existing target, so the first save moves the temp file into place
        // instead.
        if (File.Exists(file)) File.Replace(temp, file, null); else File.Move(temp, file);
        return result;
    }
    void Prune(State state, DateTimeOffset now) {
        foreach (var entry in state.Entries.Values) {
            // Expired leases are counted as failures dated at LeaseUntil, so the resulting
            // cooldown runs from when the attempt lapsed.
            if (entry.LeaseId != null && entry.LeaseUntil <= now) RecordFailure(state, entry, entry.LeaseUntil);
        }
        // IP entries still referenced by a live lease survive pruning so that a later
        // RecordFailure can find them.
        var activeIpKeys = state.Entries.Values
            .Where(entry => entry.LeaseId != null)
            .Select(entry => entry.IpKey)
            .ToHashSet(StringComparer.Ordinal);
        // Only unleased, unreferenced entries idle for EntryExpirationMinutes are removed; the
        // keys are collected first because the dictionary cannot change while it is enumerated.
        foreach (var key in state.Entries.Where(pair => pair.Value.LeaseId == null &&
                !activeIpKeys.Contains(pair.Key) &&
                now - pair.Value.LastActivity >= TimeSpan.FromMinutes(_options.EntryExpirationMinutes)).Select(pair => pair.Key).ToArray())
            state.Entries.Remove(key);
    }
    void ValidateState(State state) {
        if (state.Version != 1 || state.Entries == null || state.Entries.Count > _options.MaxEntries)
            throw new InvalidDataException("Invalid login protection state header.");
        foreach (var pair in state.Entries) {
            var entry = pair.Value;
            // The upper bound 10,031 is the largest FreeAttempts plus the cap of 31 in AddFailure;
            // IP keys need a window, account keys none, and lease fields appear only with a
            // LeaseId that points at an existing IP entry.
            if (!ValidKey(pair.Key) || entry == null || entry.Failures is < 0 or > 10_031 ||
                    entry.WindowCount is < 0 or > 10_000 || !ValidTimestamp(entry.LastActivity, false) ||
                    !ValidTimestamp(entry.BlockedUntil) || !ValidTimestamp(entry.WindowStart) || !ValidTimestamp(entry.LeaseUntil) ||
                    entry.LeaseAccountFreeAttempts is < 0 or > 10_000 ||
                    (pair.Key.StartsWith("i_", StringComparison.Ordinal) &&
                        entry.WindowStart == default) ||
                    (pair.Key.StartsWith("a_", StringComparison.Ordinal) &&
                        (entry.WindowStart != default || entry.WindowCount != 0)) ||
                    (entry.LeaseId == null && (entry.IpKey != null ||
                        entry.LeaseUntil != default ||
                        entry.LeaseAccountFreeAttempts != null)) ||
                    (entry.LeaseId != null && (!pair.Key.StartsWith("a_", StringComparison.Ordinal) ||
                        !Guid.TryParseExact(entry.LeaseId, "N", out _) ||
                        entry.LeaseUntil == default ||
                        entry.IpKey == null || !entry.IpKey.StartsWith("i_", StringComparison.Ordinal) ||
                        !state.Entries.ContainsKey(entry.IpKey))))
                throw new InvalidDataException("Invalid login protection state entry.");
        }
        // 66 is the two-character prefix plus the 64 uppercase hex digits that Convert.ToHexString
        // yields for a SHA-256 hash.
        static bool ValidKey(string key) => key.Length == 66 &&
            (key.StartsWith("a_", StringComparison.Ordinal) || key.StartsWith("i_", StringComparison.Ordinal)) &&
            key.AsSpan(2).IndexOfAnyExcept("0123456789ABCDEF") < 0;
        // Stored times must be at or after the Unix epoch and stay two days below MaxValue, so
        // adding the validated limits, at most 86,400 s, cannot overflow.
        static bool ValidTimestamp(DateTimeOffset value, bool allowDefault = true) =>
            (allowDefault && value == default) ||
            (value >= DateTimeOffset.UnixEpoch && value < DateTimeOffset.MaxValue.AddDays(-2));
    }
    /// <summary>
    /// Only these exception types count as store failures; any other exception propagates to the
    /// caller.
    /// </summary>
    static bool IsStoreFailure(Exception exception) =>
        exception is IOException or InvalidDataException or UnauthorizedAccessException or JsonException or System.Security.SecurityException;
    sealed class State {
        /// <summary>
        /// With JsonRequired, a property missing from the file makes deserialisation throw a
        /// JsonException, which is treated as a store failure.
        /// </summary>
        [System.Text.Json.Serialization.JsonRequired] public int Version { get; set; } = 1;
        [System.Text.Json.Serialization.JsonRequired] public Dictionary<string, Entry> Entries { get; set; } = new(StringComparer.Ordinal);
    }
    sealed class Entry {
        /// <summary>
        /// The same Entry shape serves account and IP keys; only IP entries use the window fields,
        /// and only account entries hold leases.
        /// </summary>
        [System.Text.Json.Serialization.JsonRequired] public int Failures { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public DateTimeOffset LastActivity { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public DateTimeOffset BlockedUntil { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public DateTimeOffset WindowStart { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public int WindowCount { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public string? LeaseId { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public DateTimeOffset LeaseUntil { get; set; }
        [System.Text.Json.Serialization.JsonRequired] public string? IpKey { get; set; }
        // Per-lease account policy; null preserves global backoff.
        public int? LeaseAccountFreeAttempts { get; set; }
    }
}
