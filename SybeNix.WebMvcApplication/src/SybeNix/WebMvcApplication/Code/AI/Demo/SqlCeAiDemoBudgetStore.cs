/*
 * Reserves demo AI usage (requests, tokens and USD cost) against global and per-account limits per
 * minute, day and month, storing each granted reservation as a row keyed by attempt id.
 * ReserveAsync validates the input, then ReserveWithRetriesAsync lets only one caller per database
 * file in this process proceed at a time. Reserve then works inside one serializable SQLite
 * transaction that writes a lock row first. Inside it, Reserve treats a repeated attempt as
 * already reserved, advances a reservation clock that never goes back, loads the month's rows and
 * checks limits through FindExceededLimit and FindExceededMetric before inserting. FinalizeAsync
 * deletes a reservation only when its attempt ended Rejected.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Dapper;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Demo;

/// <summary>
/// Reservira budžet isključivo unutar jedne SERIALIZABLE SQLite transakcije.
/// </summary>
public sealed class SqlCeAiDemoBudgetStore : IAiDemoBudgetStore
{
    /// <summary>
    /// Static, so every instance in the process shares one semaphore per database file. Keys are
    /// full paths compared case-insensitively, so different spellings of the same path share one
    /// gate.
    /// </summary>
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> ProcessGates =
        new(StringComparer.OrdinalIgnoreCase);

    private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
    private readonly ILogger<SqlCeAiDemoBudgetStore>? logger;
    private readonly TimeProvider clock;

    public SqlCeAiDemoBudgetStore(
        IAiAdminDatabaseConnectionFactory connectionFactory,
        ILogger<SqlCeAiDemoBudgetStore>? logger = null,
        TimeProvider? timeProvider = null)
    {
        this.connectionFactory = connectionFactory;
        this.logger = logger;
        // Reserve takes the current time from this clock, not from the reservation's NowUtc.
        clock = timeProvider ?? TimeProvider.System;
    }

    public Task<DemoAiBudgetReservationResult> ReserveAsync(
        DemoAiBudgetReservation reservation,
        DemoAiBudgetLimits limits,
        CancellationToken cancellationToken)
    {
        // The method is not async, so cancellation and validation errors are thrown straight to
        // the caller instead of through the returned task.
        cancellationToken.ThrowIfCancellationRequested();
        Validate(reservation, limits);
        return ReserveWithRetriesAsync(reservation, limits, cancellationToken);
    }

    public async Task FinalizeAsync(Guid attemptId, DemoAiBudgetReservationStatus status, CancellationToken cancellationToken)
    {
        // Only rejected attempts give their charge back; every other status keeps the row counted
        // in later windows. Deleting an unknown attempt affects no rows.
        if (status != DemoAiBudgetReservationStatus.Rejected)
            return;
        using var connection = connectionFactory.CreateConnection();
        await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
        connection.Execute("DELETE FROM [AiDemoBudgetReservations] WHERE [AttemptId] = @AttemptId", new { AttemptId = attemptId });
    }

    private async Task<DemoAiBudgetReservationResult> ReserveWithRetriesAsync(
        DemoAiBudgetReservation reservation,
        DemoAiBudgetLimits limits,
        CancellationToken cancellationToken)
    {
        using var connection = connectionFactory.CreateConnection();
        await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
        // This connection only supplies the data source path for the gate key; Reserve opens a
        // connection of its own.
        SemaphoreSlim gate = ProcessGates.GetOrAdd(Path.GetFullPath(connection.DataSource),
            static _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            return Reserve(reservation, limits, cancellationToken);
        }
        finally
        {
            // Runs even when Reserve throws, so a failed reservation does not block later callers.
            gate.Release();
        }
    }

    private DemoAiBudgetReservationResult Reserve(
        DemoAiBudgetReservation reservation,
        DemoAiBudgetLimits limits,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The account key is stored only as the hex SHA-256 of its UTF-8 bytes; equal keys give
        // equal hashes, which per-account limits and replay checks compare.
        string accountHash = Convert.ToHexString(
            SHA256.HashData(Encoding.UTF8.GetBytes(reservation.AccountKey)));
        using SqliteConnection connection = connectionFactory.CreateConnection();
        connection.Open();
        using SqliteTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable);
        // Flipping the marker makes the transaction write before it reads anything, so other
        // connections to the same file cannot interleave between the reads below and the insert.
        // The row with LockId 1 must already exist.
        int lockUpdated = connection.Execute(
            "UPDATE [AiDemoBudgetLock] SET [LockMarker] = 1 - [LockMarker] WHERE [LockId] = 1",
            transaction: transaction);
        if (lockUpdated != 1)
        {
            throw new InvalidOperationException("The demo AI budget lock is unavailable.");
        }

        // Idempotentan dispatch: isti pokušaj se ne smije rezervirati dvaput.
        ReservationRow? duplicate = connection.QuerySingleOrDefault<ReservationRow>(
            "SELECT [AccountHash], [Tokens], [CostUsd] FROM [AiDemoBudgetReservations] WHERE [AttemptId] = @AttemptId",
            new { AttemptId = reservation.AttemptId }, transaction);
        // A replayed attempt with the same account, tokens and cost returns AlreadyReserved and is
        // not charged again. A mismatch throws, and disposing the uncommitted transaction rolls it
        // back.
        if (duplicate is not null)
        {
            if (duplicate.AccountHash != accountHash
                || duplicate.Tokens != reservation.Tokens
                || duplicate.CostUsd != reservation.CostUsd)
            {
                throw new InvalidOperationException("A demo AI dispatch attempt cannot change its reserved charge or account.");
            }

            transaction.Commit();
            return new DemoAiBudgetReservationResult
            {
                Status = DemoAiBudgetReservationStatus.AlreadyReserved
            };
        }

        DateTime lastReservedUtc = connection.ExecuteScalar<DateTime>(
            "SELECT [LastReservedUtc] FROM [AiDemoBudgetLock] WHERE [LockId] = 1",
            transaction: transaction);
        // Truncates to whole seconds, e.g. 10:15:42.789 becomes 10:15:42. effectiveNow never falls
        // behind the last stored time, so if the clock goes back, reservations are stamped with
        // the last time and the windows are measured from it.
        DateTime now = clock.GetUtcNow().UtcDateTime;
        DateTime roundedNow = new(now.Ticks - (now.Ticks % TimeSpan.TicksPerSecond),
            DateTimeKind.Utc);
        DateTime effectiveNow = roundedNow > lastReservedUtc ? roundedNow : lastReservedUtc;
        connection.Execute(
            "UPDATE [AiDemoBudgetLock] SET [LastReservedUtc] = @NowUtc WHERE [LockId] = 1",
            new { NowUtc = effectiveNow }, transaction);

        // Rows since the start of the month are enough, because the minute and day windows always
        // start inside the current month.
        DateTime monthStart = new(effectiveNow.Year, effectiveNow.Month, 1);
        ReservationRow[] rows = connection.Query<ReservationRow>(
            "SELECT [AccountHash], [ReservedUtc], [Tokens], [CostUsd] FROM [AiDemoBudgetReservations] WHERE [ReservedUtc] >= @MonthStart",
            new { MonthStart = monthStart }, transaction).ToArray();
        string? exceededLimit = FindExceededLimit(rows, accountHash, effectiveNow, reservation, limits);
        if (exceededLimit is not null)
        {
            // Committing here keeps the advanced LastReservedUtc but inserts nothing.
            transaction.Commit();
            return new DemoAiBudgetReservationResult
            {
                Status = DemoAiBudgetReservationStatus.LimitExceeded,
                LimitKey = exceededLimit
            };
        }

        // This is the last cancellation point; after it the reservation is inserted and committed.
        cancellationToken.ThrowIfCancellationRequested();
        connection.Execute(
            """
            INSERT INTO [AiDemoBudgetReservations] ([AttemptId], [AccountHash], [ReservedUtc], [Tokens], [CostUsd])
            VALUES (@AttemptId, @AccountHash, @ReservedUtc, @Tokens, @CostUsd)
            """,
            new
            {
                AttemptId = reservation.AttemptId,
                AccountHash = accountHash,
                ReservedUtc = effectiveNow,
                reservation.Tokens,
                reservation.CostUsd
            }, transaction);
        transaction.Commit();
        return new DemoAiBudgetReservationResult { Status = DemoAiBudgetReservationStatus.Reserved };
    }

    /// <summary>
    /// Checks the global scope before the account scope, each over minute, day and month, and
    /// returns the first failure as a key such as "account.day.tokens". Windows start at the minute
    /// boundary, at UTC midnight and on the first of the month.
    /// </summary>
    private static string? FindExceededLimit(
        ReservationRow[] rows,
        string accountHash,
        DateTime nowUtc,
        DemoAiBudgetReservation reservation,
        DemoAiBudgetLimits limits)
    {
        DateTime minuteStart = new(nowUtc.Year, nowUtc.Month, nowUtc.Day, nowUtc.Hour, nowUtc.Minute, 0);
        DateTime monthStart = new(nowUtc.Year, nowUtc.Month, 1);
        foreach ((string scopeKey, DemoAiBudgetScopeLimits scopeLimit, ReservationRow[] scopeRows) in
                 new[]
                 {
                     ("global", limits.Global, rows),
                     ("account", limits.PerAccount,
                         rows.Where(row => row.AccountHash == accountHash).ToArray())
                 })
        {
            foreach ((string windowKey, DateTime start, DemoAiBudgetWindowLimit window) in
                     new[]
                     {
                         ("minute", minuteStart, scopeLimit.Minute),
                         ("day", nowUtc.Date, scopeLimit.Day),
                         ("month", monthStart, scopeLimit.Month)
                     })
            {
                string? metricKey = FindExceededMetric(scopeRows.Where(row => row.ReservedUtc >= start), reservation, window);
                if (metricKey is not null)
                {
                    return $"{scopeKey}.{windowKey}.{metricKey}";
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Counts the new reservation first: if it alone is over the token or cost limit, that metric
    /// is returned. Each existing row then uses up one request and its tokens and cost. With a
    /// limit of 3 requests, remaining starts at 2, so two existing rows pass and a third returns
    /// "requests". With a token limit of 100 and a new charge of 30, 70 remain; a row of 50 leaves
    /// 20, and a following row of 25 returns "tokens".
    /// </summary>
    private static string? FindExceededMetric(
        IEnumerable<ReservationRow> rows,
        DemoAiBudgetReservation reservation,
        DemoAiBudgetWindowLimit limit)
    {
        if (reservation.Tokens > limit.Tokens)
        {
            return "tokens";
        }

        if (reservation.CostUsd > limit.CostUsd)
        {
            return "cost";
        }

        long remainingRequests = limit.Requests - 1;
        long remainingTokens = limit.Tokens - reservation.Tokens;
        decimal remainingCost = limit.CostUsd - reservation.CostUsd;
        foreach (ReservationRow row in rows)
        {
            if (remainingRequests == 0)
            {
                return "requests";
            }

            if (row.Tokens > remainingTokens)
            {
                return "tokens";
            }

            if (row.CostUsd > remainingCost)
            {
                return "cost";
            }

            remainingRequests--;
            remainingTokens -= row.Tokens;
            remainingCost -= row.CostUsd;
        }

        return null;
    }

    /// <summary>
    /// The cost must have at most ten decimal places (0.00000000001 fails because rounding changes
    /// it), and NowUtc must be of UTC kind and dated 1900 or later. All six limit windows must be
    /// present and have positive limits.
    /// </summary>
    private static void Validate(
        DemoAiBudgetReservation reservation,
        DemoAiBudgetLimits limits)
    {
        ArgumentNullException.ThrowIfNull(reservation);
        ArgumentNullException.ThrowIfNull(limits);
        if (reservation.AttemptId == Guid.Empty
            || string.IsNullOrWhiteSpace(reservation.AccountKey)
            || reservation.NowUtc.Kind != DateTimeKind.Utc
            || reservation.NowUtc.Year < 1900
            || reservation.Tokens <= 0
            || reservation.CostUsd <= 0
            || reservation.CostUsd > 999_999_999_999_999_999m
            || decimal.Round(reservation.CostUsd, 10) != reservation.CostUsd)
        {
            throw new ArgumentException("A demo AI reservation requires an attempt, account, UTC time and positive finite token and exact USD charge.",
                nameof(reservation));
        }

        foreach (DemoAiBudgetScopeLimits scope in new[] { limits.Global, limits.PerAccount })
        {
            ArgumentNullException.ThrowIfNull(scope);
            foreach (DemoAiBudgetWindowLimit window in new[] { scope.Minute, scope.Day, scope.Month })
            {
                ArgumentNullException.ThrowIfNull(window);
                if (window.Requests <= 0 || window.Tokens <= 0 || window.CostUsd <= 0)
                {
                    throw new ArgumentException("Every demo AI budget window requires positive finite request, token and USD limits.",
                        nameof(limits));
                }
            }
        }
    }

    /// <summary>
    /// Dapper maps columns by name; the replay query does not select ReservedUtc, so there it keeps
    /// its default.
    /// </summary>
    private sealed class ReservationRow
    {
        public string AccountHash { get; set; } = string.Empty;
        public DateTime ReservedUtc { get; set; }
        public long Tokens { get; set; }
        public decimal CostUsd { get; set; }
    }
}
