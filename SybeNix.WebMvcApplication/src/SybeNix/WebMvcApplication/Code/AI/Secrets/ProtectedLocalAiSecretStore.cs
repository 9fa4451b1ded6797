/*
 * Stores AI secrets as data-protected strings in the AiProtectedSecrets table, keyed by a
 * validated reference string. Values are encrypted before they are written and decrypted only on
 * resolve, so the database never holds them in plain form. Every method checks cancellation once
 * up front, then runs synchronously and returns an already completed task. Each call opens its own
 * connection from the factory, so no connection state is shared between calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using RuntimeWebMain.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Secrets;

/// <summary>
/// Serves both resolving secrets by reference and administering them (exists, set, delete) against
/// the same table and protector.
/// </summary>
public sealed class ProtectedLocalAiSecretStore : IAiTypedSecretStore, IAiProtectedSecretAdministrationStore
{
    private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;
    private readonly IDataProtector _protector;

    public ProtectedLocalAiSecretStore(IAiAdminDatabaseConnectionFactory connectionFactory, IDataProtectionProvider dataProtectionProvider)
    {
        _connectionFactory = connectionFactory;
        // Rows written under this purpose string can only be unprotected with the same string;
        // changing the trailing v1 orphans all stored values.
        _protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.Secrets.v1");
    }

    public AiSecretSourceKind SourceKind => AiSecretSourceKind.LocalProtectedStore;

    public Task<string?> ResolveAsync(AiSecretReference reference, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(reference);
        // References meant for another store kind are rejected rather than looked up here.
        if (reference.SourceKind != SourceKind)
        {
            throw new InvalidOperationException("Falscher KI-Secret-Store.");
        }
        ValidateReference(reference.Reference);
        using var connection = _connectionFactory.CreateConnection();
        string? protectedValue = connection.ExecuteScalar<string?>("SELECT [ProtectedValue] FROM [AiProtectedSecrets] WHERE [SecretReference] = @SecretReference", new { SecretReference = reference.Reference });
        // A missing row yields null; Unprotect throws a CryptographicException if the key ring no
        // longer holds the key or the value was altered.
        return Task.FromResult(protectedValue is null ? null : _protector.Unprotect(protectedValue));
    }

    public Task<bool> ExistsAsync(string secretReference, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateReference(secretReference);
        using var connection = _connectionFactory.CreateConnection();
        // Only checks row presence; the stored value is not decrypted, so an unreadable value
        // still counts as existing.
        bool exists = connection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiProtectedSecrets] WHERE [SecretReference] = @SecretReference", new { SecretReference = secretReference }) > 0;
        return Task.FromResult(exists);
    }

    public Task SetAsync(string secretReference, string secretValue, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateReference(secretReference);
        // Whitespace-only values and values longer than 65536 characters are refused before
        // anything is encrypted or written.
        if (string.IsNullOrWhiteSpace(secretValue) || secretValue.Length > 65536)
        {
            throw new ArgumentException("Das KI-Secret ist leer oder zu groß.", nameof(secretValue));
        }
        // Encryption happens before the connection is opened, so a protection failure leaves the
        // database untouched.
        string protectedValue = _protector.Protect(secretValue);
        DateTime now = DateTime.UtcNow;
        using var connection = _connectionFactory.CreateConnection();
        // The connection is opened explicitly because a transaction can only begin on an open
        // connection.
        connection.Open();
        using var transaction = connection.BeginTransaction();

        // The existence check and the following write share one transaction, choosing UPDATE for
        // an existing reference and INSERT otherwise; CreatedUtc is set only on insert.
        bool exists = connection.ExecuteScalar<int>("SELECT COUNT(*) FROM [AiProtectedSecrets] WHERE [SecretReference] = @SecretReference", new { SecretReference = secretReference }, transaction) > 0;

        if (exists)
        {
            connection.Execute("UPDATE [AiProtectedSecrets]\r\nSET [ProtectedValue] = @ProtectedValue, [ModifiedUtc] = @ModifiedUtc\r\nWHERE [SecretReference] = @SecretReference", new
            {
                SecretReference = secretReference,
                ProtectedValue = protectedValue,
                ModifiedUtc = now
            }, transaction);
        }
        else
        {
            connection.Execute("INSERT INTO [AiProtectedSecrets] ([SecretReference], [ProtectedValue], [CreatedUtc], [ModifiedUtc])\r\nVALUES (@SecretReference, @ProtectedValue, @CreatedUtc, @ModifiedUtc)", new
            {
                SecretReference = secretReference,
                ProtectedValue = protectedValue,
                CreatedUtc = now,
                ModifiedUtc = now
            }, transaction);
        }

        // If anything throws before this commit, disposing the transaction discards the pending
        // write.
        transaction.Commit();
        return Task.CompletedTask;
    }

    public Task DeleteAsync(string secretReference, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateReference(secretReference);
        using var connection = _connectionFactory.CreateConnection();
        // Deleting a reference that has no row affects nothing and raises no error.
        connection.Execute("DELETE FROM [AiProtectedSecrets] WHERE [SecretReference] = @SecretReference", new { SecretReference = secretReference });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Accepts 1 to 300 characters, each a letter, a digit or one of - . / : _; for example
    /// "openai/api-key:prod_1" passes, while "my key" fails on the space. char.IsLetterOrDigit also
    /// admits non-ASCII letters such as "ü".
    /// </summary>
    private static void ValidateReference(string? secretReference)
    {
        if (string.IsNullOrWhiteSpace(secretReference) || secretReference.Length > 300 || secretReference.Any(static character => !char.IsLetterOrDigit(character) && character is not '-' and not '.' and not '/' and not ':' and not '_'))
        {
            throw new ArgumentException("Die KI-Secret-Referenz ist ungültig.", nameof(secretReference));
        }
    }
}
