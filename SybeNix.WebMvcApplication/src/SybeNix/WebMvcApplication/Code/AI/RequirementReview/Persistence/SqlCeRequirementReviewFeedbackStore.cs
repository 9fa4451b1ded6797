/*
 * Stores human feedback on review findings as rows whose whole entry is serialized to JSON and
 * encrypted, with plaintext scope columns kept beside it for filtering. AppendAsync validates and
 * normalizes the entry, then inside one transaction looks for an existing row with the same
 * feedback id, inserts the feedback row and an audit event, and commits. Sending an identical
 * entry again returns false and writes nothing, while a different entry under an existing id
 * throws. ListAsync filters by execution, project and user, and it decrypts, revalidates and
 * checks each row against its plaintext columns before returning it.
 */
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using System.Data;
using System.Linq;
using System.Text.Json;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;

/// <summary>
/// Durable append-only human feedback about Requirement Review findings. Stored rows are protected
/// as a unit and loaded only with server-derived project and mandatory-reviewer scope.
/// </summary>
public sealed class SqlCeRequirementReviewFeedbackStore : IRequirementReviewFeedbackStore
{
    /// <summary>
    /// Web defaults use camelCase names and case-insensitive reading. The same options serialize
    /// and deserialize the payload, so stored JSON round-trips.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions =
        new(JsonSerializerDefaults.Web);

    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly IDataProtector protector;

    /// <summary>Initializes feedback persistence in the existing internal AI administration database.</summary>
    public SqlCeRequirementReviewFeedbackStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        IDataProtectionProvider dataProtectionProvider)
    {
        this.connectionFactory = connectionFactory;
        // Only a protector created with this exact purpose string can unprotect these payloads, so
        // changing the string makes existing rows unreadable.
        this.protector = dataProtectionProvider.CreateProtector(
            "SybeNixManagement.AI.RequirementReviewFeedback.v1");
    }

    /// <inheritdoc/>
    public Task<bool> AppendAsync(
        RequirementReviewFeedbackEntry entry,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Normalizing before serialization makes the encrypted payload and the plaintext columns
        // hold identical values, which Unprotect later checks.
        RequirementReviewFeedbackEntry normalized = ValidateAndNormalize(entry);
        string payloadJson = JsonSerializer.Serialize(normalized, JsonOptions);

        using IDbConnection connection = this.connectionFactory.CreateConnection();
        connection.Open();
        using IDbTransaction transaction = connection.BeginTransaction();

        // The existence check runs on the same transaction as the two inserts.
        RequirementReviewFeedbackRow? existing = connection.QuerySingleOrDefault<RequirementReviewFeedbackRow>(
            "SELECT * FROM [AiRequirementReviewFeedback] WHERE [FeedbackId] = @FeedbackId",
            new { FeedbackId = normalized.FeedbackId },
            transaction);
        if (existing is not null)
        {
            RequirementReviewFeedbackEntry stored = Unprotect(existing);
            // Record equality compares every member of both normalized entries. A retry with the
            // same id and the same content is accepted as already recorded; any differing field,
            // such as another decision or comment, is rejected.
            if (stored != normalized)
            {
                throw new InvalidOperationException(
                    "Die Feedback-ID ist bereits an eine andere Reviewerentscheidung gebunden.");
            }

            // Nothing was written and the transaction is never committed, so false signals that
            // the entry already existed.
            return Task.FromResult(false);
        }

        // Only the protected payload carries the comment text. The other columns are plaintext
        // copies used for querying and scope checks, and the decision is stored as its integer
        // value.
        connection.Execute(
            @"INSERT INTO [AiRequirementReviewFeedback]
(
	[FeedbackId], [ExecutionId], [ProjectReference], [UserReference],
	[FindingId], [Decision], [ProtectedPayload], [CreatedUtc]
)
VALUES
(
	@FeedbackId, @ExecutionId, @ProjectReference, @UserReference,
	@FindingId, @Decision, @ProtectedPayload, @CreatedUtc
)",
            new
            {
                FeedbackId = normalized.FeedbackId,
                ExecutionId = normalized.ExecutionId,
                ProjectReference = normalized.ProjectReference,
                UserReference = normalized.UserReference,
                FindingId = normalized.FindingId,
                Decision = (int)normalized.Decision,
                ProtectedPayload = this.protector.Protect(payloadJson),
                CreatedUtc = normalized.CreatedUtc
            },
            transaction);

        // The audit event reuses the feedback id as its event id, and its "N" form (32 hex digits
        // without hyphens) as the correlation id. The metadata records only whether a comment
        // exists, never its text.
        connection.Execute(
            @"INSERT INTO [AiAuditEvents]
(
	[EventId], [TimeStampUtc], [EventKind], [ExecutionId], [ProfileId], [ScenarioId],
	[UserReference], [ProjectReference], [CorrelationId], [MetadataJson]
)
VALUES
(
	@EventId, @TimeStampUtc, @EventKind, @ExecutionId, NULL, @ScenarioId,
	@UserReference, @ProjectReference, @CorrelationId, @MetadataJson
)",
            new
            {
                EventId = normalized.FeedbackId,
                TimeStampUtc = normalized.CreatedUtc,
                EventKind = "RequirementReviewFeedbackRecorded",
                ExecutionId = normalized.ExecutionId,
                ScenarioId = "review/requirements-v1",
                UserReference = normalized.UserReference,
                ProjectReference = normalized.ProjectReference,
                CorrelationId = normalized.FeedbackId.ToString("N"),
                MetadataJson = JsonSerializer.Serialize(
                    new Dictionary<string, string?>
                    {
                        ["findingId"] = normalized.FindingId,
                        ["decision"] = normalized.Decision.ToString(),
                        ["hasComment"] = (normalized.Comment is not null).ToString()
                    })
            },
            transaction);

        // Neither row is committed until this point, so an exception in either insert leaves no
        // committed feedback without its audit event.
        transaction.Commit();
        return Task.FromResult(true);
    }

    /// <inheritdoc/>
    public Task<IReadOnlyList<RequirementReviewFeedbackEntry>> ListAsync(
        Guid executionId,
        string projectReference,
        string userReference,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Invalid scope throws ArgumentException here rather than yielding an empty list.
        ValidateScope(executionId, projectReference, userReference);

        using IDbConnection connection = this.connectionFactory.CreateConnection();
        // The secondary key FeedbackId gives a stable order when entries share a CreatedUtc value.
        IEnumerable<RequirementReviewFeedbackRow> rows = connection.Query<RequirementReviewFeedbackRow>(
            @"SELECT * FROM [AiRequirementReviewFeedback]
WHERE [ExecutionId] = @ExecutionId
  AND [ProjectReference] = @ProjectReference
  AND [UserReference] = @UserReference
ORDER BY [CreatedUtc], [FeedbackId]",
            new
            {
                ExecutionId = executionId,
                ProjectReference = projectReference,
                UserReference = userReference
            });
        // A single row that fails decryption or its scope check makes the whole call throw; rows
        // are not skipped.
        return Task.FromResult<IReadOnlyList<RequirementReviewFeedbackEntry>>(
            rows.Select(this.Unprotect).ToArray());
    }

    /// <summary>
    /// Decrypts a row, revalidates it with the same rules as writing, and confirms that the payload
    /// matches the row's plaintext columns.
    /// </summary>
    private RequirementReviewFeedbackEntry Unprotect(RequirementReviewFeedbackRow row)
    {
        string payloadJson = this.protector.Unprotect(row.ProtectedPayload);
        RequirementReviewFeedbackEntry entry = JsonSerializer.Deserialize<RequirementReviewFeedbackEntry>(
            payloadJson,
            JsonOptions) ?? throw new InvalidDataException("Das gespeicherte Reviewerfeedback ist nicht lesbar.");
        RequirementReviewFeedbackEntry normalized = ValidateAndNormalize(entry);
        // This catches a row whose plaintext columns no longer match its encrypted content, for
        // example one that would otherwise appear under another project or user.
        if (normalized.FeedbackId != row.FeedbackId ||
            normalized.ExecutionId != row.ExecutionId ||
            !string.Equals(normalized.ProjectReference, row.ProjectReference, StringComparison.Ordinal) ||
            !string.Equals(normalized.UserReference, row.UserReference, StringComparison.Ordinal) ||
            !string.Equals(normalized.FindingId, row.FindingId, StringComparison.Ordinal) ||
            (int)normalized.Decision != row.Decision ||
            !TimestampsEquivalent(normalized.CreatedUtc, row.CreatedUtc))
        {
            throw new InvalidDataException("Das Reviewerfeedback stimmt nicht mit seinem Datenbankscope überein.");
        }

        return normalized;
    }

    /// <summary>
    /// Allows up to 4 ms (40,000 ticks) between the payload time and the column value. For example,
    /// 10:00:00.123 against 10:00:00.1233 differs by 3,000 ticks and counts as equal.
    /// </summary>
    private static bool TimestampsEquivalent(DateTime protectedValue, DateTime databaseValue) =>
        Math.Abs((protectedValue - databaseValue).Ticks) <= TimeSpan.FromMilliseconds(4).Ticks;

    /// <summary>
    /// Used both on write and on read. It throws ArgumentException on invalid input and returns a
    /// copy with the comment and timestamp normalized.
    /// </summary>
    private static RequirementReviewFeedbackEntry ValidateAndNormalize(RequirementReviewFeedbackEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);
        ValidateScope(entry.ExecutionId, entry.ProjectReference, entry.UserReference);
        // FindingId must be non-blank, at most 160 characters, and use only the identifier
        // alphabet.
        RequiredIdentifier(entry.FindingId, 160);
        if (entry.FeedbackId == Guid.Empty ||
            entry.CreatedUtc == default ||
            !Enum.IsDefined(entry.Decision))
        {
            throw new ArgumentException(
                "Das Requirement-Reviewerfeedback ist ungültig.",
                nameof(entry));
        }

        // A whitespace-only comment becomes null, and "  ok " becomes "ok".
        string? comment = string.IsNullOrWhiteSpace(entry.Comment)
            ? null
            : entry.Comment.Trim();
        // The length limit applies after trimming. A Commented decision needs a non-blank comment,
        // while other decisions may have none.
        if (comment?.Length > 2_000 ||
            (entry.Decision == RequirementReviewFeedbackDecision.Commented && comment is null))
        {
            throw new ArgumentException("Der Reviewerkommentar fehlt oder ist zu groß.", nameof(entry));
        }

        // Local and Unspecified kinds are converted with ToUniversalTime, which treats Unspecified
        // as local time.
        DateTime createdUtc = entry.CreatedUtc.Kind == DateTimeKind.Utc
            ? entry.CreatedUtc
            : entry.CreatedUtc.ToUniversalTime();
        // Drops sub-millisecond ticks. For example, 12,345,678,901 ticks % 10,000 = 8,901, which
        // leaves 12,345,670,000.
        createdUtc = createdUtc.AddTicks(-(createdUtc.Ticks % TimeSpan.TicksPerMillisecond));
        return entry with { Comment = comment, CreatedUtc = createdUtc };
    }

    private static void ValidateScope(
        Guid executionId,
        string projectReference,
        string userReference)
    {
        if (executionId == Guid.Empty)
        {
            throw new ArgumentException("Die KI-Ausführung fehlt.");
        }

        Required(projectReference, 300);
        Required(userReference, 300);
    }

    /// <summary>
    /// Null, empty, whitespace, or longer than maximumLength throws. With a limit of 300, a length
    /// of 300 passes and 301 fails.
    /// </summary>
    private static void Required(string? value, int maximumLength)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Length > maximumLength)
        {
            throw new ArgumentException("Ein erforderlicher Feedbackwert fehlt oder ist zu groß.");
        }
    }

    private static void RequiredIdentifier(string? value, int maximumLength)
    {
        Required(value, maximumLength);
        // Required has already rejected null. char.IsLetterOrDigit accepts Unicode letters and
        // digits, so "req:12/a-b" passes and "a b" fails.
        if (!value!.All(character =>
                char.IsLetterOrDigit(character) ||
                character is '-' or '_' or '.' or '/' or ':'))
        {
            throw new ArgumentException("Die Finding-ID ist ungültig.");
        }
    }
}

/// <summary>
/// Dapper maps SELECT * columns to these properties by name, so column and property names must
/// match.
/// </summary>
internal sealed class RequirementReviewFeedbackRow
{
    public Guid FeedbackId { get; set; }
    public Guid ExecutionId { get; set; }
    public string ProjectReference { get; set; } = string.Empty;
    public string UserReference { get; set; } = string.Empty;
    public string FindingId { get; set; } = string.Empty;
    public int Decision { get; set; }
    public string ProtectedPayload { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; }
}
