/*
 * Stores pseudonymous feedback records in the AiFeedback table through Dapper, with a new
 * connection per call from the injected factory. Each project, actor and subject pseudonym triple
 * holds at most one stored record, which UpsertAsync either inserts or overwrites inside a
 * transaction. The list queries return only rows whose ExpiresUtc lies after the current time, and
 * PruneExpiredAsync deletes the complementary rows. Records cross the database boundary through
 * ToParameters and ToRecord, which turn enums into ints and back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback;

/// <summary>
/// Database-backed feedback store. Records are pseudonymous feedback signals
/// that expire after their retention period.
/// </summary>
public sealed class SqlCeAiFeedbackStore : IAiFeedbackStore
{
    private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;

    public SqlCeAiFeedbackStore(IAiAdminDatabaseConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    /// <summary>
    /// Validates first, then finds any row for the same triple and either inserts the record or
    /// updates that row. The returned record is the one actually stored, which can differ from the
    /// input.
    /// </summary>
    public Task<AiFeedbackRecord> UpsertAsync(AiFeedbackRecord record, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        Validate(record);
        using var connection = _connectionFactory.CreateConnection();
        // BeginTransaction needs an open connection, so it is opened here explicitly.
        connection.Open();
        using var transaction = connection.BeginTransaction();
        // Passing the transaction keeps this lookup and the following write in one unit that
        // commits together.
        var existing = connection.QuerySingleOrDefault<AiFeedbackRow>(
            """
            SELECT * FROM [AiFeedback]
            WHERE [ProjectPseudonym] = @ProjectPseudonym
              AND [ActorPseudonym] = @ActorPseudonym
              AND [SubjectPseudonym] = @SubjectPseudonym
            """,
            new
            {
                record.ProjectPseudonym,
                record.ActorPseudonym,
                record.SubjectPseudonym
            },
            transaction);
        // An existing row keeps its own id and creation time. If the actor earlier stored G1 and
        // now submits G2 for the same subject, the row stays G1 with its first CreatedUtc, and G1
        // is what the caller gets back.
        var persistedRecord = existing is null
            ? record
            : record with
            {
                FeedbackId = existing.FeedbackId,
                CreatedUtc = SpecifyUtc(existing.CreatedUtc)
            };
        if (existing is null)
        {
            connection.Execute(
                """
                INSERT INTO [AiFeedback]
                (
                	[FeedbackId], [ProjectPseudonym], [ActorPseudonym], [SubjectPseudonym],
                	[FeatureId], [CapabilityId], [ResultKind], [Sentiment], [Reason],
                	[OutcomeClass], [Surface], [CreatedUtc], [ModifiedUtc], [ExpiresUtc]
                )
                VALUES
                (
                	@FeedbackId, @ProjectPseudonym, @ActorPseudonym, @SubjectPseudonym,
                	@FeatureId, @CapabilityId, @ResultKind, @Sentiment, @Reason,
                	@OutcomeClass, @Surface, @CreatedUtc, @ModifiedUtc, @ExpiresUtc
                )
                """,
                ToParameters(persistedRecord),
                transaction);
        }
        else
        {
            // The triple and CreatedUtc are left out of SET, so an update changes only the
            // feedback content, ModifiedUtc and ExpiresUtc.
            connection.Execute(
                """
                UPDATE [AiFeedback]
                SET [FeatureId] = @FeatureId, [CapabilityId] = @CapabilityId,
                	[ResultKind] = @ResultKind, [Sentiment] = @Sentiment, [Reason] = @Reason,
                	[OutcomeClass] = @OutcomeClass, [Surface] = @Surface,
                	[ModifiedUtc] = @ModifiedUtc, [ExpiresUtc] = @ExpiresUtc
                WHERE [FeedbackId] = @FeedbackId
                """,
                ToParameters(persistedRecord),
                transaction);
        }
        transaction.Commit();
        return Task.FromResult(persistedRecord);
    }

    public Task<IReadOnlyList<AiFeedbackRecord>> ListOwnedAsync(
        string projectPseudonym,
        string actorPseudonym,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        RequirePseudonym(projectPseudonym);
        RequirePseudonym(actorPseudonym);
        using var connection = _connectionFactory.CreateConnection();
        // Returns all unexpired rows for the project and actor, newest change first, with no count
        // limit.
        var rows = connection.Query<AiFeedbackRow>(
            """
            SELECT * FROM [AiFeedback]
            WHERE [ProjectPseudonym] = @ProjectPseudonym
              AND [ActorPseudonym] = @ActorPseudonym
              AND [ExpiresUtc] > @UtcNow
            ORDER BY [ModifiedUtc] DESC
            """,
            new { ProjectPseudonym = projectPseudonym, ActorPseudonym = actorPseudonym, UtcNow = DateTime.UtcNow });
        return Task.FromResult<IReadOnlyList<AiFeedbackRecord>>(rows.Select(ToRecord).ToArray());
    }

    public Task<bool> DeleteOwnedAsync(
        string projectPseudonym,
        string actorPseudonym,
        string subjectPseudonym,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        RequirePseudonym(projectPseudonym);
        RequirePseudonym(actorPseudonym);
        RequirePseudonym(subjectPseudonym);
        using var connection = _connectionFactory.CreateConnection();
        // Deletion matches all three pseudonyms and ignores expiry, so an expired but unpruned row
        // is also removed.
        var changedRows = connection.Execute(
            """
            DELETE FROM [AiFeedback]
            WHERE [ProjectPseudonym] = @ProjectPseudonym
              AND [ActorPseudonym] = @ActorPseudonym
              AND [SubjectPseudonym] = @SubjectPseudonym
            """,
            new
            {
                ProjectPseudonym = projectPseudonym,
                ActorPseudonym = actorPseudonym,
                SubjectPseudonym = subjectPseudonym
            });
        // Returns true when at least one row was deleted, and false for an unknown triple.
        return Task.FromResult(changedRows > 0);
    }

    public Task<IReadOnlyList<AiFeedbackRecord>> ListRecentAsync(
        DateTime sinceUtc,
        int maximumCount,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Keeps the interpolated LIMIT between 1 and 20000. For example, 0 becomes 1 and 50000
        // becomes 20000.
        var safeLimit = Math.Clamp(maximumCount, 1, 20000);
        using var connection = _connectionFactory.CreateConnection();
        // sinceUtc is converted with ToUniversalTime, so a value of Unspecified kind is treated as
        // local time before the comparison.
        var rows = connection.Query<AiFeedbackRow>(
            $"""
			SELECT * FROM [AiFeedback]
				WHERE [ModifiedUtc] >= @SinceUtc AND [ExpiresUtc] > @UtcNow
				ORDER BY [ModifiedUtc] DESC LIMIT {safeLimit}
			""",
            new
            {
                SinceUtc = sinceUtc.ToUniversalTime(),
                UtcNow = DateTime.UtcNow
            });
        return Task.FromResult<IReadOnlyList<AiFeedbackRecord>>(rows.Select(ToRecord).ToArray());
    }

    public Task<int> PruneExpiredAsync(DateTime utcNow, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        using var connection = _connectionFactory.CreateConnection();
        // Uses <= as the exact complement of the > filter in the list queries, so a row that
        // expires exactly at utcNow is both hidden and pruned.
        var deleted = connection.Execute(
            "DELETE FROM [AiFeedback] WHERE [ExpiresUtc] <= @UtcNow",
            new { UtcNow = utcNow.ToUniversalTime() });
        return Task.FromResult(deleted);
    }

    /// <summary>
    /// Casts every enum to int to match the int columns that ToRecord casts back.
    /// </summary>
    private static object ToParameters(AiFeedbackRecord value)
    {
        return new
        {
            value.FeedbackId,
            value.ProjectPseudonym,
            value.ActorPseudonym,
            value.SubjectPseudonym,
            value.FeatureId,
            value.CapabilityId,
            ResultKind = (int)value.ResultKind,
            Sentiment = (int)value.Sentiment,
            Reason = (int)value.Reason,
            OutcomeClass = (int)value.OutcomeClass,
            Surface = (int)value.Surface,
            value.CreatedUtc,
            value.ModifiedUtc,
            value.ExpiresUtc
        };
    }

    /// <summary>
    /// Arguments are positional, so their order must follow the AiFeedbackRecord constructor. All
    /// three times are relabeled as UTC without being shifted.
    /// </summary>
    private static AiFeedbackRecord ToRecord(AiFeedbackRow row)
    {
        return new AiFeedbackRecord(
            row.FeedbackId,
            row.ProjectPseudonym,
            row.ActorPseudonym,
            row.SubjectPseudonym,
            row.FeatureId,
            row.CapabilityId,
            (AiFeedbackResultKind)row.ResultKind,
            (AiFeedbackSentiment)row.Sentiment,
            (AiFeedbackReason)row.Reason,
            (AiFeedbackOutcomeClass)row.OutcomeClass,
            (AiFeedbackSurface)row.Surface,
            SpecifyUtc(row.CreatedUtc),
            SpecifyUtc(row.ModifiedUtc),
            SpecifyUtc(row.ExpiresUtc));
    }

    private static void Validate(AiFeedbackRecord value)
    {
        ArgumentNullException.ThrowIfNull(value);
        RequirePseudonym(value.ProjectPseudonym);
        RequirePseudonym(value.ActorPseudonym);
        RequirePseudonym(value.SubjectPseudonym);
        RequireIdentifier(value.FeatureId);
        RequireIdentifier(value.CapabilityId);
        // Expiry must fall strictly after ModifiedUtc. Sentiment and Reason are coupled: Positive
        // requires Reason None, and Negative requires a Reason other than None.
        if (value.FeedbackId == Guid.Empty
            || value.CreatedUtc == default
            || value.ModifiedUtc == default
            || value.ExpiresUtc <= value.ModifiedUtc
            || !Enum.IsDefined(value.ResultKind)
            || !Enum.IsDefined(value.Sentiment)
            || !Enum.IsDefined(value.Reason)
            || !Enum.IsDefined(value.OutcomeClass)
            || !Enum.IsDefined(value.Surface)
            || value.Sentiment == AiFeedbackSentiment.Positive && value.Reason != AiFeedbackReason.None
            || value.Sentiment == AiFeedbackSentiment.Negative && value.Reason == AiFeedbackReason.None)
        {
            throw new ArgumentException("Das KI-Feedback ist ungültig.", nameof(value));
        }
    }

    /// <summary>
    /// Requires exactly 64 hexadecimal characters in either letter case.
    /// </summary>
    private static void RequirePseudonym(string value)
    {
        if (value.Length != 64 || !value.All(Uri.IsHexDigit))
        {
            throw new ArgumentException("Die Feedback-Pseudoreferenz ist ungültig.");
        }
    }

    /// <summary>
    /// Allows 1 to 200 characters of letters, digits, '.', '-', '_' or ':'. For example,
    /// "summary:v2" passes, while "summary v2" fails on the space.
    /// </summary>
    private static void RequireIdentifier(string value)
    {
        if (string.IsNullOrWhiteSpace(value)
            || value.Length > 200
            || !value.All(static character => char.IsLetterOrDigit(character) || character is '.' or '-' or '_' or ':'))
        {
            throw new ArgumentException("Die Feedback-Kennung ist ungültig.");
        }
    }

    /// <summary>
    /// Changes only the Kind flag and keeps the clock value.
    /// </summary>
    private static DateTime SpecifyUtc(DateTime value)
    {
        return DateTime.SpecifyKind(value, DateTimeKind.Utc);
    }
}

/// <summary>
/// Dapper maps the columns by name onto these properties. The ints hold the enum values written by
/// ToParameters.
/// </summary>
internal sealed class AiFeedbackRow
{
    public Guid FeedbackId { get; set; }
    public string ProjectPseudonym { get; set; } = string.Empty;
    public string ActorPseudonym { get; set; } = string.Empty;
    public string SubjectPseudonym { get; set; } = string.Empty;
    public string FeatureId { get; set; } = string.Empty;
    public string CapabilityId { get; set; } = string.Empty;
    public int ResultKind { get; set; }
    public int Sentiment { get; set; }
    public int Reason { get; set; }
    public int OutcomeClass { get; set; }
    public int Surface { get; set; }
    public DateTime CreatedUtc { get; set; }
    public DateTime ModifiedUtc { get; set; }
    public DateTime ExpiresUtc { get; set; }
}
