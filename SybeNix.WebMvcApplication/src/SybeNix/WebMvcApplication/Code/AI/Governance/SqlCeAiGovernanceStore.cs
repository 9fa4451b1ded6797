/*
 * Stores governance policies in the AiGovernancePolicies table through Dapper and measures how
 * much of a policy's scope has been used, from the AiExecutions and AiExecutionUsage tables. Each
 * public method checks cancellation, opens its own connection from the factory and disposes it
 * before returning a task that has already completed, because all the work runs synchronously.
 * UpsertAsync and GetConsumptionAsync run the validator first, so an invalid policy never reaches
 * the database. GetConsumption is internal and static and accepts an optional transaction, so a
 * caller that already holds a connection can compute usage within its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Governance
{
	/// <summary>
	/// SQLite-Store für durchsetzbare KI-Limits.
	/// </summary>
	public sealed class SqlCeAiGovernanceStore : IAiGovernanceStore
	{
		private static string GetScopePredicate(AiGovernanceScopeKind scopeKind)
			=> scopeKind switch
			{
				AiGovernanceScopeKind.Installation => "1 = 1",
				AiGovernanceScopeKind.Profile => "e.[ProfileId] = @ScopeReference",
				AiGovernanceScopeKind.Scenario => "e.[ScenarioId] = @ScopeReference",
				_ => throw new ArgumentOutOfRangeException(nameof(scopeKind))
			};
		/// <summary>
		/// A new connection is created for every call, and no connection is kept on the instance.
		/// </summary>
		private readonly IAiAdminDatabaseConnectionFactory connectionFactory;
		/// <summary>
		/// Supplies the UTC timestamps that UpsertAsync writes as CreatedUtc and ModifiedUtc.
		/// </summary>
		private readonly TimeProvider timeProvider;
		/// <summary>
		/// Method GetConsumptionAsync.
		/// </summary>
		public Task<AiGovernanceConsumption> GetConsumptionAsync(AiGovernancePolicy policy, DateTime minuteStartUtc, DateTime monthStartUtc, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			AiGovernancePolicyValidator.Validate(policy);
			using var db = connectionFactory.CreateConnection();
			// The connection is disposed when the method returns, after GetConsumption has already
			// produced its value.
			return Task.FromResult(GetConsumption(db, transaction: null, policy, minuteStartUtc, monthStartUtc));
		}

		internal static AiGovernanceConsumption GetConsumption(System.Data.IDbConnection db, System.Data.IDbTransaction? transaction, AiGovernancePolicy policy, DateTime minuteStartUtc, DateTime monthStartUtc)
		{
			var scopePredicate = GetScopePredicate(policy.ScopeKind);
			var parameters = new { MinuteStartUtc = minuteStartUtc, MonthStartUtc = monthStartUtc, policy.ScopeReference, Queued = (int)AiExecutionStatus.Queued, Running = (int)AiExecutionStatus.Running };
			// Counts executions of every status created at or after the minute start, with no
			// upper time bound.
			var requestsInCurrentMinute = db.ExecuteScalar<int>($"SELECT COUNT(*) FROM [AiExecutions] e WHERE e.[CreatedUtc] >= @MinuteStartUtc AND {scopePredicate}", parameters, transaction);
			// Monthly usage is selected by the usage row's RecordedUtc, not by the execution's
			// creation time, and is then joined to its execution so the scope predicate can apply.
			var monthlyUsageRows = db.Query<AiUsageConsumptionRow>($@"
			SELECT u.[InputTokens], u.[OutputTokens], u.[TotalTokens], u.[CostAmount], u.[CostCurrency]
			FROM [AiExecutionUsage] u
			INNER JOIN [AiExecutions] e ON e.[ExecutionId] = u.[ExecutionId]
			WHERE u.[RecordedUtc] >= @MonthStartUtc AND {scopePredicate}", parameters, transaction).ToArray();
			// Solange keine belastbare Providerantwort vorliegt, muss die konservative
			// Reservierung gelten. So kann ein Prompt nicht mehrfach parallel zulässig sein.
			var reservedTokens = db.Query<long>($@"SELECT e.[ReservedTokens] FROM [AiExecutions] e
			WHERE e.[ReservedTokens] > 0
			AND (e.[CreatedUtc] >= @MonthStartUtc OR e.[Status] = @Queued OR e.[Status] = @Running)
			AND {scopePredicate}", parameters, transaction).Sum();
			// Rows without an amount or with a blank currency are dropped. Currencies are grouped
			// case-insensitively and never converted: "eur" 2.5 and "EUR" 1.0 become one entry of
			// 3.5, keyed by the spelling seen first.
			var costByCurrency = monthlyUsageRows
				.Where(row => row.CostAmount is not null && !string.IsNullOrWhiteSpace(row.CostCurrency))
				.GroupBy(row => row.CostCurrency!, StringComparer.OrdinalIgnoreCase)
				.ToDictionary(group => group.Key, group => group.Sum(row => row.CostAmount!.Value), StringComparer.OrdinalIgnoreCase);
			// The token total adds the reserved tokens to each usage row's TotalTokens, or to
			// Input plus Output when TotalTokens is null. For example, reserved 500, one row with
			// TotalTokens 1200 and one row with 300 input and 200 output give 2200. The checked
			// blocks make overflow throw OverflowException instead of wrapping.
			return new AiGovernanceConsumption
			{
				RequestsInCurrentMinute = requestsInCurrentMinute,
				TokensInCurrentMonth = checked(reservedTokens + monthlyUsageRows.Sum(row => row.TotalTokens ?? checked((row.InputTokens ?? 0L) + (row.OutputTokens ?? 0L)))),
				CostByCurrency = costByCurrency
			};
		}
		/// <summary>
		/// Initialisiert den Store.
		/// </summary>
		public SqlCeAiGovernanceStore(IAiAdminDatabaseConnectionFactory connectionFactory, TimeProvider timeProvider)
		{
			// The arguments are stored without null checks, so a null factory fails only on first
			// use.
			this.connectionFactory = connectionFactory;
			this.timeProvider = timeProvider;
		}
		/// <summary>
		/// Method ListAsync.
		/// </summary>
		public Task<IReadOnlyList<AiGovernancePolicy>> ListAsync(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			// Lists every policy, disabled ones included, ordered by the stored scope-kind integer
			// and then the reference.
			var rows = db.Query<AiGovernancePolicyRow>("SELECT * FROM [AiGovernancePolicies] ORDER BY [ScopeKind], [ScopeReference]");
			return Task.FromResult<IReadOnlyList<AiGovernancePolicy>>(rows.Select(ToPolicy).ToArray());
		}


		/// <summary>
		/// Method GetApplicableAsync.
		/// </summary>
		public Task<IReadOnlyList<AiGovernancePolicy>> GetApplicableAsync(string? profileId, string? scenarioId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			// Returns only enabled policies that match the fixed installation reference, the given
			// profile or the given scenario. A null profileId or scenarioId becomes a comparison
			// with NULL, which matches no row, so that scope is left out.
			var rows = db.Query<AiGovernancePolicyRow>(
				@"SELECT * FROM [AiGovernancePolicies]
WHERE [IsEnabled] = 1 AND
(
	([ScopeKind] = @InstallationKind AND [ScopeReference] = @InstallationReference) OR
	([ScopeKind] = @ProfileKind AND [ScopeReference] = @ProfileId) OR
	([ScopeKind] = @ScenarioKind AND [ScopeReference] = @ScenarioId)
)
ORDER BY [ScopeKind]", new
				{
					InstallationKind = (int)AiGovernanceScopeKind.Installation,
					InstallationReference = "installation",
					ProfileKind = (int)AiGovernanceScopeKind.Profile,
					ProfileId = profileId,
					ScenarioKind = (int)AiGovernanceScopeKind.Scenario,
					ScenarioId = scenarioId
				});
			return Task.FromResult<IReadOnlyList<AiGovernancePolicy>>(rows.Select(ToPolicy).ToArray());
		}

		/// <summary>
		/// Method UpsertAsync.
		/// </summary>
		public Task UpsertAsync(AiGovernancePolicy policy, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Validation runs before the clock is read or a connection is opened.
			AiGovernancePolicyValidator.Validate(policy);
			var now = timeProvider.GetUtcNow().UtcDateTime;
			using var db = connectionFactory.CreateConnection();
			// The existing row is found by scope kind and reference, not by PolicyId, so upserting
			// a policy for an occupied scope updates that row. QuerySingleOrDefault throws if more
			// than one row matches.
			var existing = db.QuerySingleOrDefault<AiGovernancePolicyRow>(
				"SELECT * FROM [AiGovernancePolicies] WHERE [ScopeKind] = @ScopeKind AND [ScopeReference] = @ScopeReference",
				new { ScopeKind = (int)policy.ScopeKind, policy.ScopeReference });
			// The id is taken from the existing row, then from the supplied policy, and only a
			// Guid.Empty id gets a new Guid. CreatedUtc keeps the stored value on update, while
			// ModifiedUtc is always the current time.
			var parameters = ToParameters(policy, existing?.PolicyId ?? (policy.PolicyId == Guid.Empty ? Guid.NewGuid() : policy.PolicyId), existing?.CreatedUtc ?? now, now);
			if (existing is null)
			{
				db.Execute(@"INSERT INTO [AiGovernancePolicies]
(
	[PolicyId], [ScopeKind], [ScopeReference], [IsEnabled], [MaximumRequestsPerMinute],
	[MaximumConcurrentExecutions], [MaximumInputCharacters], [MaximumRequestBytes],
	[MaximumOutputTokens], [MonthlyTokenWarningLimit], [MonthlyTokenHardLimit],
	[MonthlyCostWarningLimit], [MonthlyCostHardLimit], [CostCurrency], [CreatedUtc], [ModifiedUtc]
)
VALUES
(
	@PolicyId, @ScopeKind, @ScopeReference, @IsEnabled, @MaximumRequestsPerMinute,
	@MaximumConcurrentExecutions, @MaximumInputCharacters, @MaximumRequestBytes,
	@MaximumOutputTokens, @MonthlyTokenWarningLimit, @MonthlyTokenHardLimit,
	@MonthlyCostWarningLimit, @MonthlyCostHardLimit, @CostCurrency, @CreatedUtc, @ModifiedUtc
)", parameters);
			}
			else
			{
				// The update matches on PolicyId and leaves ScopeKind, ScopeReference and
				// CreatedUtc unchanged.
				db.Execute(@"UPDATE [AiGovernancePolicies] SET
	[IsEnabled] = @IsEnabled, [MaximumRequestsPerMinute] = @MaximumRequestsPerMinute,
	[MaximumConcurrentExecutions] = @MaximumConcurrentExecutions,
	[MaximumInputCharacters] = @MaximumInputCharacters, [MaximumRequestBytes] = @MaximumRequestBytes,
	[MaximumOutputTokens] = @MaximumOutputTokens, [MonthlyTokenWarningLimit] = @MonthlyTokenWarningLimit,
	[MonthlyTokenHardLimit] = @MonthlyTokenHardLimit, [MonthlyCostWarningLimit] = @MonthlyCostWarningLimit,
	[MonthlyCostHardLimit] = @MonthlyCostHardLimit, [CostCurrency] = @CostCurrency,
	[ModifiedUtc] = @ModifiedUtc
WHERE [PolicyId] = @PolicyId", parameters);
			}
			return Task.CompletedTask;
		}
		/// <summary>
		/// Method DeleteAsync.
		/// </summary>
		public Task DeleteAsync(Guid policyId, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			using var db = connectionFactory.CreateConnection();
			// Deleting an unknown id affects zero rows and raises no error.
			db.Execute("DELETE FROM [AiGovernancePolicies] WHERE [PolicyId] = @PolicyId", new { PolicyId = policyId });
			return Task.CompletedTask;
		}
		/// <summary>
		/// The stored integer is cast to the scope enum without checking that it is defined.
		/// </summary>
		private static AiGovernancePolicy ToPolicy(AiGovernancePolicyRow row) => new()
		{
			PolicyId = row.PolicyId,
			ScopeKind = (AiGovernanceScopeKind)row.ScopeKind,
			ScopeReference = row.ScopeReference,
			IsEnabled = row.IsEnabled,
			MaximumRequestsPerMinute = row.MaximumRequestsPerMinute,
			MaximumConcurrentExecutions = row.MaximumConcurrentExecutions,
			MaximumInputCharacters = row.MaximumInputCharacters,
			MaximumRequestBytes = row.MaximumRequestBytes,
			MaximumOutputTokens = row.MaximumOutputTokens,
			MonthlyTokenWarningLimit = row.MonthlyTokenWarningLimit,
			MonthlyTokenHardLimit = row.MonthlyTokenHardLimit,
			MonthlyCostWarningLimit = row.MonthlyCostWarningLimit,
			MonthlyCostHardLimit = row.MonthlyCostHardLimit,
			CostCurrency = row.CostCurrency,
			CreatedUtc = row.CreatedUtc,
			ModifiedUtc = row.ModifiedUtc
		};

		/// <summary>
		/// Builds the Dapper parameter object shared by the insert and the update. It trims the
		/// reference and normalizes the currency, so " eur " is stored as "EUR", while a null
		/// currency stays null.
		/// </summary>
		private static object ToParameters(AiGovernancePolicy policy, Guid policyId, DateTime createdUtc, DateTime modifiedUtc) => new
		{
			PolicyId = policyId,
			ScopeKind = (int)policy.ScopeKind,
			ScopeReference = policy.ScopeReference.Trim(),
			policy.IsEnabled,
			policy.MaximumRequestsPerMinute,
			policy.MaximumConcurrentExecutions,
			policy.MaximumInputCharacters,
			policy.MaximumRequestBytes,
			policy.MaximumOutputTokens,
			policy.MonthlyTokenWarningLimit,
			policy.MonthlyTokenHardLimit,
			policy.MonthlyCostWarningLimit,
			policy.MonthlyCostHardLimit,
			CostCurrency = policy.CostCurrency?.Trim().ToUpperInvariant(),
			CreatedUtc = createdUtc,
			ModifiedUtc = modifiedUtc
		};
	}

	/// <summary>
	/// Filled by Dapper from the column names of the monthly usage query; every field is nullable
	/// because usage data may be partial.
	/// </summary>
	internal sealed class AiUsageConsumptionRow
	{
		public long? InputTokens { get; set; }
		public long? OutputTokens { get; set; }
		public long? TotalTokens { get; set; }
		public decimal? CostAmount { get; set; }
		public string? CostCurrency { get; set; }
	}

	/// <summary>
	/// Filled by SELECT *, so each property name must match a column of AiGovernancePolicies.
	/// ScopeKind stays an int until ToPolicy casts it.
	/// </summary>
	internal sealed class AiGovernancePolicyRow
	{
		public Guid PolicyId { get; set; }
		public int ScopeKind { get; set; }
		public string ScopeReference { get; set; } = string.Empty;
		public bool IsEnabled { get; set; }
		public int? MaximumRequestsPerMinute { get; set; }
		public int? MaximumConcurrentExecutions { get; set; }
		public long? MaximumInputCharacters { get; set; }
		public long? MaximumRequestBytes { get; set; }
		public int? MaximumOutputTokens { get; set; }
		public long? MonthlyTokenWarningLimit { get; set; }
		public long? MonthlyTokenHardLimit { get; set; }
		public decimal? MonthlyCostWarningLimit { get; set; }
		public decimal? MonthlyCostHardLimit { get; set; }
		public string? CostCurrency { get; set; }
		public DateTime CreatedUtc { get; set; }
		public DateTime ModifiedUtc { get; set; }
	}
}
