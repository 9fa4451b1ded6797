/*
 * Persists one encrypted binding per execution id, linking an AI run to a requirement and its
 * review sources. Project, user, requirement id and creation time are kept as plaintext columns
 * for querying. SaveAsync validates the binding and inserts it, or, if the execution id already
 * exists, accepts only an exact repeat and throws on any difference. GetAsync looks up by
 * execution id and GetLatestAsync by requirement id, both within project and user scope. Both
 * decrypt, revalidate and cross-check the row, and an unreadable row is logged and returned as
 * null rather than thrown.
 */
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

/// <summary>
/// Persists mutable Requirement Review run bindings inside the existing internal AI administration
/// database. Rows are protected as a unit and always loaded with server-derived project/user scope.
/// </summary>
public sealed class SqlCeRequirementReviewRunStore : IRequirementReviewRunStore
{
    private static readonly JsonSerializerOptions JsonOptions =
        new(JsonSerializerDefaults.Web);

    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly ILogger<SqlCeRequirementReviewRunStore> logger;
    private readonly IDataProtector protector;

    /// <summary>Initializes run-binding persistence in the existing AI administration database.</summary>
    public SqlCeRequirementReviewRunStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider,
        ILogger<SqlCeRequirementReviewRunStore>? logger = null)
    {
        this.connectionFactory = connectionFactory;
        // Without a logger, the warnings from TryUnprotect are discarded.
        this.logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<SqlCeRequirementReviewRunStore>.Instance;
        // The purpose string differs from the feedback store's, so neither protector can unprotect
        // the other's payloads.
        this.protector = dataProtectionProvider.CreateProtector(
            "SybeNixManagement.AI.RequirementReviewRuns.v1");
    }

    /// <inheritdoc/>
    public Task SaveAsync(RequirementReviewRunBinding binding, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        Validate(binding);
        // The binding is not normalized. An exact repeat is recognized only when this
        // serialization produces the same text as the stored, decrypted payload.
        string payloadJson = JsonSerializer.Serialize(binding, JsonOptions);
        using IDbConnection connection = this.connectionFactory.CreateConnection();
        RequirementReviewRunRow? existing = connection.QuerySingleOrDefault<RequirementReviewRunRow>(
            "SELECT * FROM [AiRequirementReviewRuns] WHERE [ExecutionId] = @ExecutionId",
            new { ExecutionId = binding.ExecutionId });
        if (existing is not null)
        {
            // CreatedUtc must match exactly, with no tolerance, and RequirementId is compared
            // through the JSON payload. A failure to decrypt the existing row propagates from
            // here, unlike in the read methods.
            if (!string.Equals(existing.ProjectReference, binding.ProjectReference, StringComparison.Ordinal) ||
                !string.Equals(existing.UserReference, binding.UserReference, StringComparison.Ordinal) ||
                existing.CreatedUtc != binding.CreatedUtc ||
                !string.Equals(
                    this.protector.Unprotect(existing.ProtectedBinding),
                    payloadJson,
                    StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    "Die KI-Ausführung ist bereits an einen anderen Requirement-Review gebunden.");
            }

            // An identical repeat is a no-op.
            return Task.CompletedTask;
        }

        // RequirementId is copied to a plaintext column so that GetLatestAsync can filter on it.
        connection.Execute(
            @"INSERT INTO [AiRequirementReviewRuns]
(
	[ExecutionId], [ProjectReference], [UserReference], [RequirementId], [ProtectedBinding], [CreatedUtc]
)
VALUES
(
	@ExecutionId, @ProjectReference, @UserReference, @RequirementId, @ProtectedBinding, @CreatedUtc
)",
            new
            {
                ExecutionId = binding.ExecutionId,
                ProjectReference = binding.ProjectReference,
                UserReference = binding.UserReference,
                RequirementId = binding.RequirementId,
                ProtectedBinding = this.protector.Protect(payloadJson),
                CreatedUtc = binding.CreatedUtc
            });
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public Task<RequirementReviewRunBinding?> GetAsync(
        Guid executionId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Invalid scope throws, but an empty execution id just returns null.
        ValidateScope(projectReference, userReference);
        if (executionId == Guid.Empty)
        {
            return Task.FromResult<RequirementReviewRunBinding?>(null);
        }

        using IDbConnection connection = this.connectionFactory.CreateConnection();
        RequirementReviewRunRow? row = connection.QuerySingleOrDefault<RequirementReviewRunRow>(
            @"SELECT * FROM [AiRequirementReviewRuns]
WHERE [ExecutionId] = @ExecutionId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference",
            new
            {
                ExecutionId = executionId,
                ProjectReference = projectReference,
                UserReference = userReference
            });
        // Null means either that no row matched or that the row could not be read; callers cannot
        // tell which.
        return Task.FromResult(row is null ? null : this.TryUnprotect(row));
    }

    /// <inheritdoc/>
    public Task<RequirementReviewRunBinding?> GetLatestAsync(
        int requirementId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateScope(projectReference, userReference);
        // A non-positive requirement id returns null without querying.
        if (requirementId <= 0)
        {
            return Task.FromResult<RequirementReviewRunBinding?>(null);
        }

        using IDbConnection connection = this.connectionFactory.CreateConnection();
        // Only the newest row is read. If that row is unreadable the result is null, even when
        // older readable rows exist, and rows with equal CreatedUtc have no defined pick.
        RequirementReviewRunRow? row = connection.QueryFirstOrDefault<RequirementReviewRunRow>(
            @"SELECT * FROM [AiRequirementReviewRuns]
WHERE [RequirementId] = @RequirementId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference
ORDER BY [CreatedUtc] DESC LIMIT 1",
            new
            {
                RequirementId = requirementId,
                ProjectReference = projectReference,
                UserReference = userReference
            });
        return Task.FromResult(row is null ? null : this.TryUnprotect(row));
    }

    /// <summary>
    /// Catches only these four exception types. They cover decryption, JSON parsing, scope mismatch
    /// and validation failures, and any other exception propagates.
    /// </summary>
    private RequirementReviewRunBinding? TryUnprotect(RequirementReviewRunRow row)
    {
        try
        {
            return this.Unprotect(row);
        }
        catch (Exception exception) when (
            exception is System.Security.Cryptography.CryptographicException or
                JsonException or
                InvalidDataException or
                ArgumentException)
        {
            this.logger.LogWarning(
                exception,
                "A stored AI requirement-review run {ExecutionId} could not be read and was omitted.",
                row.ExecutionId);
            return null;
        }
    }

    private RequirementReviewRunBinding Unprotect(RequirementReviewRunRow row)
    {
        string payloadJson = this.protector.Unprotect(row.ProtectedBinding);
        RequirementReviewRunBinding binding = JsonSerializer.Deserialize<RequirementReviewRunBinding>(
            payloadJson,
            JsonOptions) ?? throw new InvalidDataException("Die gespeicherte Reviewbindung ist nicht lesbar.");
        Validate(binding);
        // The row's RequirementId is nullable, so a null column never equals the positive id in
        // the payload and the row is rejected. CreatedUtc must match exactly here.
        if (!string.Equals(binding.ProjectReference, row.ProjectReference, StringComparison.Ordinal) ||
            !string.Equals(binding.UserReference, row.UserReference, StringComparison.Ordinal) ||
            binding.ExecutionId != row.ExecutionId ||
            binding.RequirementId != row.RequirementId ||
            binding.CreatedUtc != row.CreatedUtc)
        {
            throw new InvalidDataException(
                "Die gespeicherte Reviewbindung stimmt nicht mit ihrem Datenbankscope überein.");
        }

        return binding;
    }

    /// <summary>
    /// Throws ArgumentException unless the binding is internally consistent. For example, with
    /// RequirementId 42, RequirementReference and PrimarySourceId must both be "requirement:42",
    /// and the matching source must have kind "requirement" and ObjectReference "requirement:42".
    /// </summary>
    private static void Validate(RequirementReviewRunBinding binding)
    {
        ArgumentNullException.ThrowIfNull(binding);
        ValidateScope(binding.ProjectReference, binding.UserReference);
        Required(binding.RequirementReference, 160);
        Required(binding.RequirementTitle, 1_000);
        Required(binding.ObjectVersion, 160);
        Required(binding.ContractVersion, 100);
        Required(binding.PrimarySourceId, 160);
        // OutputLanguage must be exactly "de" or "en", ContractVersion exactly
        // "requirement-review/v1", and the binding must have between 1 and 12 sources inclusive.
        if (binding.ExecutionId == Guid.Empty ||
            binding.RequirementId <= 0 ||
            binding.CreatedUtc == default ||
            binding.OutputLanguage is not ("de" or "en") ||
            !string.Equals(binding.ContractVersion, "requirement-review/v1", StringComparison.Ordinal) ||
            !string.Equals(
                binding.RequirementReference,
                "requirement:" + binding.RequirementId.ToString(CultureInfo.InvariantCulture),
                StringComparison.Ordinal) ||
            !string.Equals(
                binding.PrimarySourceId,
                binding.RequirementReference,
                StringComparison.Ordinal) ||
            binding.Sources.Count < 1 ||
            binding.Sources.Count > 12)
        {
            throw new ArgumentException("Die Requirement-Reviewbindung ist ungültig.", nameof(binding));
        }

        // Ordinal comparison makes the duplicate check case-sensitive, so "A" and "a" count as
        // distinct source ids.
        HashSet<string> sourceIds = new(StringComparer.Ordinal);
        foreach (RequirementReviewRunSourceBinding source in binding.Sources)
        {
            Required(source.SourceId, 160);
            Required(source.DisplayName, 500);
            Required(source.SourceKind, 100);
            Required(source.ObjectReference, 160);
            if (!ValidIdentifier(source.SourceId) || !sourceIds.Add(source.SourceId))
            {
                throw new ArgumentException("Die Reviewquellen müssen eindeutig sein.", nameof(binding));
            }
        }

        // Because PrimarySourceId equals RequirementReference, a source with the id
        // "requirement:<id>" must be present.
        if (!sourceIds.Contains(binding.PrimarySourceId))
        {
            throw new ArgumentException("Die Primärquelle fehlt in der Reviewbindung.", nameof(binding));
        }

        // Unique ids and the Contains check above guarantee exactly one match, so Single cannot
        // throw here.
        RequirementReviewRunSourceBinding primarySource = binding.Sources.Single(source =>
            source.SourceId == binding.PrimarySourceId);
        if (!string.Equals(
                primarySource.SourceKind,
                "requirement",
                StringComparison.Ordinal) ||
            !string.Equals(
                primarySource.ObjectReference,
                binding.RequirementReference,
                StringComparison.Ordinal))
        {
            throw new ArgumentException("Die Primärquelle der Reviewbindung ist ungültig.", nameof(binding));
        }
    }

    /// <summary>
    /// Both references must be non-blank and at most 300 characters.
    /// </summary>
    private static void ValidateScope(string projectReference, string userReference)
    {
        Required(projectReference, 300);
        Required(userReference, 300);
    }

    /// <summary>
    /// Null, empty, whitespace, or longer than maximumLength throws.
    /// </summary>
    private static void Required(string? value, int maximumLength)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Length > maximumLength)
        {
            throw new ArgumentException(
                "Ein erforderlicher Wert der Requirement-Reviewbindung fehlt oder ist zu groß.");
        }
    }

    /// <summary>
    /// Does not reject empty strings itself, so Required must run first. Unicode letters and digits
    /// are accepted along with - _ . / :.
    /// </summary>
    private static bool ValidIdentifier(string value) =>
        value.All(character =>
            char.IsLetterOrDigit(character) ||
            character is '-' or '_' or '.' or '/' or ':');
}

/// <summary>
/// Dapper maps SELECT * columns to these properties by name. RequirementId is nullable, and
/// Unprotect rejects a null value.
/// </summary>
internal sealed class RequirementReviewRunRow
{
    public Guid ExecutionId { get; set; }
    public string ProjectReference { get; set; } = string.Empty;
    public string UserReference { get; set; } = string.Empty;
    public int? RequirementId { get; set; }
    public string ProtectedBinding { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
}
