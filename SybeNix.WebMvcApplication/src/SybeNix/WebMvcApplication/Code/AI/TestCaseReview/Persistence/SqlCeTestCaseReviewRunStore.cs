/*
 * Keeps test-case-review run bindings in the AiTestCaseReviewRuns table through Dapper. Each row
 * has a few plain columns for lookup, plus the whole binding as JSON protected by an ASP.NET Core
 * data protector. SaveAsync validates a binding and inserts it once per execution id: saving an
 * identical binding again does nothing, and saving a different one throws. GetAsync and
 * GetLatestAsync search within a project and user scope, then decrypt the row and re-check it
 * against its plain columns. A row that cannot be read is logged and returned as null. Pair
 * reviews are indexed under the negated test-case id, so lookups for a positive id never return
 * them.
 */
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Data.Sqlite;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;

public sealed class SqlCeTestCaseReviewRunStore : ITestCaseReviewRunStore
{
    /// <summary>
    /// Web defaults give camelCase property names; the same options write on save and read on load,
    /// so changing them affects every stored row.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions =
        new(JsonSerializerDefaults.Web);
    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly ILogger<SqlCeTestCaseReviewRunStore> logger;
    private readonly IDataProtector protector;

    public SqlCeTestCaseReviewRunStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider,
        ILogger<SqlCeTestCaseReviewRunStore>? logger = null)
    {
        this.connectionFactory = connectionFactory;
        this.logger = logger ?? NullLogger<SqlCeTestCaseReviewRunStore>.Instance;
        // The purpose string scopes the key, so changing it makes every stored ProtectedBinding
        // undecryptable, and TryUnprotect then turns each read into null.
        protector = dataProtectionProvider.CreateProtector(
            "SybeNixManagement.AI.TestCaseReviewRuns.v1");
    }

    public Task SaveAsync(
        TestCaseReviewRunBinding binding,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        Validate(binding);
        // Despite its name, this is plain JSON; it is protected only when inserted, and the
        // duplicate check compares it with the decrypted stored JSON.
        var protectedBinding = JsonSerializer.Serialize(binding, JsonOptions);
        using var connection = connectionFactory.CreateConnection();
        // The lookup ignores project and user, so an execution id can be bound only once across
        // all scopes.
        var existing = connection.QuerySingleOrDefault<TestCaseReviewRunRow>(
            """
            SELECT * FROM [AiTestCaseReviewRuns] WHERE [ExecutionId] = @ExecutionId
            """,
            new
            {
                binding.ExecutionId
            });
        if (existing is not null)
        {
            // This Unprotect is not wrapped in TryUnprotect, so an unreadable existing row makes
            // SaveAsync throw instead of counting as a different binding.
            var sameBinding =
                string.Equals(
                    existing.ProjectReference,
                    binding.ProjectReference,
                    StringComparison.Ordinal) &&
                string.Equals(
                    existing.UserReference,
                    binding.UserReference,
                    StringComparison.Ordinal) &&
                existing.CreatedUtc == binding.CreatedUtc &&
                string.Equals(
                    protector.Unprotect(existing.ProtectedBinding),
                    protectedBinding,
                    StringComparison.Ordinal);
            if (!sameBinding)
            {
                throw new InvalidOperationException(
                    "Die KI-Ausführung ist bereits an einen anderen Testfall-Review gebunden.");
            }

            return Task.CompletedTask;
        }

        // TestCaseId receives the indexed value, so a pair binding for test case 42 is stored as
        // -42.
        connection.Execute(
            """
            INSERT INTO [AiTestCaseReviewRuns]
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
                TestCaseId = IndexedTestCaseId(binding),
                ProtectedBinding = protector.Protect(protectedBinding),
                binding.CreatedUtc
            });
        return Task.CompletedTask;
    }

    public Task<TestCaseReviewRunBinding?> GetAsync(
        Guid executionId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateScope(projectReference, userReference);
        // Scope is validated before this check, so a blank project still throws even when the id
        // is empty.
        if (executionId == Guid.Empty)
        {
            return Task.FromResult<TestCaseReviewRunBinding?>(null);
        }

        using var connection = connectionFactory.CreateConnection();
        // Filtering by project and user makes a row owned by another scope look the same as a
        // missing one.
        var row = connection.QuerySingleOrDefault<TestCaseReviewRunRow>(
            """
            SELECT * FROM [AiTestCaseReviewRuns]
            WHERE [ExecutionId] = @ExecutionId
              AND [ProjectReference] = @ProjectReference
              AND [UserReference] = @UserReference
            """,
            new
            {
                ExecutionId = executionId,
                ProjectReference = projectReference,
                UserReference = userReference
            });
        return Task.FromResult<TestCaseReviewRunBinding?>(
            row is null ? null : TryUnprotect(row));
    }

    public Task<TestCaseReviewRunBinding?> GetLatestAsync(
        int testCaseId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateScope(projectReference, userReference);
        // Only positive ids are searched, and pair rows are stored negated, so this finds
        // single-review runs only.
        if (testCaseId <= 0)
        {
            return Task.FromResult<TestCaseReviewRunBinding?>(null);
        }

        using var connection = connectionFactory.CreateConnection();
        // ORDER BY CreatedUtc DESC with LIMIT 1 returns the newest run; rows with equal timestamps
        // come back in no defined order.
        var row = connection.QueryFirstOrDefault<TestCaseReviewRunRow>(
            """
            SELECT * FROM [AiTestCaseReviewRuns]
            WHERE [TestCaseId] = @TestCaseId
              AND [ProjectReference] = @ProjectReference
              AND [UserReference] = @UserReference
            ORDER BY [CreatedUtc] DESC LIMIT 1
            """,
            new
            {
                TestCaseId = testCaseId,
                ProjectReference = projectReference,
                UserReference = userReference
            });
        return Task.FromResult<TestCaseReviewRunBinding?>(
            row is null ? null : TryUnprotect(row));
    }

    /// <summary>
    /// Only these four exception types become null; any other failure, such as a database error,
    /// still propagates.
    /// </summary>
    private TestCaseReviewRunBinding? TryUnprotect(TestCaseReviewRunRow row)
    {
        try
        {
            return Unprotect(row);
        }
        catch (Exception exception)
            when (exception is CryptographicException
                or JsonException
                or InvalidDataException
                or ArgumentException)
        {
            logger.LogWarning(
                exception,
                "A stored AI test-case-review run {ExecutionId} could not be read and was omitted.",
                row.ExecutionId);
            return null;
        }
    }

    private TestCaseReviewRunBinding Unprotect(TestCaseReviewRunRow row)
    {
        // JSON that deserializes to null, such as the literal null, is treated as unreadable data.
        var binding = JsonSerializer.Deserialize<TestCaseReviewRunBinding>(
                          protector.Unprotect(row.ProtectedBinding),
                          JsonOptions)
                      ?? throw new InvalidDataException(
                          "Die gespeicherte Testfall-Reviewbindung ist nicht lesbar.");
        // A payload that no longer passes Validate throws ArgumentException, which TryUnprotect
        // catches and logs.
        Validate(binding);
        // Each decrypted field must match its row column, including the indexed id. This rejects a
        // protected payload that has been copied into a row with other keys.
        if (!string.Equals(binding.ProjectReference, row.ProjectReference, StringComparison.Ordinal) ||
            !string.Equals(binding.UserReference, row.UserReference, StringComparison.Ordinal) ||
            binding.ExecutionId != row.ExecutionId ||
            binding.CreatedUtc != row.CreatedUtc ||
            row.TestCaseId != IndexedTestCaseId(binding))
        {
            throw new InvalidDataException(
                "Die gespeicherte Testfall-Reviewbindung stimmt nicht mit ihrem Datenbankscope überein.");
        }

        return binding;
    }

    private static void Validate(TestCaseReviewRunBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ValidateScope(binding.ProjectReference, binding.UserReference);
        Required(binding.TestCaseReference, 160);
        Required(binding.TestCaseTitle, 1_000);
        Required(binding.ObjectVersion, 160);
        Required(binding.ContractVersion, 100);
        Required(binding.PrimarySourceId, 160);
        // OutputLanguage must already be in the form SupportedLanguageOrEnglish returns.
        // TestCaseReference must be exactly "test-case:{id}", for example "test-case:42" for id
        // 42. Between 1 and 16 sources are allowed.
        if (binding.ExecutionId == Guid.Empty ||
            binding.TestCaseId <= 0 ||
            binding.CreatedUtc == default ||
            !string.Equals(
                RuntimeWebMain.BusinessLogic.Internationalization.LanguageHelper.SupportedLanguageOrEnglish(binding.OutputLanguage),
                binding.OutputLanguage,
                StringComparison.Ordinal) ||
            !string.Equals(binding.ContractVersion, "test-case-review/v1", StringComparison.Ordinal) ||
            !string.Equals(
                binding.TestCaseReference,
                $"test-case:{binding.TestCaseId}",
                StringComparison.Ordinal) ||
            binding.Sources.Count is < 1 or > 16)
        {
            throw new ArgumentException("Die Testfall-Reviewbindung ist ungültig.", nameof(binding));
        }

        // An ordinal set rejects any source id that repeats or uses characters outside the allowed
        // set.
        var sourceIds = new HashSet<string>(StringComparer.Ordinal);
        foreach (var source in binding.Sources)
        {
            Required(source.SourceId, 160);
            Required(source.DisplayName, 500);
            Required(source.SourceKind, 100);
            Required(source.ObjectReference, 160);
            if (!ValidIdentifier(source.SourceId) || !sourceIds.Add(source.SourceId))
            {
                throw new ArgumentException(
                    "Die Testfall-Reviewquellen müssen eindeutig sein.",
                    nameof(binding));
            }
        }

        if (!sourceIds.Contains(binding.PrimarySourceId))
        {
            throw new ArgumentException(
                "Die Primärquelle fehlt in der Testfall-Reviewbindung.",
                nameof(binding));
        }

        // Single cannot fail here, because ids were just shown to be unique and the primary id to
        // be present.
        var primarySource = binding.Sources.Single(source =>
            source.SourceId == binding.PrimarySourceId);
        // The primary source must be of kind test_case and must refer to the reviewed test case
        // itself.
        if (!string.Equals(primarySource.SourceKind, "test_case", StringComparison.Ordinal) ||
            !string.Equals(
                primarySource.ObjectReference,
                binding.TestCaseReference,
                StringComparison.Ordinal))
        {
            throw new ArgumentException(
                "Die Primärquelle der Testfall-Reviewbindung ist ungültig.",
                nameof(binding));
        }

        if (IsPair(binding) && !HasPairSource(binding))
        {
            throw new ArgumentException(
                "Die Vergleichsquellen der Testfall-Reviewbindung sind ungültig.",
                nameof(binding));
        }
    }

    /// <summary>
    /// Negating pair ids keeps them apart in the TestCaseId column: a single review of 42 is
    /// indexed as 42, a pair review from 42 as -42.
    /// </summary>
    private static int IndexedTestCaseId(TestCaseReviewRunBinding binding) =>
        IsPair(binding) ? -binding.TestCaseId : binding.TestCaseId;

    /// <summary>
    /// A single review uses the test-case reference itself as its primary source id, such as
    /// "test-case:42"; any other primary id marks a pair.
    /// </summary>
    private static bool IsPair(TestCaseReviewRunBinding binding) =>
        !string.Equals(
            binding.PrimarySourceId,
            binding.TestCaseReference,
            StringComparison.Ordinal);

    /// <summary>
    /// A pair needs exactly two sources: the primary one and a duplicate candidate whose parsed id
    /// is greater than the reviewed id.
    /// </summary>
    private static bool HasPairSource(TestCaseReviewRunBinding binding)
    {
        if (binding.Sources.Count != 2)
        {
            return false;
        }

        // With two sources and unique ids, exactly one source differs from the primary, so Single
        // finds the candidate.
        var second = binding.Sources.Single(source =>
            source.SourceId != binding.PrimarySourceId);
        const string secondPrefix = "test-case:";
        // Requiring the second id to be greater than the reviewed id means the pair 42 and 57 is
        // accepted only from test case 42.
        if (second.SourceKind != "test_case_duplicate_candidate" ||
            !second.ObjectReference.StartsWith(secondPrefix, StringComparison.Ordinal) ||
            !int.TryParse(second.ObjectReference.AsSpan(secondPrefix.Length), out var secondId) ||
            secondId <= binding.TestCaseId)
        {
            return false;
        }

        // The primary id must be this prefix followed by 32 hex digits, a colon and 32 more hex
        // digits. For 42 and 57 the prefix is "test-case:42:pair:57:", and the total length is the
        // prefix length plus 65.
        var prefix =
            $"{binding.TestCaseReference}:pair:{secondId}:";
        if (!binding.PrimarySourceId.StartsWith(prefix, StringComparison.Ordinal) ||
            binding.PrimarySourceId.Length != prefix.Length + 32 + 1 + 32)
        {
            return false;
        }

        var revisions = binding.PrimarySourceId.AsSpan(prefix.Length);
        // The two halves must be N-format GUIDs that are non-empty and different from each other.
        if (revisions[32] != ':' ||
            !Guid.TryParseExact(revisions[..32], "N", out var first) ||
            first == Guid.Empty ||
            !Guid.TryParseExact(revisions[33..], "N", out var duplicate) ||
            duplicate == Guid.Empty ||
            first == duplicate)
        {
            return false;
        }

        // The ObjectReference check rejects forms such as "test-case:057" that int.TryParse
        // accepted. The candidate's id must be the primary id plus ":duplicate:57".
        return second.ObjectReference == $"{secondPrefix}{secondId}" &&
               binding.PrimarySourceId ==
               GarravioTestCaseReviewInputResolver.DuplicatePairSourceId(
                   binding.TestCaseReference,
                   secondId,
                   first,
                   duplicate) &&
               second.SourceId ==
               $"{binding.PrimarySourceId}:duplicate:{secondId}";
    }

    private static void ValidateScope(
        string projectReference,
        string userReference)
    {
        Required(projectReference, 300);
        Required(userReference, 300);
    }

    /// <summary>
    /// The message does not name the field, so a failure does not show which value was blank or too
    /// long.
    /// </summary>
    private static void Required(string value, int maximumLength)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Length > maximumLength)
        {
            throw new ArgumentException(
                "Ein erforderlicher Wert der Testfall-Reviewbindung fehlt oder ist zu groß.");
        }
    }

    /// <summary>
    /// char.IsLetterOrDigit also accepts non-ASCII letters and digits, not only ASCII characters.
    /// </summary>
    private static bool ValidIdentifier(string value) => value.All(character =>
        char.IsLetterOrDigit(character) ||
        character is '-' or '.' or '/' or ':' or '_');
}

/// <summary>
/// Dapper fills these properties from SELECT * by column name.
/// </summary>
internal sealed class TestCaseReviewRunRow
{
    public Guid ExecutionId { get; set; }
    public string ProjectReference { get; set; } = string.Empty;
    public string UserReference { get; set; } = string.Empty;
    /// <summary>
    /// The column is nullable, but a null never equals the int from IndexedTestCaseId, so Unprotect
    /// rejects such rows.
    /// </summary>
    public int? TestCaseId { get; set; }
    public string ProtectedBinding { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
}
