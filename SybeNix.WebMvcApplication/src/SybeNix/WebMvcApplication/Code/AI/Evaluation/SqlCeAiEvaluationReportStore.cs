/*
 * Stores AI evaluation runs and reviewer ratings in two database tables through Dapper, and each
 * database call creates and disposes its own connection from the injected factory. A run is
 * written as its full report serialized to JSON plus summary columns computed from that report,
 * but reading a run rebuilds it only from the JSON and a few key columns. Saving a rating replaces
 * any earlier rating by the same reviewer for the same run inside one transaction, and its scores
 * and failed dimension ids are stored as JSON too. Every save checks its input and serializes
 * before a connection is created. All work runs synchronously and the returned tasks are already
 * complete.
 */
using System.Data;
using System.Data.Common;
using System.Text.Json;
using RuntimeWebMain.AI.Evaluation;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using Dapper;

namespace SybeNix.WebMvcApplication.Code.AI.Evaluation;

public sealed class SqlCeAiEvaluationReportStore : IAiEvaluationReportStore
{
    /// <summary>
    /// Web defaults write camelCase property names and match names case-insensitively on read, and
    /// the same options are used in both directions so stored JSON reads back.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions =
        new(JsonSerializerDefaults.Web);
    private readonly IAiAdminDatabaseConnectionFactory _connectionFactory;

    public SqlCeAiEvaluationReportStore(
        IAiAdminDatabaseConnectionFactory connectionFactory)
    {
        _connectionFactory = connectionFactory;
    }

    public Task SaveRunAsync(
        AiEvaluationStoredRun run,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Validation and serialization come first, so an invalid run or an oversized report throws
        // before any connection exists.
        ValidateRun(run);
        var json = Serialize(run.Report, "Evaluationsbericht");
        // Dapper opens a closed connection for a single command and closes it again, so no
        // explicit Open is needed here.
        using var connection = _connectionFactory.CreateConnection();
        // The summary columns are derived from the report: ten cases with seven passing store
        // CaseCount 10 and PassedCaseCount 7, and an average of 1234.5 ms is stored as 1234
        // because Math.Round rounds midpoints to even. ToRun never reads these columns back.
        connection.Execute("""
INSERT INTO [AiEvaluationRuns]
(
	[RunId], [ManifestVersion], [RubricVersion], [SuiteId], [SuiteVersion],
	[StartedUtc], [CompletedUtc], [StartedBy], [GateStatus], [CaseCount],
	[PassedCaseCount], [CriticalFailureCount], [AverageDurationMilliseconds],
	[KnownCost], [UnknownCostCaseCount], [KnownTotalTokens], [ReportJson]
)
VALUES
(
	@RunId, @ManifestVersion, @RubricVersion, @SuiteId, @SuiteVersion,
	@StartedUtc, @CompletedUtc, @StartedBy, @GateStatus, @CaseCount,
	@PassedCaseCount, @CriticalFailureCount, @AverageDurationMilliseconds,
	@KnownCost, @UnknownCostCaseCount, @KnownTotalTokens, @ReportJson
)
""",
            new
            {
                run.RunId,
                run.ManifestVersion,
                run.RubricVersion,
                run.Report.SuiteId,
                run.Report.SuiteVersion,
                run.StartedUtc,
                run.Report.CompletedUtc,
                run.StartedBy,
                GateStatus = (int)run.Report.GateStatus,
                CaseCount = run.Report.Cases.Count,
                PassedCaseCount = run.Report.Cases.Count(item => item.Passed),
                run.Report.CriticalFailureCount,
                AverageDurationMilliseconds =
                    (long)Math.Round(run.Report.AverageDuration.TotalMilliseconds),
                run.Report.KnownCost,
                run.Report.UnknownCostCaseCount,
                run.Report.KnownTotalTokens,
                ReportJson = LongText(json)
            });
        // Cancellation is checked only on entry, because the insert itself runs synchronously.
        return Task.CompletedTask;
    }

    public Task<AiEvaluationStoredRun?> GetRunAsync(
        Guid runId,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // An empty id returns null without a query, which matches ValidateRun's rule that a stored
        // run never has an empty id.
        if (runId == Guid.Empty)
        {
            return Task.FromResult<AiEvaluationStoredRun?>(null);
        }

        using var connection = _connectionFactory.CreateConnection();
        // Dapper returns null when no row matches and throws when more than one does.
        var row = connection.QuerySingleOrDefault<AiEvaluationRunRow>("""
SELECT * FROM [AiEvaluationRuns] WHERE [RunId] = @RunId
""", new { RunId = runId });
        return Task.FromResult(row is null ? null : ToRun(row));
    }

    public Task<IReadOnlyList<AiEvaluationStoredRun>> ListRecentRunsAsync(
        int maximumCount,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Out-of-range requests are pulled into 1..200: 0 becomes 1 and 500 becomes 200.
        var boundedCount = Math.Clamp(maximumCount, 1, 200);
        using var connection = _connectionFactory.CreateConnection();
        // The clamped integer is formatted into the query text instead of being bound as a
        // parameter. Newest completed runs come first.
        var rows = connection.Query<AiEvaluationRunRow>($"""
SELECT * FROM [AiEvaluationRuns] ORDER BY [CompletedUtc] DESC LIMIT {boundedCount}
""");
        return Task.FromResult<IReadOnlyList<AiEvaluationStoredRun>>(
            [.. rows.Select(ToRun)]);
    }

    public Task SaveRatingAsync(
        AiEvaluationStoredRating rating,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ValidateRating(rating);
        // Scores are serialized before the connection opens, so a size failure leaves the existing
        // rating untouched.
        var scores = Serialize(rating.Result.Scores, "Rubrikbewertung");
        using var connection = _connectionFactory.CreateConnection();
        // BeginTransaction needs an open connection, so this method opens one explicitly, unlike
        // the single-command methods.
        connection.Open();
        using var transaction = connection.BeginTransaction();
        // The delete and the insert share one transaction, so each run and reviewer pair keeps at
        // most one rating and a new rating replaces the old row under a new RatingId. If the
        // insert throws, disposing the uncommitted transaction rolls the delete back.
        connection.Execute("""
DELETE FROM [AiEvaluationRatings] WHERE [RunId] = @RunId AND [ReviewerReference] = @ReviewerReference
""", new { rating.RunId, rating.ReviewerReference }, transaction);
        connection.Execute("""
INSERT INTO [AiEvaluationRatings]
(
	[RatingId], [RunId], [RubricVersion], [ReviewerReference], [RatedUtc],
	[GateStatus], [WeightedAverageScore], [FailedDimensionIdsJson], [ScoresJson]
)
VALUES
(
	@RatingId, @RunId, @RubricVersion, @ReviewerReference, @RatedUtc,
	@GateStatus, @WeightedAverageScore, @FailedDimensionIdsJson, @ScoresJson
)
""",
            new
            {
                rating.RatingId,
                rating.RunId,
                rating.Result.RubricVersion,
                rating.ReviewerReference,
                rating.RatedUtc,
                GateStatus = (int)rating.Result.GateStatus,
                rating.Result.WeightedAverageScore,
                FailedDimensionIdsJson = LongText(Serialize(
                    rating.Result.FailedDimensionIds,
                    "fehlgeschlagene Rubrikdimensionen")),
                ScoresJson = LongText(scores)
            },
            transaction);
        // Without this commit, disposing the transaction discards both the delete and the insert.
        transaction.Commit();
        return Task.CompletedTask;
    }

    public Task<IReadOnlyList<AiEvaluationStoredRating>> ListRatingsAsync(
        Guid runId,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // An empty id yields an empty list without a query.
        if (runId == Guid.Empty)
        {
            return Task.FromResult<IReadOnlyList<AiEvaluationStoredRating>>([]);
        }

        using var connection = _connectionFactory.CreateConnection();
        // Ratings come back newest first.
        var rows = connection.Query<AiEvaluationRatingRow>("""
SELECT * FROM [AiEvaluationRatings] WHERE [RunId] = @RunId ORDER BY [RatedUtc] DESC
""", new { RunId = runId });
        return Task.FromResult<IReadOnlyList<AiEvaluationStoredRating>>(
            [.. rows.Select(ToRating)]);
    }

    /// <summary>
    /// Only the key columns and the report JSON rebuild the run. SpecifyKind marks the stored time
    /// as UTC without shifting its ticks.
    /// </summary>
    private static AiEvaluationStoredRun ToRun(AiEvaluationRunRow row) =>
        new()
        {
            RunId = row.RunId,
            ManifestVersion = row.ManifestVersion,
            RubricVersion = row.RubricVersion,
            StartedUtc = DateTime.SpecifyKind(row.StartedUtc, DateTimeKind.Utc),
            StartedBy = row.StartedBy,
            Report = Deserialize<AiEvaluationReport>(
                row.ReportJson,
                "Evaluationsbericht")
        };

    /// <summary>
    /// The stored int gate status is cast back to the enum without a range check. Both JSON columns
    /// must hold non-null documents, or Deserialize throws.
    /// </summary>
    private static AiEvaluationStoredRating ToRating(AiEvaluationRatingRow row) =>
        new()
        {
            RatingId = row.RatingId,
            RunId = row.RunId,
            ReviewerReference = row.ReviewerReference,
            RatedUtc = DateTime.SpecifyKind(row.RatedUtc, DateTimeKind.Utc),
            Result = new AiEvaluationRatingResult
            {
                RubricVersion = row.RubricVersion,
                GateStatus = (AiEvaluationHumanGateStatus)row.GateStatus,
                WeightedAverageScore = row.WeightedAverageScore,
                FailedDimensionIds = Deserialize<string[]>(
                    row.FailedDimensionIdsJson,
                    "fehlgeschlagene Rubrikdimensionen"),
                Scores = Deserialize<AiEvaluationDimensionScore[]>(
                    row.ScoresJson,
                    "Rubrikbewertung")
            }
        };

    /// <summary>
    /// Rejects empty ids, default timestamps, blank versions or starter, a starter longer than 300
    /// characters, and more than 500 cases. The null checks run first, so the later conditions can
    /// dereference safely.
    /// </summary>
    private static void ValidateRun(AiEvaluationStoredRun run)
    {
        ArgumentNullException.ThrowIfNull(run);
        ArgumentNullException.ThrowIfNull(run.Report);
        if (run.RunId == Guid.Empty ||
            run.StartedUtc == default ||
            run.Report.CompletedUtc == default ||
            string.IsNullOrWhiteSpace(run.ManifestVersion) ||
            string.IsNullOrWhiteSpace(run.RubricVersion) ||
            string.IsNullOrWhiteSpace(run.StartedBy) ||
            run.StartedBy.Length > 300 ||
            run.Report.Cases.Count > 500)
        {
            throw new ArgumentException(
                "Der Evaluationslauf ist ungültig.",
                nameof(run));
        }
    }

    /// <summary>
    /// A rating needs non-empty ids, a timestamp, a reviewer of 1 to 300 non-blank characters, a
    /// rubric version, and between 1 and 50 scores inclusive.
    /// </summary>
    private static void ValidateRating(AiEvaluationStoredRating rating)
    {
        ArgumentNullException.ThrowIfNull(rating);
        ArgumentNullException.ThrowIfNull(rating.Result);
        if (rating.RatingId == Guid.Empty ||
            rating.RunId == Guid.Empty ||
            rating.RatedUtc == default ||
            string.IsNullOrWhiteSpace(rating.ReviewerReference) ||
            rating.ReviewerReference.Length > 300 ||
            string.IsNullOrWhiteSpace(rating.Result.RubricVersion) ||
            rating.Result.Scores.Count is < 1 or > 50)
        {
            throw new ArgumentException(
                "Die Evaluationsbewertung ist ungültig.",
                nameof(rating));
        }
    }

    /// <summary>
    /// The limit counts UTF-16 characters of the JSON text (1024 × 1024). The label only names the
    /// value in the error message.
    /// </summary>
    private static string Serialize<T>(T value, string label)
    {
        var json = JsonSerializer.Serialize(value, JsonOptions);
        if (json.Length > 1_048_576)
        {
            throw new ArgumentException($"{label} ist zu groß.");
        }
        return json;
    }

    /// <summary>
    /// Wraps JSON text in a parameter that declares its string type and size explicitly.
    /// </summary>
    private static SqlMapper.ICustomQueryParameter LongText(string value) =>
        new SqlCeLongTextParameter(value);

    /// <summary>
    /// JSON that is the literal null deserializes to null, and this method turns that into an
    /// InvalidDataException instead of returning null.
    /// </summary>
    private static T Deserialize<T>(string json, string label)
    {
        return JsonSerializer.Deserialize<T>(json, JsonOptions) ??
            throw new InvalidDataException($"{label} ist nicht lesbar.");
    }
}

/// <summary>
/// Adds the value as a String parameter whose Size equals its length. An empty string still gets
/// Size 1, because Math.Max(1, 0) is 1.
/// </summary>
internal sealed class SqlCeLongTextParameter : SqlMapper.ICustomQueryParameter
{
    private readonly string _value;

    public SqlCeLongTextParameter(string value)
    {
        _value = value;
    }

    public void AddParameter(IDbCommand command, string name)
    {
        ArgumentNullException.ThrowIfNull(command);
        var parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = _value;
        parameter.DbType = DbType.String;
        parameter.Size = Math.Max(1, _value.Length);
        command.Parameters.Add(parameter);
    }
}

/// <summary>
/// Dapper fills these properties by column name from SELECT *, and it ignores the summary columns
/// because no property matches them.
/// </summary>
internal sealed class AiEvaluationRunRow
{
    public Guid RunId { get; set; }
    public string ManifestVersion { get; set; } = string.Empty;
    public string RubricVersion { get; set; } = string.Empty;
    public DateTime StartedUtc { get; set; }
    public string StartedBy { get; set; } = string.Empty;
    public string ReportJson { get; set; } = string.Empty;
}

/// <summary>
/// GateStatus stays an int here, and ToRating casts it back to the enum.
/// </summary>
internal sealed class AiEvaluationRatingRow
{
    public Guid RatingId { get; set; }
    public Guid RunId { get; set; }
    public DateTime RatedUtc { get; set; }
    public int GateStatus { get; set; }
    public double WeightedAverageScore { get; set; }
    public string RubricVersion { get; set; } = string.Empty;
    public string ReviewerReference { get; set; } = string.Empty;
    public string FailedDimensionIdsJson { get; set; } = string.Empty;
    public string ScoresJson { get; set; } = string.Empty;
}
