/*
 * Stores reviewer decisions on test-case review findings in a SQLite database. Each entry is
 * validated and normalized, and is then stored as plain scope columns plus a data-protected JSON
 * copy of the whole entry. The same transaction also writes an audit event. Appending is
 * idempotent per FeedbackId: an identical entry returns false, and a different entry under the
 * same Id throws. Reading unprotects each payload, normalizes it again and checks it against its
 * row's columns.
 */
using System.Data;
using System.Text.Json;
using Dapper;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;

public sealed class SqlCeTestCaseReviewFeedbackStore : ITestCaseReviewFeedbackStore
{
	/// <summary>
	/// The same Web defaults are used for writing and reading, so that a stored payload
	/// deserializes back into an equal entry.
	/// </summary>
	private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
	private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
	private readonly IDataProtector protector;

	public SqlCeTestCaseReviewFeedbackStore(
		IAiAdminDatabaseConnectionFactory connectionFactory,
		IDataProtectionProvider dataProtectionProvider)
	{
		this.connectionFactory = connectionFactory;
		// The purpose string scopes the keys, so payloads protected under any other purpose cannot
		// be unprotected here.
		protector = dataProtectionProvider.CreateProtector(
			"SybeNixManagement.AI.TestCaseReviewFeedback.v1");
	}

	public Task<bool> AppendAsync(
		TestCaseReviewFeedbackEntry entry,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Normalizing first makes the comparison with a stored entry, which Unprotect also
		// normalizes, work on equal forms, with trimmed comments and timestamps cut to the
		// millisecond.
		TestCaseReviewFeedbackEntry normalized = ValidateAndNormalize(entry);
		string payload = JsonSerializer.Serialize(normalized, JsonOptions);
		using SqliteConnection connection = connectionFactory.CreateConnection();
		connection.Open();
		using SqliteTransaction transaction = connection.BeginTransaction();
		TestCaseReviewFeedbackRow? existing = connection.QuerySingleOrDefault<TestCaseReviewFeedbackRow>(
			"SELECT * FROM [AiTestCaseReviewFeedback] WHERE [FeedbackId] = @FeedbackId",
			new { normalized.FeedbackId },
			transaction);
		if (existing is not null)
		{
			TestCaseReviewFeedbackEntry persisted = Unprotect(existing);
			// Record equality compares every member, including the comment and the decision, so a
			// retry of the same decision counts as a duplicate and returns false without writing.
			if (persisted != normalized)
				throw new InvalidOperationException(
					"Die Feedback-ID ist bereits an eine andere Testfall-Reviewerentscheidung gebunden.");

			return Task.FromResult(false);
		}

		// Only the scope columns are stored in plain text so that ListAsync can filter on them;
		// the comment exists only inside the protected payload.
		connection.Execute(
			"""
			INSERT INTO [AiTestCaseReviewFeedback]
			(
				[FeedbackId], [ExecutionId], [ProjectReference], [UserReference],
				[FindingId], [Decision], [ProtectedPayload], [CreatedUtc]
			)
			VALUES
			(
				@FeedbackId, @ExecutionId, @ProjectReference, @UserReference,
				@FindingId, @Decision, @ProtectedPayload, @CreatedUtc
			)
			""",
			new
			{
				normalized.FeedbackId,
				normalized.ExecutionId,
				normalized.ProjectReference,
				normalized.UserReference,
				normalized.FindingId,
				Decision = (int)normalized.Decision,
				ProtectedPayload = protector.Protect(payload),
				normalized.CreatedUtc
			},
			transaction);
		// The audit event reuses FeedbackId as its EventId and, in the hyphen-free "N" format, as
		// its correlation id; the metadata records only whether a comment exists, never its text.
		connection.Execute(
			"""
			INSERT INTO [AiAuditEvents]
			(
				[EventId], [TimeStampUtc], [EventKind], [ExecutionId], [ProfileId], [ScenarioId],
				[UserReference], [ProjectReference], [CorrelationId], [MetadataJson]
			)
			VALUES
			(
				@EventId, @TimeStampUtc, @EventKind, @ExecutionId, NULL, @ScenarioId,
				@UserReference, @ProjectReference, @CorrelationId, @MetadataJson
			)
			""",
			new
			{
				EventId = normalized.FeedbackId,
				TimeStampUtc = normalized.CreatedUtc,
				EventKind = "TestCaseReviewFeedbackRecorded",
				normalized.ExecutionId,
				ScenarioId = "review/tests-v1",
				normalized.UserReference,
				normalized.ProjectReference,
				CorrelationId = normalized.FeedbackId.ToString("N"),
				MetadataJson = JsonSerializer.Serialize(new Dictionary<string, string?>
				{
					["findingId"] = normalized.FindingId,
					["decision"] = normalized.Decision.ToString(),
					["hasComment"] = (normalized.Comment is not null).ToString()
				})
			},
			transaction);
		// The feedback row and the audit event are committed together; an exception before this
		// point leaves the transaction uncommitted when it is disposed.
		transaction.Commit();
		return Task.FromResult(true);
	}

	public Task<IReadOnlyList<TestCaseReviewFeedbackEntry>> ListAsync(
		Guid executionId,
		string projectReference,
		string userReference,
		CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		ValidateScope(executionId, projectReference, userReference);
		using SqliteConnection connection = connectionFactory.CreateConnection();
		// Ordering by CreatedUtc and then FeedbackId gives a stable order even for entries created
		// in the same millisecond.
		IEnumerable<TestCaseReviewFeedbackRow> rows = connection.Query<TestCaseReviewFeedbackRow>(
			"""
			SELECT * FROM [AiTestCaseReviewFeedback]
			WHERE [ExecutionId] = @ExecutionId
			  AND [ProjectReference] = @ProjectReference
			  AND [UserReference] = @UserReference
			ORDER BY [CreatedUtc], [FeedbackId]
			""",
			new
			{
				ExecutionId = executionId,
				ProjectReference = projectReference,
				UserReference = userReference
			});
		// Every row is unprotected and checked, so a single unreadable or mismatched row makes the
		// whole call throw.
		return Task.FromResult((IReadOnlyList<TestCaseReviewFeedbackEntry>)rows
			.Select(Unprotect)
			.ToArray());
	}

	/// <summary>
	/// A payload that fails to unprotect, deserializes to null or disagrees with any scope column
	/// is rejected, so a row whose columns were changed is not returned.
	/// </summary>
	private TestCaseReviewFeedbackEntry Unprotect(TestCaseReviewFeedbackRow row)
	{
		TestCaseReviewFeedbackEntry entry = JsonSerializer.Deserialize<TestCaseReviewFeedbackEntry>(
			protector.Unprotect(row.ProtectedPayload),
			JsonOptions) ?? throw new InvalidDataException(
			"Das gespeicherte Testfall-Reviewerfeedback ist nicht lesbar.");
		TestCaseReviewFeedbackEntry normalized = ValidateAndNormalize(entry);
		if (normalized.FeedbackId != row.FeedbackId
			|| normalized.ExecutionId != row.ExecutionId
			|| !string.Equals(normalized.ProjectReference, row.ProjectReference, StringComparison.Ordinal)
			|| !string.Equals(normalized.UserReference, row.UserReference, StringComparison.Ordinal)
			|| !string.Equals(normalized.FindingId, row.FindingId, StringComparison.Ordinal)
			|| (int)normalized.Decision != row.Decision
			|| !TimestampsEquivalent(normalized.CreatedUtc, row.CreatedUtc))
			throw new InvalidDataException(
				"Das Testfall-Reviewerfeedback stimmt nicht mit seinem Datenbankscope überein.");

		return normalized;
	}

	/// <summary>
	/// A difference of up to 4 ms counts as equal, e.g. a payload time of 10:00:00.123 and a column
	/// time of 10:00:00.126 match.
	/// </summary>
	private static bool TimestampsEquivalent(DateTime protectedValue, DateTime databaseValue)
	{
		return Math.Abs((protectedValue - databaseValue).Ticks)
			<= TimeSpan.FromMilliseconds(4).Ticks;
	}

	private static TestCaseReviewFeedbackEntry ValidateAndNormalize(
		TestCaseReviewFeedbackEntry entry)
	{
		ArgumentNullException.ThrowIfNull(entry);
		ValidateScope(entry.ExecutionId, entry.ProjectReference, entry.UserReference);
		RequiredIdentifier(entry.FindingId, 160);
		if (entry.FeedbackId == Guid.Empty || entry.CreatedUtc == default
			|| !Enum.IsDefined(entry.Decision))
			throw new ArgumentException("Das Testfall-Reviewerfeedback ist ungültig.", nameof(entry));

		// A comment made only of whitespace becomes null; the 2000-character limit applies after
		// trimming, and a Commented decision needs a non-empty comment.
		string? normalizedComment = string.IsNullOrWhiteSpace(entry.Comment)
			? null
			: entry.Comment.Trim();
		if (normalizedComment?.Length > 2000
			|| (entry.Decision == TestCaseReviewFeedbackDecision.Commented
				&& normalizedComment is null))
			throw new ArgumentException("Der Reviewerkommentar fehlt oder ist zu groß.", nameof(entry));

		// Local and Unspecified kinds are both converted with ToUniversalTime, so an Unspecified
		// value is treated as local time.
		DateTime normalizedCreatedUtc = entry.CreatedUtc.Kind == DateTimeKind.Utc
			? entry.CreatedUtc
			: entry.CreatedUtc.ToUniversalTime();
		// The time is cut down to whole milliseconds (10000 ticks), e.g. tick remainder 4567 is
		// subtracted so ...1234567 becomes ...1230000.
		normalizedCreatedUtc = normalizedCreatedUtc.AddTicks(
			-(normalizedCreatedUtc.Ticks % TimeSpan.TicksPerMillisecond));
		return entry with
		{
			Comment = normalizedComment,
			CreatedUtc = normalizedCreatedUtc
		};
	}

	private static void ValidateScope(
		Guid executionId,
		string projectReference,
		string userReference)
	{
		if (executionId == Guid.Empty) throw new ArgumentException("Die KI-Ausführung fehlt.");
		Required(projectReference, 300);
		Required(userReference, 300);
	}

	private static void Required(string value, int maximumLength)
	{
		if (string.IsNullOrWhiteSpace(value) || value.Length > maximumLength)
			throw new ArgumentException("Ein erforderlicher Feedbackwert fehlt oder ist zu groß.");
	}

	private static void RequiredIdentifier(string value, int maximumLength)
	{
		Required(value, maximumLength);
		// Beyond letters and digits (Unicode ones included), only - _ . / : are allowed, so
		// "finding-1/step:2" passes and a space fails.
		if (!value.All(static character => char.IsLetterOrDigit(character)
			|| character is '-' or '_' or '.' or '/' or ':'))
			throw new ArgumentException("Die Finding-ID ist ungültig.");
	}
}

/// <summary>
/// Dapper fills these properties by column name from the SELECT * queries; Decision holds the
/// enum's integer value as written by AppendAsync.
/// </summary>
internal sealed class TestCaseReviewFeedbackRow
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
