/*
 * Keeps the admin recovery SMTP settings as one JSON row under a fixed name in the SQLite Values
 * table, and uses the host-configured SmtpSettings when that row is absent. The password is
 * encrypted with a Data Protection sub-protector whose purpose is the serialized authority of
 * host, port, security, authentication, certificate flag, user, tenant and client, so it decrypts
 * only under that same combination. Every write goes through Update, which runs inside a
 * transaction and only while AdminRecoveryStore reports the session generation as current.
 * IsUsable decides what may be saved.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Options;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;

public sealed class AdminSmtpStore
{
    private const string StorageKey = "AdminRecoverySmtp";
    private readonly Func<SqliteConnection> _connection;
    private readonly SmtpSettings _fallback;
    private readonly IDataProtector _protector;
    private readonly ILogger<AdminSmtpStore> _logger;

    /// <summary>
    /// The public constructor uses the shared storage helper's connection factory; the internal one
    /// accepts any factory and fallback.
    /// </summary>
    public AdminSmtpStore(IOptions<SmtpSettings> fallback, IDataProtectionProvider protection,
        ILogger<AdminSmtpStore> logger)
        : this(AdminDatabaseStorageHelper.GetConnection, fallback.Value, protection, logger) { }
    internal AdminSmtpStore(Func<SqliteConnection> connection, SmtpSettings fallback,
        IDataProtectionProvider protection, ILogger<AdminSmtpStore> logger)
    {
        _connection = connection;
        _fallback = fallback;
        // This is only the parent protector; each password is protected by a child from
        // ForAuthority.
        _protector = protection.CreateProtector("GARRAVIO.AdminRecovery.Smtp.v1");
        _logger = logger;
    }

    /// <summary>
    /// The password is never decrypted here. The view reports only whether one exists, and whether
    /// the values come from a stored row or from the host fallback.
    /// </summary>
    public AdminSmtpView GetSettings()
    {
        using var db = _connection();
        var stored = Read(db);
        var settings = stored ?? AdminSmtpConfiguration.FromHost(_fallback);
        return new AdminSmtpView(
            settings.Host ?? "", settings.Port, settings.Security, settings.FromAddress ?? "", settings.UserName ?? "",
            !string.IsNullOrEmpty(settings.Password), stored != null, settings.Authentication,
            settings.IgnoreCertificateErrors, settings.TenantId ?? "", settings.ClientId ?? "");
    }

    /// <summary>
    /// Host fallback settings are returned unchanged. A stored row has its password decrypted under
    /// the authority of that row's own fields.
    /// </summary>
    internal AdminSmtpConfiguration? GetDeliverySettings()
    {
        using var db = _connection();
        var settings = Read(db);
        if (settings == null) return AdminSmtpConfiguration.FromHost(_fallback);
        try
        {
            if (settings.Password != null) settings.Password = ForAuthority(settings).Unprotect(settings.Password);
            return settings;
        }
        catch (CryptographicException ex)
        {
            // Do not let an older password authority grant a newly selected authentication path.
            _logger.LogError(ex, "Cannot decrypt the stored admin SMTP credential.");
            // Null means no delivery settings at all, rather than falling back to the host
            // configuration.
            return null;
        }
    }

    public bool TrySave(string host, int port, AdminSmtpSecurity security, AdminSmtpAuthentication authentication,
        bool ignoreCertificateErrors, string? fromAddress, string? userName, string? password, bool clearPassword,
        string? tenantId, string? clientId, string sessionGeneration)
    {
        // Tenant and client are kept only for Microsoft365, and a blank user name is stored as
        // null.
        var settings = new AdminSmtpConfiguration
        {
            Host = host?.Trim(), Port = port, Security = security, Authentication = authentication,
            IgnoreCertificateErrors = ignoreCertificateErrors,
            TenantId = authentication == AdminSmtpAuthentication.Microsoft365 ? tenantId?.Trim() : null,
            ClientId = authentication == AdminSmtpAuthentication.Microsoft365 ? clientId?.Trim() : null,
            FromAddress = fromAddress?.Trim(),
            UserName = string.IsNullOrWhiteSpace(userName) ? null : userName.Trim()
        };
        // Rejects an out-of-range port, a password over 4096 characters, and a request that both
        // clears and supplies a password.
        if (port is < 1 or > 65535 || password?.Length > 4096 || (clearPassword && !string.IsNullOrEmpty(password)))
            return false;
        return Update(sessionGeneration, (db, tx) =>
        {
            var stored = Read(db, tx);
            // A new password needs a host and is encrypted under the new authority. With no new
            // password, the stored ciphertext is reused only if the authority is unchanged.
            // Changing port 587 to 465, for example, leaves Password null, so IsUsable rejects any
            // authenticated mode.
            if (!string.IsNullOrEmpty(password))
            {
                if (string.IsNullOrWhiteSpace(settings.Host)) return false;
                settings.Password = ForAuthority(settings).Protect(password);
            }
            else if (!clearPassword && stored != null && Authority(settings) == Authority(stored))
                settings.Password = stored.Password;
            // IsUsable sees ciphertext here and only checks that it is not empty.
            if (!IsUsable(settings)) return false;
            // Deleting before inserting in the same transaction keeps at most one row under
            // StorageKey.
            Delete(db, tx);
            db.Execute(
                "INSERT INTO [Values] ([Name],[Value]) VALUES (@StorageKey,@json)",
                new { StorageKey, json = JsonSerializer.Serialize(settings) }, tx);
            return true;
        });
    }

    /// <summary>
    /// Removing the row makes both readers fall back to the host settings; this also requires a
    /// current session.
    /// </summary>
    public bool RestoreHost(string sessionGeneration) => Update(sessionGeneration, (db, tx) =>
    {
        Delete(db, tx);
        return true;
    });

    /// <summary>
    /// Plain connections may not ignore certificate errors, and a legacy plain relay must be a
    /// loopback IP literal. No authentication means no user and no password. Any authentication
    /// needs TLS, a user of 1 to 320 characters without control characters, and a password. A null
    /// argument returns false.
    /// </summary>
    internal static bool IsUsable(AdminSmtpConfiguration? settings)
    {
        if (string.IsNullOrWhiteSpace(settings?.Host) || settings?.Host.Length > 255 ||
            Uri.CheckHostName(settings?.Host) == UriHostNameType.Unknown ||
            settings.Port is < 1 or > 65535 ||
            !AdminRecoveryStore.IsValidAddress(settings.FromAddress) ||
            !Enum.IsDefined(settings.Security) || !Enum.IsDefined(settings.Authentication) ||
            (settings.Security == AdminSmtpSecurity.None && (settings.IgnoreCertificateErrors ||
                (settings.LegacyPlainRelay && (!IPAddress.TryParse(settings.Host, out var localAddress) || !IPAddress.IsLoopback(localAddress)))))) return false;
        if (settings!.Authentication == AdminSmtpAuthentication.None)
            return string.IsNullOrEmpty(settings.UserName) && string.IsNullOrEmpty(settings.Password);
        if (settings.Security == AdminSmtpSecurity.None ||
            settings.UserName is not { Length: > 0 and <= 320 } user || user.Any(char.IsControl) ||
            string.IsNullOrEmpty(settings.Password)) return false;
        if (settings.Authentication == AdminSmtpAuthentication.Password) return true;
        // Microsoft 365 is only accepted on the fixed Office 365 SMTP endpoint.
        return settings.Security == AdminSmtpSecurity.StartTls && !settings.IgnoreCertificateErrors &&
            settings.Port == 587 && string.Equals(settings.Host, "smtp.office365.com", StringComparison.OrdinalIgnoreCase) &&
            AdminRecoveryStore.IsValidAddress(settings.UserName) &&
            Guid.TryParseExact(settings.TenantId, "D", out var tenant) && tenant != Guid.Empty &&
            Guid.TryParseExact(settings.ClientId, "D", out var client) && client != Guid.Empty;
    }

    /// <summary>
    /// The host is upper-cased so its case does not change the purpose. Password and FromAddress
    /// are excluded, so changing the sender keeps the stored password decryptable.
    /// </summary>
    private static string Authority(AdminSmtpConfiguration settings) =>
        JsonSerializer.Serialize(new
        {
            Host = settings.Host?.ToUpperInvariant(), settings.Port, settings.Security,
            settings.Authentication, settings.IgnoreCertificateErrors, settings.UserName,
            settings.TenantId, settings.ClientId
        });

    private IDataProtector ForAuthority(AdminSmtpConfiguration settings) => _protector.CreateProtector(Authority(settings));

    /// <summary>
    /// Returns false without committing when the session is stale or the action declines, and
    /// disposing the uncommitted transaction rolls it back. Passing deferred false begins an
    /// immediate transaction, which takes the write lock before the session check.
    /// </summary>
    private bool Update(string sessionGeneration, Func<SqliteConnection, SqliteTransaction, bool> action)
    {
        using var db = _connection();
        db.Open();
        using var tx = db.BeginTransaction(false);
        if (!AdminRecoveryStore.IsSessionCurrent(db, tx, sessionGeneration) || !action(db, tx)) return false;
        tx.Commit();
        return true;
    }

    /// <summary>
    /// Returns null when there is no row. A stored JSON literal null throws InvalidDataException,
    /// and malformed JSON throws from the deserializer.
    /// </summary>
    private static AdminSmtpConfiguration? Read(SqliteConnection db, SqliteTransaction? tx = null)
    {
        var json = db.ExecuteScalar<string?>("SELECT [Value] FROM [Values] WHERE [Name]=@StorageKey",
            new { StorageKey }, tx);
        return json == null ? null : JsonSerializer.Deserialize<AdminSmtpConfiguration>(json) ??
            throw new InvalidDataException("Invalid admin SMTP configuration.");
    }

    private static void Delete(SqliteConnection db, SqliteTransaction tx) => db.Execute(
        "DELETE FROM [Values] WHERE [Name]=@StorageKey", new { StorageKey }, tx);
}
