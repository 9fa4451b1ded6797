/*
 * Keeps the admin recovery mailbox and its one-time codes as one JSON value in the [Values] table,
 * next to the admin password hash and a credential stamp. Every mutating call goes through Change.
 * Change opens an immediate transaction, loads the state and lets the operation edit it, then
 * writes the state back only when its serialized form changed. A mailbox becomes usable only after
 * BeginConfirmation issues a code and Confirm consumes it. Only a confirmed mailbox can then get a
 * reset code from BeginReset, which ResetPassword consumes. Each password write replaces the
 * stamp, so sessions holding the old stamp stop matching IsSessionCurrent.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;

/// <summary>
/// Pairs the mailbox a code must be sent to with the plain code; only digests of the code are ever
/// stored.
/// </summary>
public sealed record AdminRecoveryDelivery(string Email, string Code);

public sealed class AdminRecoveryStore
{
    /// <summary>
    /// Yields a new connection per call, and each caller disposes it with a using declaration.
    /// </summary>
    private readonly Func<SqliteConnection> _connection;
    private readonly TimeProvider _time;
    /// <summary>
    /// Bounds how long any code stays valid, and also limits BeginReset to one new reset code per
    /// window.
    /// </summary>
    private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(15);
    /// <summary>
    /// Minimum spacing between confirmation codes; a request inside it returns null and leaves the
    /// earlier code in place.
    /// </summary>
    private static readonly TimeSpan ConfirmationCooldown = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Row names in [Values]: the password hash, the stamp replaced on every password write, and
    /// the serialized RecoveryState.
    /// </summary>
    private const string PasswordKey = "AdminPasswordHashed";
    private const string StampKey = "AdminCredentialGeneration";
    private const string StateKey = "AdminRecoveryState";

    public AdminRecoveryStore() : this(AdminDatabaseStorageHelper.GetConnection, TimeProvider.System) { }

    internal AdminRecoveryStore(Func<SqliteConnection> connection, TimeProvider time)
    {
        _connection = connection;
        _time = time;
    }

    /// <summary>
    /// Effective is the address mail goes to: the confirmed one; a pending one is not used yet.
    /// </summary>
    public (string? Confirmed, string? Pending, string? Effective) GetAddress()
    {
        using SqliteConnection db = _connection();
        var state = ReadState(db);
        return (state.Confirmed, state.Pending, state.Confirmed);
    }

    public AdminRecoveryDelivery? BeginConfirmation(string email, string currentPassword)
    {
        // Checked before the transaction, so a malformed address throws instead of returning null.
        if (!IsValidAddress(email))
            throw new ArgumentException("Invalid recovery mailbox.", nameof(email));

        return Change((tx, state) =>
        {
            string? passwordHash = Read(tx, PasswordKey);
            // A wrong password returns null, the same result as a cooldown hit, so callers cannot
            // tell the two apart.
            if (!MatchesPassword(passwordHash, currentPassword)) return null;

            var now = _time.GetUtcNow();
            // Example: a code issued 30 seconds ago falls inside the one-minute cooldown, so the
            // call returns null. With no earlier confirmation, the lifted comparison is false and
            // issuing goes ahead.
            if (state.Confirmation?.Issued > now - ConfirmationCooldown) return null;

            // Replaces any earlier pending address, and the new challenge replaces any earlier
            // confirmation code, voiding it.
            state.Pending = email.Trim();
            // The challenge records a digest of the current hash, so any later password change
            // voids the code.
            state.Confirmation = Issue(now, passwordHash!, out string code);
            return new AdminRecoveryDelivery(state.Pending, code);
        });
    }

    public static bool IsValidAddress(string? value)
    {
        string? address = value?.Trim();
        return address is { Length: > 0 and <= 254 }
            && !address.Any(char.IsControl)
            && System.Net.Mail.MailAddress.TryCreate(address, out System.Net.Mail.MailAddress? parsed)
            && parsed.Address == address;
    }

    public bool Confirm(string code)
    {
        return Change((tx, state) =>
        {
            // A code whose first 16 characters match the selector counts an attempt even if the
            // rest is wrong. Change saves the raised count, so after five such tries the code is
            // refused.
            if (state.Pending is null || !Consume(state.Confirmation, code, Read(tx, PasswordKey))) return false;
            state.Confirmed = state.Pending;
            state.Pending = null;
            state.Confirmation = null;
            // Success also drops any reset code that was issued for the previously confirmed
            // address.
            state.Reset = null;
            return true;
        });
    }

    public bool RemoveAddress(string currentPassword)
    {
        return Change((tx, state) =>
        {
            if (!MatchesPassword(Read(tx, PasswordKey), currentPassword)) return false;
            // Wipes both addresses and both codes, so no reset can be requested until a new
            // address is confirmed.
            state.Clear();
            return true;
        });
    }

    public AdminRecoveryDelivery? BeginReset(string email)
    {
        return Change((tx, state) =>
        {
            string? passwordHash = Read(tx, PasswordKey);
            // Compares case-insensitively with the confirmed address; a mismatch, no confirmed
            // address or no stored password all give null.
            if (string.IsNullOrEmpty(passwordHash) || state.Confirmed is null
                || !string.Equals(email?.Trim(), state.Confirmed, StringComparison.OrdinalIgnoreCase)) return null;
            var now = _time.GetUtcNow();
            // While the last reset code is younger than Lifetime, a repeat request returns null
            // and that earlier code stays usable.
            if (state.Reset?.Issued > now - Lifetime) return null;
            state.Reset = Issue(now, passwordHash, out string code);
            // Mail goes to the stored confirmed spelling, not to the caller's input.
            return new AdminRecoveryDelivery(state.Confirmed, code);
        });
    }

    public bool ResetPassword(string code, string newPassword)
        => ResetPassword(code, newPassword, out _);

    public bool ResetPassword(string code, string newPassword, out string? confirmedRecipient)
    {
        confirmedRecipient = Change((tx, state) =>
        {
            // The length rule (at least 10 characters after trimming) is checked before Consume,
            // so a too-short password uses up no attempt.
            if (newPassword is null || newPassword.Trim().Length < 10 || state.Confirmed is null || !Consume(state.Reset, code, Read(tx, PasswordKey)))
                return null;
            // WritePassword clears every code and replaces the stamp, so this reset code cannot be
            // used twice.
            WritePassword(tx, state, newPassword);
            return state.Confirmed;
        });
        return confirmedRecipient is not null;
    }

    private static RecoveryChallenge Issue(DateTimeOffset now, string passwordHash, out string code)
    {
        // 16 random bytes give a 32-character uppercase hex code.
        code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        // The selector covers the first 16 characters, so Consume can reject a code that misses it
        // without counting an attempt.
        return new RecoveryChallenge
        {
            Selector = Digest(code[..16]),
            Digest = Digest(code),
            PasswordTag = Digest(passwordHash),
            Issued = now
        };
    }

    private bool Consume(RecoveryChallenge? challenge, string? code, string? passwordHash)
    {
        // Upper-casing lets lower-case hex typed by a user match the uppercase code.
        string submitted = code?.Trim().ToUpperInvariant() ?? "";
        // These checks refuse without counting an attempt: no challenge, wrong length, no
        // password, older than Lifetime, five attempts used, a password changed since issue, or a
        // selector mismatch.
        if (challenge is null || submitted.Length != 32 || string.IsNullOrEmpty(passwordHash)
            || challenge.Issued <= _time.GetUtcNow() - Lifetime || challenge.Attempts >= 5
            || challenge.PasswordTag != Digest(passwordHash) || challenge.Selector != Digest(submitted[..16])) return false;
        // Counted before the full comparison, so the attempt is recorded whether or not the code
        // matches.
        challenge.Attempts++;
        // Compares in constant time; for hex characters the ASCII bytes hashed here equal the
        // UTF-8 bytes Digest hashed at issue.
        return CryptographicOperations.FixedTimeEquals(
            Convert.FromHexString(challenge.Digest), SHA256.HashData(Encoding.ASCII.GetBytes(submitted)));
    }

    private static string Digest(string value) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));

    /// <summary>
    /// The stored value is either a ProjectPasswordVerifier verifier or the unsalted digest of SybeNixStringHelper.Sha256,
    /// which still verifies until the password is set again.
    /// </summary>
    internal static bool MatchesPassword(string? expectedHash, string? password)
    {
        // Blank passwords and missing hashes never match. The password is trimmed before either
        // check, the same way WritePassword trims before storing.
        return !string.IsNullOrWhiteSpace(password) && !string.IsNullOrEmpty(expectedHash)
            && (ProjectPasswordVerifier.IsVerifier(expectedHash)
                ? ProjectPasswordVerifier.Verify(expectedHash, password.Trim())
                : CryptographicOperations.FixedTimeEquals(
                    Encoding.ASCII.GetBytes(expectedHash), Encoding.ASCII.GetBytes(SybeNixStringHelper.Sha256(password.Trim()))));
    }

    /// <summary>
    /// Runs the operation in a non-deferred transaction, so reading the state and writing it back
    /// cannot interleave with another writer. If the operation throws, the transaction is disposed
    /// without a commit and nothing is saved.
    /// </summary>
    private T Change<T>(Func<SqliteTransaction, RecoveryState, T> operation)
    {
        using SqliteConnection db = _connection();
        db.Open();
        using SqliteTransaction tx = db.BeginTransaction(deferred: false);
        RecoveryState state = ReadState(db, tx);
        string before = JsonSerializer.Serialize(state);
        T result = operation(tx, state);
        string after = JsonSerializer.Serialize(state);
        // Skips the state write when the operation only read. The commit still runs, so any
        // password rows the operation wrote are kept.
        if (after != before) Write(tx, StateKey, after);
        tx.Commit();
        return result;
    }

    private sealed class RecoveryState
    {
        public string? Confirmed { get; set; }
        public string? Pending { get; set; }
        public RecoveryChallenge? Confirmation { get; set; }
        public RecoveryChallenge? Reset { get; set; }

        public void Clear() { Confirmed = Pending = null; Confirmation = Reset = null; }
    }

    /// <summary>
    /// Stored form of an issued code: digests only, plus the issue time and the counted attempts.
    /// </summary>
    private sealed class RecoveryChallenge
    {
        public required string Selector { get; set; }
        public required string Digest { get; set; }
        public required string PasswordTag { get; set; }
        public DateTimeOffset Issued { get; set; }
        public int Attempts { get; set; }
    }

    private static RecoveryState ReadState(SqliteConnection db, SqliteTransaction? tx = null)
    {
        // A missing row yields an empty state, while a stored JSON null throws.
        string? json = db.ExecuteScalar<string>("SELECT [Value] FROM [Values] WHERE [Name]=@Name", new { Name = StateKey }, tx);
        return json is null ? new RecoveryState()
            : JsonSerializer.Deserialize<RecoveryState>(json) ?? throw new InvalidDataException("Invalid admin recovery state.");
    }

    private static string? Read(SqliteTransaction tx, string name) => tx.Connection!.ExecuteScalar<string>(
        "SELECT [Value] FROM [Values] WHERE [Name]=@name", new { name }, tx);

    private static void Write(SqliteTransaction tx, string name, string value)
    {
        var db = tx.Connection!;
        // Replaces a row by deleting and then inserting, both inside the caller's transaction so
        // they commit together.
        db.Execute("DELETE FROM [Values] WHERE [Name]=@name", new { name }, tx);
        db.Execute("INSERT INTO [Values] ([Name],[Value]) VALUES (@name,@value)", new { name, value }, tx);
    }

    public bool TryInitializePassword(string password)
    {
        return Change((tx, state) =>
        {
            // Succeeds only while no password is stored, and also wipes any leftover recovery
            // state.
            if (password is null || password.Trim().Length < 10 || !string.IsNullOrEmpty(Read(tx, PasswordKey))) return false;
            state.Clear();
            WritePassword(tx, state, password);
            return true;
        });
    }

    internal bool TryChangePassword(string password, string? sessionStamp, string? currentPassword)
    {
        return Change((tx, state) =>
        {
            if (password is null || password.Trim().Length < 10
                || !MatchesPassword(Read(tx, PasswordKey), currentPassword)
                || (sessionStamp ?? "") != (Read(tx, StampKey) ?? "")) return false;
            WritePassword(tx, state, password);
            return true;
        });
    }

    private static void WritePassword(SqliteTransaction tx, RecoveryState state, string password)
    {
        // Always stores a fresh verifier of the trimmed password, replacing a legacy unsalted
        // digest if one was stored.
        Write(tx, PasswordKey, ProjectPasswordVerifier.Create(password.Trim()));
        // A new stamp makes every earlier session stamp fail IsSessionCurrent and
        // TryChangePassword.
        Write(tx, StampKey, Guid.NewGuid().ToString("N"));
        // The confirmed address survives; the pending address and both codes are dropped.
        state.Pending = null;
        state.Confirmation = null;
        state.Reset = null;
    }

    internal string? GetSessionStamp(string password)
    {
        using SqliteConnection db = _connection();
        db.Open();
        using SqliteTransaction tx = db.BeginTransaction();
        // Returns null on a wrong password, and "" when the password matches but no stamp row
        // exists yet.
        return MatchesPassword(Read(tx, PasswordKey), password) ? Read(tx, StampKey) ?? "" : null;
    }

    internal bool IsSessionCurrent(string? stamp)
    {
        using SqliteConnection db = _connection();
        return IsSessionCurrent(db, null, stamp);
    }

    internal static bool IsSessionCurrent(SqliteConnection db, SqliteTransaction? tx, string? stamp)
        => (stamp ?? "") == (db.ExecuteScalar<string>("SELECT [Value] FROM [Values] WHERE [Name]=@StampKey", new { StampKey }, tx) ?? "");
}
