/*
 * Stores test-design run bindings in SQLite and reads them back for one project and user. Before a
 * binding is saved it is validated and serialized to JSON. The JSON is protected with ASP.NET Core
 * data protection and written next to plaintext scope columns, which exist for filtering. Saving
 * an existing execution id again succeeds only if the stored binding is identical; any difference
 * throws. Reads filter by scope, decrypt and deserialize the payload, validate it again and check
 * it against its row; a row that fails is logged and returned as null. Database calls run
 * synchronously, so each method returns an already completed task.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

/// <summary>
/// SQLite implementation of the durable AI test-design run store.
/// </summary>
public sealed class SqlCeTestDesignRunStore : ITestDesignRunStore
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading. The same options serialize
    /// and deserialize, so the JSON comparison in SaveAsync only matches when serialization is
    /// repeatable.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new (JsonSerializerDefaults.Web);
    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;

    private readonly ILogger<SqlCeTestDesignRunStore> logger;
    private readonly IDataProtector protector;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlCeTestDesignRunStore" /> class.
    /// </summary>
    /// <param name="connectionFactory">The centralized AI SQLite database connection factory.</param>
    /// <param name="dataProtectionProvider">The ASP.NET Core data-protection provider.</param>
    /// <param name="logger">The logger for exceptional persisted-run data.</param>
    public SqlCeTestDesignRunStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider,
        ILogger<SqlCeTestDesignRunStore>? logger = null)
    {
        this.connectionFactory = connectionFactory;
        this.logger = logger ?? NullLogger<SqlCeTestDesignRunStore>.Instance;
        // The purpose string isolates this protector's payloads. If it changes, stored rows fail
        // to unprotect with a CryptographicException and are then omitted by TryUnprotect.
        this.protector = dataProtectionProvider.CreateProtector("SybeNixManagement.AI.TestDesignRuns.v1");
    }

    /// <inheritdoc />
    public Task SaveAsync(TestDesignRunBinding binding, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        Validate(binding);

        // The JSON is built once and used both for the duplicate comparison and as the protected
        // payload.
        var serializedBinding = JsonSerializer.Serialize(binding, JsonOptions);
        using var connection = this.connectionFactory.CreateConnection();
        // The lookup uses the execution id alone, ignoring scope, so an id stored for one project
        // or user cannot be saved again under another.
        var existing = connection.QuerySingleOrDefault<TestDesignRunRow>(
            """
            SELECT * FROM [AiTestDesignRuns] WHERE [ExecutionId] = @ExecutionId
            """,
            new { binding.ExecutionId });

        if (existing is not null)
        {
            // Every field must match, including the decrypted stored JSON, compared ordinally.
            // This Unprotect is not wrapped, so a CryptographicException from a stored row reaches
            // the caller.
            if (!string.Equals(existing.ProjectReference, binding.ProjectReference, StringComparison.Ordinal)
                || !string.Equals(existing.UserReference, binding.UserReference, StringComparison.Ordinal)
                || existing.TestCaseId != binding.TestCaseId
                || existing.CreatedUtc != binding.CreatedUtc
                || !string.Equals(this.protector.Unprotect(existing.ProtectedBinding), serializedBinding, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Die KI-Ausführung ist bereits an einen anderen Testentwurf gebunden.");
            }

            // Saving an identical binding again is a no-op, which makes repeated saves idempotent.
            return Task.CompletedTask;
        }

        connection.Execute(
            """
            INSERT INTO [AiTestDesignRuns]
            (
            	[ExecutionId], [ProjectReference], [UserReference], [TestCaseId], [ProtectedBinding], [CreatedUtc]
            )
            VALUES
            (
            	@ExecutionId, @ProjectReference, @UserReference, @TestCaseId, @ProtectedBinding, @CreatedUtc
            )
            """,
            new
            {
                binding.ExecutionId,
                binding.ProjectReference,
                binding.UserReference,
                binding.TestCaseId,
                ProtectedBinding = this.protector.Protect(serializedBinding),
                binding.CreatedUtc,
            });

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task<TestDesignRunBinding?> GetAsync(
        Guid executionId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateScope(projectReference, userReference);
        // Validate never stores an empty id, so the database is skipped.
        if (executionId == Guid.Empty)
        {
            return Task.FromResult<TestDesignRunBinding?>(null);
        }

        using var connection = this.connectionFactory.CreateConnection();
        // Filtering on both scope columns means an execution id belonging to another user or
        // project yields null, the same as an unknown id.
        var row = connection.QuerySingleOrDefault<TestDesignRunRow>(
            """
            SELECT * FROM [AiTestDesignRuns]
            WHERE [ExecutionId] = @ExecutionId
              AND [ProjectReference] = @ProjectReference
              AND [UserReference] = @UserReference
            """,
            new { ExecutionId = executionId, ProjectReference = projectReference, UserReference = userReference });

        return Task.FromResult(row is null ? null : this.TryUnprotect(row));
    }

    /// <inheritdoc />
    public Task<TestDesignRunBinding?> GetLatestAsync(
        int testCaseId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateScope(projectReference, userReference);
        // Validate rejects ids of zero or below, so no row can match and the query is skipped.
        if (testCaseId <= 0)
        {
            return Task.FromResult<TestDesignRunBinding?>(null);
        }

        using var connection = this.connectionFactory.CreateConnection();
        var row = connection.QueryFirstOrDefault<TestDesignRunRow>(
            """
            SELECT * FROM [AiTestDesignRuns]
            WHERE [TestCaseId] = @TestCaseId
              AND [ProjectReference] = @ProjectReference
              AND [UserReference] = @UserReference
            ORDER BY [CreatedUtc] DESC LIMIT 1
            """,
            new { TestCaseId = testCaseId, ProjectReference = projectReference, UserReference = userReference });

        return Task.FromResult(row is null ? null : this.TryUnprotect(row));
    }

    /// <summary>
    /// Only the four listed exception types turn into a logged null. Any other exception still
    /// propagates to the caller.
    /// </summary>
    private TestDesignRunBinding? TryUnprotect(TestDesignRunRow row)
    {
        try
        {
            return this.Unprotect(row);
        }
        catch (Exception exception) when (
            exception is CryptographicException
            or JsonException
            or InvalidDataException
            or ArgumentException)
        {
            this.logger.LogWarning(
                exception,
                "A stored AI test-design run {ExecutionId} could not be read and was omitted.",
                row.ExecutionId);
            return null;
        }
    }

    private TestDesignRunBinding Unprotect(TestDesignRunRow row)
    {
        var serialized = this.protector.Unprotect(row.ProtectedBinding);
        var binding = JsonSerializer.Deserialize<TestDesignRunBinding>(serialized, JsonOptions)
            ?? throw new InvalidDataException("Die gespeicherte Testentwurfsbindung ist nicht lesbar.");
        // Validate throws ArgumentException for a bad payload, which TryUnprotect catches. Stored
        // data therefore gets the same rules as data being saved.
        Validate(binding);

        // The plaintext columns drive the WHERE filters, so they must agree with the protected
        // payload. A mismatch is reported as unreadable data rather than returned under the wrong
        // scope.
        if (!string.Equals(binding.ProjectReference, row.ProjectReference, StringComparison.Ordinal)
            || !string.Equals(binding.UserReference, row.UserReference, StringComparison.Ordinal)
            || binding.ExecutionId != row.ExecutionId
            || binding.CreatedUtc != row.CreatedUtc
            || row.TestCaseId != binding.TestCaseId)
        {
            throw new InvalidDataException(
                "Die gespeicherte Testentwurfsbindung stimmt nicht mit ihrem Datenbankscope überein.");
        }

        return binding;
    }

    /// <summary>
    /// SaveAsync calls this on input and Unprotect calls it on stored data. Any violation throws
    /// ArgumentException, and a null binding throws ArgumentNullException, which derives from it.
    /// </summary>
    internal static void Validate(TestDesignRunBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ValidateScope(binding.ProjectReference, binding.UserReference);
        Required(binding.TestCaseReference, 160);
        Required(binding.TestCaseTitle, 1000);
        Required(binding.ObjectVersion, 160);
        Required(binding.ContractVersion, 100);
        Required(binding.PrimarySourceId, 160);
        // The test case reference must be exactly "test-case:" followed by the id, e.g. id 42
        // gives "test-case:42"; the primary source id and the primary source's object reference
        // must equal that reference.
        if (binding.Focus?.Length > 1000
            || binding.ExecutionId == Guid.Empty
            || binding.TestCaseId <= 0
            || binding.CreatedUtc == default
            || binding.OutputLanguage is not ("de" or "en")
            || !string.Equals(binding.ContractVersion, "test-design-data/v1", StringComparison.Ordinal)
            || !string.Equals(binding.TestCaseReference, $"test-case:{binding.TestCaseId}", StringComparison.Ordinal)
            || !string.Equals(binding.PrimarySourceId, binding.TestCaseReference, StringComparison.Ordinal)
            || binding.Sources.Count is < 1 or > 12)
        {
            // Focus may be null but not longer than 1000 characters. There must be 1 to 12
            // sources.
            throw new ArgumentException("Die Testentwurfsbindung ist ungültig.", nameof(binding));
        }

        // The ordinal set makes ids that differ only in case, such as "a" and "A", count as
        // distinct.
        var identifiers = new HashSet<string>(StringComparer.Ordinal);
        foreach (var source in binding.Sources)
        {
            Required(source.SourceId, 160);
            Required(source.DisplayName, 500);
            Required(source.SourceKind, 100);
            Required(source.ObjectReference, 160);
            // For example, "test-case:42" passes, while "test case" fails because of the space.
            // The check is made before Add, so an invalid id is never recorded.
            if (!ValidIdentifier(source.SourceId) || !identifiers.Add(source.SourceId))
            {
                throw new ArgumentException("Die Testentwurfsquellen müssen eindeutig sein.", nameof(binding));
            }
        }

        // The primary id must be one of the source ids collected above.
        if (!identifiers.Contains(binding.PrimarySourceId))
        {
            throw new ArgumentException("Die Primärquelle fehlt in der Testentwurfsbindung.", nameof(binding));
        }

        // Single cannot fail here, because the ids are unique and the primary id is known to be
        // present.
        var primary = binding.Sources.Single(source => source.SourceId == binding.PrimarySourceId);
        if (!string.Equals(primary.SourceKind, "test_case", StringComparison.Ordinal)
            || !string.Equals(primary.ObjectReference, binding.TestCaseReference, StringComparison.Ordinal))
        {
            throw new ArgumentException("Die Primärquelle der Testentwurfsbindung ist ungültig.", nameof(binding));
        }
    }

    private static void ValidateScope(string projectReference, string userReference)
    {
        Required(projectReference, 300);
        Required(userReference, 300);
    }

    private static void Required(string value, int maximumLength)
    {
        // For example, "   " throws because it is whitespace, and a 161-character value throws
        // when the limit is 160. Length counts UTF-16 code units.
        if (string.IsNullOrWhiteSpace(value) || value.Length > maximumLength)
        {
            throw new ArgumentException("Ein erforderlicher Wert der Testentwurfsbindung fehlt oder ist zu groß.");
        }
    }

    private static bool ValidIdentifier(string value)
    {
        // All returns true for an empty string, but Required has already rejected empty ids before
        // this runs.
        return value.All(character => char.IsLetterOrDigit(character) || character is '-' or '.' or '/' or ':' or '_');
    }
}
